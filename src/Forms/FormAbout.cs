/*
 * Shows the product name and version text in two labels. The one OK button is both accept and
 * cancel button, so Enter and Esc both close the box with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DML2.Forms
{
    /// <summary>
    /// バージョン情報
    /// </summary>
    public class FormAbout : Form
    {
        private Label lblProduct;
        private Label lblVersion;
        private Button btnOK;

        public FormAbout()
        {
            InitializeComponent();
            lblProduct.Text = Properties.Resources.ProductName;
            lblVersion.Text = "バージョン " + Sys.Instance.VersionText;
        }

        private void InitializeComponent()
        {
            lblProduct = new Label();
            lblVersion = new Label();
            btnOK = new Button();
            SuspendLayout();
            //
            // lblProduct
            //
            lblProduct.AutoSize = true;
            lblProduct.Location = new Point(16, 16);
            lblProduct.Name = "lblProduct";
            lblProduct.TabIndex = 0;
            //
            // lblVersion
            //
            lblVersion.AutoSize = true;
            lblVersion.Location = new Point(16, 44);
            lblVersion.Name = "lblVersion";
            lblVersion.TabIndex = 1;
            //
            // btnOK
            //
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(180, 76);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            //
            // FormAbout
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnOK;
            ClientSize = new Size(288, 120);
            Controls.Add(btnOK);
            Controls.Add(lblVersion);
            Controls.Add(lblProduct);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAbout";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "バージョン情報";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
