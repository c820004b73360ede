/*
 * Collects export conditions for a CsvBuf: a time range, a channel range within the buffer's
 * column count, an odd/even filter and a header flag. The constructor seeds the controls from the
 * buffer and builds the title from the log kind being viewed. OK validates the inputs and only
 * then fills the public properties and closes with OK, so callers read them after an OK result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DML2.Enums;
using DML2.Model;
using DML2.Util;

namespace DML2.Forms
{
    /// <summary>
    /// データのエクスポート条件（期間、チャンネル範囲、奇数・偶数、ヘッダ）
    /// </summary>
    public class FormDataExport : Form
    {
        /// <summary>
        /// Upper bound for both channel fields, taken from the buffer's column count.
        /// </summary>
        private readonly int cols;

        public DateTime StartTime { get; private set; }
        public DateTime LastTime { get; private set; }
        public int StartCh { get; private set; }
        public int LastCh { get; private set; }
        /// <summary>
        /// 0:全チャンネル 1:奇数のみ 2:偶数のみ（DataExporterの指定）
        /// </summary>
        public int SelectCh { get; private set; }
        public bool IsUseHader { get; private set; }

        /// <summary>
        /// tmItemはメール端末の電源電圧ログを表示中ならnull
        /// </summary>
        public FormDataExport(TmItem tmItem, CsvBuf csvBuf, ViewMode viewMode)
        {
            InitializeComponent();

            // 初期値はバッファ全体
            cols = csvBuf.Cols;
            // With an empty buffer the pickers keep their default value, the time they were
            // created.
            if (csvBuf.Count > 0)
            {
                dtpStart.Value = csvBuf.GetFirstLine().Timestamp;
                dtpLast.Value = csvBuf.GetLastLine().Timestamp;
            }
            txtStartCh.Text = "1";
            // A buffer with 8 columns gives start "1", last "8" and the hint "（1～8）".
            txtLastCh.Text = cols.ToString();
            lblChRange.Text = $"（1～{cols}）";

            if (tmItem == null)
            {
                Text += " - メール端末：電源電圧ログ";
            }
            else
            {
                // Batt and Backup get their own wording, and every other view mode is labelled as
                // raw observation data.
                var kind = (viewMode == ViewMode.Batt) ? "電源電圧ログ" : (viewMode == ViewMode.Backup) ? "バックアップ" : "観測生データ";
                Text += $" - ロガー：{new TmItemViewer(tmItem).NodeText}：{kind}";
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // An equal start and end are accepted. Only a start after the end is rejected.
            if (dtpStart.Value > dtpLast.Value)
            {
                Validater.ShowMsgBox(this, "開始日時が終了日時より後になっています。");
                return;
            }

            // 終了チャンネルは開始チャンネル以上
            var msg = Validater.CheckInt(txtStartCh, 1, cols);
            if (msg == "")
            {
                // The start channel is parsed only after it passed, and it becomes the last
                // channel's lower bound. With start 3 and 8 columns, the last channel must be 3 to
                // 8.
                msg = Validater.CheckInt(txtLastCh, int.Parse(txtStartCh.Text), cols);
            }
            if (msg != "")
            {
                Validater.ShowMsgBox(this, msg);
                return;
            }

            StartTime = dtpStart.Value;
            LastTime = dtpLast.Value;
            StartCh = int.Parse(txtStartCh.Text);
            LastCh = int.Parse(txtLastCh.Text);
            // Odd wins over even, and neither checked gives 0, matching the rdoAll default.
            SelectCh = rdoOdd.Checked ? 1 : rdoEven.Checked ? 2 : 0;
            IsUseHader = chkHeader.Checked;
            DialogResult = DialogResult.OK;
        }


        #region Init
        private IContainer components;
        private Label label1;
        private DateTimePicker dtpStart;
        private Label label2;
        private DateTimePicker dtpLast;
        private Label label3;
        private TextBox txtStartCh;
        private Label label4;
        private TextBox txtLastCh;
        private Label lblChRange;
        private RadioButton rdoAll;
        private RadioButton rdoOdd;
        private RadioButton rdoEven;
        private CheckBox chkHeader;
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
            label1 = new Label();
            dtpStart = new DateTimePicker();
            label2 = new Label();
            dtpLast = new DateTimePicker();
            label3 = new Label();
            txtStartCh = new TextBox();
            label4 = new Label();
            txtLastCh = new TextBox();
            lblChRange = new Label();
            rdoAll = new RadioButton();
            rdoOdd = new RadioButton();
            rdoEven = new RadioButton();
            chkHeader = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(8, 12);
            label1.Name = "label1";
            label1.Size = new Size(55, 15);
            label1.TabIndex = 0;
            label1.Text = "開始日時";
            //
            // dtpStart
            //
            dtpStart.CustomFormat = "yyyy/MM/dd HH:mm";
            dtpStart.Format = DateTimePickerFormat.Custom;
            dtpStart.Location = new Point(96, 8);
            dtpStart.Name = "dtpStart";
            dtpStart.Size = new Size(160, 23);
            dtpStart.TabIndex = 1;
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(8, 44);
            label2.Name = "label2";
            label2.Size = new Size(55, 15);
            label2.TabIndex = 2;
            label2.Text = "終了日時";
            //
            // dtpLast
            //
            dtpLast.CustomFormat = "yyyy/MM/dd HH:mm";
            dtpLast.Format = DateTimePickerFormat.Custom;
            dtpLast.Location = new Point(96, 40);
            dtpLast.Name = "dtpLast";
            dtpLast.Size = new Size(160, 23);
            dtpLast.TabIndex = 3;
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Location = new Point(8, 76);
            label3.Name = "label3";
            label3.Size = new Size(55, 15);
            label3.TabIndex = 4;
            label3.Text = "チャンネル";
            //
            // txtStartCh
            //
            txtStartCh.Location = new Point(96, 72);
            txtStartCh.Name = "txtStartCh";
            txtStartCh.Size = new Size(48, 23);
            txtStartCh.TabIndex = 5;
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new Point(148, 76);
            label4.Name = "label4";
            label4.Size = new Size(19, 15);
            label4.TabIndex = 6;
            label4.Text = "～";
            //
            // txtLastCh
            //
            txtLastCh.Location = new Point(172, 72);
            txtLastCh.Name = "txtLastCh";
            txtLastCh.Size = new Size(48, 23);
            txtLastCh.TabIndex = 7;
            //
            // lblChRange
            //
            lblChRange.AutoSize = true;
            lblChRange.Location = new Point(224, 76);
            lblChRange.Name = "lblChRange";
            lblChRange.Size = new Size(55, 15);
            lblChRange.TabIndex = 8;
            lblChRange.Text = "（1～1）";
            //
            // rdoAll
            //
            rdoAll.AutoSize = true;
            rdoAll.Checked = true;
            rdoAll.Location = new Point(96, 104);
            rdoAll.Name = "rdoAll";
            rdoAll.Size = new Size(97, 19);
            rdoAll.TabIndex = 9;
            rdoAll.TabStop = true;
            rdoAll.Text = "全チャンネル";
            rdoAll.UseVisualStyleBackColor = true;
            //
            // rdoOdd
            //
            rdoOdd.AutoSize = true;
            rdoOdd.Location = new Point(96, 128);
            rdoOdd.Name = "rdoOdd";
            rdoOdd.Size = new Size(133, 19);
            rdoOdd.TabIndex = 10;
            rdoOdd.Text = "奇数チャンネルのみ";
            rdoOdd.UseVisualStyleBackColor = true;
            //
            // rdoEven
            //
            rdoEven.AutoSize = true;
            rdoEven.Location = new Point(96, 152);
            rdoEven.Name = "rdoEven";
            rdoEven.Size = new Size(133, 19);
            rdoEven.TabIndex = 11;
            rdoEven.Text = "偶数チャンネルのみ";
            rdoEven.UseVisualStyleBackColor = true;
            //
            // chkHeader
            //
            chkHeader.AutoSize = true;
            chkHeader.Checked = true;
            chkHeader.CheckState = CheckState.Checked;
            chkHeader.Location = new Point(96, 184);
            chkHeader.Name = "chkHeader";
            chkHeader.Size = new Size(133, 19);
            chkHeader.TabIndex = 12;
            chkHeader.Text = "ヘッダ行を出力する";
            chkHeader.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            btnOK.Location = new Point(176, 216);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 13;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(276, 216);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 14;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // FormDataExport
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(380, 257);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(chkHeader);
            Controls.Add(rdoEven);
            Controls.Add(rdoOdd);
            Controls.Add(rdoAll);
            Controls.Add(lblChRange);
            Controls.Add(txtLastCh);
            Controls.Add(label4);
            Controls.Add(txtStartCh);
            Controls.Add(label3);
            Controls.Add(dtpLast);
            Controls.Add(label2);
            Controls.Add(dtpStart);
            Controls.Add(label1);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDataExport";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "データのエクスポート";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
