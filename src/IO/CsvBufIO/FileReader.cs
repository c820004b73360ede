/*
 * Parses a buffered CSV file into an array of timestamped lines exposed through ReadedItems. The
 * whole file is read into memory first, then split line by line. Each line becomes a timestamp
 * plus values built by the function supplied by the caller. Lines without a comma or with an
 * unparsable first field are dropped. A missing or unreadable file leaves ReadedItems as the empty
 * array set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DML2.IO.CsvBufIO
{
	/// <summary>
	/// CSVバッファの読み取りクラス 
	/// </summary>
	public class FileReader
	{
		private readonly string filename;

		private readonly Func<int, Model.CsvValue> valueCreater;

		/// <summary>
		/// 戻り値格納配列
		/// </summary>
		public Model.CsvLine[] ReadedItems { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="filename">読取先ファイル名</param>
		/// <param name="valueCreater">値生成関数</param>
		public FileReader(string filename, Func<int, Model.CsvValue> valueCreater)
		{
			this.filename = filename;
			this.valueCreater = valueCreater;
			// Starts as an empty array, so callers see no null even if Read is never called or
			// returns early.
			this.ReadedItems = new Model.CsvLine[0];
		}

		/// <summary>
		/// ファイルの読み取りを実行する
		/// </summary>
		public void Read()
		{
			if (!File.Exists(filename))
			{
				return;
			}

			FileStreamEx exFs = null;
			StreamReader exSr = null;
			string csv;
			try
			{
				// FileShare.Read allows other readers while the file is open but refuses writers.
				exFs = new FileStreamEx(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
				exSr = new StreamReader(exFs.FileStream, new UTF8Encoding(false));
				csv = exSr.ReadToEnd();
			}
			catch
			{
				return;
			}
			finally
			{
                // The reader is closed before the stream it wraps.
                if (exSr != null) exSr.Close();
                if (exFs != null) exFs.Close();
			}

			StringReader sr = new StringReader(csv);
			var tempList = new List<Model.CsvLine>();
			do
			{
				string line = sr.ReadLine();
				if (line == null)
				{
					break;
				}

				Model.CsvLine csvLine = CreateCsvLine(line);
				if (csvLine != null)
				{
					tempList.Add(csvLine);
				}
			} while (true);

			this.ReadedItems = tempList.ToArray();
		}

		/// <summary>
		/// 行を構成した、CSVラインを生成する
		/// </summary>
		private Model.CsvLine CreateCsvLine(string line)
		{
			string[] split = line.Split(',');
			// A line without a comma, including a blank line, splits into a single field and is
			// skipped.
			if (split.Length == 1)
			{
				return null;
			}

			DateTime timestamp;
			if (!DateTime.TryParse(split[0], out timestamp))
			{
				return null;
			}

			var values = new Model.CsvValue[(split.Length - 1)];
			for (int i = 1; i < split.Length; i++)
			{
				int value;
				if (!int.TryParse(split[i], out value))
				{
					// An empty or non-numeric field becomes EmptyValue instead of dropping the
					// line; e.g. a trailing comma adds one final EmptyValue, so the value count
					// always equals the field count minus one.
					value = Model.CsvValue.EmptyValue;
				}
				values[i - 1] = valueCreater.Invoke(value);
			}

			return new Model.CsvLine(timestamp, values);
		}
	}
}
