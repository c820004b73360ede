/*
 * Shows a dialog for reordering the items from Sys.Instance.DmList: one list row per item, with
 * the serial number as its text, the name as its subitem, and the item itself in its Tag. The Up
 * and Down buttons move the selected row one place. The two sort buttons reorder all rows once.
 * Pressing OK reads the rows back in their current order into OrderedArray, so callers should read
 * that property only after an OK result.
 */
using DML2.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DML2.Forms
{
    public class FormDmItemSort : Form
    {
        /// <summary>
        /// This stays a zero-length array unless OK is pressed, so Cancel or closing the window
        /// leaves it empty.
        /// </summary>
        public DmItem[] OrderedArray { get; private set; } = new DmItem[0];

        /// <summary>
        /// Every row uses the image key TMITEM, which is looked up in the supplied image list.
        /// </summary>
        public FormDmItemSort(ImageList imgList)
        {
            InitializeComponent();

            cLView.SmallImageList = imgList;

            foreach (DmItem dmItem in Sys.Instance.DmList.GetEnum())
            {
                cLView.Items.Add(CreateListViewItem(dmItem));
            }
            // Preselecting the first row lets Up and Down work at once; an empty list skips this.
            if (cLView.Items.Count > 0)
            {
                cLView.Items[0].Selected = true;
                cLView.Focus();
            }
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            if (cLView.SelectedIndices.Count > 0)
            {
                // MultiSelect is false, so there is at most one index. For example, idx 2 is
                // removed and reinserted at 1, which swaps it with the row above; the top row is
                // left alone.
                int idx = cLView.SelectedIndices[0];
                if (idx != 0)
                {
                    ListViewItem li = cLView.SelectedItems[0];
                    cLView.Items.Remove(li);
                    cLView.Items.Insert(idx - 1, li);
                }
            }
            cLView.Focus();
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            if (cLView.SelectedIndices.Count > 0)
            {
                int idx = cLView.SelectedIndices[0];
                // The last row cannot move further down, so nothing happens for it.
                if (idx != (cLView.Items.Count - 1))
                {
                    ListViewItem li = cLView.SelectedItems[0];
                    cLView.Items.Remove(li);
                    cLView.Items.Insert(idx + 1, li);
                }
            }
            cLView.Focus();
        }

        /// <summary>
        /// Serial numbers are compared as text with culture-sensitive CompareTo, so "10" sorts
        /// before "9".
        /// </summary>
        private class SerialNumSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                ListViewItem a = x as ListViewItem;
                ListViewItem b = y as ListViewItem;
                return a.Text.CompareTo(b.Text);
            }
        }

        private class NameSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                // SubItems[1] is the name that CreateListViewItem adds after the row text.
                ListViewItem.ListViewSubItem a = (x as ListViewItem).SubItems[1];
                ListViewItem.ListViewSubItem b = (y as ListViewItem).SubItems[1];
                return a.Text.CompareTo(b.Text);
            }
        }

        private void btnOrderBySerialNum_Click(object sender, EventArgs e)
        {
            // Assigning a sorter sorts the list straight away; it is taken off again so that a
            // later Up or Down move is not sorted back.
            cLView.ListViewItemSorter = new SerialNumSorter();
            cLView.ListViewItemSorter = null;
            cLView.Focus();
        }

        private void btnOrderByName_Click(object sender, EventArgs e)
        {
            cLView.ListViewItemSorter = new NameSorter();
            cLView.ListViewItemSorter = null;
            cLView.Focus();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            List<DmItem> list = new List<DmItem>();
            foreach (ListViewItem li in cLView.Items)
            {
                list.Add(GetDmItem(li));
            }
            // The array follows the row order at the moment OK is pressed; setting DialogResult
            // then closes a modally shown form.
            OrderedArray = list.ToArray();
            DialogResult = DialogResult.OK;
        }


        private ListViewItem CreateListViewItem(DmItem dmItem)
        {
            return new ListViewItem()
            {
                Text = dmItem.SerialNum,
                ImageKey = "TMITEM",
                Tag = dmItem,
                SubItems = { dmItem.Name }
            };
        }

        private DmItem GetDmItem(ListViewItem li)
        {
            // The Tag holds the DmItem that CreateListViewItem stored.
            return li.Tag as DmItem;
        }


        #region Init
        private IContainer components;
        private ListView cLView;
        private Button btnUp;
        private Button btnDown;
        private Button btnOrderBySerialNum;
        private Button btnOrderByName;
        private Button btnOK;
        private Button btnCancel;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btnCancel carries DialogResult.Cancel and is the form's CancelButton, so Esc or Cancel
        /// closes the dialog without touching OrderedArray.
        /// </summary>
        private void InitializeComponent()
        {
            cLView = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            btnUp = new Button();
            btnDown = new Button();
            btnOrderBySerialNum = new Button();
            btnOrderByName = new Button();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // cLView
            // 
            cLView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            cLView.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            cLView.FullRowSelect = true;
            cLView.HideSelection = false;
            cLView.Location = new Point(8, 8);
            cLView.MultiSelect = false;
            cLView.Name = "cLView";
            cLView.Size = new Size(420, 228);
            cLView.TabIndex = 0;
            cLView.UseCompatibleStateImageBehavior = false;
            cLView.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "製造番号";
            columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "名前";
            columnHeader2.Width = 200;
            // 
            // btnUp
            // 
            btnUp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnUp.Location = new Point(432, 12);
            btnUp.Name = "btnUp";
            btnUp.Size = new Size(96, 32);
            btnUp.TabIndex = 1;
            btnUp.Text = "上へ↑";
            btnUp.UseVisualStyleBackColor = true;
            btnUp.Click += btnUp_Click;
            // 
            // btnDown
            // 
            btnDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnDown.Location = new Point(432, 48);
            btnDown.Name = "btnDown";
            btnDown.Size = new Size(96, 32);
            btnDown.TabIndex = 2;
            btnDown.Text = "下へ↓";
            btnDown.UseVisualStyleBackColor = true;
            btnDown.Click += btnDown_Click;
            // 
            // btnOrderBySerialNum
            // 
            btnOrderBySerialNum.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOrderBySerialNum.Location = new Point(436, 128);
            btnOrderBySerialNum.Name = "btnOrderBySerialNum";
            btnOrderBySerialNum.Size = new Size(96, 32);
            btnOrderBySerialNum.TabIndex = 3;
            btnOrderBySerialNum.Text = "製造番号順";
            btnOrderBySerialNum.UseVisualStyleBackColor = true;
            btnOrderBySerialNum.Click += btnOrderBySerialNum_Click;
            // 
            // btnOrderByName
            // 
            btnOrderByName.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOrderByName.Location = new Point(436, 164);
            btnOrderByName.Name = "btnOrderByName";
            btnOrderByName.Size = new Size(96, 32);
            btnOrderByName.TabIndex = 4;
            btnOrderByName.Text = "名前順";
            btnOrderByName.UseVisualStyleBackColor = true;
            btnOrderByName.Click += btnOrderByName_Click;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(336, 244);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(96, 32);
            btnOK.TabIndex = 5;
            btnOK.Text = "設定(&O)";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(436, 244);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(96, 32);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "キャンセル(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormDmItemSort
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(537, 285);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(btnOrderByName);
            Controls.Add(btnOrderBySerialNum);
            Controls.Add(btnDown);
            Controls.Add(btnUp);
            Controls.Add(cLView);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDmItemSort";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "メール端末の並び替え";
            ResumeLayout(false);
        }
        #endregion
    }
}
