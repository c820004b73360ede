/*
 * Keeps an ordered list of DmItem entries, stored in DmList.xml under the data directory. It
 * raises events when entries are added, removed or moved, or when an entry reports an update. The
 * constructor loads the file at once. Load refills the list by passing each read item through Add,
 * so loaded items get their directory and update hook just as added ones do. Add, Remove and item
 * updates set IsModified, while Load and Save clear it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DML2.IO.DmListIO;

namespace DML2.Model
{
    /// <summary>
    /// データロガーのリストを管理する
    /// </summary>
    public class DmList
    {
        public class DmItemEventArgs : EventArgs
        {
            public DmItemEventArgs(DmItem dmItem)
            {
                this.DmItem = dmItem;
            }
            public DmItem DmItem { get; }
        }

        private readonly Sys sys;
        private readonly List<DmItem> mainBuf;

        public string FileName { get; private set; }
        public bool IsModified { get; private set; }
        public int Count { get { return this.mainBuf.Count; } }

        public DmList(Sys sys)
        {
            this.sys = sys;
            this.mainBuf = new List<DmItem>();

            // FileName and mainBuf must exist before Load runs, because Load clears mainBuf and
            // fills it again.
            this.FileName = System.IO.Path.Combine(sys.DataDir, "DmList.xml");
            this.Load();
        }

        /// <summary>レポジトリにアイテムを追加 コマンド用</summary>
        public bool Add(DmItem dmItem)
        {
            // An item with a DmID that is already present is refused with false, before any
            // directory is created or handler attached.
            if (this.Contains(dmItem.DmID)) return false; // すでに登録済みならエラー

            dmItem.CreateDirectory(this.sys);
            // The list subscribes to the item's ItemUpdated, so item changes are raised again as
            // this list's ItemUpdated and mark the list modified. Remove detaches this handler.
            dmItem.ItemUpdated += this.DmItem_ItemUpdated;

            this.mainBuf.Add(dmItem);
            this.OnItemAdded(dmItem);

            return true;
        }

        /// <summary>レポジトリからアイテムを削除 コマンド用</summary>
        public void Remove(string id)
        {
            // GetItem also matches by serial number, so Remove and MoveToLast accept either key.
            // An unknown id does nothing.
            var dmItem = this.GetItem(id);
            if (dmItem is null) return;

            this.mainBuf.Remove(dmItem);
            dmItem.ItemUpdated -= this.DmItem_ItemUpdated;
            this.OnItemRemoved(dmItem);

            // The folder is deleted only after listeners have been told of the removal.
            dmItem.DeleteDirectory();
        }

        public bool Contains(string id)
        {
            return this.mainBuf.Any(x => x.DmID == id);
        }

        public DmItem GetItem(string id)
        {
            // Matches the whole DmID, or the serial number that MailSorter looks up, so an id that
            // is part of another never finds that other item.
            return this.mainBuf.FirstOrDefault(x => x.DmID == id || x.SerialNum == id);
        }

        public IEnumerable<DmItem> GetEnum()
        {
            // Returns the live list, not a copy. Calling Add, Remove or MoveToLast while
            // enumerating it makes the enumeration throw.
            return this.mainBuf;
        }

        /// <summary>
        /// 指定されたアイテムを最終行に送る
        /// </summary>
        /// <param name="id"></param>
        public void MoveToLast(string id)
        {
            var dmItem = this.GetItem(id);
            if (dmItem is null) return;

            // Removing and then adding puts the item at the end: with the order A, B, C, moving B
            // gives A, C, B. Only ItemMoved is raised, not ItemAdded or ItemRemoved.
            this.mainBuf.Remove(dmItem);
            this.mainBuf.Add(dmItem);
            OnItemMoved(dmItem);
        }

        public event EventHandler<DmItemEventArgs> ItemAdded;
        private void OnItemAdded(DmItem dm)
        {
            this.IsModified = true;
            this.ItemAdded?.Invoke(this, new DmItemEventArgs(dm));
        }

        public event EventHandler<DmItemEventArgs> ItemRemoved;
        private void OnItemRemoved(DmItem dm)
        {
            this.IsModified = true;
            this.ItemRemoved?.Invoke(this, new DmItemEventArgs(dm));
        }

        public event EventHandler<DmItemEventArgs> ItemUpdated;
        private void OnItemUpdated(DmItem dm)
        {
            this.IsModified = true;
            this.ItemUpdated?.Invoke(this, new DmItemEventArgs(dm));
        }
        /// <summary>
        /// The sender is cast with as, so a sender that is not a DmItem arrives as a null DmItem in
        /// the event args.
        /// </summary>
        private void DmItem_ItemUpdated(object sender, EventArgs e) => this.OnItemUpdated(sender as DmItem);

        public event EventHandler<DmItemEventArgs> ItemMoved;
        private void OnItemMoved(DmItem dm)
        {
            // Unlike the other raisers, this one leaves IsModified unchanged.
            this.ItemMoved?.Invoke(this, new DmItemEventArgs(dm));
        }

        public void Load()
        {
            var reader = new FileReader(this);

            reader.Read();

            // Each Add raises ItemAdded and skips any DmID that is already present. IsModified is
            // reset after the loop, so a fresh load counts as unmodified.
            this.mainBuf.Clear();
            foreach (var item in reader.ReadedItems) this.Add(item);

            this.IsModified = false;
        }

        public void Save()
        {
            var writer = new FileWriter(this);

            writer.Write();

            this.IsModified = false;
        }
    }
}
