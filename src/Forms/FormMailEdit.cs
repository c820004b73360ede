/*
 * Edits a mail item's subject and body. The constructor loads them into text boxes. OK copies them
 * back into Subject and Body, with the body's line endings normalised to CRLF, and sets
 * DialogResult; on cancel both properties stay null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DML2.Model;

namespace DML2.Forms
{
    /// <summary>
    /// メールの件名と本文を編集するダイアログ
    /// </summary>
    public class FormMailEdit : Form
    {
        /// <summary>編集後の件名（OKのときのみ設定）</summary>
        public string Subject { get; private set; }
        /// <summary>編集後の本文（OKのときのみ設定）</summary>
        public string Body { get; private set; }

        public FormMailEdit(MailItem mailItem)
        {
            InitializeComponent();

            txtSubject.Text = mailItem.Subject;
            txtBody.Text = mailItem.Body;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Subject = txtSubject.Text;
            // Converting CRLF to LF first keeps existing pairs from becoming CR CR LF. For
            // example, "a\nb\r\nc" becomes "a\nb\nc" and then "a\r\nb\r\nc".
            Body = txtBody.Text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            DialogResult = DialogResult.OK;
        }

        #region Init
        private IContainer components;
        private Label lblSubject;
        private TextBox txtSubject;
        private Label lblBody;
        private TextBox txtBody;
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

        /// <summary>
        /// The body box accepts Enter as a newline and does not wrap, and the subject and body
        /// boxes grow with the window.
        /// </summary>
        private void InitializeComponent()
        {
            lblSubject = new Label();
            txtSubject = new TextBox();
            lblBody = new Label();
            txtBody = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblSubject
            // 
            lblSubject.AutoSize = true;
            lblSubject.Location = new Point(12, 15);
            lblSubject.Name = "lblSubject";
            lblSubject.Size = new Size(31, 15);
            lblSubject.TabIndex = 0;
            lblSubject.Text = "件名";
            // 
            // txtSubject
            // 
            txtSubject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtSubject.Location = new Point(56, 12);
            txtSubject.Name = "txtSubject";
            txtSubject.Size = new Size(472, 23);
            txtSubject.TabIndex = 1;
            // 
            // lblBody
            // 
            lblBody.AutoSize = true;
            lblBody.Location = new Point(12, 44);
            lblBody.Name = "lblBody";
            lblBody.Size = new Size(31, 15);
            lblBody.TabIndex = 2;
            lblBody.Text = "本文";
            // 
            // txtBody
            // 
            txtBody.AcceptsReturn = true;
            txtBody.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtBody.Location = new Point(56, 44);
            txtBody.Multiline = true;
            txtBody.Name = "txtBody";
            txtBody.ScrollBars = ScrollBars.Both;
            txtBody.Size = new Size(472, 300);
            txtBody.TabIndex = 3;
            txtBody.WordWrap = false;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(332, 356);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 4;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(432, 356);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormMailEdit
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(540, 400);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtBody);
            Controls.Add(lblBody);
            Controls.Add(txtSubject);
            Controls.Add(lblSubject);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(400, 300);
            Name = "FormMailEdit";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "メールの編集";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
