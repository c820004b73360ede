/*
 * Holds the rows of one CSV file in memory, keyed and sorted by timestamp, plus a property file
 * that records the column count and the latest timestamp. The constructor reads only the property
 * file; Open loads the rows. The row methods, Count and Save need Open first, because the row list
 * is null before Open and after Close. AddRange and RemoveRange keep Cols and LastTimestamp
 * current and raise events for the added rows, the removed indexes and the changed properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DML2.IO.CsvBufIO;

namespace DML2.Model
{
	public class CsvBuf
	{
		// ******************************************************
		// デリゲート
		public	Func<int, CsvValue>	ValueCreater { get; }


		private SortedList<DateTime, CsvLine>	mainBuf		= null;


		// ******************************************************
		// プロパティ
		public string		FileNameCsv			{ get; private set; }
		public string		FileNameProperty	{ get; private set; }


		public bool			IsOpened			{ get; private set; } = false;



		/// <summary>
		/// Setting a different value raises CsvColsChanged; setting an equal value raises nothing.
		/// </summary>
		public int		Cols
		{
			get
			{
				return this.cols;
			}
			set
			{
				if (this.cols == value)
				{
					return;
				}

				this.cols = value;
				this.OnCsvColsChanged(this.cols);
			}
		}
		private int		cols = 1;



		/// <summary>
		/// Raises CsvLastTimestampChanged only when the value changes, including to or from null.
		/// </summary>
		public DateTime?	LastTimestamp
		{
			get
			{
				return this.lastTimestamp;
			}
			private set
			{
				if (this.lastTimestamp == value)
				{
					return;
				}

				this.lastTimestamp = value;
				this.OnCsvLastTimestampChanged(this.lastTimestamp);
			}
		}
		private DateTime?	lastTimestamp	= null;


		public int		Count
		{
			get	{ return this.mainBuf.Count; }
		}




		// ******************************************************
		// メソッド
		public CsvBuf(
			Func<int, CsvValue>	valueCreater,
			string 	dataDir,
			string	filename
		)
		{
			this.ValueCreater = valueCreater;

			this.FileNameCsv		= Path.Combine(dataDir, filename);
			var	ext = Path.GetExtension(this.FileNameCsv);
			// Swaps the extension for Property.xml, so a path ending in BattLog.csv gives
			// BattLogProperty.xml in the same directory.
			this.FileNameProperty	= this.FileNameCsv.Substring(0, this.FileNameCsv.Length - ext.Length) + "Property.xml";

			// プロパティを読み込む
			var	reader = new PropertyReader(this);
			reader.Read();

			this.Cols			= reader.Cols;
			this.LastTimestamp	= reader.LastTimestamp;
		}

		public virtual void Open()
		{
			// A fresh list each time, so reopening discards rows added since the last Save.
			this.mainBuf = new SortedList<DateTime, CsvLine>();


			var	reader = new FileReader(this.FileNameCsv, this.ValueCreater);	// CSVファイルを読み込むリーダー

			reader.Read();	// 読み込み実行

			foreach(var line in reader.ReadedItems)
			{
				// When the file holds several rows with one timestamp, the first one read is kept.
				if(!this.mainBuf.ContainsKey(line.Timestamp))
				{
					this.mainBuf.Add(line.Timestamp, line);
				}
			}

			this.IsOpened = true;

		}

		/// <summary>
		/// Writes the CSV file and then the property file; both need the rows loaded by Open.
		/// </summary>
		public virtual void Save()
		{
			// CSVファイルを書き出す
			var writer = new FileWriter(this.FileNameCsv, this.Cols, this.mainBuf.Values);
			writer.Write();


			// プロパティを書き出す
			var	propertyWriter = new PropertyWriter(this);
			propertyWriter.Write();

		}


		public void Close()
		{
			this.IsOpened = false;

			if(this.mainBuf != null)
			{
				this.mainBuf.Clear();
				this.mainBuf = null;
			}
		}

		public virtual void AddRange(CsvLine[] array)
		{
			var	addedLines = new List<CsvLine>();
			// Cols only grows here: with Cols 3 and new rows of 5 and 4 values it becomes 5. Rows
			// whose timestamp already exists are ignored and do not count.
			int	cols = this.Cols;
			foreach (var line in array)
			{
				if(!this.mainBuf.ContainsKey(line.Timestamp))
				{
					this.mainBuf.Add(line.Timestamp, line);
					addedLines.Add(line);

					if(line.Cols > cols)
					{
						cols = line.Cols;
					}
				}
			}
			this.Cols = cols;


			// One event carries every row actually added, in input order; nothing fires when all
			// were duplicates.
			if(addedLines.Count > 0)
			{
				this.OnCsvLineAdded(addedLines.ToArray());
			}



			// LastTimestamp only moves forward here, so adding older rows leaves it unchanged.
			if(this.mainBuf.Count > 0)
			{
				var	last = this.mainBuf.Values.Last().Timestamp;
				if (!this.LastTimestamp.HasValue || (this.LastTimestamp < last))
				{
					this.LastTimestamp = last;
				}
			}
		}

		public virtual void RemoveRange(int[] indexes)
		{
			// Removing from the highest index down keeps the lower indexes valid; for [0, 2],
			// index 2 goes first, then 0.
			foreach (int index in indexes.OrderByDescending(x => x))
			{
				this.mainBuf.RemoveAt(index);
			}


			// Unlike AddRange, this sets LastTimestamp from the rows that remain, so it can move
			// backward or become null.
			if (this.mainBuf.Count == 0)
			{
				this.LastTimestamp = null;
			}
			else
			{
				this.LastTimestamp = this.mainBuf.Values.Last().Timestamp;
			}


			// The event passes the indexes in the caller's order, as positions before the removal.
			this.OnCsvLineRemoved(indexes);
		}


	

		// ******************************************************
		// methods
		public CsvLine GetLine(int index)
		{
			return this.mainBuf.Values[index];
		}

		/// <summary>
		/// First and Last throw InvalidOperationException when the buffer is empty.
		/// </summary>
		public CsvLine GetFirstLine()
		{
			return (this.mainBuf.Values.First());
		}

		public CsvLine GetLastLine()
		{
			return (this.mainBuf.Values.Last());
		}

		public IEnumerable<CsvLine> GetEnum()
		{
			return this.mainBuf.Values;
		}




		// ******************************************************
		// イベント
		public event EventHandler<CsvLineAddedEventArgs>	CsvLineAdded;
			public class CsvLineAddedEventArgs : EventArgs
			{
				public CsvLineAddedEventArgs(CsvLine[] array)	{ this.AddedCsvLineArray = array; }

				public CsvLine[]	AddedCsvLineArray	{ get; }
			}
			protected void OnCsvLineAdded(CsvLine[] array)
			{ this.CsvLineAdded?.Invoke(this, new CsvLineAddedEventArgs(array)); }



		public event EventHandler<CsvLineRemovedEventArgs>	CsvLineRemoved;
			public class CsvLineRemovedEventArgs : EventArgs
			{
				public CsvLineRemovedEventArgs(int[] array)	{ this.RemovedIndexArray = array; }

				public int[]	RemovedIndexArray	{ get; }
			}
			protected void OnCsvLineRemoved(int[] indexes)
			{ this.CsvLineRemoved?.Invoke(this, new CsvLineRemovedEventArgs(indexes)); }


		public event EventHandler<CsvColsChangedEventArgs>	CsvColsChanged;
			public class CsvColsChangedEventArgs : EventArgs
			{
				public CsvColsChangedEventArgs(int cols)	{ this.Cols = cols; }

				public int	Cols { get; }
			}
			protected void OnCsvColsChanged(int cols)
			{ this.CsvColsChanged?.Invoke(this, new CsvColsChangedEventArgs(cols)); }


		public event EventHandler<CsvLastTimestampChangedEventArgs>	CsvLastTimestampChanged;
			public class CsvLastTimestampChangedEventArgs : EventArgs
			{
				public CsvLastTimestampChangedEventArgs(DateTime? last)	{ this.LastTimestamp = last; }

				public DateTime? LastTimestamp { get; }
			}
			protected void OnCsvLastTimestampChanged(DateTime? last)
			{ this.CsvLastTimestampChanged?.Invoke(this, new CsvLastTimestampChangedEventArgs(last)); }

	}
}
