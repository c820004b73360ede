/*
 * Edits the settings in a Config through a modal dialog. The constructor copies the config into
 * the controls. The add and delete buttons edit the alert-mail recipient list, keeping each
 * MailRecipient on its list item. OK validates the numeric fields and, only if all pass, copies
 * the control values into the public properties and closes with DialogResult.OK. Cancel closes
 * without touching those properties, so a caller should read them only after an OK result.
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
    /// 環境設定
    /// </summary>
    public class FormConfig : Form
    {
        /// <summary>
        /// The combo box lists this dictionary's Values, and btnAdd_Click maps the selected index
        /// back through Keys.ElementAt. Both rely on Keys and Values enumerating in the same order.
        /// </summary>
        private readonly AddressTypeDictionary addressTypes = new AddressTypeDictionary();

        /// <summary>自動受信間隔（分）。AutoRecvTimerで剰余に使うので1以上</summary>
        public int AutoRecvInterval { get; private set; }
        /// <summary>自動受信基準時刻（分）</summary>
        public int AutoRecvBaseTime { get; private set; }
        public bool IsUseTaskTray { get; private set; }
        public bool IsMinimumBoot { get; private set; }
        public bool IsNotUseXBtn { get; private set; }
        /// <summary>電源電圧低下しきい値（0.1V単位）</summary>
        public int BattLimit { get; private set; }
        public bool IsUseAlertMail { get; private set; }
        public string ProjectName { get; private set; }
        public MailRecipient[] AlertMailRecipients { get; private set; }

        /// <summary>
        /// The config is only read here. Results go out through the properties, never back into the
        /// passed object.
        /// </summary>
        public FormConfig(Config config)
        {
            InitializeComponent();

            cmbAddressType.Items.AddRange(addressTypes.Values.ToArray());
            // Preselecting the first type keeps SelectedIndex at a real position for btnAdd_Click,
            // which indexes Keys with it.
            cmbAddressType.SelectedIndex = 0;

            txtAutoRecvInterval.Text = config.AutoRecvInterval.ToString();
            txtAutoRecvBaseTime.Text = config.AutoRecvBaseTime.ToString();
            chkIsUseTaskTray.Checked = config.IsUseTaskTray;
            chkIsMinimumBoot.Checked = config.IsMinimumBoot;
            chkIsNotUseXBtn.Checked = config.IsNotUseXBtn;
            txtBattLimit.Text = config.BattLimit.ToString();
            chkIsUseAlertMail.Checked = config.IsUseAlertMail;
            txtProjectName.Text = config.ProjectName;
            foreach (var rcpt in config.AlertMailRecipients)
            {
                AddRecipient(rcpt);
            }
        }

        /// <summary>
        /// The recipient object rides in Tag so btnOK_Click can rebuild the array straight from the
        /// list items. The first column shows the type text and the second shows the address.
        /// </summary>
        private void AddRecipient(MailRecipient rcpt)
        {
            cLViewRcpt.Items.Add(new ListViewItem(rcpt.AddressType.GetText()) { Tag = rcpt, SubItems = { rcpt.MailAddress } });
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string msg = Validater.CheckMailAddress(txtAddress);
            // A blank address replaces whatever CheckMailAddress returned, so empty input always
            // gets this message. Any non-empty message rejects the add and keeps the typed text.
            if (txtAddress.Text == "")
            {
                msg = "メールアドレスが入力されていません。";
            }
            if (msg != "")
            {
                Validater.ShowMsgBox(this, msg);
                return;
            }
            AddRecipient(new MailRecipient(addressTypes.Keys.ElementAt(cmbAddressType.SelectedIndex), txtAddress.Text));
            // The box is cleared only after a successful add, ready for the next address.
            txtAddress.Text = "";
        }

        private void btnDel_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem li in cLViewRcpt.SelectedItems)
            {
                cLViewRcpt.Items.Remove(li);
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first message, e.g. interval "0" fails its lower
        /// bound 1 and base time "60" fails its upper bound 59. An empty message means the field
        /// passed.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string msg = Validater.CheckInt(txtAutoRecvInterval, 1, 1440);
            if (msg == "") msg = Validater.CheckInt(txtAutoRecvBaseTime, 0, 59);
            if (msg == "") msg = Validater.CheckInt(txtBattLimit, 0, 999);
            if (msg != "")
            {
                Validater.ShowMsgBox(this, msg);
                return;
            }

            // These parses come after the checks above have accepted each text. Nothing is
            // assigned when a check fails, so the properties keep their previous values.
            AutoRecvInterval = int.Parse(txtAutoRecvInterval.Text);
            AutoRecvBaseTime = int.Parse(txtAutoRecvBaseTime.Text);
            IsUseTaskTray = chkIsUseTaskTray.Checked;
            IsMinimumBoot = chkIsMinimumBoot.Checked;
            IsNotUseXBtn = chkIsNotUseXBtn.Checked;
            BattLimit = int.Parse(txtBattLimit.Text);
            IsUseAlertMail = chkIsUseAlertMail.Checked;
            ProjectName = txtProjectName.Text;
            // Recipients come out in list order, including any left from the config and not
            // deleted.
            AlertMailRecipients = cLViewRcpt.Items.Cast<ListViewItem>().Select(x => (MailRecipient)x.Tag).ToArray();

            // btnOK has no DialogResult of its own, so only this assignment closes the form. A
            // failed check leaves the dialog open.
            DialogResult = DialogResult.OK;
        }

        #region Init
        private GroupBox grpRecv;
        private Label lblAutoRecvInterval;
        private TextBox txtAutoRecvInterval;
        private Label lblAutoRecvBaseTime;
        private TextBox txtAutoRecvBaseTime;
        private GroupBox grpWindow;
        private CheckBox chkIsUseTaskTray;
        private CheckBox chkIsMinimumBoot;
        private CheckBox chkIsNotUseXBtn;
        private Label lblBattLimit;
        private TextBox txtBattLimit;
        private GroupBox grpAlert;
        private CheckBox chkIsUseAlertMail;
        private Label lblProjectName;
        private TextBox txtProjectName;
        private ListView cLViewRcpt;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ComboBox cmbAddressType;
        private TextBox txtAddress;
        private Button btnAdd;
        private Button btnDel;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The label sits 3 pixels lower than the y given, offset from a control placed at the same
        /// y by SetControl.
        /// </summary>
        private static void SetLabel(Control parent, Label lbl, string text, int x, int y)
        {
            lbl.AutoSize = true;
            lbl.Location = new Point(x, y + 3);
            lbl.Text = text;
            parent.Controls.Add(lbl);
        }

        private static void SetCheckBox(Control parent, CheckBox chk, string text, int x, int y)
        {
            chk.AutoSize = true;
            chk.Location = new Point(x, y);
            chk.Text = text;
            parent.Controls.Add(chk);
        }

        /// <summary>
        /// Every control placed this way gets the same fixed height of 23, whatever its width.
        /// </summary>
        private static void SetControl(Control parent, Control ctl, int x, int y, int width)
        {
            ctl.Location = new Point(x, y);
            ctl.Size = new Size(width, 23);
            parent.Controls.Add(ctl);
        }

        /// <summary>
        /// Layout is built in code through the helpers above. Each group box's layout is suspended
        /// while its children are added and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            grpRecv = new GroupBox();
            lblAutoRecvInterval = new Label();
            txtAutoRecvInterval = new TextBox();
            lblAutoRecvBaseTime = new Label();
            txtAutoRecvBaseTime = new TextBox();
            grpWindow = new GroupBox();
            chkIsUseTaskTray = new CheckBox();
            chkIsMinimumBoot = new CheckBox();
            chkIsNotUseXBtn = new CheckBox();
            lblBattLimit = new Label();
            txtBattLimit = new TextBox();
            grpAlert = new GroupBox();
            chkIsUseAlertMail = new CheckBox();
            lblProjectName = new Label();
            txtProjectName = new TextBox();
            cLViewRcpt = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            cmbAddressType = new ComboBox();
            txtAddress = new TextBox();
            btnAdd = new Button();
            btnDel = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            grpRecv.SuspendLayout();
            grpWindow.SuspendLayout();
            grpAlert.SuspendLayout();
            SuspendLayout();
            // 
            // grpRecv
            // 
            grpRecv.Location = new Point(12, 8);
            grpRecv.Size = new Size(440, 84);
            grpRecv.Text = "自動受信";
            SetLabel(grpRecv, lblAutoRecvInterval, "受信間隔（分）", 12, 22);
            SetControl(grpRecv, txtAutoRecvInterval, 180, 22, 60);
            SetLabel(grpRecv, lblAutoRecvBaseTime, "基準時刻（毎時 0～59分）", 12, 52);
            SetControl(grpRecv, txtAutoRecvBaseTime, 180, 52, 60);
            // 
            // grpWindow
            // 
            grpWindow.Location = new Point(12, 98);
            grpWindow.Size = new Size(440, 134);
            grpWindow.Text = "動作";
            SetCheckBox(grpWindow, chkIsUseTaskTray, "最小化時にタスクトレイに格納する", 12, 22);
            SetCheckBox(grpWindow, chkIsMinimumBoot, "起動時に最小化する", 12, 46);
            SetCheckBox(grpWindow, chkIsNotUseXBtn, "閉じるボタン（×）を使用しない", 12, 70);
            SetLabel(grpWindow, lblBattLimit, "電源電圧低下しきい値（0.1V単位）", 12, 98);
            SetControl(grpWindow, txtBattLimit, 260, 98, 60);
            // 
            // grpAlert
            // 
            grpAlert.Location = new Point(12, 238);
            grpAlert.Size = new Size(440, 270);
            grpAlert.Text = "通報メール";
            SetCheckBox(grpAlert, chkIsUseAlertMail, "通報メールを送信する", 12, 22);
            SetLabel(grpAlert, lblProjectName, "プロジェクト名", 12, 50);
            SetControl(grpAlert, txtProjectName, 120, 50, 308);
            cLViewRcpt.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            cLViewRcpt.FullRowSelect = true;
            cLViewRcpt.HideSelection = false;
            cLViewRcpt.View = View.Details;
            cLViewRcpt.Location = new Point(12, 82);
            cLViewRcpt.Size = new Size(416, 140);
            grpAlert.Controls.Add(cLViewRcpt);
            columnHeader1.Text = "種別";
            columnHeader1.Width = 60;
            columnHeader2.Text = "メールアドレス";
            columnHeader2.Width = 330;
            cmbAddressType.DropDownStyle = ComboBoxStyle.DropDownList;
            SetControl(grpAlert, cmbAddressType, 12, 232, 64);
            SetControl(grpAlert, txtAddress, 82, 232, 200);
            btnAdd.Location = new Point(288, 230);
            btnAdd.Size = new Size(68, 28);
            btnAdd.Text = "追加(&A)";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnAdd_Click;
            grpAlert.Controls.Add(btnAdd);
            btnDel.Location = new Point(360, 230);
            btnDel.Size = new Size(68, 28);
            btnDel.Text = "削除(&D)";
            btnDel.UseVisualStyleBackColor = true;
            btnDel.Click += btnDel_Click;
            grpAlert.Controls.Add(btnDel);
            // 
            // btnOK
            // 
            btnOK.Location = new Point(256, 518);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(356, 518);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormConfig
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(464, 560);
            Controls.Add(grpRecv);
            Controls.Add(grpWindow);
            Controls.Add(grpAlert);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormConfig";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "環境設定";
            grpRecv.ResumeLayout(false);
            grpRecv.PerformLayout();
            grpWindow.ResumeLayout(false);
            grpWindow.PerformLayout();
            grpAlert.ResumeLayout(false);
            grpAlert.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
