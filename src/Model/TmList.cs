/*
 * Holds the registered TM units in memory, loads and saves them as TmList.xml in the data
 * directory, and raises events that views use to mirror changes. Add rejects a serial number that
 * clashes by block: no-block conflicts with any block, and A and B each conflict with themselves
 * and with no-block. Giving a unit a DM channel disconnects other units with a different serial
 * number on that DM and channel. IsModified is set by every change event and cleared after Load
 * and Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DML2.IO.TmListIO;
using DML2.Enums;

namespace DML2.Model
{
    public class TmList
    {
        public class TmItemEventArgs : EventArgs
        {
            public TmItemEventArgs(TmItem tmItem)
            {
                TmItem = tmItem;
            }

            public TmItem TmItem { get; }
        }

        // プロパティ

        private readonly Sys sys;

        private readonly List<TmItem> mainBuf; // TMユニットのリスト（保存データ）

        public string FileName { get; private set; } // 保存ファイル名

        public bool IsModified { get; private set; } // 保存ファイル未作成あるいは内容変更したかどうかのフラグ

        public int Count { get => mainBuf.Count; }

        // コンストラクタ

        public TmList(Sys sys)
        {
            this.sys = sys;
            mainBuf = new List<TmItem>();
            FileName = Path.Combine(sys.DataDir, "TmList.xml");
            // Load runs inside the constructor, so handlers attached afterwards miss the ItemAdded
            // events raised while loading.
            Load();
        }

        // メソッド（アイテム操作）

        public bool Add(TmItem tmItem)
        {
            // For example, with serial X registered under block A, adding X under block B
            // succeeds, while adding X with no block fails.
            switch (tmItem.Block)
            {
                case TmBlock.A:
                    if (Contains(tmItem.SerialNum, TmBlock.None)) return false; // TMブロックなしと重複
                    if (Contains(tmItem.SerialNum, TmBlock.A)) return false;    // TMブロックA重複
                    break;

                case TmBlock.B:
                    if (Contains(tmItem.SerialNum, TmBlock.None)) return false; // TMブロックなしと重複
                    if (Contains(tmItem.SerialNum, TmBlock.B)) return false;    // TMブロックB重複
                    break;

                default:
                    if (Contains(tmItem.SerialNum, TmBlock.None)) return false; // TMブロックなし重複
                    if (Contains(tmItem.SerialNum, TmBlock.A)) return false;    // TMブロックAと重複
                    if (Contains(tmItem.SerialNum, TmBlock.B)) return false;    // TMブロックBと重複
                    break;
            }

            // 他にDM接続番号を設定している TM あった場合、その同じ接続番号のものを未接続にする
            Disconnect(tmItem.ConnectDmID, tmItem.ConnectTmNum, tmItem.SerialNum);

            // CSVディレクトリ
            tmItem.CreateDirectory(sys);

            // Subscribing here turns per-item updates into this list's ItemUpdated event; Remove
            // unsubscribes again.
            tmItem.ItemUpdated += TmItem_ItemUpdated;

            mainBuf.Add(tmItem);

            OnItemAdded(tmItem);

            return true;
        }

        public void Remove(string id)
        {
            TmItem tmItem = GetItem(id);
            if (tmItem == null) return;

            // The item is removed and its event raised before its CSV directory is deleted.
            mainBuf.Remove(tmItem);
            tmItem.ItemUpdated -= TmItem_ItemUpdated;

            OnItemRemoved(tmItem);

            // CSVディレクトリ削除
            tmItem.DeleteDirectory();
        }

        public bool Contains(string serialNum, TmBlock block)
        {
            return mainBuf.Any(x => x.SerialNum == serialNum && x.Block == block);
        }

        public TmItem GetItem(string serialNum, TmBlock block)
        {
            return mainBuf.FirstOrDefault(x => (x.SerialNum == serialNum) && (x.Block == block));
        }

        public TmItem GetItem(string id)
        {
            return mainBuf.FirstOrDefault(x => x.TmID == id);
        }

        public IEnumerable<TmItem> GetEnum()
        {
            return mainBuf;
        }

        public TmItem[] GetDmConnectItems(string dmID)
        {
            // Matches ConnectDmID exactly, so "" returns the unconnected units; results are
            // ordered by ConnectCode.
            return mainBuf.Where(x => x.ConnectDmID == dmID).OrderBy(x => x.ConnectCode).ToArray();
        }

        public void UpdateConnectInfo(TmItem tm, string connectDmID, int connectTmNum)
        {
            // 接続DM未変更の場合は何もしない
            if ((tm.ConnectDmID == connectDmID) && (tm.ConnectTmNum == connectTmNum)) return;

            // 他にDM接続番号を設定している TM あった場合、その同じ接続番号のものを未接続にする
            Disconnect(connectDmID, connectTmNum, tm.SerialNum);

            if (connectDmID == "")
            {
                // 未接続になるときは電池切れと485通信エラーフラグをクリアしておく
                tm.SetBattLowFlag(false);
                tm.SetRs485ErrFlag(false);
            }
            // Disconnect has already run, so other units with a different serial number no longer
            // hold this channel.
            tm.ConnectDmID = connectDmID;
            tm.ConnectTmNum = connectTmNum;
            OnItemConnectChanged(tm);
            IsModified = true;    
        }

        /// <summary>
        /// Frees a DM channel by resetting every unit on it to unconnected with number 1. Units
        /// with escapeSerialNum are skipped, so units sharing that serial keep the channel. An
        /// empty DM ID displaces nothing.
        /// </summary>
        private void Disconnect(string connectDmID, int connectTmNum, string escapeSerialNum)
        {
            if (connectDmID == "") return;

            foreach (var tm in mainBuf)
            {
                if (tm.SerialNum == escapeSerialNum) continue;

                if (tm.ConnectDmID != connectDmID) continue;
                if (tm.ConnectTmNum != connectTmNum) continue;

                tm.SetBattLowFlag(false);
                tm.SetRs485ErrFlag(false);
                tm.ConnectDmID = "";
                tm.ConnectTmNum = 1;
                // Each displaced unit raises ItemConnectChanged, which also sets IsModified.
                OnItemConnectChanged(tm);
            }
        }

        // メソッド（ファイル操作）
        public void Load()
        {
            var fileReader = new FileReader(this);
            fileReader.Read();

            // Items pass through Add. Serial clashes are therefore dropped, channel clashes
            // disconnect earlier units, directories are created, and ItemAdded fires per item;
            // IsModified is reset afterwards.
            mainBuf.Clear();
            foreach (var item in fileReader.ReadedItems) Add(item);

            IsModified = false;
        }

        public void Save()
        {
            FileWriter fileWriter = new FileWriter(this);
            fileWriter.Write();
            IsModified = false;
        }

        public event EventHandler<TmItemEventArgs> ItemAdded;  // TMユニットが追加されたときに発生するイベント

        private void OnItemAdded(TmItem tm)
        {
            IsModified = true;
            ItemAdded?.Invoke(this, new TmItemEventArgs(tm));
        }

        public event EventHandler<TmItemEventArgs> ItemRemoved; // TMユニットが削除されたときに発生するイベント

        private void OnItemRemoved(TmItem tm)
        {
            IsModified = true;
            ItemRemoved?.Invoke(this, new TmItemEventArgs(tm));
        }

        public event EventHandler<TmItemEventArgs> ItemUpdated; // TMユニットが変更されたときに発生するイベント

        private void OnItemUpdated(TmItem tm)
        {
            IsModified = true;
            ItemUpdated?.Invoke(this, new TmItemEventArgs(tm));
        }

        private void TmItem_ItemUpdated(object sender, EventArgs e)
        {
            // Only TmItem events are subscribed here, so sender is the updated unit.
            OnItemUpdated(sender as TmItem);
        }

        public event EventHandler<TmItemEventArgs> ItemConnectChanged; // DM接続情報が変更されたときに発生するイベント

        private void OnItemConnectChanged(TmItem tm)
        {
            IsModified = true;
            ItemConnectChanged?.Invoke(this, new TmItemEventArgs(tm));
        }
    }
}
