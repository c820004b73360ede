/*
 * Shows a dialog that lists a DmItem's details as read-only rows, formatted through DmItemViewer,
 * and lets the user edit the item's name; ItemName hands the edited name back to the caller only
 * when OK is pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DML2.Model;

namespace DML2.Forms
{
    /// <summary>
    /// メール端末のプロパティ（詳細の表示と名前の変更）
    /// </summary>
    public class FormDmItemProperty : Form
    {
        /// <summary>
        /// 入力された名前（OKで確定）
        /// </summary>
        public string ItemName { get; private set; }

        public FormDmItemProperty(DmItem dmItem)
        {
            InitializeComponent();

            // Every displayed string, including the starting name, comes from the viewer and not
            // from the raw item.
            var viewer = new DmItemViewer(dmItem);

            AddDetail("製造番号", viewer.SerialNum);
            AddDetail("メールアドレス", viewer.MailAddress);
            AddDetail("機器名", viewer.DeviceName);
            AddDetail("周期", viewer.Interval);
            AddDetail("基準時刻", viewer.BaseHour);
            AddDetail("電源電圧", viewer.BattValue);
            AddDetail("最終更新", viewer.LastUpdate);

            txtName.Text = viewer.Name;
        }

        private void AddDetail(string name, string value)
        {
            // Adds a row with the label in the first column and the value in the second; a null
            // value becomes an empty cell.
            cLViewDetail.Items.Add(name).SubItems.Add(value ?? "");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // ItemName is set before DialogResult so the caller can read it after the dialog
            // closes; cancelling leaves it null.
            ItemName = txtName.Text;
            DialogResult = DialogResult.OK;
        }


        #region Init
        private IContainer components;
        private ListView cLViewDetail;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Label label1;
        private TextBox txtName;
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
            cLViewDetail = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            label1 = new Label();
            txtName = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            //
            // cLViewDetail
            //
            cLViewDetail.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            cLViewDetail.FullRowSelect = true;
            cLViewDetail.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            cLViewDetail.Location = new Point(8, 8);
            cLViewDetail.MultiSelect = false;
            cLViewDetail.Name = "cLViewDetail";
            cLViewDetail.Size = new Size(368, 168);
            cLViewDetail.TabIndex = 0;
            cLViewDetail.TabStop = false;
            cLViewDetail.UseCompatibleStateImageBehavior = false;
            cLViewDetail.View = View.Details;
            //
            // columnHeader1
            //
            columnHeader1.Text = "項目";
            columnHeader1.Width = 110;
            //
            // columnHeader2
            //
            columnHeader2.Text = "内容";
            columnHeader2.Width = 230;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(8, 188);
            label1.Name = "label1";
            label1.Size = new Size(31, 15);
            label1.TabIndex = 1;
            label1.Text = "名前";
            //
            // txtName
            //
            txtName.Location = new Point(64, 184);
            txtName.Name = "txtName";
            txtName.Size = new Size(312, 23);
            txtName.TabIndex = 2;
            //
            // btnOK
            //
            btnOK.Location = new Point(180, 220);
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
            btnCancel.Location = new Point(280, 220);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // FormDmItemProperty
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(384, 261);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtName);
            Controls.Add(label1);
            Controls.Add(cLViewDetail);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDmItemProperty";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "メール端末のプロパティ";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
