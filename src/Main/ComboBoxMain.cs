/*
 * Drives the view mode from a toolbar combo box. Each InitFor* method records the current DmItem
 * or TmItem (or neither), refills the list with ViewItem entries for that mode, and selects index
 * 0 so the first entry's event is raised at once. OnSelectedIndexChanged maps the chosen entry's
 * ViewType to one of the public events, passing the current item and, for backup entries, the
 * backup timestamp. While a TmItem is attached, the combo box listens to its backup list and
 * inserts or removes backup entries as backups come and go, doing so on the hosting ToolStrip's
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

using DML2.Model;

namespace DML2.Main
{
    //***********************
    // 生データ表示モード制御用コンボボックスクラス
    //***********************
    public class ComboBoxMain : ToolStripComboBox
    {
        /// <summary>
        /// One value per kind of entry. The switch in OnSelectedIndexChanged maps each of the
        /// eleven values to exactly one public event.
        /// </summary>
        private enum ViewType
        {
            DmRootDmList = 0, DmItemTmList, DmItemBattLog, DmRecvMailList, DmOtherMailList,
            DirFailMailList, DirOtherMailList, TmRootTmList, TmItemNamaData, TmItemBattLog, TmItemBackupData,
        }
        /// <summary>
        /// An entry in the combo box. The box displays ToString(), which is Text, and Type decides
        /// which event fires. The constructor is private, so entries are made only through the
        /// static Create methods.
        /// </summary>
        private class ViewItem
        {
            public ComboBoxMain.ViewType Type { get; }
            public string Text { get; private set; }
            /// <summary>
            /// Only CreateTmItemBackupData sets this. Every other entry keeps default(DateTime),
            /// the smallest possible value, which is why CsvBackupList_ItemAdded must skip the two
            /// fixed entries when it looks for an insert position.
            /// </summary>
            public DateTime TargetTimestamp { get; private set; }

            public override string ToString() { return Text; }

            private ViewItem(ComboBoxMain.ViewType type, string text) { this.Type = type; this.Text = text; }
            public static ViewItem CreateDmRootDmList() { return new ViewItem(ComboBoxMain.ViewType.DmRootDmList, "端末の一覧"); }
            public static ViewItem CreateDmItemTmList() { return new ViewItem(ComboBoxMain.ViewType.DmItemTmList, "接続ロガーの一覧"); }
            public static ViewItem CreateDmItemBattLog() { return new ViewItem(ComboBoxMain.ViewType.DmItemBattLog, "電源電圧ログ"); }
            /// <summary>
            /// The received, other, failed and directory-other mail entries share one display text,
            /// so only Type tells them apart.
            /// </summary>
            public static ViewItem CreateDmRecvMailList() { return new ViewItem(ComboBoxMain.ViewType.DmRecvMailList, "メールの一覧"); }
            public static ViewItem CreateDmOtherMailList() { return new ViewItem(ComboBoxMain.ViewType.DmOtherMailList, "メールの一覧"); }
            public static ViewItem CreateTmRootTmList() { return new ViewItem(ComboBoxMain.ViewType.TmRootTmList, "未所属ロガーの一覧"); }
            public static ViewItem CreateTmItemNamaData() { return new ViewItem(ComboBoxMain.ViewType.TmItemNamaData, "観測生データ"); }
            public static ViewItem CreateTmItemBattLog() { return new ViewItem(ComboBoxMain.ViewType.TmItemBattLog, "電源電圧ログ"); }
            /// <summary>
            /// The text shows the backup's year and month. The full timestamp is kept so the
            /// selection event and the removal handler can identify the exact backup.
            /// </summary>
            public static ViewItem CreateTmItemBackupData(CsvBackupItem backupItem) { return new ViewItem(ComboBoxMain.ViewType.TmItemBackupData, "バックアップ "+backupItem.Timestamp.ToString("yyyy年MM月")) { TargetTimestamp = backupItem.Timestamp }; }
            public static ViewItem CreateDirFailMailList() { return new ViewItem(ComboBoxMain.ViewType.DirFailMailList, "メールの一覧"); }
            public static ViewItem CreateDirOtherMailList() { return new ViewItem(ComboBoxMain.ViewType.DirOtherMailList, "メールの一覧"); }
        }

        // 現在の、画面右側が、端末の場合の、制御対象の端末生データ
        private DmItem curDmItem;

        //  現在の、画面右側が、未所属ロガーの場合の、制御対象のロガー生データ
        private TmItem curTmItem;

        //  コンボボックス選択時のハンドラ
        //   このクラスの使い手が、独自のイベントをセットする。
        //   以下でこのクラスの、このオーバーライド関数が呼び出されると、生データオブジェクトを示す引数とともに、
        //   使い手の持つ独自イベントを呼び出す
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // This cast holds because entries are added only by the InitFor* methods and the
            // backup handler, and all of them add ViewItem objects.
            var vi = (ViewItem)SelectedItem;
            switch (vi.Type)
            {
                //***********************
                // 端末ルート モード 
                case ViewType.DmRootDmList: this.OnDmRootDmListSelect(); break;
                //***********************
                // 端末アイテム モード 
                case ViewType.DmItemTmList: this.OnDmItemTmListSelect(this.curDmItem); break;
                // Item modes pass curDmItem or curTmItem. The InitFor* method attached that item
                // before setting index 0, so handlers receive the item that was just chosen.
                case ViewType.DmItemBattLog: this.OnDmItemBattLogSelect(this.curDmItem); break;
                case ViewType.DmRecvMailList: this.OnDmRecvMailListSelect(this.curDmItem); break;
                case ViewType.DmOtherMailList: this.OnDmOtherMailListSelect(this.curDmItem); break;
                //***********************
                // ディレクトリ モード 
                case ViewType.DirFailMailList: this.OnDirFailMailListSelect(); break;
                case ViewType.DirOtherMailList: this.OnDirOtherMailListSelect(); break;

                //***********************
                // ロガールートモード
                case ViewType.TmRootTmList: this.OnTmRootTmListSelect(); break;
                //***********************
                // ロガーアイテム モード 
                case ViewType.TmItemNamaData: this.OnTmItemNamaDataSelect(this.curTmItem); break;
                case ViewType.TmItemBattLog: this.OnTmItemBattLogSelect(this.curTmItem); break;
                // Backup entries also pass the timestamp stored in the entry, which tells the
                // handler which backup of curTmItem was picked.
                case ViewType.TmItemBackupData: this.OnBackupItemSelect(this.curTmItem, vi.TargetTimestamp); break;
                default: break;
            }

            // The standard SelectedIndexChanged event is raised only after the mode-specific event
            // has been dispatched.
            base.OnSelectedIndexChanged(e);
        }

        // バックアップリスト更新通知ハンドラ
        private void CsvBackupList_ItemAdded(object sender, CsvBackupList.ItemAddedEventArgs e)
        {
            Action act = () =>
            {
                int index = 0;
                foreach (ViewItem item in this.Items)
                {
                    // This walks the list to the first backup entry that is older than the new
                    // backup. Indexes 0 and 1 are the fixed raw-data and battery entries and are
                    // never chosen. Example: for [raw, batt, backup@30, backup@10] and a new
                    // backup@20, index 2 fails (20 > 30 is false) and index 3 matches (20 > 10),
                    // so the new entry goes in at 3 and newest-first order is kept. An equal
                    // timestamp lands after the existing entry.
                    if (index >= 2 && e.CsvBackupItem.Timestamp > item.TargetTimestamp) break;
                    index++;
                }

                ViewItem newItem = ViewItem.CreateTmItemBackupData(e.CsvBackupItem);
                // If no older entry was found, the loop ran to the end and index equals Count, so
                // the entry is appended as the oldest.
                if (index < this.Items.Count) { this.Items.Insert(index, newItem); }
                else { this.Items.Add(newItem); }
            };

            // The handler can run on any thread, so the list is changed on the thread of the
            // ToolStrip that hosts this combo box. Invoke blocks until the change is done.
            Control ctrl = this.GetCurrentParent();
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else 
            {
                act();
            }
        }

        // バックアップリスト更新通知ハンドラ
        private void CsvBackupList_ItemRemoved(object sender, CsvBackupList.ItemRemovedEventArgs e)
        {
            Action act = () =>
            {
                // Matches on type and exact timestamp. Only the first match is removed, and
                // nothing changes if there is no match.
                ViewItem vi = this.Items.Cast<ViewItem>().FirstOrDefault(x => x.Type == ViewType.TmItemBackupData && x.TargetTimestamp == e.CsvBackupItem.Timestamp);
                if (vi != null) this.Items.Remove(vi);
            };

            Control ctrl = this.GetCurrentParent();
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke((MethodInvoker)(() =>
                {
                    act();
                }));
            }
            else
            {
                act();
            }
        }

        //  端末の一覧が選択されたときのイベント
        public event EventHandler DmRootDmListSelect;
        /// <summary>
        /// Each On* method raises its event only if at least one handler is subscribed.
        /// </summary>
        private void OnDmRootDmListSelect() { if (this.DmRootDmListSelect != null) this.DmRootDmListSelect(this, EventArgs.Empty); }

        //  接続ロガーの一覧が選択されたときのイベント
        public event EventHandler<DmItemEventArgs> DmItemTmListSelect;
        private void OnDmItemTmListSelect(DmItem dm) { if (this.DmItemTmListSelect != null) this.DmItemTmListSelect(this, new DmItemEventArgs(dm)); }

        //  電源電圧ログが選択されたときのイベント
        public event EventHandler<DmItemEventArgs> DmItemBattLogSelect;
        private void OnDmItemBattLogSelect(DmItem dm) { if (this.DmItemBattLogSelect != null) this.DmItemBattLogSelect(this, new DmItemEventArgs(dm)); }

        //  メールの一覧が選択されたときのイベント
        public event EventHandler<DmItemEventArgs> DmRecvMailListSelect;
        private void OnDmRecvMailListSelect(DmItem dm) { if (this.DmRecvMailListSelect != null) this.DmRecvMailListSelect(this, new DmItemEventArgs(dm)); }

        //  メールの一覧が選択されたときのイベント
        public event EventHandler<DmItemEventArgs> DmOtherMailListSelect;
        private void OnDmOtherMailListSelect(DmItem dm) { if (this.DmOtherMailListSelect != null) this.DmOtherMailListSelect(this, new DmItemEventArgs(dm)); }

        //  未所属ロガーの一覧が選択されたときのイベント
        public event EventHandler TmRootTmListSelect;
        private void OnTmRootTmListSelect() { if (this.TmRootTmListSelect != null) this.TmRootTmListSelect(this, EventArgs.Empty); }

        //  観測生データが選択されたときのイベント
        public event EventHandler<TmItemEventArgs> TmItemNamaDataSelect;
        private void OnTmItemNamaDataSelect(TmItem tm) { if (this.TmItemNamaDataSelect != null) this.TmItemNamaDataSelect(this, new TmItemEventArgs(tm)); }

        //  電源電圧ログが選択されたときのイベント
        public event EventHandler<TmItemEventArgs> TmItemBattLogSelect;
        private void OnTmItemBattLogSelect(TmItem tm) { if (this.TmItemBattLogSelect != null) this.TmItemBattLogSelect(this, new TmItemEventArgs(tm)); }

        //  バックアップデータが選択されたときのイベント
        public event EventHandler<BackupItemSelectEventArgs> BackupItemSelect;
        private void OnBackupItemSelect(TmItem tm, DateTime timestamp) { if (this.BackupItemSelect != null) this.BackupItemSelect(this, new BackupItemSelectEventArgs(tm, timestamp)); }

        //  失敗メールの一覧が選択されたときのイベント
        public event EventHandler DirFailMailListSelect;
        private void OnDirFailMailListSelect() { if (this.DirFailMailListSelect != null) this.DirFailMailListSelect(this, EventArgs.Empty); }

        //  その他メールの一覧が選択されたときのイベント
        public event EventHandler DirOtherMailListSelect;
        private void OnDirOtherMailListSelect() { if (this.DirOtherMailListSelect != null) this.DirOtherMailListSelect(this, EventArgs.Empty); }

        //  コンボボックスのイベントハンドラ通知クラス
        public class DmItemEventArgs : EventArgs
        {
            public DmItemEventArgs(DmItem dmItem) { this.DmItem = dmItem; }
            public DmItem DmItem { get; }
        }

        //  コンボボックスのイベントハンドラ通知クラス
        public class TmItemEventArgs : EventArgs
        {
            public TmItemEventArgs(TmItem tmItem) { this.TmItem = tmItem; }
            public TmItem TmItem { get; }
        }

        /// <summary>
        /// Adds the backup timestamp on top of the TmItem, so code that handles TmItemEventArgs can
        /// also read BackupItemSelect arguments.
        /// </summary>
        public class BackupItemSelectEventArgs :  TmItemEventArgs
        {
            public BackupItemSelectEventArgs(TmItem tmItem, DateTime timestamp) : base(tmItem) { this.Timestamp = timestamp; }
            public DateTime Timestamp { get; }
        }

        public ComboBoxMain() : base()
        {
        }

        public void Init()
        {
        }

        /// <summary>
        /// Root and directory modes release both current items, so no backup-list subscription
        /// stays alive while they are shown.
        /// </summary>
        public void InitForDmRootSelect()
        {
            if (this.curDmItem != null) this.DetachDmItem();
            if (this.curTmItem != null) this.DetachTmItem();
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateDmRootDmList());
            // Items.Clear leaves no selection, so setting index 0 is a real change and dispatches
            // the first entry's event.
            this.SelectedIndex = 0;
        }

        public void InitForDmItemSelect(DmItem dm)
        {
            // Attaching must come before SelectedIndex = 0 so that the raised event carries the
            // new DmItem and not the previous one.
            this.AttachDmItem(dm);
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateDmItemTmList());
            this.Items.Add(ViewItem.CreateDmItemBattLog());
            this.SelectedIndex = 0;
        }

        public void InitForDmRecvSelect(DmItem dm)
        {
            this.AttachDmItem(dm);
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateDmRecvMailList());
            this.SelectedIndex = 0;
        }

        public void InitForDmOtherSelect(DmItem dm)
        {
            this.AttachDmItem(dm);
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateDmOtherMailList());
            this.SelectedIndex = 0;
        }

        public void InitForTmRootSelect()
        {
            if (this.curDmItem != null) this.DetachDmItem();
            if (this.curTmItem != null) this.DetachTmItem();
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateTmRootTmList());
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the two fixed entries followed by one entry per existing backup.
        /// CsvBackupList_ItemAdded relies on exactly this layout when it inserts later backups.
        /// </summary>
        public void InitForTmItemSelect(TmItem tm)
        {
            // The backup-list handlers are subscribed before the list is enumerated below.
            this.AttachTmItem(tm);
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateTmItemNamaData());
            this.Items.Add(ViewItem.CreateTmItemBattLog());

            // Descending order puts the newest backup at index 2, matching the order that
            // CsvBackupList_ItemAdded maintains.
            foreach (CsvBackupItem backupItem in tm.CsvBufNama.BackupList.GetEnum().OrderByDescending(x => x.Timestamp))
            {
                this.Items.Add(ViewItem.CreateTmItemBackupData(backupItem));
            }

            this.SelectedIndex = 0;
        }

        public void InitForDirFailSelect()
        {
            if (this.curDmItem != null) this.DetachDmItem();
            if (this.curTmItem != null) this.DetachTmItem();
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateDirFailMailList());
            this.SelectedIndex = 0;
        }

        public void InitForDirOtherSelect()
        {
            if (this.curDmItem != null) this.DetachDmItem();
            if (this.curTmItem != null) this.DetachTmItem();
            this.Items.Clear();
            this.Items.Add(ViewItem.CreateDirOtherMailList());
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// Keeps at most one current item: any earlier DmItem or TmItem is released first, and
        /// releasing a TmItem also drops its backup-list handlers.
        /// </summary>
        private void AttachDmItem(DmItem dmItem)
        {
            if (this.curDmItem != null) this.DetachDmItem();
            if (this.curTmItem != null) this.DetachTmItem();
            this.curDmItem = dmItem;
        }

        private void DetachDmItem()
        {
            this.curDmItem = null;
        }

        /// <summary>
        /// Releases any earlier item, then subscribes to the new TmItem's backup list so backup
        /// entries follow additions and removals while this item is shown.
        /// </summary>
        private void AttachTmItem(TmItem tmItem)
        {
            if (this.curDmItem != null) this.DetachDmItem();
            if (this.curTmItem != null) this.DetachTmItem();

            this.curTmItem = tmItem;
            this.curTmItem.CsvBufNama.BackupList.ItemAdded += new EventHandler<CsvBackupList.ItemAddedEventArgs>(this.CsvBackupList_ItemAdded);
            this.curTmItem.CsvBufNama.BackupList.ItemRemoved += new EventHandler<CsvBackupList.ItemRemovedEventArgs>(this.CsvBackupList_ItemRemoved);
        }

        private void DetachTmItem()
        {
            // Removal works with freshly created delegates because delegates to the same method on
            // the same instance compare equal. Every caller checks that curTmItem is non-null
            // before calling this.
            this.curTmItem.CsvBufNama.BackupList.ItemAdded -= new EventHandler<CsvBackupList.ItemAddedEventArgs>(this.CsvBackupList_ItemAdded);
            this.curTmItem.CsvBufNama.BackupList.ItemRemoved -= new EventHandler<CsvBackupList.ItemRemovedEventArgs>(this.CsvBackupList_ItemRemoved);
            this.curTmItem = null;
        }
    }
}
