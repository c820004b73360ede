/*
 * Writes the buffer's channel count and last timestamp into an XML file under a CsvBuf.Property
 * root, using the names PropertyReader looks up. Failures to open or save are swallowed, so the
 * caller gets no signal that the write was lost.
 */
using System.Text;
using System.Xml;
using System.IO;

namespace DML2.IO.CsvBufIO
{
	/// <summary>
	/// CSVバッファのプロパティの書き込みクラス
	/// </summary>
	public class PropertyWriter
	{
		private readonly XmlDocument doc;
		private readonly XmlWriteUtil util;
		private readonly Model.CsvBuf model;
		private readonly string fileName;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="model">保存元モデル</param>
		public PropertyWriter(Model.CsvBuf model)
		{
			doc = new XmlDocument();
			util = new XmlWriteUtil(doc);

			this.model = model;
			this.fileName = model.FileNameProperty;
		}

		/// <summary>
		/// ファイルの保存を実行する
		/// </summary>
		public void Write()
		{
			// The whole document is built before the file is opened, so a failure while building
			// cannot touch the existing file.
			XmlElement root = util.AddRoot("CsvBuf.Property");
			util.AddValue(root, "Cols", this.model.Cols);
			util.AddValue(root, "LastTimestamp", this.model.LastTimestamp);

			StreamWriter sw;
			try
			{
				sw = new StreamWriter(fileName, false, new UTF8Encoding(false));
			}
			catch
			{
				return;
			}

			try
			{
				doc.Save(sw);
			}
			catch
			{
				// NOP
			}
			finally
			{
				// Closes the writer whether the save succeeded or its failure was swallowed.
				sw.Close();
			}
		}
	}
}
