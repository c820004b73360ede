/*
 * Asks for the address to forward the selected mails to. The count is used only in the message
 * line. OK accepts only a non-empty address that passes CheckMailAddress, and only then sets
 * ToAddress and DialogResult; otherwise ToAddress stays empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DML2.Util;

namespace DML2.Forms
{
    /// <summary>
    /// 選択されたメールを転送する宛先アドレスを入力するダイアログ
    /// </summary>
    public class FormMailForward : Form
    {
        /// <summary>転送先アドレス（OKのときのみ設定）</summary>
        public string ToAddress { get; private set; } = "";

        public FormMailForward(int count)
        {
            InitializeComponent();

            lblMsg.Text = $"選択された「{count}件」のメールを転送します。";
        }

        /// <summary>
        /// 空欄も入力エラーとする（CheckMailAddressは空欄を許すため）
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The empty case is tested first so it gets its own message. Any other text, including
            // spaces, goes to CheckMailAddress.
            string msg = txtToAddress.Text == "" ? "転送先のメールアドレスを入力してください。" : Validater.CheckMailAddress(txtToAddress);
            if (msg != "")
            {
                Validater.ShowMsgBox(this, msg);
                // Focus returns to the address box so the user can correct it; the dialog stays
                // open.
                txtToAddress.Focus();
                return;
            }
            ToAddress = txtToAddress.Text;
            DialogResult = DialogResult.OK;
        }

        #region Init
        private IContainer components;
        private Label lblMsg;
        private Label lblToAddress;
        private TextBox txtToAddress;
        private Button btnOK;
        private Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblMsg = new Label();
            lblToAddress = new Label();
            txtToAddress = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblMsg
            // 
            lblMsg.AutoSize = true;
            lblMsg.Location = new Point(12, 12);
            lblMsg.Name = "lblMsg";
            lblMsg.Size = new Size(200, 15);
            lblMsg.TabIndex = 0;
            // 
            // lblToAddress
            // 
            lblToAddress.AutoSize = true;
            lblToAddress.Location = new Point(12, 44);
            lblToAddress.Name = "lblToAddress";
            lblToAddress.Size = new Size(80, 15);
            lblToAddress.TabIndex = 1;
            lblToAddress.Text = "転送先アドレス";
            // 
            // txtToAddress
            // 
            txtToAddress.Location = new Point(108, 41);
            txtToAddress.Name = "txtToAddress";
            txtToAddress.Size = new Size(300, 23);
            txtToAddress.TabIndex = 2;
            // 
            // btnOK
            // 
            btnOK.Location = new Point(212, 80);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 3;
            btnOK.Text = "転送(&S)";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(312, 80);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormMailForward
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(420, 124);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtToAddress);
            Controls.Add(lblToAddress);
            Controls.Add(lblMsg);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormMailForward";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "メールの転送";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
