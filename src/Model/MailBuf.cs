/*
 * Buffers the mails of one buffer type and one data logger, in two phases. In standby, new mails
 * wait in tempBuf. After Open, the stored mails are read into mainBuf and new mails go straight
 * there. RealNums counts all mails, including those not loaded. It is stored in a separate
 * property file that the constructor reads. Save merges pending mails into the stored ones, trims
 * the oldest down to MaxNums and writes both files. When the buffer was not opened, Save then
 * returns to standby.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DML2.Enums;
using DML2.IO.MailBufIO;

namespace DML2.Model
{
    /// <summary>
    /// 送受信バッファのクラス
    /// </summary>
    public class MailBuf
    {
        public class MailItemEventArgs : EventArgs
        {
            public MailItemEventArgs(MailItem mailItem)
            {
                this.MailItem = mailItem;
            }
            public MailItem MailItem { get; }
        }
        public class ItemRemovedEventArgs : EventArgs
        {
            public ItemRemovedEventArgs(MailItem[] array)
            {
                this.MailItemList = array;
            }
            public MailItem[] MailItemList { get; }
        }
        public class NumsChangedEventArgs : EventArgs
        {
            public NumsChangedEventArgs(int nums)
            {
                this.Nums = nums;
            }
            public int Nums { get; }
        }

        /// <summary>メール送受信バッファの種類</summary>
        public MailBufType Type { get; }
        /// <summary>メール送受信バッファに紐づくデータロガーID</summary>
        public string DmID { get; }
        /// <summary>バッファサイズの最大値</summary>
        public int MaxNums=> 1000;
        /// <summary>バッファファイル名</summary>
        public String FileNameBuf { get; private set; }
        /// <summary>プロパティファイル名</summary>
        public String FileNameProperty { get; private set; }
        /// <summary>BufferingPhaseに遷移時有効</summary>
        public bool IsOpened { get; private set; }
        /// <summary>差分出力</summary>
        public bool IsModified { get; private set; }
        /// <summary>現在のバッファサイズ</summary>
        public int Nums => Math.Min(this.RealNums, this.MaxNums);

        private readonly List<MailItem> mainBuf;
        private readonly List<MailItem> tempBuf;
        /// <summary>
        /// The count covers mainBuf, tempBuf and the stored file. It can exceed MaxNums while the
        /// buffer is closed, because Add does not trim then.
        /// </summary>
        private int realNums;
        /// <summary>メール中止の場合は最大サイズを超えてカウント可能</summary>
        public int RealNums
        {
            get { return this.realNums; }
            set
            {
                if (this.realNums == value) { return; }
                this.realNums = value;
                // NumsChanged fires only for counts up to MaxNums. Going from 1000 to 1001 raises
                // nothing, while dropping back to 1000 raises it with 1000.
                if (this.realNums <= this.MaxNums)
                {
                    this.OnNumsChanged(this.realNums);
                }
            }
        }

        /// <summary>送受信バッファの初期化</summary>
        public MailBuf(MailBufType type, string dmID, string filename)
        {
            this.Type = type;
            this.DmID = dmID;
            // realNums already starts at 0, so this assignment raises no event.
            this.RealNums = 0;
            this.IsOpened = false;
            this.IsModified = false;

            this.mainBuf = new List<MailItem>();
            this.tempBuf = new List<MailItem>();

            this.FileNameBuf = filename;
            var extention = Path.GetExtension(filename);
            // The property file name is the buffer name with its extension replaced, so
            // "dir/A.xml" becomes "dir/APropertyX.xml" with the suffix "Property.xml", that is
            // "dir/AProperty.xml". A name with no extension simply gets the suffix appended.
            this.FileNameProperty = filename.Substring(0, filename.Length - extention.Length);
            this.FileNameProperty += "Property.xml";

            var propertyReader = new PropertyReader(this);
            propertyReader.Read();
            // Any NumsChanged raised here fires during construction, before a listener can be
            // attached.
            this.RealNums = propertyReader.Nums;
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// メール送受信バッファにメールデータを追加する。
        /// </summary>
        public void Add(MailItem mailItem)
        {
            if (this.IsOpened)
            {
                this.mainBuf.Add(mailItem);
                this.RealNums++;
                // While open, each add is trimmed at once. With 1000 mails, the 1001st removes
                // mainBuf[0], raising ItemRemoved, before ItemAdded fires for the new mail.
                while (this.RealNums > this.MaxNums) { this.Remove(this.mainBuf[0]); }
                this.OnItemAdded(mailItem);
            }
            else
            {
                this.tempBuf.Add(mailItem);
                // While closed, only the count grows: no ItemAdded is raised and nothing is
                // trimmed until Save.
                this.RealNums++;
            }

            this.IsModified = true;
        }

        /// <summary>
        /// メール送受信バッファから指定のメールデータを削除する。
        /// </summary>
        public void Remove(MailItem mailItem)
        {
            this.mainBuf.Remove(mailItem);
            this.RealNums--;
            this.OnItemRemoved(new MailItem[] { mailItem });
            this.IsModified = true;
        }

        /// <summary>
        /// メール送受信バッファから指定のメールデータ群を削除する。
        /// </summary>
        public void RemoveRange(MailItem[] array)
        {
            // Each element is removed at its first match. RealNums drops by the array length, and
            // one ItemRemoved event carries the whole array.
            for(var i=0; i < array.Length; i++) { this.mainBuf.Remove(array[i]); }
            this.RealNums-=array.Length;

            this.OnItemRemoved(array);
            this.IsModified = true;
        }

        /// <summary>
        /// メール送受信バッファを走査する。
        /// </summary>
        public IEnumerable<MailItem> GetEnum()
        {
            // Returns the live list. It is empty after construction and after GoToStandby.
            return this.mainBuf;
        }

        /// <summary>
        /// IOコマンド: メール送受信バッファをBufferingPhaseに遷移する。
        /// </summary>
        public void Open()
        {
            // Reading the file replaces the main list; mails still pending in tempBuf are appended
            // and left modified, so the next Save writes them.
            this.LoadMainBuf();
            this.mainBuf.AddRange(this.tempBuf);
            this.IsOpened = true;
            this.IsModified = this.tempBuf.Count > 0;
            this.tempBuf.Clear();
        }

        /// <summary>
        /// IOコマンド: メール送受信バッファを保存する。
        /// </summary>
        public void Save()
        {
            // When closed with no pending mail, there is nothing to write, and the files are left
            // untouched.
            if (!this.IsOpened && this.tempBuf.Count == 0) { return; }
            // When closed, the stored mails are read first, so the pending ones are appended
            // rather than overwriting the file.
            if (!this.IsOpened) { this.LoadMainBuf(); this.mainBuf.AddRange(this.tempBuf); }
            // Trimming goes through Remove, so ItemRemoved and NumsChanged fire even when closed.
            // With 998 stored and 5 pending, RealNums is 1003, and the three oldest mails are
            // dropped.
            while (this.RealNums > this.MaxNums) { this.Remove(this.mainBuf[0]); }

            this.SaveMainBuf();
            this.IsModified = false;

            // A buffer that was not opened goes back to standby and drops the loaded list.
            if (!this.IsOpened) { this.GoToStandby(); }
        }

        /// <summary>
        /// IOコマンド: メール送受信バッファをStandbyPhaseに遷移する。
        /// </summary>
        public void GoToStandby()
        {
            // Both lists are cleared without saving, and RealNums is left unchanged.
            this.mainBuf.Clear();
            this.tempBuf.Clear();
            this.IsOpened = false;
            this.IsModified = false;
        }

        //--------------------------------------------------------------------
        private void LoadMainBuf()
        {
            var reader = new FileReader(this);

            reader.Read();
            this.mainBuf.Clear();
            // The file's contents replace mainBuf, which is why Open and Save add tempBuf only
            // after reading.
            this.mainBuf.AddRange(reader.ReadedItems);
        }

        private void SaveMainBuf()
        {
            var writer = new FileWriter(this);
            writer.Write();

            // The property file is written after the buffer file. The constructor reads RealNums
            // from it.
            var propertyWriter = new PropertyWriter(this);
            propertyWriter.Write();
        }
        //--------------------------------------------------------------------
        public event EventHandler<MailItemEventArgs> ItemAdded;
        private void OnItemAdded(MailItem mailItem)
        {
            this.ItemAdded?.Invoke(this, new MailItemEventArgs(mailItem));
        }

        public event EventHandler<ItemRemovedEventArgs> ItemRemoved;
        private void OnItemRemoved(MailItem[] array)
        {
            this.ItemRemoved?.Invoke(this, new ItemRemovedEventArgs(array));
        }

        public event EventHandler<MailItemEventArgs> ItemModified;
        /// <summary>
        /// Unlike the other raisers, this one is public, so code that changes a MailItem in place
        /// can notify listeners. It does not set IsModified.
        /// </summary>
        public void OnItemModified(MailItem mailItem)
        {
            this.ItemModified?.Invoke(this, new MailItemEventArgs(mailItem));
        }

        public event EventHandler<NumsChangedEventArgs> NumsChanged;
        private void OnNumsChanged(int nums)
        {
            this.NumsChanged?.Invoke(this, new NumsChangedEventArgs(nums));
        }
    }
}
