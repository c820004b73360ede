/*
 * Lets the user type or browse for a data folder. OK accepts only a non-blank path naming an
 * existing directory, stores it in DataDir and closes with OK. Any rejection shows a message and
 * keeps the dialog open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DML2.Util;

namespace DML2.Forms
{
    /// <summary>
    /// データフォルダの選択（初回起動時、データフォルダ変更後の起動時）
    /// </summary>
    public class FormDataDirSelect : Form
    {
        private Label label1;
        private TextBox txtDataDir;
        private Button btnBrowse;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// 選択したデータフォルダ
        /// </summary>
        public string DataDir { get; private set; } = "";

        public FormDataDirSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The browser starts at the typed path. The text is replaced only when the user confirms a
        /// choice.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                dlg.Description = "データフォルダを選択してください。";
                dlg.SelectedPath = txtDataDir.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    txtDataDir.Text = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// 存在するフォルダのみ受け付ける（SysSettings.LoadDataDirは存在しないフォルダを読み捨てるため）
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The trimmed text is what gets checked and stored, so leading or trailing spaces
            // never reach DataDir.
            string dir = txtDataDir.Text.Trim();
            if (dir == "")
            {
                Validater.ShowMsgBox(this, "データフォルダを指定してください。");
                return;
            }
            if (!Directory.Exists(dir))
            {
                Validater.ShowMsgBox(this, "指定したフォルダが存在しません。");
                return;
            }
            // DataDir stays empty unless both checks pass. Cancel leaves it empty.
            DataDir = dir;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            txtDataDir = new TextBox();
            btnBrowse = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(12, 12);
            label1.Name = "label1";
            label1.TabIndex = 0;
            label1.Text = "データを保存するフォルダを選択してください。";
            //
            // txtDataDir
            //
            txtDataDir.Location = new Point(12, 36);
            txtDataDir.Name = "txtDataDir";
            txtDataDir.Size = new Size(380, 23);
            txtDataDir.TabIndex = 1;
            //
            // btnBrowse
            //
            btnBrowse.Location = new Point(398, 32);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(96, 32);
            btnBrowse.TabIndex = 2;
            btnBrowse.Text = "参照(&B)...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            //
            // btnOK
            //
            btnOK.Location = new Point(296, 76);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(398, 76);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // FormDataDirSelect
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(506, 120);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnBrowse);
            Controls.Add(txtDataDir);
            Controls.Add(label1);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDataDirSelect";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "データフォルダの選択";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
