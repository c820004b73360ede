/*
 * Reads the buffer's property XML file for its channel count and last timestamp, exposing them as
 * Cols and LastTimestamp. The defaults are 1 and null. A missing file, an open or parse failure,
 * or an absent CsvBuf.Property root keeps both defaults. Otherwise each element that is present
 * overrides its own default.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

namespace DML2.IO.CsvBufIO
{
	/// <summary>
	/// CSVバッファのプロパティ読み取りクラス 
	/// </summary>
	public class PropertyReader
	{
		private readonly XmlDocument doc;
		private readonly XmlReadUtil util;
		private readonly string fileName;

		/// <summary>
		/// チャネルを取得・設定する
		/// </summary>
		public int Cols { get; private set; }

		/// <summary>
		/// 最終日時を取得・設定する
		/// </summary>
		public DateTime? LastTimestamp { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="model">読取先モデル</param>
		public PropertyReader(Model.CsvBuf model)
		{
			doc = new XmlDocument();
			util = new XmlReadUtil();

			this.fileName = model.FileNameProperty;
			this.Cols = 1;
			this.LastTimestamp = null;
		}

		/// <summary>
		/// ファイルの読み取りを実行する
		/// </summary>
		public void Read()
		{
			if (!File.Exists(fileName))
			{
				return;
			}

			StreamReader sr;
			try
			{
				sr = new StreamReader(fileName, new UTF8Encoding(false));
			}
			catch
			{
				return;
			}

			try
			{
				doc.Load(sr);
			}
			catch
			{
				return;
			}
			finally
			{
				// Closes the reader whether or not Load succeeded.
				sr.Close();
			}

			XmlNode node = doc.SelectSingleNode("CsvBuf.Property");
			if (node == null)
			{
				return;
			}

			this.Cols = util.GetInt(node, "Cols", this.Cols);
			// The current value, null unless the file supplied one, is passed as the fallback, so
			// a file without LastTimestamp leaves it null.
			this.LastTimestamp = util.GetDateTime(node, "LastTimestamp", this.LastTimestamp);
		}
	}
}
