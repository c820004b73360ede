/*
 * Shows DM items and the TM items connected to them in one WinForms list view, filtered by
 * TargetDmID. "ALL" lists every DM, each followed by its connected TMs; a DM ID lists only that DM
 * and its TMs; an empty string lists only unconnected TMs. Attach subscribes to the DmList and
 * TmList change events and builds the list, and each handler then patches only the affected rows
 * on the UI thread instead of rebuilding. Each row keys on the item ID in Name and keeps the model
 * object in Tag. Mouse, keyboard and selection input are turned into DM- or TM-typed events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DML2.Model;
using System.Linq;

namespace DML2.Main
{
    public class ListViewDm : ListView
    {
        /// <summary>
        /// Set by Attach and read by CreateList, so Attach must run before FilterByDmID or any
        /// rebuild.
        /// </summary>
        private DmList dmList;
        private TmList tmList;

        /// <summary>
        /// These argument types carry only the item and, for clicks, the pointer position and mouse
        /// button.
        /// </summary>
        public class DmItemSelectEventArgs : EventArgs
        {
            public DmItemSelectEventArgs(DmItem dm)
            {
                DmItem = dm;
            }

            public DmItem DmItem { get; }
        }

        public class TmItemSelectEventArgs : EventArgs
        {
            public TmItemSelectEventArgs(TmItem tm)
            {
                TmItem = tm;
            }

            public TmItem TmItem { get; }
        }
        // DMアイテム選択イベント
        public event EventHandler<DmItemSelectEventArgs> DmItemSelect;
        private void OnDmItemSelect(DmItem dm)
        {
            this.DmItemSelect?.Invoke(this, new DmItemSelectEventArgs(dm));
        }

        // TMアイテム選択イベント
        public event EventHandler<TmItemSelectEventArgs> TmItemSelect;
        private void OnTmItemSelect(TmItem tm)
        {
            this.TmItemSelect?.Invoke(this, new TmItemSelectEventArgs(tm));
        }

        public class DmItemClickEventArgs : EventArgs
        {
            public DmItemClickEventArgs(DmItem dm, int x, int y, MouseButtons b)
            {
                DmItem = dm;
                X = x;
                Y = y;
                Button = b;
            }

            public DmItem DmItem { get; }
            public int X { get; }
            public int Y { get; }
            public MouseButtons Button { get; }
        }

        public class TmItemClickEventArgs : EventArgs
        {
            public TmItemClickEventArgs(TmItem tm, int x, int y, MouseButtons b)
            {
                TmItem = tm;
                X = x;
                Y = y;
                Button = b;
            }

            public TmItem TmItem { get; }
            public int X { get; }
            public int Y { get; }
            public MouseButtons Button { get; }
        }

        // DMアイテムクリックイベント
        public event EventHandler<DmItemClickEventArgs> DmItemClick;
        private void OnDmItemClick(DmItem dm, int x, int y, MouseButtons b)
        {
            this.DmItemClick?.Invoke(this, new DmItemClickEventArgs(dm, x, y, b));
        }

        // TMアイテムクリックイベント
        public event EventHandler<TmItemClickEventArgs> TmItemClick;
        private void OnTmItemClick(TmItem tm, int x, int y, MouseButtons b)
        {
            this.TmItemClick?.Invoke(this, new TmItemClickEventArgs(tm, x, y, b));
        }

        public class DmItemEventArgs : EventArgs
        {
            public DmItemEventArgs(DmItem dmItem)
            {
                DmItem = dmItem;
            }

            public DmItem DmItem { get; }
        }

        public class TmItemEventArgs : EventArgs
        {
            public TmItemEventArgs(TmItem tmItem)
            {
                TmItem = tmItem;
            }

            public TmItem TmItem { get; }
        }

        // DMアイテムをダブルクリックしたときのイベント
        public event EventHandler<DmItemEventArgs> DmItemDoubleClick;
        private void OnDmItemDoubleClick(DmItem dm)
        {
            this.DmItemDoubleClick?.Invoke(this, new DmItemEventArgs(dm));
        }

        // TMアイテムをダブルクリックしたときのイベント
        public event EventHandler<TmItemEventArgs> TmItemDoubleClick;
        private void OnTmItemDoubleClick(TmItem tm)
        {
            this.TmItemDoubleClick?.Invoke(this, new TmItemEventArgs(tm));
        }

        // メソッド

        // 初期化する
        public void Init(ImageList imageList)
        {
            // Rows use ImageKey "DMITEM" or "TMITEM", so those keys pick their icons from this
            // list.
            this.SmallImageList = imageList;
        }

        // Modelとデータをやり取りするための各種コンポーネントを関連付ける
        public void Attach(DmList dmList, TmList tmList)
        {
            // DMリスト
            this.dmList = dmList;
            // The DM handlers patch single rows, and ItemMoved sends a DM and its TMs to the end
            // of the list.
            dmList.ItemAdded += DmList_ItemAdded;
            dmList.ItemRemoved += DmList_ItemRemoved;
            dmList.ItemUpdated += DmList_ItemUpdated;
            dmList.ItemMoved += DmList_ItemMoved;

            // TMリスト
            this.tmList = tmList;
            tmList.ItemAdded += TmList_ItemAdded;
            tmList.ItemRemoved += TmList_ItemRemoved;
            tmList.ItemUpdated += TmList_ItemUpdated;
            tmList.ItemConnectChanged += TmList_ItemConnectChanged;

            // リスト内容を作成する
            FilterByDmID("ALL");
        }

        /// <summary>
        /// Holds "ALL", a DM ID, or "" for unconnected TMs; it is changed only through
        /// FilterByDmID, which also rebuilds the list.
        /// </summary>
        public string TargetDmID { get; private set; } // 表示対象となるDMID

        public void FilterByDmID(string dmID)
        {
            TargetDmID = dmID;
            CreateList();
        }

        public DmItem SelectedDmItem
        {
            get
            {
                if (this.SelectedItems.Count == 0) return null;
                // Only the first selected row counts; the result is null when nothing is selected
                // or that row is a TM.
                return GetDmItem(this.SelectedItems[0]);
            }
        }

        public TmItem SelectedTmItem
        {
            get
            {
                if (this.SelectedItems.Count == 0) return null;
                return GetTmItem(this.SelectedItems[0]);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // マウスのクリック位置にあるアイテムを取得する
            ListViewItem li = this.GetItemAt(e.X, e.Y);
            // Click events come on mouse up for the row under the pointer, with its coordinates
            // and button; a release over empty space raises nothing.
            if (li != null)
            {
                // DM選択かチェックしてイベント発生
                var dm = GetDmItem(li);
                if (dm != null)
                {
                    OnDmItemClick(dm, e.X, e.Y, e.Button);
                }
                else
                {
                    // TM選択かチェックしてイベント発生
                    var tm = GetTmItem(li);
                    if (tm != null)
                    {
                        OnTmItemClick(tm, e.X, e.Y, e.Button);
                    }

                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Double-click and Enter both go through OnItemDoubleClick, which acts on the current
        /// selection rather than on the pointer position.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            OnItemDoubleClick();
            base.OnMouseDoubleClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                OnItemDoubleClick();
                // Handled is set before the base call, so KeyDown subscribers see Enter as already
                // handled.
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // A DM row takes precedence; the TM event fires only when the selected row is not a
            // DM, and an empty selection raises neither.
            DmItem dm = SelectedDmItem;
            if (dm != null)
            {
                OnDmItemSelect(dm);
            }
            else
            {
                TmItem tm = SelectedTmItem;
                if (tm != null)
                {
                    OnTmItemSelect(tm);
                }
            }

            base.OnSelectedIndexChanged(e);
        }

        private void OnItemDoubleClick()
        {
            if (this.SelectedItems.Count == 0) return;
            
            var dm = SelectedDmItem;
            if (dm != null)
            {
                OnDmItemDoubleClick(dm);
                return;
            }

            var tm = SelectedTmItem;
            if (tm != null)
            {
                OnTmItemDoubleClick(tm);
                return;
            }
        }

        // DMアイテム追加処理

        private void DmList_ItemAdded(object sender, DmList.DmItemEventArgs e)
        {
            if (!IsTarget(e.DmItem)) return;

            // DMs are appended at the end rather than inserted in order.
            var act = new Action(() => { Items.Add(CreateListViewItem(e.DmItem)); });

            // Model events may arrive on another thread, so the change runs through Invoke, which
            // blocks until the UI thread has applied it.
            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker( () => { act(); }));
            }
            else
            {
                act();
            }
            
        }

        private void DmList_ItemRemoved(object sender, DmList.DmItemEventArgs e)
        {
            if (!IsTarget(e.DmItem)) return;

            // Only the DM's own row is removed by its key; rows of TMs connected to it stay in
            // place.
            var act = new Action(() => { Items.RemoveByKey(e.DmItem.DmID); });

            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { act(); }));
            }
            else
            {
                act();
            }
        }

        private void DmList_ItemUpdated(object sender, DmList.DmItemEventArgs e)
        {
            if (!IsTarget(e.DmItem)) return;

            var act = new Action(() =>
            {
                var li = GetListViewItem(e.DmItem.DmID);
                // A row that is missing is skipped, not added.
                if (li == null) return;
                UpdateListViewItem(li);
            });

            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { act(); }));
            }
            else
            {
                act();
            }
        }
        
        private void DmList_ItemMoved(object sender, DmList.DmItemEventArgs e)
        {
            if (!IsTarget(e.DmItem)) return;

            // Moves the DM row and every TM row connected to it to the end while keeping their
            // relative order. For example, DM1,T1a,DM2,T2a with DM1 moved becomes DM2,T2a,DM1,T1a.
            // Rows are collected first because Items cannot change while it is being enumerated.
            var act = new Action(() =>
            {
                // 最後尾に送るアイテム一覧
                List<ListViewItem> moveItems = new List<ListViewItem>();
                string dmID = e.DmItem.DmID;

                // 最後尾に送るアイテム一覧を作る
                foreach (ListViewItem x in this.Items)
                {
                    var dm = GetDmItem(x);
                    if (dm != null)
                    {
                        // A DM row is never a TM row, so continue skips the TM check.
                        if (dm.DmID == dmID) moveItems.Add(x);
                        continue;
                    }

                    var tm = GetTmItem(x);
                    if (tm == null) continue;

                    if (tm.ConnectDmID == dmID) moveItems.Add(x);
                }

                // 最後尾に送る
                foreach (var x in moveItems)
                {
                    this.Items.Remove(x);
                    this.Items.Add(x);
                }
            });

            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { act(); }));
            }
            else
            {
                act();
            }
        }

        // TMアイテム追加処理

        private void TmList_ItemAdded(object sender, TmList.TmItemEventArgs e)
        {
            if (!IsTarget(e.TmItem)) return;

            // TMs go to their sorted position through AddSort, whereas DMs are simply appended.
            var act = new Action(() => { AddSort(CreateListViewItem(e.TmItem)); });

            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { act(); }));
            }
            else
            {
                act();
            }

        }

        private void TmList_ItemRemoved(object sender, TmList.TmItemEventArgs e)
        {
            if (!IsTarget(e.TmItem)) return;

            var act = new Action(() => { Items.RemoveByKey(e.TmItem.TmID); });

            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { act(); }));
            }
            else
            {
                act();
            }
        }

        private void TmList_ItemUpdated(object sender, TmList.TmItemEventArgs e)
        {
            if (!IsTarget(e.TmItem)) return;

            var act = new Action(() =>
            {
                var li = GetListViewItem(e.TmItem.TmID);
                if (li == null) return;
                UpdateListViewItem(li);
            });

            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { act(); }));
            }
            else
            {
                act();
            }
        }


        private void TmList_ItemConnectChanged(object sender, TmList.TmItemEventArgs e)
        {
            // Runs for every connection change whatever the filter. Any existing row for the TM is
            // removed first, and the row is re-added at its sorted position only if the new
            // connection passes the filter. This one path covers leaving, joining and moving
            // between DMs. Under "ALL", a TM moving from DM1 to DM2 loses its row under DM1 and
            // gains one under DM2.
            var act = new Action(() =>
            {
                // 脱退の場合はリストから取出す
                var li = GetListViewItem(e.TmItem.TmID);
                if (li != null)
                {
                    Items.Remove(li);
                }

                // 加入の場合はリストに追加する
                if (IsTarget(e.TmItem))
                {
                    AddSort(CreateListViewItem(e.TmItem));
                }

            });

            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { act(); }));
            }
            else
            {
                act();
            }
        }
        
        private void CreateList()
        {
            // BeginUpdate and EndUpdate suspend redrawing while all rows are rebuilt.
            BeginUpdate();
            Items.Clear();

            // For "ALL" or a DM ID, each matching DM is followed by its TMs ordered by
            // ConnectCode. For "", only unconnected TMs appear, ordered by TmID, with no DM rows.
            // AddSort relies on this same layout.
            if (TargetDmID != "")
            {
                // 指定母機接続分のみ表示する
                foreach (DmItem dm in dmList.GetEnum())
                {
                    if ((TargetDmID != "ALL") && (TargetDmID != dm.DmID)) continue;

                    Items.Add(CreateListViewItem(dm));

                    foreach (TmItem tm in tmList.GetDmConnectItems(dm.DmID).OrderBy(x => x.ConnectCode))
                    {
                        Items.Add(CreateListViewItem(tm));
                    }
                }
            }
            else
            {
                // 未接続分を表示する
                foreach(var tm in tmList.GetDmConnectItems("").OrderBy(x => x.TmID))
                {
                    Items.Add(CreateListViewItem(tm));
                }
            }

            // After a rebuild the first row starts selected, which is the DM row whenever a DM is
            // shown.
            if (Items.Count > 0) Items[0].Selected = true;
            EndUpdate();
        }

        private ListViewItem CreateListViewItem(DmItem dm)
        {
            var li = new ListViewItem();
            // SubItems already holds the row's own text, so adding one per column gives
            // Columns.Count + 1 entries. UpdateListViewItem writes fixed indices up to 6, so the
            // view needs at least six columns.
            foreach (var x in Columns) li.SubItems.Add("");

            // Name is the key used by RemoveByKey and GetListViewItem. Its "DM" or "TM" prefix is
            // what GetDmItem and GetTmItem test, so a DmID must start with "DM" to be recognised.
            li.Name = dm.DmID;
            li.Tag = dm;

            li.ImageKey = "DMITEM";
            li.BackColor = Color.PaleGoldenrod;

            UpdateListViewItem(li);
            return li;
        }

        private ListViewItem CreateListViewItem(TmItem tm)
        {
            var li = new ListViewItem();
            foreach (var x in Columns) li.SubItems.Add("");

            // TM rows color each subitem separately so that per-subitem ForeColor takes effect. DM
            // rows keep item style, so their PaleGoldenrod background spans all columns.
            li.UseItemStyleForSubItems = false;
            li.Name = tm.TmID;
            li.Tag = tm;

            li.ImageKey = "TMITEM";

            UpdateListViewItem(li);
            return li;
        }

        /// <summary>
        /// Refreshes a row's texts from its Tag and picks one color: red for an RS-485 error,
        /// otherwise orange-red for low battery, otherwise the normal window text color. DM rows
        /// blank column 1 and leave column 5 untouched.
        /// </summary>
        private void UpdateListViewItem(ListViewItem li)
        {
            Action<Color> AllTextChange = (c) =>
            {
                li.ForeColor = c;
                foreach (var x in li.SubItems) ((ListViewItem.ListViewSubItem)x).ForeColor = c;
            };

            // フラグ
            bool rs485error = false;    // 485通信エラー
            bool battLow = false;       // 電池残量低下

            // DMデータ変更処理
            DmItem dm = GetDmItem(li);
            if (dm != null)
            {
                // DMs carry only the low-battery flag, so rs485error stays false for them.
                battLow = dm.BattLowFlag;

                var viewer = new DmItemViewer(dm);
                li.Text = viewer.SerialNum;
                li.SubItems[1].Text = "";
                li.SubItems[2].Text = viewer.Name;
                li.SubItems[3].Text = viewer.Interval;
                li.SubItems[4].Text = viewer.BattValue;
                li.SubItems[6].Text = viewer.LastUpdate;

            }

            // TMデータ変更処理
            TmItem tm = GetTmItem(li);
            if (tm != null)
            {
                rs485error = tm.Rs485ErrFlag;
                battLow = tm.BattLowFlag;

                var viewer = new TmItemViewer(tm);
                li.Text = viewer.SerialNum;
                li.SubItems[1].Text = viewer.TmNumText;
                li.SubItems[2].Text = viewer.Name;
                li.SubItems[3].Text = viewer.Interval;
                li.SubItems[4].Text = viewer.BattValue;
                li.SubItems[5].Text = viewer.LastTimestamp;
                li.SubItems[6].Text = viewer.LastUpdate;
            }

            // The RS-485 check comes first, so a TM with both flags shows red.
            if (rs485error)
            {
                AllTextChange(Color.Red); return;
            }

            if (battLow)
            {
                AllTextChange(Color.OrangeRed); return;
            }

            AllTextChange(SystemColors.WindowText);
        }

        // 指定のキーを持つリストボックスアイテムを戻す　無かった場合はNULLを返す
        private ListViewItem GetListViewItem(string id)
        {
            if (Items.ContainsKey(id))
            {
                return Items[id];
            }
            else
            {
                return null;
            }
        }

        // 引数がDMアイテムでない場合はNULLを返す
        private DmItem GetDmItem(ListViewItem li)
        {
            // Both the Name prefix and the Tag type must match; a row that fails either gives
            // null.
            if (!li.Name.StartsWith("DM")) return null;
            return li.Tag as DmItem;
        }

        // 引数がTMアイテムでない場合はNULLを返す
        private TmItem GetTmItem(ListViewItem li)
        {
            if (!li.Name.StartsWith("TM")) return null;
            return li.Tag as TmItem;
        }

        // 引数のDMアイテムが表示対象かどうかチェックする
        private bool IsTarget(DmItem dm)
        {
            // Under "ALL" every DM is a target; otherwise only the DM whose ID equals the filter.
            return TargetDmID == "ALL" || TargetDmID == dm.DmID;
        }

        // 引数のTMアイテムが表示対象かどうかチェックする
        private bool IsTarget(TmItem tm)
       {
            // Under "ALL" only connected TMs show. Under "" only unconnected ones show, since
            // their ConnectDmID "" equals the filter. Under a DM ID only that DM's TMs show.
            if (TargetDmID == "ALL" && tm.ConnectDmID != "") return true;
            if (TargetDmID == tm.ConnectDmID) return true;
            return false;
        }

        // ソートしながら追加する
        private void AddSort(ListViewItem li)
        {
            // Keeps the CreateList layout when inserting a row: after its DM and ordered by
            // ConnectCode among its siblings, or by TmID in the unconnected view. Rows that are
            // not TMs are ignored.
            var tm = GetTmItem(li);
            if (tm == null) return;

            if (TargetDmID != "")
            {
                // 指定母機に関連するアイテム抽出
                var parents = this.Items.Cast<ListViewItem>().Where(x =>
                {
                    var dm = GetDmItem(x);
                    if (dm != null && dm.DmID == tm.ConnectDmID) return true;
                    
                    var tmx = GetTmItem(x);
                    if (tmx != null && tmx.ConnectDmID == tm.ConnectDmID) return true;
                    
                    return false;
                });


                // 指定TM以降の接続番号を持っているアイテム
                var tmNext = parents.FirstOrDefault(x =>
                {
                    var tmx = GetTmItem(x);
                    if (tmx == null) return false;
                    return tmx.ConnectCode.CompareTo(tm.ConnectCode) > 0;
                });

                // 指定TMの挿入場所
                if (tmNext != null)
                {
                    // 指定TM以降のアイテムの前に挿入
                    Items.Insert(tmNext.Index, li);
                }
                else
                {
                    // With no larger sibling, the row goes right after the last parent row. Last
                    // needs at least one parent row, meaning the TM's DM row or a sibling, to be
                    // in the list.
                    var lastParent = parents.Last();
                    // 最後の親の後に挿入
                    if (lastParent.Index < this.Items.Count - 1)
                    {
                        Items.Insert(lastParent.Index + 1, li);
                    }
                    else
                    {
                        // 最後の親が末尾にある場合は末尾に追加
                        Items.Add(li);
                    }
                }
            }
            else
            {

                // 指定TM以降の接続番号を持っているアイテム
                var tmNext = this.Items.Cast<ListViewItem>().FirstOrDefault(x =>
                {
                    // In the unconnected view every row is a TM, so the first row with a greater
                    // TmID is the insert point.
                    var tmx = GetTmItem(x);
                    if (tmx == null) return false;
                    return tmx.TmID.CompareTo(tm.TmID) > 0;
                });

                // 指定TMの挿入場所
                if (tmNext != null)
                {
                    // 指定TM以降のアイテムの前に挿入
                    Items.Insert(tmNext.Index, li);
                }
                else
                {
                    // 末尾に追加
                    Items.Add(li);
                }
            }

        }

    }
}
