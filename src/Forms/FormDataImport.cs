/*
 * Lets the user pick a CSV file and previews it before import. Every change to the file name
 * re-reads the file with the buffer's value creator, stores the lines in CsvLineArray and shows a
 * one-line summary. OK accepts only when a name is set and the last read produced lines, so
 * CsvLineArray always matches the current name when the dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DML2.IO.CsvBufIO;
using DML2.Model;
using DML2.Util;

namespace DML2.Forms
{
    /// <summary>
    /// CSVファイルのインポート（ファイルの選択と内容の確認）
    /// </summary>
    public class FormDataImport : Form
    {
        /// <summary>
        /// The buffer is used only for its ValueCreater, so the read values take the target
        /// buffer's form.
        /// </summary>
        private readonly CsvBuf csvBuf;

        /// <summary>
        /// 読み込んだ行（値はインポート先バッファの生成関数で作る）
        /// </summary>
        public CsvLine[] CsvLineArray { get; private set; } = new CsvLine[0];

        public FormDataImport(CsvBuf csvBuf)
        {
            InitializeComponent();

            this.csvBuf = csvBuf;
        }

        /// <summary>
        /// ファイル名が変わるたびに読み直し、内容を表示する
        /// </summary>
        private void txtFileName_TextChanged(object sender, EventArgs e)
        {
            // The file is re-read on every text change, including each keystroke typed into the
            // box, not only after browsing.
            var reader = new FileReader(txtFileName.Text, csvBuf.ValueCreater);
            reader.Read();
            CsvLineArray = reader.ReadedItems;

            if (CsvLineArray.Length == 0)
            {
                // A blank name shows nothing. A named file that yields no lines shows the no-data
                // message.
                txtDetail.Text = (txtFileName.Text == "") ? "" : "データがありません";
                return;
            }

            // Min and Max are used instead of first and last lines, so an unordered file still
            // shows its true span. The CH figure is the widest line's column count.
            txtDetail.Text =
                string.Format("{0} ～ {1} / {2}行 / {3}CH",
                    CsvLineArray.Min(x => x.Timestamp).ToString("yyyy/MM/dd HH:mm"),
                    CsvLineArray.Max(x => x.Timestamp).ToString("yyyy/MM/dd HH:mm"),
                    CsvLineArray.Length,
                    CsvLineArray.Max(x => x.Cols));
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "CSVテキストファイル (*.csv)|*.csv";

                // Any result other than Cancel takes the chosen file. The name change itself
                // triggers the read.
                if (dlg.ShowDialog(this) != DialogResult.Cancel)
                {
                    txtFileName.Text = dlg.FileName;
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtFileName.Text == "")
            {
                Validater.ShowMsgBox(this, "ファイルが選択されていません。");
                return;
            }

            // This tests the result of the read for the current name, so a typo that matches no
            // file is refused here.
            if (CsvLineArray.Length == 0)
            {
                Validater.ShowMsgBox(this, "選択したファイルに読み込めるデータがありません。");
                return;
            }

            DialogResult = DialogResult.OK;
        }


        #region Init
        private IContainer components;
        private Label label1;
        private TextBox txtFileName;
        private Button btnBrowse;
        private Label label2;
        private TextBox txtDetail;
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
            txtFileName = new TextBox();
            btnBrowse = new Button();
            label2 = new Label();
            txtDetail = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(8, 12);
            label1.Name = "label1";
            label1.Size = new Size(79, 15);
            label1.TabIndex = 0;
            label1.Text = "CSVファイル";
            //
            // txtFileName
            //
            txtFileName.Location = new Point(96, 8);
            txtFileName.Name = "txtFileName";
            txtFileName.Size = new Size(368, 23);
            txtFileName.TabIndex = 1;
            txtFileName.TextChanged += txtFileName_TextChanged;
            //
            // btnBrowse
            //
            btnBrowse.Location = new Point(472, 6);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(96, 27);
            btnBrowse.TabIndex = 2;
            btnBrowse.Text = "参照(&R)...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(8, 48);
            label2.Name = "label2";
            label2.Size = new Size(31, 15);
            label2.TabIndex = 3;
            label2.Text = "内容";
            //
            // txtDetail
            //
            txtDetail.Location = new Point(96, 44);
            txtDetail.Name = "txtDetail";
            txtDetail.ReadOnly = true;
            txtDetail.Size = new Size(472, 23);
            txtDetail.TabIndex = 4;
            txtDetail.TabStop = false;
            //
            // btnOK
            //
            btnOK.Location = new Point(372, 80);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 5;
            btnOK.Text = "読込(&O)";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            //
            // btnCancel
            //
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(472, 80);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // FormDataImport
            //
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(576, 121);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtDetail);
            Controls.Add(label2);
            Controls.Add(btnBrowse);
            Controls.Add(txtFileName);
            Controls.Add(label1);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDataImport";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "データのインポート";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
