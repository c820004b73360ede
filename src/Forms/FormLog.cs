/*
 * Shows the entries of a LogList, with the selected entry's detail below, and keeps the list in
 * step with later additions, removals and clearing of the new flag. The LogList events may arrive
 * on other threads, so each handler re-posts itself to the UI thread with BeginInvoke, which
 * depends on the handle created in the constructor. New entries are drawn bold until the flag is
 * cleared. A close by the user only hides the window, so the same instance can be shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DML2.Enums;
using DML2.Model;

namespace DML2.Forms
{
    /// <summary>
    /// 履歴の表示（モードレス。閉じても破棄せず隠すだけ）
    /// </summary>
    public class FormLog : Form
    {
        private ListView cLView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private TextBox txtDetail;
        private Font boldFont;

        public FormLog(ImageList imgList)
        {
            InitializeComponent();
            cLView.SmallImageList = imgList;
            // A bold copy of the list font used for new entries; this form owns it and disposes it
            // in Dispose.
            boldFont = new Font(cLView.Font, FontStyle.Bold);
            // 受信スレッドからのイベントをInvokeできるよう、UIスレッドでハンドルを作っておく
            CreateHandle();
        }

        /// <summary>
        /// 表示する履歴リストを設定し、その変更に追従する
        /// </summary>
        public void Attach(LogList logList)
        {
            // Existing entries are added in one batch first, and the change handlers are attached
            // only afterwards.
            cLView.BeginUpdate();
            foreach (Log log in logList.GetEnum())
            {
                cLView.Items.Add(CreateListViewItem(log));
            }
            cLView.EndUpdate();
            logList.LogAdded += LogList_LogAdded;
            logList.LogRemoved += LogList_LogRemoved;
            logList.NewFlagCleared += LogList_NewFlagCleared;
        }

        private void LogList_LogAdded(object sender, LogList.LogListEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((EventHandler<LogList.LogListEventArgs>)LogList_LogAdded, sender, e);
                return;
            }
            // EnsureVisible scrolls the list so the newest row can be seen.
            cLView.Items.Add(CreateListViewItem(e.Log)).EnsureVisible();
        }

        private void LogList_LogRemoved(object sender, LogList.LogListEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((EventHandler<LogList.LogListEventArgs>)LogList_LogRemoved, sender, e);
                return;
            }
            foreach (ListViewItem li in cLView.Items)
            {
                // Rows are matched by reference to the Log in Tag, and only the first match is
                // removed.
                if (li.Tag == e.Log)
                {
                    cLView.Items.Remove(li);
                    break;
                }
            }
        }

        private void LogList_NewFlagCleared(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((EventHandler)LogList_NewFlagCleared, sender, e);
                return;
            }
            foreach (ListViewItem li in cLView.Items)
            {
                // Every row goes back to the regular list font, including rows that were never
                // bold.
                li.Font = cLView.Font;
            }
        }

        private void cLView_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtDetail.Text = (cLView.SelectedItems.Count > 0) ? ((Log)cLView.SelectedItems[0].Tag).Detail : "";
        }

        private void FormLog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 同じインスタンスを再表示するため、ユーザーが閉じた場合は隠すだけ
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Any other close reason lets the form close normally.
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// 新しい履歴は太字で表示する
        /// </summary>
        private ListViewItem CreateListViewItem(Log log)
        {
            // Error-level entries get the LOG02 image and every other level gets LOG01; the keys
            // are looked up in the ImageList passed to the constructor.
            var li = new ListViewItem()
            {
                Text = log.Timestamp.ToString("yyyy/MM/dd HH:mm:ss"),
                ImageKey = (log.LogLevel == LogLevel.Error) ? "LOG02" : "LOG01",
                Tag = log,
                SubItems = { log.LogType.GetText(), log.Text }
            };
            if (log.IsNew)
            {
                li.Font = boldFont;
            }
            return li;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                boldFont.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            cLView = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            txtDetail = new TextBox();
            SuspendLayout();
            //
            // cLView
            //
            cLView.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3 });
            cLView.Dock = DockStyle.Fill;
            cLView.FullRowSelect = true;
            cLView.HideSelection = false;
            cLView.MultiSelect = false;
            cLView.Name = "cLView";
            cLView.TabIndex = 0;
            cLView.UseCompatibleStateImageBehavior = false;
            cLView.View = View.Details;
            cLView.SelectedIndexChanged += cLView_SelectedIndexChanged;
            //
            // columnHeader1
            //
            columnHeader1.Text = "日時";
            columnHeader1.Width = 160;
            //
            // columnHeader2
            //
            columnHeader2.Text = "種別";
            columnHeader2.Width = 140;
            //
            // columnHeader3
            //
            columnHeader3.Text = "内容";
            columnHeader3.Width = 400;
            //
            // txtDetail
            //
            txtDetail.Dock = DockStyle.Bottom;
            txtDetail.Multiline = true;
            txtDetail.Name = "txtDetail";
            txtDetail.ReadOnly = true;
            txtDetail.ScrollBars = ScrollBars.Vertical;
            txtDetail.Size = new Size(720, 100);
            txtDetail.TabIndex = 1;
            //
            // FormLog
            //
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(720, 400);
            Controls.Add(cLView);
            Controls.Add(txtDetail);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            MinimizeBox = false;
            Name = "FormLog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "履歴";
            FormClosing += FormLog_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
