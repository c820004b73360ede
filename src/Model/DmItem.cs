/*
 * One device identified by a serial number, whose data lives in a DM-prefixed folder under the
 * data directory. CreateDirectory must run before the buffers exist: it builds the battery log and
 * two mail buffers in that folder. DeleteDirectory removes the folder and drops the buffers.
 * UpdateBattValue records each battery reading and reports when the low-battery alert starts or
 * ends.
 */
using System;
using System.IO;

namespace DML2.Model
{
	public class DmItem
    {
		private LogList logs;

		public DmItem(string serialNum)
		{
			this.SerialNum	= serialNum;
		}


		public void CreateDirectory(Sys sys)
		{
            string	dir = Path.Combine(sys.DataDir, "DM" + this.SerialNum);

			this.logs = sys.LogList;

			// If the folder cannot be created, the method returns early and the three buffers keep
			// their previous values.
			if(!Directory.Exists(dir))
			{
				try
				{
					Directory.CreateDirectory(dir);
				}
				catch (Exception)
                {
					return;
                }
			}


			this.CsvBufBatt			= new CsvBufBatt(dir);
			this.MailBufRecv        = new MailBuf(Enums.MailBufType.DmRecv,  this.DmID, Path.Combine(dir, "MailRecv.xml"));
			this.MailBufOther       = new MailBuf(Enums.MailBufType.DmOther, this.DmID, Path.Combine(dir, "MailOther.xml"));
		}

		public void DeleteDirectory()
		{
			var	dir = Path.GetDirectoryName(this.CsvBufBatt.FileNameCsv);

            try
            {
				// On failure the buffers are kept; they are set to null only after the folder is
				// gone.
				Directory.Delete(dir, true);
			}
            catch (Exception)
            {
				return;
            }

			this.CsvBufBatt			= null;
			this.MailBufRecv        = null;
			this.MailBufOther       = null;
		}

		public bool? UpdateBattValue(int? battValue, int battLimit)
        {
			this.BattValue = battValue;

			if (!battValue.HasValue)
			{
				return (null);
			}
			

			// Hysteresis around battLimit: with 112, a reading of 111 raises the alert and returns
			// true. Readings of 115 and 117 return null while the alert stays on, and 118 clears
			// it and returns false. A null reading is stored but leaves the flag unchanged.
			if(
				(battLimit > battValue) &&
				!this.BattLowFlag)
			{
				// アラート
				this.BattLowFlag = true;
				return (true);
			}

			if (
				(battValue > battLimit + 5) &&
				this.BattLowFlag)
			{
				// アラート解除
				this.BattLowFlag = false;
				return (false);
			}

			return (null);

		}

		

		// シリアル番号
		public string	SerialNum		{ get; }

		// DM+シリアル番号 (表示用)
		public string	DmID
        {
			get => "DM" + this.SerialNum;
        }

		public string	MailAddress		{ get; set; }
		public string	DeviceName		{ get; set; }
		public string	Name			{ get; set; }
		public int?		Interval		{ get; set; }
		public int?		BaseHour		{ get; set; }
		public DateTime? LastUpdate		{ get; set; }

		public int?		BattValue		{ get; private set; }
        public bool BattLowFlag      { get; private set; }


        public void SetBattValue(int? value)       { this.BattValue        = value; }
        public void SetBattLowFlag(bool flag)      { this.BattLowFlag      = flag;  }



		// バッテリー
		public CsvBufBatt	CsvBufBatt { get; private set; }

		// メールバッファ
		public MailBuf		MailBufRecv { get; private set; }
		public MailBuf		MailBufOther { get; private set; }



		// DMアイテムが更新された時に発生するイベント
		public event EventHandler	ItemUpdated;

		public void OnNotifyUpdated()
		{
			this.ItemUpdated?.Invoke(this, EventArgs.Empty);
		}
	}


}
