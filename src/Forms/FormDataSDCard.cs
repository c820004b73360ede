/*
 * Lets the user pick one raw-data CSV file from a drive laid out as drive root, then a
 * serial-number folder, then a ﾅﾏ folder holding the CSV files. Choosing a drive fills the
 * serial-number list, and selecting its first entry fills the file list. Selecting the first file
 * there reads it with SDReader and shows a summary. The radio buttons re-run the drive step, and
 * each list item's Tag holds the full path that the Get* helpers read back from the current
 * selections. btnOK copies those selections into the public properties before closing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DML2.IO.CsvBufIO;
using DML2.Util;
using DML2.Model;
using DML2.Enums;

namespace DML2.Forms
{
    /// <summary>
    /// SDカード読込スタイルの生データファイルの選択
    /// </summary>
    public class FormDataSDCard : Form
    {
        private System.ComponentModel.IContainer components;
        private Label label1;
        private ComboBox cmbDrive;
        private Label label3;
        private ListView cLViewFile;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Button btnMemo;
        private Button btnOK;
        private Button btnCancel;
        private Label lblErrMsg;
        private Label label2;
        private ListView cLViewSerialNum;
        private ColumnHeader columnHeader4;
        private Label label4;
        private RadioButton cSelectAll;
        private RadioButton cSelectOne;
        private TextBox txtDetail;

        /// <summary>
        /// 選択したファイル名
        /// </summary>
        public string SelectedFileName { get; private set; }

        /// <summary>
        /// 選択した製造番号名
        /// </summary>
        public string SelectedSerialNum { get; private set; }

        /// <summary>
        /// 選択したブロック種別
        /// </summary>
        public TmBlock SelectedBlock { get; private set; }

        /// <summary>
        /// 選択したドライブ名
        /// </summary>
        public string LastDrive { get; private set; }

        /// <summary>
        /// 指示されている製造番号（指示が無い場合は空）
        /// </summary>
        public string TargetSerialNum { get; }

        /// <summary>
        /// 指示されているブロック種別（指示が無い場合はNone）
        /// </summary>
        public TmBlock TargetBlock { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormDataSDCard(TmItem tmItem, string defaultDrive)
        {
            // Must run first, because the branches below change cSelectOne and the cascade started
            // by InitDriveName reads all the controls.
            InitializeComponent();

            if (tmItem == null)
            {
                // 条件指定無しの場合
                TargetSerialNum = "";
                TargetBlock = TmBlock.None;

                // With no target there is nothing to filter by, so the one-serial option is hidden
                // and cSelectAll stays checked as set in the designer.
                cSelectOne.Visible = false;
            }
            else
            {
                // 条件指定ありの場合
                Func<string, int, string> FuncRSubstring = (text, len) =>
                {
                    // Takes the rightmost len characters. The "000000" prefix below guarantees at
                    // least six characters, so Substring never gets a negative start.
                    return text.Substring(text.Length - len, len);
                };

                TargetSerialNum = FuncRSubstring("000000" + tmItem.SerialNum, 6);
                TargetBlock = tmItem.Block;

                var text = TargetSerialNum;
                if (TargetBlock != TmBlock.None)
                {
                    // The block suffix is added to the label only when a block is specified.
                    text += " block" + TargetBlock.GetText();
                }

                cSelectOne.Text = string.Format("製造番号「{0}」のファイルのみ表示する", text);
            }

            // Setting SelectedIndex fires cmbDrive_SelectedIndexChanged, so this comes after the
            // targets are set. Their values are read during that cascade.
            InitDriveName(defaultDrive);
        }

        /// <summary>
        /// ドライブのコンボボックスを初期化
        /// </summary>
        /// <param name="defaultDrive"></param>
        void InitDriveName(string defaultDrive)
        {
            // ドライブ一覧
            foreach (var s in Directory.GetLogicalDrives())
                cmbDrive.Items.Add(s);

            // Only the first character is compared, and the comparison is case-sensitive. For
            // example, defaultDrive "D:\data" matches the item "D:\".
            for (var i = 0; i < cmbDrive.Items.Count; i++)
            {
                // ドライブレター（C:\）で比較、defaultDriveにはドライブレター以外の文字列が
                // 入っている可能性もある（なぜか）
                if (!string.IsNullOrEmpty(defaultDrive)
                    && (cmbDrive.Items[i] as string).Substring(0, 1)
                    == defaultDrive.Substring(0, 1))
                {
                    // Keeps the first matching drive. The assignment starts the list rebuild.
                    cmbDrive.SelectedIndex = i;
                    return;
                }
            }

            // defaultDriveが見つからなかったとき
            cmbDrive.SelectedIndex = 0;
        }


        /// <summary>
        /// フィルタのラジオボタンのチェック状態の変化（両方ともまとめて）
        /// </summary>
        void cSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Only cSelectAll has this handler. Checking either radio button flips cSelectAll, so
            // both changes arrive here and rebuild from the drive level.
            cmbDrive_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// ドライブのコンボボックスの選択状態の変化
        /// </summary>
        void cmbDrive_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears everything below the drive so entries from the previous drive or filter do
            // not remain.
            cLViewSerialNum.Items.Clear();
            cLViewFile.Items.Clear();
            txtDetail.Text = "";

            var lv = cLViewSerialNum;

            // The drive root as listed, such as "E:\". It can be missing, for example for an empty
            // card reader.
            var dirInfo = new DirectoryInfo(GetDrivePath());
            if (!dirInfo.Exists)
            {
                // With both lists empty, this disables OK and shows the red error label.
                UpdateControlEnabled();
                return;
            }

            // Only direct subfolders of the drive root are scanned.
            foreach (var serialNumDir in dirInfo.GetDirectories())
            {
                // 「ﾅﾏ」フォルダが無いフォルダは除く
                if (!Directory.Exists(CreateNamaDirectoryPath(serialNumDir.FullName)))
                    continue;

                // 「製造番号を指定」モードの場合、
                // 製造番号フォルダによるフィルタ
                if (cSelectOne.Checked && serialNumDir.Name != TargetSerialNum)
                    continue;

                // The Text is the folder name, later returned as SelectedSerialNum. The Tag is the
                // full path used by GetSerialNumDirectoryPath.
                lv.Items.Add(serialNumDir.Name).Tag = serialNumDir.FullName;
            }

            if (lv.Items.Count == 0)
            {
                UpdateControlEnabled();
                return;
            }

            // Selecting the item fires cLViewSerialNum_SelectedIndexChanged, which fills the files
            // and updates the buttons. Because of Sorting.Ascending this is the lowest name.
            lv.Items[0].Selected = true;
        }

        /// <summary>
        /// 製造番号フォルダのリストビューの選択状態の変化
        /// </summary>
        void cLViewSerialNum_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when an item loses selection. Nothing is rebuilt for an empty
            // selection.
            if (cLViewSerialNum.SelectedItems.Count == 0)
                return;

            cLViewFile.Items.Clear();
            txtDetail.Text = "";

            var lv = cLViewFile;
            var namaDirInfo = new DirectoryInfo(GetNamaDirectoryPath());
            if (!namaDirInfo.Exists)
            {
                UpdateControlEnabled();
                return;
            }

            var fileNamePat = "*.csv";

            // ブロック種別でファイルをフィルタ
            if (!cSelectAll.Checked)
            {
                // The block filter applies only in one-serial mode. "*A*.csv" keeps any CSV whose
                // name contains A, such as "001234A_01.csv".
                if (TargetBlock == TmBlock.A)
                    fileNamePat = "*A*.csv";
                else if (TargetBlock == TmBlock.B)
                    fileNamePat = "*B*.csv";
            }

            foreach (var f in namaDirInfo.GetFiles(fileNamePat, SearchOption.TopDirectoryOnly))
            {
                var item = lv.Items.Add(f.Name);
                item.SubItems.Add(f.LastWriteTime.ToString());
                // Integer division plus one: 0 bytes shows "1KB", 1500 bytes "2KB", and 2048 bytes
                // "3KB".
                item.SubItems.Add(((f.Length / 1024) + 1).ToString() + "KB");
                // The full path is read back by GetNamaFilePath and returned as SelectedFileName.
                item.Tag = f.FullName;
            }

            if (lv.Items.Count == 0)
            {
                UpdateControlEnabled();
                return;
            }

            // This fires cLViewFile_SelectedIndexChanged, so the first file is parsed right away.
            lv.Items[0].Selected = true;

            UpdateControlEnabled();
        }

        /// <summary>
        /// ファイルのリストビューの選択状態の変化
        /// </summary>
        void cLViewFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cLViewFile.SelectedItems.Count == 0)
                return;

            // The selected file is parsed again on every selection change, only to build the
            // summary line.
            var reader = new SDReader(CsvValueNama.Creater, GetNamaFilePath());

            var error = reader.Read();
            // An empty string from Read means success. Any other text is shown as is.
            if (error != "")
            {
                txtDetail.Text = error;
                return;
            }

            if (reader.ReadedItems.Length == 0)
            {
                txtDetail.Text = "データがありません";
                return;
            }

            // The first and last rows give the time range. The channel count comes from the first
            // row only.
            var top = reader.ReadedItems.First();
            var end = reader.ReadedItems.Last();

            // Shows the start and end time to the minute, the row count and the channel count, for
            // example "… ～ … / 500行 / 30CH".
            txtDetail.Text =
                string.Format("{0} ～ {1} / {2}行 / {3}CH",
                    top.Timestamp.ToString("yyyy/MM/dd HH:mm"),
                    end.Timestamp.ToString("yyyy/MM/dd HH:mm"),
                    reader.ReadedItems.Length,
                    top.Cols);
        }

        /// <summary>
        /// [MEMO.txt]の確認
        /// </summary>
        void btnMemo_Click(object sender, EventArgs e)
        {
            // Empty when no serial folder is selected.
            var filePath = GetMemoTxtFilePath();
            if (filePath == "")
                return;

            // ファイルの内容を確認
            // （ファイルを渡すとメモ帳が参照してくれる）
            try
            {
                // Notepad gets the path as its argument. Any failure to launch is ignored, and the
                // dialog stays open.
                System.Diagnostics.Process.Start("notepad.exe", filePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 読込ボタン
        /// </summary>
        void btnOK_Click(object sender, EventArgs e)
        {
            // All four values are stored before the check, so on error they keep whatever the
            // current selection gives.
            SelectedFileName = GetNamaFilePath();
            SelectedSerialNum = GetSerialNumDirectoryName();
            SelectedBlock = GetNamaFileBlock();
            LastDrive = GetDrivePath();

            if (SelectedFileName == "")
            {
                MsgBoxEx.Show(this,
                    "ファイルが選択されていません。", "エラー",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Setting DialogResult closes the modal dialog. The error branch leaves it open.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// 選択状態から、ボタンの無効化有無を設定
        /// </summary>
        void UpdateControlEnabled()
        {
            btnOK.Enabled =
                cLViewFile.Items.Count > 0;

            // File.Exists returns false for an empty path, so the button is disabled when no
            // serial folder is selected.
            btnMemo.Enabled =
                File.Exists(GetMemoTxtFilePath());

            // The error is shown only when no serial folder was found. An empty file list alone
            // does not show it.
            lblErrMsg.Visible =
                cLViewSerialNum.Items.Count == 0;
        }

        /// <summary>
        /// ドライブの取得
        /// </summary>
        /// <returns></returns>
        string GetDrivePath()
        {
            return cmbDrive.SelectedItem.ToString();
        }

        /// <summary>
        /// 「製造番号」フォルダの親「ﾅﾏ」のフルパスの作成
        /// </summary>
        /// <param name="serialNumDirPath"></param>
        /// <returns></returns>
        string CreateNamaDirectoryPath(string serialNumDirPath)
        {
            // Every serial folder must contain this subfolder to be listed.
            return Path.Combine(serialNumDirPath, "ﾅﾏ");
        }

        /// <summary>
        /// 「製造番号」フォルダのパスを取得
        /// </summary>
        /// <returns></returns>
        string GetSerialNumDirectoryPath()
        {
            if (cLViewSerialNum.SelectedItems.Count == 0)
                return "";

            // The Tag was set to the full folder path when the list was filled.
            return (string)cLViewSerialNum.SelectedItems[0]
                .Tag;
        }

        /// <summary>
        /// 「製造番号」フォルダの名前を取得
        /// </summary>
        /// <returns></returns>
        string GetSerialNumDirectoryName()
        {
            if (cLViewSerialNum.SelectedItems.Count == 0)
                return "";

            return cLViewSerialNum.SelectedItems[0].Text;
        }

        /// <summary>
        /// 「製造番号」フォルダの親「ﾅﾏ」のパスを取得
        /// </summary>
        /// <returns></returns>
        string GetNamaDirectoryPath()
        {
            // An empty result means no selection, and it is passed through unchanged.
            var dir = GetSerialNumDirectoryPath();
            if (dir == "")
                return "";

            return CreateNamaDirectoryPath(dir);
        }

        /// <summary>
        /// 「ﾅﾏ」フォルダ内の生データCSVファイルのパスを取得
        /// </summary>
        string GetNamaFilePath()
        {
            if (cLViewFile.SelectedItems.Count == 0)
                return "";

            return (String)cLViewFile.SelectedItems[0]
                .Tag;
        }

        /// <summary>
        /// 「ﾅﾏ」フォルダ内の生データCSVファイルのブロック番号を取得
        /// </summary>
        TmBlock GetNamaFileBlock()
        {
            if (cLViewFile.SelectedItems.Count == 0)
                return TmBlock.None;

            var s = cLViewFile.SelectedItems[0].Text;
            // A is checked before B, so a name containing both letters, such as "X_AB.csv", gives
            // TmBlock.A.
            if (s.IndexOf("A") >= 0)
                return TmBlock.A;

            if (s.IndexOf("B") >= 0)
                return TmBlock.B;

            return TmBlock.None;
        }

        /// <summary>
        /// 「製造番号」フォルダ下の「MEMO.txt」のパスを取得
        /// </summary>
        string GetMemoTxtFilePath()
        {
            var serialNumDirPath = GetSerialNumDirectoryPath();
            if (serialNumDirPath == "")
                return "";

            // MEMO.TXT sits beside the ﾅﾏ folder, directly under the serial-number folder.
            return Path.Combine(serialNumDirPath, "MEMO.TXT");
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer-held components only on explicit disposal, then lets Form release
            // the controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code. cSelectAll starts checked, and only it gets CheckedChanged. The
        /// txtDetail text is sample content that the drive handler clears.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            cmbDrive = new ComboBox();
            label3 = new Label();
            cLViewFile = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            btnMemo = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            lblErrMsg = new Label();
            label2 = new Label();
            cLViewSerialNum = new ListView();
            columnHeader4 = new ColumnHeader();
            label4 = new Label();
            cSelectAll = new RadioButton();
            cSelectOne = new RadioButton();
            txtDetail = new TextBox();
            SuspendLayout();
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(8, 76);
            label1.Name = "label1";
            label1.Size = new Size(231, 15);
            label1.TabIndex = 3;
            label1.Text = "SDカードが挿入されたドライブを選択してください";
            //
            // cmbDrive
            //
            cmbDrive.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDrive.FormattingEnabled = true;
            cmbDrive.Location = new Point(8, 96);
            cmbDrive.Name = "cmbDrive";
            cmbDrive.Size = new Size(112, 23);
            cmbDrive.TabIndex = 4;
            cmbDrive.SelectedIndexChanged += cmbDrive_SelectedIndexChanged;
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Location = new Point(216, 136);
            label3.Name = "label3";
            label3.Size = new Size(165, 15);
            label3.TabIndex = 8;
            label3.Text = "生データファイルを選択してください";
            //
            // cLViewFile
            //
            cLViewFile.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cLViewFile.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3 });
            cLViewFile.FullRowSelect = true;
            cLViewFile.HideSelection = false;
            cLViewFile.Location = new Point(212, 156);
            cLViewFile.MultiSelect = false;
            cLViewFile.Name = "cLViewFile";
            cLViewFile.Size = new Size(464, 264);
            cLViewFile.Sorting = SortOrder.Ascending;
            cLViewFile.TabIndex = 9;
            cLViewFile.UseCompatibleStateImageBehavior = false;
            cLViewFile.View = View.Details;
            cLViewFile.SelectedIndexChanged += cLViewFile_SelectedIndexChanged;
            //
            // columnHeader1
            //
            columnHeader1.Text = "名前";
            columnHeader1.Width = 200;
            //
            // columnHeader2
            //
            columnHeader2.Text = "更新日時";
            columnHeader2.Width = 150;
            //
            // columnHeader3
            //
            columnHeader3.Text = "サイズ";
            //
            // btnMemo
            //
            btnMemo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnMemo.Location = new Point(480, 128);
            btnMemo.Name = "btnMemo";
            btnMemo.Size = new Size(192, 24);
            btnMemo.TabIndex = 10;
            btnMemo.Text = "「MEMO.txt」ファイルを確認";
            btnMemo.UseVisualStyleBackColor = true;
            btnMemo.Click += btnMemo_Click;
            //
            // btnOK
            //
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(472, 451);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 11;
            btnOK.Text = "読込(&O)";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(572, 451);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 12;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // lblErrMsg
            //
            lblErrMsg.AutoSize = true;
            lblErrMsg.ForeColor = Color.Red;
            lblErrMsg.Location = new Point(128, 100);
            lblErrMsg.Name = "lblErrMsg";
            lblErrMsg.Size = new Size(329, 15);
            lblErrMsg.TabIndex = 5;
            lblErrMsg.Text = "指定したドライブにデータロガーの記録データが見つかりませんでした！";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(8, 136);
            label2.Name = "label2";
            label2.Size = new Size(139, 15);
            label2.TabIndex = 6;
            label2.Text = "製造番号を選択してください";
            //
            // cLViewSerialNum
            //
            cLViewSerialNum.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            cLViewSerialNum.Columns.AddRange(new ColumnHeader[] { columnHeader4 });
            cLViewSerialNum.FullRowSelect = true;
            cLViewSerialNum.HideSelection = false;
            cLViewSerialNum.Location = new Point(8, 156);
            cLViewSerialNum.MultiSelect = false;
            cLViewSerialNum.Name = "cLViewSerialNum";
            cLViewSerialNum.Size = new Size(196, 292);
            cLViewSerialNum.Sorting = SortOrder.Ascending;
            cLViewSerialNum.TabIndex = 7;
            cLViewSerialNum.UseCompatibleStateImageBehavior = false;
            cLViewSerialNum.View = View.Details;
            cLViewSerialNum.SelectedIndexChanged += cLViewSerialNum_SelectedIndexChanged;
            //
            // columnHeader4
            //
            columnHeader4.Text = "製造番号";
            columnHeader4.Width = 150;
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new Point(8, 8);
            label4.Name = "label4";
            label4.Size = new Size(64, 15);
            label4.TabIndex = 0;
            label4.Text = "フィルタ設定";
            //
            // cSelectAll
            //
            cSelectAll.Appearance = Appearance.Button;
            cSelectAll.AutoSize = true;
            cSelectAll.Checked = true;
            cSelectAll.Location = new Point(8, 28);
            cSelectAll.Name = "cSelectAll";
            cSelectAll.Padding = new Padding(4);
            cSelectAll.Size = new Size(217, 33);
            cSelectAll.TabIndex = 1;
            cSelectAll.TabStop = true;
            cSelectAll.Text = "すべてのデータロガーのファイルを表示する";
            cSelectAll.UseVisualStyleBackColor = true;
            cSelectAll.CheckedChanged += cSelectAll_CheckedChanged;
            //
            // cSelectOne
            //
            cSelectOne.Appearance = Appearance.Button;
            cSelectOne.AutoSize = true;
            cSelectOne.Location = new Point(236, 28);
            cSelectOne.Name = "cSelectOne";
            cSelectOne.Padding = new Padding(4);
            cSelectOne.Size = new Size(277, 33);
            cSelectOne.TabIndex = 2;
            cSelectOne.Text = "製造番号「000000 blockA」のファイルのみ表示する";
            cSelectOne.UseVisualStyleBackColor = true;
            //
            // txtDetail
            //
            txtDetail.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtDetail.Location = new Point(212, 424);
            txtDetail.Name = "txtDetail";
            txtDetail.ReadOnly = true;
            txtDetail.Size = new Size(464, 23);
            txtDetail.TabIndex = 13;
            txtDetail.TabStop = false;
            txtDetail.Text = "2019/01/01 12:00 ～ 2019/05/20 15:00 30CH";
            //
            // FormDataSDCard
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(684, 488);
            Controls.Add(txtDetail);
            Controls.Add(cSelectOne);
            Controls.Add(cSelectAll);
            Controls.Add(label4);
            Controls.Add(cLViewSerialNum);
            Controls.Add(label2);
            Controls.Add(lblErrMsg);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnMemo);
            Controls.Add(label1);
            Controls.Add(cLViewFile);
            Controls.Add(label3);
            Controls.Add(cmbDrive);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDataSDCard";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "SDカード読込";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
