/*
 * Edits one mail account's SMTP sending and POP receiving settings in a fixed dialog. The
 * constructor copies a MailAccount into the controls, and UpdateControlEnabled keeps the dependent
 * inputs in step with the three check boxes, both at load and on each CheckedChanged. btnOK_Click
 * validates the inputs and stops at the first error. It then copies every control into the
 * read-only properties and sets DialogResult to OK, so a caller should read the properties only
 * after an OK result. Both SSL combo boxes are filled from sslTypes.Values and read back through
 * sslTypes.Keys at the same position.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DML2.Enums;
using DML2.Model;
using DML2.Util;

namespace DML2.Forms
{
    /// <summary>
    /// メールアカウント設定（SMTP・POP）
    /// </summary>
    public class FormMailAccount : Form
    {
        /// <summary>
        /// The SSL combos rely on Keys and Values listing in the same order: items come from
        /// Values, and a selected index is turned back into an SslType through Keys.
        /// </summary>
        private readonly SslTypeDictionary sslTypes = new SslTypeDictionary();
        /// <summary>保持期間は入力欄が無効のとき変更しない</summary>
        private readonly int orgRetentionPeriod;

        /// <summary>
        /// These are set only in btnOK_Click after validation passes; until then they hold their
        /// type defaults.
        /// </summary>
        public string FromAddress { get; private set; }
        public string SmtpServer { get; private set; }
        public int SmtpPort { get; private set; }
        public SslType SmtpSsl { get; private set; }
        public bool SmtpIsUseAuth { get; private set; }
        public bool SmtpIsUsePop { get; private set; }
        public string SmtpUser { get; private set; }
        public string SmtpPass { get; private set; }
        public string PopServer { get; private set; }
        public int PopPort { get; private set; }
        public SslType PopSsl { get; private set; }
        public string PopUser { get; private set; }
        public string PopPass { get; private set; }
        public bool PopIsRetain { get; private set; }
        public int PopRetentionPeriod { get; private set; }

        public FormMailAccount(MailAccount account)
        {
            InitializeComponent();

            // Both combos get the same item list, so one index means the same SslType in either
            // combo.
            cmbSmtpSsl.Items.AddRange(sslTypes.Values.ToArray());
            cmbPopSsl.Items.AddRange(sslTypes.Values.ToArray());

            txtFromAddress.Text = account.Smtp.FromAddress;
            txtSmtpServer.Text = account.Smtp.ServerName;
            txtSmtpPort.Text = account.Smtp.Port.ToString();
            // The index of the account's SslType in Keys selects the matching display value. For
            // example, the second key selects item 1.
            cmbSmtpSsl.SelectedIndex = sslTypes.Keys.ToList().IndexOf(account.Smtp.Ssl);
            chkSmtpIsUseAuth.Checked = account.Smtp.IsUseAuth;
            chkSmtpIsUsePop.Checked = account.Smtp.IsUsePop;
            txtSmtpUser.Text = account.Smtp.User;
            txtSmtpPass.Text = account.Smtp.Pass;
            txtPopServer.Text = account.Pop.ServerName;
            txtPopPort.Text = account.Pop.Port.ToString();
            cmbPopSsl.SelectedIndex = sslTypes.Keys.ToList().IndexOf(account.Pop.Ssl);
            txtPopUser.Text = account.Pop.User;
            txtPopPass.Text = account.Pop.Pass;
            chkPopIsRetain.Checked = account.Pop.IsRetain;
            txtPopRetentionPeriod.Text = account.Pop.RetentionPeriod.ToString();
            orgRetentionPeriod = account.Pop.RetentionPeriod;

            // Setting Checked above raises CheckedChanged only when the value changes, so this
            // call sets the enabled state even when no check box changed.
            UpdateControlEnabled();
        }

        /// <summary>
        /// SMTPのユーザー名・パスワードはSMTP認証を使い、POPアカウントを使わないときだけ、
        /// 保持期間はサーバーに残すときだけ入力できる（Smtp.SmtpAuthenticate参照）
        /// </summary>
        private void UpdateControlEnabled()
        {
            // If SMTP auth is off, the use-POP box is greyed out but keeps its checked state. With
            // auth on and use-POP on, user and password are disabled; with auth off, all three are
            // disabled.
            chkSmtpIsUsePop.Enabled = chkSmtpIsUseAuth.Checked;
            txtSmtpUser.Enabled = txtSmtpPass.Enabled = chkSmtpIsUseAuth.Checked && !chkSmtpIsUsePop.Checked;
            txtPopRetentionPeriod.Enabled = chkPopIsRetain.Checked;
        }

        /// <summary>
        /// All three check boxes share this handler.
        /// </summary>
        private void chk_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControlEnabled();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Each later check runs only while msg is still empty, so at most one message is
            // shown. Ports must be 1 to 65535. The retention period (1 to 365 days) is checked
            // only when retain is on.
            string msg = Validater.CheckMailAddress(txtFromAddress);
            if (msg == "") msg = Validater.CheckInt(txtSmtpPort, 1, 65535);
            if (msg == "") msg = Validater.CheckInt(txtPopPort, 1, 65535);
            if (msg == "" && chkPopIsRetain.Checked) msg = Validater.CheckInt(txtPopRetentionPeriod, 1, 365);
            if (msg != "")
            {
                // Returning without setting DialogResult leaves the dialog open and the properties
                // unchanged.
                Validater.ShowMsgBox(this, msg);
                return;
            }

            FromAddress = txtFromAddress.Text;
            SmtpServer = txtSmtpServer.Text;
            // int.Parse relies on the CheckInt passes above. The retention text is parsed under
            // the same condition that checked it.
            SmtpPort = int.Parse(txtSmtpPort.Text);
            SmtpSsl = sslTypes.Keys.ElementAt(cmbSmtpSsl.SelectedIndex);
            SmtpIsUseAuth = chkSmtpIsUseAuth.Checked;
            SmtpIsUsePop = chkSmtpIsUsePop.Checked;
            // The user and password texts are stored even when their boxes are disabled.
            SmtpUser = txtSmtpUser.Text;
            SmtpPass = txtSmtpPass.Text;
            PopServer = txtPopServer.Text;
            PopPort = int.Parse(txtPopPort.Text);
            PopSsl = sslTypes.Keys.ElementAt(cmbPopSsl.SelectedIndex);
            PopUser = txtPopUser.Text;
            PopPass = txtPopPass.Text;
            PopIsRetain = chkPopIsRetain.Checked;
            PopRetentionPeriod = PopIsRetain ? int.Parse(txtPopRetentionPeriod.Text) : orgRetentionPeriod;

            DialogResult = DialogResult.OK;
        }

        #region Init
        private GroupBox grpSmtp;
        private Label lblFromAddress;
        private TextBox txtFromAddress;
        private Label lblSmtpServer;
        private TextBox txtSmtpServer;
        private Label lblSmtpPort;
        private TextBox txtSmtpPort;
        private Label lblSmtpSsl;
        private ComboBox cmbSmtpSsl;
        private CheckBox chkSmtpIsUseAuth;
        private CheckBox chkSmtpIsUsePop;
        private Label lblSmtpUser;
        private TextBox txtSmtpUser;
        private Label lblSmtpPass;
        private TextBox txtSmtpPass;
        private GroupBox grpPop;
        private Label lblPopServer;
        private TextBox txtPopServer;
        private Label lblPopPort;
        private TextBox txtPopPort;
        private Label lblPopSsl;
        private ComboBox cmbPopSsl;
        private Label lblPopUser;
        private TextBox txtPopUser;
        private Label lblPopPass;
        private TextBox txtPopPass;
        private CheckBox chkPopIsRetain;
        private TextBox txtPopRetentionPeriod;
        private Label lblPopRetentionPeriod;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>ラベルと入力欄を1行分配置する</summary>
        private static void AddRow(GroupBox grp, Label lbl, string text, Control ctl, int y, int width)
        {
            lbl.AutoSize = true;
            lbl.Location = new Point(12, y + 3);
            lbl.Text = text;
            ctl.Location = new Point(140, y);
            ctl.Size = new Size(width, 23);
            grp.Controls.Add(lbl);
            grp.Controls.Add(ctl);
        }

        /// <summary>
        /// Rows are placed by hand, 30 pixels apart. btnCancel carries DialogResult.Cancel and
        /// needs no handler, while Enter runs btnOK_Click through AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            grpSmtp = new GroupBox();
            lblFromAddress = new Label();
            txtFromAddress = new TextBox();
            lblSmtpServer = new Label();
            txtSmtpServer = new TextBox();
            lblSmtpPort = new Label();
            txtSmtpPort = new TextBox();
            lblSmtpSsl = new Label();
            cmbSmtpSsl = new ComboBox();
            chkSmtpIsUseAuth = new CheckBox();
            chkSmtpIsUsePop = new CheckBox();
            lblSmtpUser = new Label();
            txtSmtpUser = new TextBox();
            lblSmtpPass = new Label();
            txtSmtpPass = new TextBox();
            grpPop = new GroupBox();
            lblPopServer = new Label();
            txtPopServer = new TextBox();
            lblPopPort = new Label();
            txtPopPort = new TextBox();
            lblPopSsl = new Label();
            cmbPopSsl = new ComboBox();
            lblPopUser = new Label();
            txtPopUser = new TextBox();
            lblPopPass = new Label();
            txtPopPass = new TextBox();
            chkPopIsRetain = new CheckBox();
            txtPopRetentionPeriod = new TextBox();
            lblPopRetentionPeriod = new Label();
            btnOK = new Button();
            btnCancel = new Button();
            grpSmtp.SuspendLayout();
            grpPop.SuspendLayout();
            SuspendLayout();
            // 
            // grpSmtp
            // 
            grpSmtp.Location = new Point(12, 8);
            grpSmtp.Size = new Size(400, 260);
            grpSmtp.Text = "送信（SMTP）";
            AddRow(grpSmtp, lblFromAddress, "送信元アドレス", txtFromAddress, 24, 244);
            AddRow(grpSmtp, lblSmtpServer, "SMTPサーバー", txtSmtpServer, 54, 244);
            AddRow(grpSmtp, lblSmtpPort, "ポート番号", txtSmtpPort, 84, 80);
            AddRow(grpSmtp, lblSmtpSsl, "SSL/TLS", cmbSmtpSsl, 114, 120);
            cmbSmtpSsl.DropDownStyle = ComboBoxStyle.DropDownList;
            chkSmtpIsUseAuth.AutoSize = true;
            chkSmtpIsUseAuth.Location = new Point(16, 148);
            chkSmtpIsUseAuth.Text = "SMTP認証を使用する";
            chkSmtpIsUseAuth.CheckedChanged += chk_CheckedChanged;
            grpSmtp.Controls.Add(chkSmtpIsUseAuth);
            chkSmtpIsUsePop.AutoSize = true;
            chkSmtpIsUsePop.Location = new Point(36, 172);
            chkSmtpIsUsePop.Text = "受信（POP）のアカウントを使用する";
            chkSmtpIsUsePop.CheckedChanged += chk_CheckedChanged;
            grpSmtp.Controls.Add(chkSmtpIsUsePop);
            AddRow(grpSmtp, lblSmtpUser, "ユーザー名", txtSmtpUser, 198, 244);
            AddRow(grpSmtp, lblSmtpPass, "パスワード", txtSmtpPass, 228, 244);
            txtSmtpPass.UseSystemPasswordChar = true;
            // 
            // grpPop
            // 
            grpPop.Location = new Point(12, 276);
            grpPop.Size = new Size(400, 200);
            grpPop.Text = "受信（POP）";
            AddRow(grpPop, lblPopServer, "POPサーバー", txtPopServer, 24, 244);
            AddRow(grpPop, lblPopPort, "ポート番号", txtPopPort, 54, 80);
            AddRow(grpPop, lblPopSsl, "SSL/TLS", cmbPopSsl, 84, 120);
            cmbPopSsl.DropDownStyle = ComboBoxStyle.DropDownList;
            AddRow(grpPop, lblPopUser, "ユーザー名", txtPopUser, 114, 244);
            AddRow(grpPop, lblPopPass, "パスワード", txtPopPass, 144, 244);
            txtPopPass.UseSystemPasswordChar = true;
            chkPopIsRetain.AutoSize = true;
            chkPopIsRetain.Location = new Point(16, 174);
            chkPopIsRetain.Text = "サーバーにメールを残す";
            chkPopIsRetain.CheckedChanged += chk_CheckedChanged;
            grpPop.Controls.Add(chkPopIsRetain);
            txtPopRetentionPeriod.Location = new Point(200, 172);
            txtPopRetentionPeriod.Size = new Size(50, 23);
            grpPop.Controls.Add(txtPopRetentionPeriod);
            lblPopRetentionPeriod.AutoSize = true;
            lblPopRetentionPeriod.Location = new Point(256, 175);
            lblPopRetentionPeriod.Text = "日間";
            grpPop.Controls.Add(lblPopRetentionPeriod);
            // 
            // btnOK
            // 
            btnOK.Location = new Point(216, 486);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(316, 486);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormMailAccount
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(424, 528);
            Controls.Add(grpSmtp);
            Controls.Add(grpPop);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormMailAccount";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "メールアカウント設定";
            grpSmtp.ResumeLayout(false);
            grpSmtp.PerformLayout();
            grpPop.ResumeLayout(false);
            grpPop.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
