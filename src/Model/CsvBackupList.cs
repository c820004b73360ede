/*
 * Keeps the monthly backup buffers found in or added to the data directory, one item per month
 * timestamp. The constructor scans existing CSV files. Create adds an item only when its timestamp
 * is new, and Remove drops an item and deletes its files. Both raise events so listeners can
 * follow the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DML2.Model
{
	public class CsvBackupList
	{
		// ----------------------------------------------------------
		// バックアップアイテムのリスト
		private List<CsvBackupItem>	backupList = new List<CsvBackupItem>();

		public string	DataDir	{ get; }

        public CsvBackupList(string dataDir)
        {
			DataDir = dataDir;

			// ディレクトリからファイルを拾いバックアップリストを作成
			try
			{ 

				// Any exception, such as an unreadable directory or a year that DateTime rejects,
				// ends the scan and keeps the items added before it.
				var	directoryInfo = new DirectoryInfo(dataDir);

				// A name such as 2023-05-Backup.csv splits into 2023, 05 and Backup.csv and yields
				// May 2023. A name with fewer than three parts or non-numeric leading parts is
				// skipped.
				foreach (var fileInfo in directoryInfo.GetFiles(@"*.csv", SearchOption.TopDirectoryOnly))
				{
					string[] parts = fileInfo.Name.Split('-');

					if(
						parts.Length >= 3 &&
						int.TryParse(parts[0], out int year) &&	// 年
						int.TryParse(parts[1], out int month) &&	// 月
						month >= 1 && month <= 12
					)
					{
						// A month outside 1..12, such as 13, is passed over above, so it cannot stop
						// the scan of the later files.
						Create(new DateTime(year, month, 1, 0, 0, 0));
					}
				}

			}
			catch(Exception)
			{

			}
		}

		/// <summary>
		/// Returns null, and raises nothing, when an item with the timestamp already exists. Items
		/// created from the constructor raise ItemAdded before anyone can have subscribed.
		/// </summary>
		public CsvBackupItem Create(DateTime timestamp)
		{
			if(this.Contains(timestamp))
			{
				return null;
			}

			var	item = new CsvBackupItem(timestamp, DataDir);


			// アイテム追加
			backupList.Add(item);
			OnItemAdded(item);

			return item;
		}

		public void Remove(CsvBackupItem backupItem)
		{
			backupList.Remove(backupItem);
			// The event fires before the files are deleted, and a failed delete is swallowed, so
			// the item leaves the list even if its files remain.
			OnItemRemoved(backupItem);


			// ファイルを削除
			try
			{
				File.Delete(backupItem.CsvBuf.FileNameCsv);
				File.Delete(backupItem.CsvBuf.FileNameProperty);
			}
			catch(Exception)
			{

			}
		}

		public bool Contains(DateTime timestamp)
		{
			return (
				backupList.Any(x => x.Timestamp == timestamp)
			);
		}

		public CsvBackupItem GetItem(DateTime timestamp)
		{
			return (
				backupList.FirstOrDefault(x => x.Timestamp == timestamp)
			);
		}

		public IEnumerable<CsvBackupItem> GetEnum()
		{
			return (backupList);
		}


		// ***********************************************************
		// イベント

		// アイテム追加
		public event EventHandler<ItemAddedEventArgs>	ItemAdded;

		public class ItemAddedEventArgs : EventArgs
		{
			public ItemAddedEventArgs(CsvBackupItem backupItem)		{ CsvBackupItem = backupItem; }
			public CsvBackupItem	CsvBackupItem	{ get; }
		}

		protected void OnItemAdded(CsvBackupItem backupItem)
			{ this.ItemAdded?.Invoke(this, new ItemAddedEventArgs(backupItem)); }


		// アイテム削除
		public event EventHandler<ItemRemovedEventArgs>	ItemRemoved;

		public class ItemRemovedEventArgs : EventArgs
		{
			public ItemRemovedEventArgs(CsvBackupItem backupItem)	{ CsvBackupItem = backupItem; }
			public CsvBackupItem	CsvBackupItem	{ get; }
		}

		protected void OnItemRemoved(CsvBackupItem backupItem)
			{ this.ItemRemoved?.Invoke(this, new ItemRemovedEventArgs(backupItem)); }



	}
}
