/*
 * Builds a remote-control mail that changes the measuring intervals and start settings of the data
 * loggers attached to one mail terminal. The constructor fills the list with one TmIntervalInfo
 * per row. Selecting a row copies its values into four combo boxes, and editing a combo writes the
 * value back into that row's TmIntervalInfo and redraws the row; isLoading keeps these two paths
 * from triggering each other. On send, each row becomes one comma-separated body line in two
 * identical sent-type MailItems addressed to the terminal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DML2.Enums;
using DML2.Model;
using DML2.Util;

namespace DML2.Forms
{
    /// <summary>
    /// 遠隔制御：メール端末に接続したデータロガーの測定間隔変更メールの作成
    /// </summary>
    public class FormInterval : Form
    {
        /// <summary>
        /// 選べる測定間隔（分）。60未満は分、以上は時間単位（TmIntervalInfoViewerで表示できる刻み）
        /// </summary>
        private static readonly int[] Intervals = { 1, 2, 3, 5, 10, 15, 20, 30, 60, 120, 180, 240, 360, 480, 720, 1440 };
        /// <summary>
        /// Its Values fill the start-mode combo in the same order as its Keys, which the index
        /// lookups in both directions rely on.
        /// </summary>
        private readonly TmStartModeDictionary startModes = new TmStartModeDictionary();
        private readonly DmItem dmItem;
        private readonly string fromAddress;
        /// <summary>行の選択で入力欄を書き換えている間はtrue</summary>
        private bool isLoading;

        /// <summary>メール端末に送る遠隔制御メール</summary>
        public MailItem RemoteMailItem { get; private set; }
        /// <summary>「その他メール」に残す送信記録</summary>
        public MailItem SendedMailItem { get; private set; }
        /// <summary>送信メールに指定した端末名</summary>
        public string DeviceName { get; private set; }

        public FormInterval(DmItem dmItem, Sys sys)
        {
            InitializeComponent();

            this.dmItem = dmItem;
            fromAddress = sys.MailAccount.Smtp.FromAddress;

            foreach (int m in Intervals)
            {
                // Minutes under 60 are shown as minutes and the rest as whole hours, e.g. 120
                // gives "2時間" and 1440 gives "24時間".
                string text = m < 60 ? $"{m}分" : $"{m / 60}時間";
                cmbIntervalA.Items.Add(text);
                cmbIntervalB.Items.Add(text);
            }
            cmbStartMode.Items.AddRange(startModes.Values.ToArray());
            for (int h = 0; h < 24; h++)
            {
                cmbStartHour.Items.Add($"{h:00}時");
            }

            lblDm.Text = $"メール端末：{dmItem.SerialNum}（{dmItem.MailAddress}）";
            txtDeviceName.Text = dmItem.DeviceName ?? "";

            // 同じCHのAブロックとBブロックは1行（複式）、それ以外は1台1行（通常）
            foreach (var ch in sys.TmList.GetDmConnectItems(dmItem.DmID).GroupBy(x => x.ConnectTmNum).OrderBy(x => x.Key))
            {
                // Example: a CH with both an A and a B logger becomes one two-block row, while a
                // CH with only an A logger gets one row per logger.
                var tmA = ch.FirstOrDefault(x => x.Block == TmBlock.A);
                var tmB = ch.FirstOrDefault(x => x.Block == TmBlock.B);
                foreach (var tm in ch)
                {
                    // When both blocks exist, the B logger is already covered by the A row built
                    // from TmIntervalInfo(tmA, tmB).
                    if (tmA != null && tmB != null && tm == tmB) continue;
                    var info = (tmA != null && tmB != null && tm == tmA) ? new TmIntervalInfo(tmA, tmB) : new TmIntervalInfo(tm);
                    var li = new ListViewItem { Tag = info };
                    // The item already holds one subitem for its own text, so six more give
                    // indices 0 to 6, which UpdateRow expects.
                    li.SubItems.AddRange(new[] { "", "", "", "", "", "" });
                    UpdateRow(li);
                    cLView.Items.Add(li);
                }
            }

            if (cLView.Items.Count > 0)
            {
                cLView.Items[0].Selected = true;
            }
            // Called directly so the combos and their enabled state match the starting selection,
            // including an empty list, where everything is cleared and disabled.
            cLView_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Null when no row is selected; MultiSelect is off, so at most one row is.
        /// </summary>
        private TmIntervalInfo SelectedInfo => cLView.SelectedItems.Count == 0 ? null : (TmIntervalInfo)cLView.SelectedItems[0].Tag;

        private static void UpdateRow(ListViewItem li)
        {
            var v = new TmIntervalInfoViewer((TmIntervalInfo)li.Tag);
            li.Text = v.TmNum;
            li.SubItems[1].Text = v.SerialNum;
            li.SubItems[2].Text = v.Type;
            li.SubItems[3].Text = v.IntervalA;
            li.SubItems[4].Text = v.IntervalB;
            li.SubItems[5].Text = v.StartMode;
            li.SubItems[6].Text = v.StartHour;
        }

        private void UpdateControlEnabled()
        {
            var info = SelectedInfo;
            cmbIntervalA.Enabled = cmbStartMode.Enabled = info != null;
            // Interval B applies only to Multi rows, and the start hour only when the start mode
            // is Sitei.
            cmbIntervalB.Enabled = info != null && info.Type == TmType.Multi;
            cmbStartHour.Enabled = info != null && info.StartMode == TmStartMode.Sitei;
        }

        /// <summary>
        /// 選択行の値を入力欄に表示する（一覧に無い間隔は空欄のまま、値は変えない）
        /// </summary>
        private void cLView_SelectedIndexChanged(object sender, EventArgs e)
        {
            var info = SelectedInfo;
            // Setting SelectedIndex raises cmb_SelectedIndexChanged; the flag stops it from
            // writing the other combos' half-loaded values into the newly selected row.
            isLoading = true;
            // Array.IndexOf gives -1 for an interval outside the list, which leaves the combo
            // blank without changing the stored value; e.g. 60 maps to index 8.
            cmbIntervalA.SelectedIndex = info == null ? -1 : Array.IndexOf(Intervals, info.IntervalA);
            cmbIntervalB.SelectedIndex = info == null || info.Type == TmType.Normal ? -1 : Array.IndexOf(Intervals, info.IntervalB);
            cmbStartMode.SelectedIndex = info == null ? -1 : startModes.Keys.ToList().IndexOf(info.StartMode);
            // StartHour is used directly as the index, so it has to lie within 0 to 23.
            cmbStartHour.SelectedIndex = info == null ? -1 : info.StartHour;
            isLoading = false;
            UpdateControlEnabled();
        }

        /// <summary>
        /// 入力欄の変更を選択行に反映する
        /// </summary>
        private void cmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            var info = SelectedInfo;
            if (isLoading || info == null) return;

            // Each field is written only if its combo has a selection, so a blank combo leaves the
            // stored value unchanged.
            if (cmbIntervalA.SelectedIndex >= 0) info.IntervalA = Intervals[cmbIntervalA.SelectedIndex];
            if (cmbIntervalB.SelectedIndex >= 0) info.IntervalB = Intervals[cmbIntervalB.SelectedIndex];
            if (cmbStartMode.SelectedIndex >= 0) info.StartMode = startModes.Keys.ElementAt(cmbStartMode.SelectedIndex);
            if (cmbStartHour.SelectedIndex >= 0) info.StartHour = cmbStartHour.SelectedIndex;
            UpdateRow(cLView.SelectedItems[0]);
            // Refreshed because a change of start mode can enable or disable the hour combo.
            UpdateControlEnabled();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string msg = Validater.CheckWideChar(txtDeviceName);
            // The checks run in order, and each runs only while msg is still empty, so only the
            // first failing message is shown.
            if (msg == "" && string.IsNullOrEmpty(dmItem.MailAddress))
            {
                msg = "メール端末のメールアドレスがまだ分かりません。\r\n端末からデータメールを受信してから実行してください。";
            }
            if (msg == "" && cLView.Items.Count == 0)
            {
                msg = "メール端末にデータロガーが接続されていません。";
            }
            if (msg != "")
            {
                Validater.ShowMsgBox(this, msg);
                return;
            }

            // Must be set before CreateMailItem because the subject includes it.
            DeviceName = txtDeviceName.Text;

            // 本文：1行に1台（CH,製造番号,間隔A,間隔B,開始モード,開始時刻）
            var body = new StringBuilder();
            foreach (ListViewItem li in cLView.Items)
            {
                var v = new TmIntervalInfoViewer((TmIntervalInfo)li.Tag);
                body.AppendLine(string.Join(",", v.TmNum, v.SerialNum, v.IntervalA, v.IntervalB, v.StartMode, v.StartHour));
            }

            // Two separate objects are built from the same body, so the sent mail and the record
            // do not share one instance.
            RemoteMailItem = CreateMailItem(body.ToString());
            SendedMailItem = CreateMailItem(body.ToString());
            DialogResult = DialogResult.OK;
        }

        private MailItem CreateMailItem(string body)
        {
            // The sender is the SMTP address captured in the constructor, and the only recipient
            // is the terminal's address, which btnOK_Click has checked is not empty.
            return new MailItem
            {
                MailType = MailType.Sent,
                From = fromAddress,
                ToList = new[] { dmItem.MailAddress },
                Subject = $"測定間隔変更 {DeviceName}",
                Body = body
            };
        }

        #region Init
        private Label lblDm;
        private Label lblDeviceName;
        private TextBox txtDeviceName;
        private ListView cLView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private Label lblIntervalA;
        private ComboBox cmbIntervalA;
        private Label lblIntervalB;
        private ComboBox cmbIntervalB;
        private Label lblStartMode;
        private ComboBox cmbStartMode;
        private Label lblStartHour;
        private ComboBox cmbStartHour;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>ラベルとコンボボックスを1組配置する</summary>
        private void AddCombo(Label lbl, string text, ComboBox cmb, int x, int y)
        {
            lbl.AutoSize = true;
            lbl.Location = new Point(x, y);
            lbl.Text = text;
            // DropDownList limits each combo to its listed entries, and all four combos share one
            // handler that reads every combo.
            cmb.DropDownStyle = ComboBoxStyle.DropDownList;
            cmb.Location = new Point(x, y + 20);
            cmb.Size = new Size(100, 23);
            cmb.SelectedIndexChanged += cmb_SelectedIndexChanged;
            Controls.Add(lbl);
            Controls.Add(cmb);
        }

        private void InitializeComponent()
        {
            lblDm = new Label();
            lblDeviceName = new Label();
            txtDeviceName = new TextBox();
            cLView = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            columnHeader4 = new ColumnHeader();
            columnHeader5 = new ColumnHeader();
            columnHeader6 = new ColumnHeader();
            columnHeader7 = new ColumnHeader();
            lblIntervalA = new Label();
            cmbIntervalA = new ComboBox();
            lblIntervalB = new Label();
            cmbIntervalB = new ComboBox();
            lblStartMode = new Label();
            cmbStartMode = new ComboBox();
            lblStartHour = new Label();
            cmbStartHour = new ComboBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblDm
            // 
            lblDm.AutoSize = true;
            lblDm.Location = new Point(12, 12);
            // 
            // lblDeviceName / txtDeviceName
            // 
            lblDeviceName.AutoSize = true;
            lblDeviceName.Location = new Point(12, 41);
            lblDeviceName.Text = "端末名（半角）";
            txtDeviceName.Location = new Point(120, 38);
            txtDeviceName.Size = new Size(200, 23);
            // 
            // cLView
            // 
            cLView.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3, columnHeader4, columnHeader5, columnHeader6, columnHeader7 });
            cLView.FullRowSelect = true;
            cLView.HideSelection = false;
            cLView.MultiSelect = false;
            cLView.Location = new Point(12, 70);
            cLView.Size = new Size(520, 200);
            cLView.View = View.Details;
            cLView.SelectedIndexChanged += cLView_SelectedIndexChanged;
            columnHeader1.Text = "CH";
            columnHeader1.Width = 50;
            columnHeader2.Text = "製造番号";
            columnHeader2.Width = 90;
            columnHeader3.Text = "種類";
            columnHeader3.Width = 90;
            columnHeader4.Text = "間隔A";
            columnHeader4.Width = 60;
            columnHeader5.Text = "間隔B";
            columnHeader5.Width = 60;
            columnHeader6.Text = "開始";
            columnHeader6.Width = 60;
            columnHeader7.Text = "開始時刻";
            columnHeader7.Width = 70;
            AddCombo(lblIntervalA, "測定間隔A", cmbIntervalA, 12, 278);
            AddCombo(lblIntervalB, "測定間隔B", cmbIntervalB, 120, 278);
            AddCombo(lblStartMode, "開始モード", cmbStartMode, 228, 278);
            AddCombo(lblStartHour, "開始時刻（指定）", cmbStartHour, 336, 278);
            // 
            // btnOK
            // 
            btnOK.Location = new Point(336, 336);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.Text = "送信(&S)";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(436, 336);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormInterval
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(544, 380);
            Controls.Add(lblDm);
            Controls.Add(lblDeviceName);
            Controls.Add(txtDeviceName);
            Controls.Add(cLView);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormInterval";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "測定間隔の変更";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
