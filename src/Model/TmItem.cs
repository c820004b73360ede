/*
 * Represents one measurement unit, identified by serial number and block, and tracks its latest
 * interval, battery value and error flags. CreateDirectory must run before the CSV buffers,
 * logging and DeleteDirectory can work. It attaches the shared log list, creates the unit's folder
 * under the data directory and wires the CSV buffers' events. A new CSV timestamp then raises
 * ItemUpdated, and each backup adds a log entry and saves the log. UpdateBattValue and
 * UpdateRs485ErrFlag return true, false or null for a raised flag, a cleared flag or no change.
 */
using System;
using DML2.Enums;

namespace DML2.Model
{
    /// <summary>
    /// 測定ユニットの情報。測定値をCSVファイルに保存する。
    /// </summary>
    public class TmItem
    {
        /// <summary>
        /// Set only by CreateDirectory and used by the backup handler.
        /// </summary>
        private LogList logs;

        /// <summary>測定ユニットの固有番号</summary>
        public string SerialNum { get; }
        /// <summary>測定ユニットの場所で分けられる種類A/B</summary>
        public TmBlock Block { get; }
        /// <summary>測定ユニットの固有番号A/B</summary>
        public string TmID => "TM" + this.SerialNum + this.Block.GetText();

        /// <summary>名称。ツリーノードに表示される名称用</summary>
        public string Name { get; set; }
        /// <summary>測定間隔</summary>
        public int? Interval { get; set; }
        /// <summary>最終更新日時</summary>
        public DateTime? LastUpdate { get; set; }

        /// <summary>最新バッテリ電圧(10倍された精度で保存する)</summary>
        public int? BattValue { get; private set; }

        /// <summary>最新バッテリ低下フラグ true:バッテリ低下 false:フラグ解除</summary>
        public bool BattLowFlag { get; private set; }

        /// <summary>最新RS-485エラーフラグ true:エラー false:フラグ解除</summary>
        public bool Rs485ErrFlag { get; private set; }

        /// <summary>
        /// These setters change state directly, without the transition reporting that
        /// UpdateBattValue and UpdateRs485ErrFlag do.
        /// </summary>
        public void SetBattValue(int? value)
        {
            this.BattValue = value;
        }

        public void SetBattLowFlag(bool flag)
        {
            this.BattLowFlag = flag;
        }

        public void SetRs485ErrFlag(bool flag)
        {
            this.Rs485ErrFlag = flag;
        }

        /// <summary>
        /// データロガーの固有番号
        /// </summary>
        public string ConnectDmID { get; set; }
        /// <summary>
        /// データロガーのコネクタ番号 1～12
        /// </summary>
        public int ConnectTmNum { get; set; }
        /// <summary>
        /// 外部接続検出用 測定ユニットが接続されているデータロガーの固有番号とコネクタ番号
        /// </summary>
        public string ConnectCode => this.ConnectDmID + "-TM" + this.ConnectTmNum.ToString("00") + this.Block.GetText();

        /// <summary>CSVファイルのインスタンスを保持 </summary>
        public CsvBufBatt CsvBufBatt { get; private set; }
        /// <summary>CSVファイルのインスタンスを保持 </summary>
        public CsvBufNama CsvBufNama { get; private set; }

        public TmItem(string serialNum, TmBlock block)
        {
            this.SerialNum = serialNum;
            this.Block = block;
            this.ConnectDmID = "";
            // 1 is the lowest connector number in the documented 1 to 12 range.
            this.ConnectTmNum = 1;
        }

        /// <summary>
        /// CSV作成用データフォルダの新規作成
        /// </summary>
        /// <param name="sys"></param>
        public void CreateDirectory(Sys sys)
        {
            // The folder is named like TmID: "TM", the serial number and the block text. Trim
            // strips whitespace from the ends of the whole path.
            var dir = System.IO.Path.Combine(sys.DataDir, "TM" + this.SerialNum + this.Block.GetText()).Trim();

            // The log list is attached before the folder step, so it is set even when folder
            // creation fails.
            this.logs = sys.LogList;

            if (!System.IO.Directory.Exists(dir))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(dir); // フォルダ作成
                }
                catch (Exception)
                {
                    // If the folder cannot be created, the method returns before the CSV buffers
                    // are made or their events wired.
                    return;
                }
            }

