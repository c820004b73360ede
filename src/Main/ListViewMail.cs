/*
 * Lists the MailItems of one MailBuf, one row per mail with subject, sender and send time, kept in
 * send-time order by SendTimeSorter. Init sets the image list and the sorter that Sort uses.
 * Attach loads every mail, subscribes to the buffer's add, remove and modify events and selects
 * the newest row, and those handlers then update rows on the list's thread until Detach. Each
 * row's Tag holds its MailItem; that link is how rows are found for a mail and how selection and
 * clicks are reported through ItemSelect and ItemClick.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DML2.Model;

namespace DML2.Main
{
    public class ListViewMail : ListView
    {
        /// <summary>
        /// The buffer currently shown; Attach sets it and Detach clears it.
        /// </summary>
        MailBuf model;


        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing any mouse button over a row raises ItemClick with the mail and the pointer
            // position in control coordinates. A release over empty space raises nothing.
            ListViewItem li = this.GetItemAt(e.X, e.Y);
            if (li != null)
            {
                MailItem mailItem = this.GetMailItem(li);
                if (mailItem != null)
                {
                    this.OnItemClick(mailItem, e.X, e.Y, e.Button);
                }
            }
            base.OnMouseUp(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Only the first selected row is reported. A change that leaves nothing selected
            // raises no ItemSelect.
            if (this.SelectedItems.Count > 0)
            {
                OnItemSelect(this.GetMailItem(this.SelectedItems[0]));
            }
            base.OnSelectedIndexChanged(e);
        }

        //  MailBuf の更新通知ハンドラ群

        private void MailBuf_ItemAdded(object sender, MailBuf.MailItemEventArgs e)
        {
            Action act = () =>
            {
                // The new row is sorted into place by send time straight away.
                this.Items.Add(this.CreateListViewItem(e.MailItem));
                this.Sort();
            };

            // Mail events can arrive on any thread. Invoke applies the change on the list's thread
            // and waits for it.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else
            {
                act();
            }
        }

        private void MailBuf_ItemRemoved(object sender, MailBuf.ItemRemovedEventArgs e)
        {
            Action act = () =>
            {
                for (int i = 0; i < e.MailItemList.Length; i++)
                {
                    ListViewItem li = this.GetListViewItem(e.MailItemList[i]);
                    // A mail not shown here is passed over; the later mails of the batch are still
                    // removed.
                    if (li == null) continue;
                    this.Items.Remove(li);
                }
            };

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else
            {
                act();
            }
        }

        private void MailBuf_ItemModified(object sender, MailBuf.MailItemEventArgs e)
        {
            Action act = () =>
            {
                // Refreshes the row's texts in place; a mail with no row is ignored.
                ListViewItem li = this.GetListViewItem(e.MailItem);
                if (li == null) return;
                this.UpdateListViewItem(li);
            };

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else
            {
                act();
            }
        }

        // イベント通知用クラス
        public class ItemSelectEventArgs : EventArgs
        {
            public ItemSelectEventArgs(MailItem mailItem)
            {
                this.MailItem = mailItem;
            }
            public MailItem MailItem
            {
                get;
            }
        }

        public event EventHandler<ItemSelectEventArgs> ItemSelect;

        private void OnItemSelect(MailItem mailItem)
        {
            if (this.ItemSelect != null)
            {
                this.ItemSelect(this, new ItemSelectEventArgs(mailItem));
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(MailItem mailItem, int x, int y, MouseButtons b)
            {
                this.MailItem = mailItem;
                this.X = x;
                this.Y = y;
                this.Button = b;
            }
            public MailItem MailItem
            {
                get;
            }
            public int X
            {
                get;
            }
            public int Y
            {
                get;
            }
            public MouseButtons Button
            {
                get;
            }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        private void OnItemClick(MailItem mailItem, int x, int y, MouseButtons b)
        {
            if (this.ItemClick != null)
            {
                this.ItemClick(this, new ItemClickEventArgs(mailItem, x, y, b));
            }
        }

        // コンバート系メソッド

        private ListViewItem CreateListViewItem(MailItem mailItem)
        {
            ListViewItem li = new ListViewItem();
            // A new ListViewItem already holds one subitem for its own text, so adding one per
            // column gives Columns.Count + 1 subitems. UpdateListViewItem writes subitems 1 and 2,
            // which needs at least two columns.
            foreach (ColumnHeader e in this.Columns)
            {
                li.SubItems.Add("");
            }

            li.Tag = mailItem;
            // Shows the image stored under key MAIL in the image list passed to Init.
            li.ImageKey = "MAIL";

            this.UpdateListViewItem(li);

            return li;
        }

        private void UpdateListViewItem(ListViewItem li)
        {
            // The display strings are derived from the mail afresh on every update, so a modified
            // mail shows its current values.
            MailItemViewer viewer = new MailItemViewer((MailItem)li.Tag);

            li.Text = viewer.Subject;
            li.SubItems[1].Text = viewer.From;
            li.SubItems[2].Text = viewer.SendTime;
        }

        private ListViewItem GetListViewItem(MailItem mailItem)
        {
            // A linear scan over all rows; returns null if no row holds this mail.
            return this.Items.Cast<ListViewItem>().FirstOrDefault(x => (x.Tag as MailItem) == mailItem);
        }

        private MailItem GetMailItem(ListViewItem li)
        {
            return li.Tag as MailItem;
        }

        // ソーター
        private class SendTimeSorter : System.Collections.IComparer
        {
            public int Compare(Object x, Object y)
            {
                MailItem xItem = (MailItem)((ListViewItem)x).Tag;
                MailItem yItem = (MailItem)((ListViewItem)y).Tag;

                // Sorts ascending by send time, so the newest mail ends up as the last row.
                return xItem.SendTime.CompareTo(yItem.SendTime);
            }
        }
    
        //***************************************************
        //  外部からのアクセス
        //***************************************************

        public void Init(ImageList imageList)
        {
            this.SmallImageList = imageList;
            // Every later Sort call in this class orders rows with this comparer.
            this.ListViewItemSorter = new SendTimeSorter();
        }

        public void Attach(MailBuf model)
        {
            this.model = model;

            model.ItemAdded += new EventHandler<MailBuf.MailItemEventArgs>(this.MailBuf_ItemAdded);
            model.ItemRemoved += new EventHandler<MailBuf.ItemRemovedEventArgs>(this.MailBuf_ItemRemoved);
            model.ItemModified += new EventHandler<MailBuf.MailItemEventArgs>(this.MailBuf_ItemModified);

            // Rows are added between BeginUpdate and EndUpdate so the list is not redrawn for each
            // row.
            this.BeginUpdate();
            foreach (MailItem m in model.GetEnum())
            {
                this.Items.Add(this.CreateListViewItem(m));
            }
            this.Sort();

            // Scrolls to, focuses and selects the last row, which has the latest send time after
            // sorting. An empty buffer leaves nothing selected.
            if (this.Items.Count > 0)
            {
                this.EnsureVisible(this.Items.Count - 1);
                this.Items.Cast<ListViewItem>().Last().Focused = true;
                this.Items.Cast<ListViewItem>().Last().Selected = true;
            }
            this.EndUpdate();
        }

        public void Detach()
        {
            // Requires an earlier Attach, because model is dereferenced here. The handlers are
            // removed before all rows are cleared.
            model.ItemAdded -= new EventHandler<MailBuf.MailItemEventArgs>(this.MailBuf_ItemAdded);
            model.ItemRemoved -= new EventHandler<MailBuf.ItemRemovedEventArgs>(this.MailBuf_ItemRemoved);
            model.ItemModified -= new EventHandler<MailBuf.MailItemEventArgs>(this.MailBuf_ItemModified);

            model = null;
            this.Items.Clear();
        }

        public MailBuf GetAttachedMailBuf()
        {
            return this.model;
        }

        public MailItem[] SelectedMailItems
        {
            get
            {
                // Returns the mails in SelectedItems order, or an empty array (never null) when
                // nothing is selected.
                return this.SelectedItems.Count == 0 ? new MailItem[0] : this.SelectedItems.Cast<ListViewItem>().Select(x => x.Tag as MailItem).ToArray();
            }
        }
    }
}
