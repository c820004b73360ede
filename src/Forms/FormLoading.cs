/*
 * Shows a small progress window whose message worker threads can update, with an optional cancel
 * button whose click is raised again as CancelClicked; the caller positions it with Fit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DML2.Forms
{
    /// <summary>
    /// 処理中表示（メインフォームの上に表示するモードレスウィンドウ）
    /// </summary>
    public class FormLoading : Form
    {
        private Label lblMsg;
        private Button btnCancel;

        /// <summary>
        /// キャンセルボタンが押された
        /// </summary>
        public event EventHandler CancelClicked;

        public FormLoading()
        {
            InitializeComponent();
        }

        /// <summary>
        /// キャンセルボタンを表示して有効にするかどうか
        /// </summary>
        public bool IsUseCancel
        {
            // The getter reports only Enabled; the setter keeps Enabled and Visible in step, and
            // both start out false.
            get { return btnCancel.Enabled; }
            set
            {
                btnCancel.Enabled = value;
                btnCancel.Visible = value;
            }
        }

        /// <summary>
        /// 表示メッセージを設定する（作業スレッドからも呼ばれる）
        /// </summary>
        public void SetMsg(string msg)
        {
            if (InvokeRequired)
            {
                // Posts the call to the UI thread without waiting, so the label changes later.
                BeginInvoke((Action<string>)SetMsg, msg);
                return;
            }
            lblMsg.Text = msg;
        }

        /// <summary>
        /// 親フォームの中央に配置する
        /// </summary>
        public void Fit(Form owner)
        {
            // Centres the form on the owner's outer bounds, e.g. owner Left 100 and Width 800 with
            // this form 320 wide give Left 340; StartPosition is Manual, so this position is kept.
            Location = new Point(
                owner.Left + (owner.Width - Width) / 2,
                owner.Top + (owner.Height - Height) / 2);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            CancelClicked?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            lblMsg = new Label();
            btnCancel = new Button();
            SuspendLayout();
            //
            // lblMsg
            //
            lblMsg.Location = new Point(12, 16);
            lblMsg.Name = "lblMsg";
            lblMsg.Size = new Size(296, 40);
            lblMsg.TabIndex = 0;
            lblMsg.Text = "処理中です。しばらくお待ちください。";
            lblMsg.TextAlign = ContentAlignment.MiddleCenter;
            //
            // btnCancel
            //
            btnCancel.Enabled = false;
            btnCancel.Location = new Point(112, 64);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Visible = false;
            btnCancel.Click += btnCancel_Click;
            //
            // FormLoading
            //
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(320, 108);
            ControlBox = false;
            Controls.Add(btnCancel);
            Controls.Add(lblMsg);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(3, 4, 3, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLoading";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "処理中";
            ResumeLayout(false);
        }
    }
}
