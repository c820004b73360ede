/*
 * Builds a CSV export of the buffer rows that fall within a time window and writes it as UTF-8
 * without a BOM. Callers set the window, channel range, odd/even channel filter and header flag as
 * properties before calling Export. The header and every row pass each channel through the same
 * test, so their column counts agree. Failures come back as a message; an empty string means
 * success.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace DML2.IO.CsvBufIO
{
	/// <summary>
	/// CSVバッファの保存クラス
	/// </summary>
	public class DataExporter
	{
		public DateTime StartTime { get; set; }
		public DateTime LastTime { get; set; }

		public int StartCh { get; set; }
		public int LastCh { get; set; }
		public int SelectCh { get; set; }

		public bool IsUseHeader { get; set; }

		/// <summary>
		/// エクスポートを実行する
		/// </summary>
		/// <param name="fileName">エクスポート先ファイル名</param>
		/// <param name="csvBuf">バッファ</param>
		public string Export(string fileName, Model.CsvBuf csvBuf)
		{
			var sb = new StringBuilder();

			if (IsUseHeader)
			{
				WriteHeader(sb);
			}

			foreach (var csvLine in csvBuf.GetEnum())
			{
				// Both bounds are inclusive: a row stamped exactly at StartTime or LastTime is
				// exported.
				if (StartTime <= csvLine.Timestamp && csvLine.Timestamp <= LastTime)
				{
					WriteLine(sb, csvLine);
				}
			}

			StreamWriter sw;
			try
			{
				sw = new StreamWriter(fileName, false, new UTF8Encoding(false));
			}
			catch
			{
				// Reported as a message rather than thrown, so callers must test for a non-empty
				// result.
				return "エクスポート：ファイルオープンに失敗しました";
			}

			try
			{
				sw.Write(sb.ToString());
			}
			catch
			{
				return "エクスポート：ファイルの書き込みに失敗しました。";
			}
			finally
			{
				// Runs even when the write failed, so the file is closed before the error message
				// is returned.
				sw.Close();
			}
			return "";
		}

		private void WriteHeader(StringBuilder sb)
		{
			sb.Append("日付時刻");
			for (int col = StartCh; col <= LastCh; col++)
			{
				if (CheckSelectCh(col)) sb.AppendFormat(",CH{0}", col);
			}
			sb.AppendLine();
		}

		private void WriteLine(StringBuilder sb, Model.CsvLine csvLine)
		{
			sb.Append(csvLine.Timestamp.ToString("yyyy/MM/dd HH:mm"));

			for (int col = StartCh; col <= LastCh; col++)
			{
				if (CheckSelectCh(col))
				{
					sb.Append(",");
					// Channels are 1-based here: StartCh 1 to LastCh 4 reads Values[0] through
					// Values[3].
					sb.Append(csvLine.Values[col - 1].DisplayText);
				}
			}

			sb.AppendLine();
		}

		private bool CheckSelectCh(int ch)
		{
			// SelectCh 0 keeps every channel, 1 keeps only odd ones and 2 only even ones; any
			// other value keeps none. Example: StartCh 1, LastCh 4, SelectCh 2 gives the columns
			// CH2 and CH4.
			if (SelectCh == 0) return true;

			bool isOdd = ((ch % 2) != 0);

			if ((SelectCh == 1) && isOdd) return true;
			if ((SelectCh == 2) && (!isOdd)) return true;

			return false;
		}
	}
}
