/*
 * Battery log buffer over BattLog.csv that keeps at most MaxRows rows. While the buffer is closed,
 * Add queues rows in tempBuf; Save then opens the file, merges them, saves and returns to standby.
 * An opened buffer saves directly. IsModified marks unsaved changes and is cleared by Open, Save
 * and GoToStandby.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DML2.Model
{
	public class CsvBufBatt : CsvBuf
    {
		// ************************************************
		// 最大行数
		public int	MaxRows { get; private set; }


		// **********************************
		// CsvBufの保存ロジック
		private readonly SortedList<DateTime, CsvLine>	tempBuf;
		public bool IsModified { get; private set; }




		// ***********************************************
		// ***********************************************
		// ***********************************************
		// メソッド


		public CsvBufBatt(
			string 	dataDir
		)
		: base(
			CsvValueBatt.Creater,
			dataDir,
			"BattLog.csv"
		)
		{
			this.tempBuf		= new SortedList<DateTime, CsvLine>();

			this.MaxRows = 20000;
			this.IsModified = false;
		}

		// ***********************************************
		public void Add(CsvLine line)
		{
			var	lines = new CsvLine[] { line };

			if(this.IsOpened)
			{
				base.AddRange(lines);

				// Drops the oldest rows beyond the cap. With MaxRows 20000 and Count 20003,
				// indexes 0, 1 and 2 are removed through the override, which also sets IsModified.
				if(this.Count > this.MaxRows)
				{
					var	indexes = new int[this.Count - this.MaxRows];
					for(int i = 0; i < indexes.Length ; ++i)
					{
						indexes[i] = i;
					}
					this.RemoveRange(indexes);
				}
			}
			else
			{
				foreach(var l in lines)
				{
					// A row whose timestamp is already queued is dropped; rows already in the file
					// are filtered later by AddRange.
					if(!this.tempBuf.ContainsKey(l.Timestamp))
					{
						this.tempBuf.Add(l.Timestamp, l);
					}
				}
			}


			this.IsModified = true;
		}

        public override void RemoveRange(int[] indexes)
        {
			base.RemoveRange(indexes);

			this.IsModified = true;
        }

		// ***********************************************
		public override void Open()
		{
			base.Open();

			this.IsModified = false;
		}

		// ***********************************************
		public override void Save()
		{
			if(this.IsOpened)
			{
				// オープン済み
				base.Save();

				this.IsModified = false;
				return;
			}

			// Opens the file only for the merge and closes it afterwards, so the buffer returns to
			// standby and tempBuf is emptied. Each row goes through Add, which keeps the cap.
			base.Open();
			foreach (var l in tempBuf.Values.ToArray()) { Add(l); }
			base.Save();

			this.GoToStandby();
		}

		/// <summary>
		/// Closing frees the loaded rows, and clearing tempBuf discards anything queued but not
		/// saved.
		/// </summary>
		public void GoToStandby()
		{
			this.Close();
			this.tempBuf.Clear();

			this.IsModified = false;
		}

	}
}
