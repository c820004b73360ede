using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DML2.IO.CsvBufIO
{
	/// <summary>
	/// CSVバッファの保存クラス
	/// </summary>
	public class FileWriter
	{
		private readonly string filename;

		private readonly int cols;

		private IEnumerable<Model.CsvLine> buf;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="filename">保存先ファイル名</param>
		/// <param name="cols">保存元モデルのチャネル数</param>
		/// <param name="buf">保存元モデルのバッファ</param>
		public FileWriter(string filename, int cols, IEnumerable<Model.CsvLine> buf)
		{
			this.filename = filename;
			this.cols = cols;
			this.buf = buf;
		}

		/// <summary>
		/// ファイルの保存を実行する
		/// </summary>
		public void Write()
		{
			var sb = new StringBuilder();

			foreach (var csvLine in buf)
			{
				WriteLine(sb, csvLine);
			}

			FileStreamEx exFs = null;
			StreamWriter exSw = null;
			try
			{
				// FileMode.Create truncates the file. A failure is passed on to the caller, so a
				// lost write does not pass for a saved one.
				exFs = new FileStreamEx(filename, FileMode.Create, FileAccess.Write, FileShare.None);
				exSw = new StreamWriter(exFs.FileStream, new UTF8Encoding(false));
				
				exSw.Write(sb.ToString());
			}
			catch
			{
				throw;
			}
			finally
			{
				if (exSw != null) exSw.Close();
				if (exFs != null) exFs.Close();
			}
		}

		private void WriteLine(StringBuilder sb, Model.CsvLine csvLine)
		{
			sb.Append(csvLine.Timestamp.ToString("yyyy/MM/dd HH:mm"));

			// Writes exactly cols values per line; a line with fewer values throws, and extra
			// values are dropped.
			for (int col = 0; col < cols; col++)
			{
				sb.Append(",");
				// Writes the raw Value, not DisplayText, so FileReader can parse it back as an
				// integer.
				sb.Append(csvLine.Values[col].Value);
			}

			sb.AppendLine();
		}
	}
}
