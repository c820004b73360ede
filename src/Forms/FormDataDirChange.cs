/*
 * Confirmation dialog that shows the current data folder read-only and returns OK or Cancel.
 * Acting on that choice is left to the code that shows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DML2.Forms
{
    /// <summary>
    /// データフォルダの変更の確認（OKでアプリケーションを終了し、次回起動時にフォルダを選択する）
    /// </summary>
    public class FormDataDirChange : Form
    {
        private Label label1;
        private TextBox txtDataDir;
        private Label label2;
        private Button btnOK;
        private Button btnCancel;

        public FormDataDirChange(string dataDir)
        {
            InitializeComponent();
            txtDataDir.Text = dataDir;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            txtDataDir = new TextBox();
            label2 = new Label();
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
            label1.Text = "現在のデータフォルダ";
            //
            // txtDataDir
            //
            txtDataDir.Location = new Point(12, 36);
            txtDataDir.Name = "txtDataDir";
            txtDataDir.ReadOnly = true;
            txtDataDir.Size = new Size(482, 23);
            txtDataDir.TabIndex = 1;
            //
            // label2
            //
            label2.Location = new Point(12, 70);
            label2.Name = "label2";
            label2.Size = new Size(482, 40);
            label2.TabIndex = 2;
            label2.Text = "OKを押すとアプリケーションを終了します。\r\n次回起動時にデータフォルダを選択してください。";
            //
            // btnOK
            //
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(296, 116);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            //
            // btnCancel
            //
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(398, 116);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // FormDataDirChange
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(506, 160);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(label2);
            Controls.Add(txtDataDir);
            Controls.Add(label1);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDataDirChange";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "データフォルダの変更";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
