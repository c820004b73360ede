/*
 * Buffer over NamaData.csv, capped at MaxRows rows; when the cap is exceeded it moves whole
 * calendar months of the oldest rows into monthly backup files. Rows added while the buffer is
 * closed wait in tempBuf until Save merges them into the file and returns to standby. BackupList
 * is built from the backup files already in the data directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DML2.Model
{
	public class CsvBufNama : CsvBuf
	{
		// ************************************************
		// 最大行数
		public int	MaxRows { get; private set; }


		// **********************************
		// CsvBufの保存ロジック
		private readonly SortedList<DateTime, CsvLine>	tempBuf;
		public bool IsModified { get; private set; }


		// **********************************
		// バックアップ
		public CsvBackupList	BackupList	{ get; private set; }



		// ***********************************************
		// ***********************************************
		// ***********************************************
		// メソッド


		public CsvBufNama(
			string 	dataDir
		)
		: base(
			CsvValueNama.Creater,
			dataDir,
			"NamaData.csv"
		)
		{
			this.tempBuf		= new SortedList<DateTime, CsvLine>();
			this.BackupList		= new CsvBackupList(dataDir);

			this.MaxRows	= 65000;
			this.IsModified	= false;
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
			if (this.IsOpened)
			{
				// オープン済み
				base.Save();

				this.IsModified = false;
				return;
			}

			base.Open();
			// This calls the override, and because the buffer is now open it adds the queued rows
			// and runs ExecBackup when the count is over the cap.
			AddRange(tempBuf.Values.ToArray());

			if (this.Count > this.MaxRows)
			{
				this.ExecBackup();
			}
			base.Save();

			this.GoToStandby();
		}

		public void GoToStandby()
		{
			this.Close();
			this.tempBuf.Clear();

			this.IsModified = false;
		}

        public override void AddRange(CsvLine[] lines)
		{
			if (this.IsOpened)
			{
				base.AddRange(lines);

				if(
					this.Count > this.MaxRows
				)
				{
					this.ExecBackup();
				}
			}
			else
			{
				foreach (var l in lines)
				{
					if (!this.tempBuf.ContainsKey(l.Timestamp))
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
		private void ExecBackup()
		{
			// Each pass moves the month of the first row. A first row in May 2023 gives the key
			// 2023-05-01 and moves every May 2023 row, so the count can end well below MaxRows.
			while(this.Count > this.MaxRows)
            {
				// 先頭行を取得
				var	line0 = this.GetFirstLine();

				// 比較用タイムスタンプ
				DateTime	timestamp = new DateTime(
					line0.Timestamp.Year,
					line0.Timestamp.Month,
					1,
					0, 0, 0
				);

				// バックアップ対象
				var	lines = this.GetEnum().Where(x =>
					(x.Timestamp.Year == timestamp.Year) &&
					(x.Timestamp.Month == timestamp.Month)
				);

				// バックアップ先を取得
				CsvBackupItem	csvBackupItem = this.BackupList.GetItem(timestamp);

				// バックアップ先がなければ新規作成
				if(csvBackupItem == null)
                {
					csvBackupItem = this.BackupList.Create(timestamp);
                }


				var	csvBuf = csvBackupItem.CsvBuf;
				// A backup buffer that was already open stays open after the write; one opened
				// here is closed again.
				bool	wasOpen = csvBuf.IsOpened;

				// バックアップ用パケットオープン
				if(!wasOpen)
                {
					csvBuf.Open();
				}

				// バックアップ
				csvBuf.AddRange(lines.ToArray());
				// The rows are saved before they leave this buffer. Because rows are sorted by
				// timestamp, the month's n rows are indexes 0 to n-1, which is the index list
				// removed afterwards.
				csvBuf.Save();

				// オープンしてなかったら閉じる
				if(!wasOpen)
                {
					csvBuf.Close();
                }

				// バックアップしたパケットを削除
				base.RemoveRange(
					lines.Select((x, i) => i).ToArray()
				);
			}
		}
	}
}