            this.CsvBufBatt = new CsvBufBatt(dir);
            this.CsvBufNama = new CsvBufNama(dir);
            // Each change of the latest CSV timestamp is passed on as ItemUpdated.
            this.CsvBufNama.CsvLastTimestampChanged += (sender, e) => { this.OnNotifyUpdated(); };

            this.CsvBufNama.BackupList.ItemAdded += this.CsvBackupList_ItemAdded;

        }

        /// <summary>
        /// CSV作成用データフォルダの削除
        /// </summary>
        public void DeleteDirectory()
        {
            // The folder is found from the battery CSV path, so CreateDirectory must have made the
            // buffers first. Otherwise CsvBufBatt is null and this line throws outside the try.
            var dir = System.IO.Path.GetDirectoryName(this.CsvBufBatt.FileNameCsv);
            try
            {
                System.IO.Directory.Delete(dir, true);
            }
            catch (Exception)
            {
                // On failure the buffers are kept, so the item still points at its files.
                return;
            }
            this.CsvBufBatt = null;
            this.CsvBufNama = null;
        }

        /// <summary>
        /// バッテリ値を更新する バッテリ低下の場合trueを戻り値に返す
        /// </summary>
        /// <param name="battValue">電池電圧</param>
        /// <param name="battLimit">電池低下閾値</param>
        /// <returns>バッテリ低下ならtrue 変化なしならnull 復帰ならfalse</returns>
        public bool? UpdateBattValue(int? battValue, int battLimit)
        {
            // The value is stored even when the flag does not change. Null clears the stored value
            // and reports no change.
            this.BattValue = battValue;

            if (battValue == null) return null;

            // The flag rises below battLimit but clears only above battLimit + 5. With a limit of
            // 30, 29 sets it (true), 33 leaves it set (null) and 36 clears it (false).
            if (battLimit > battValue && !BattLowFlag)
            {
                this.BattLowFlag = true;
                return true;
            }
            else if ((battLimit + 5) < battValue && BattLowFlag)
            {
                this.BattLowFlag = false;
                return false;
            }

            return null;
        }

        /// <summary>
        /// RS-485エラーを更新する RS-485エラーの場合trueを戻り値に返す
        /// </summary>
        /// <param name="value"></param>
        /// <returns>通信不良ならtrue 変化なしならnull 復帰ならfalse</returns>
        public bool? UpdateRs485ErrFlag(bool value)
        {
            bool? result = null;

            // Only transitions are reported: false to true gives true, true to false gives false,
            // and an unchanged value gives null. The new value is stored in every case.
            if (!Rs485ErrFlag && value != false) result = true;
            else if (Rs485ErrFlag && value == false) result = false;
            this.Rs485ErrFlag = value;
            return result;
        }

        private void CsvBackupList_ItemAdded(object sender, CsvBackupList.ItemAddedEventArgs e)
        {
            var name = this.SerialNum;
            // Units with no block are shown without a block suffix.
            if (this.Block != TmBlock.None)
            {
                name += "(" + this.Block.GetText() + ")";
            }
            // Each backup adds an Info entry and saves the whole log file right away.
            this.logs.Add(LogType.Info, LogLevel.Info,
                 $"データロガー「{name}」－「{e.CsvBackupItem.Timestamp.ToString("yyyy年MM月")}」のデータがバックアップに移動しました。", "");
            this.logs.Save();
        }


        /// <summary> 通知処理を行うイベント </summary>
        public event EventHandler ItemUpdated;

        /// <summary>通知処理</summary>
        public void OnNotifyUpdated()
        {
            // Raises ItemUpdated with empty args. Being public, it can be called from outside the
            // class as well as by the CSV timestamp handler.
            this.ItemUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
