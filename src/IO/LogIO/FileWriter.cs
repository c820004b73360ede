/*
 * Saves the log list to its XML file. Each entry from the model's enumeration becomes a Log
 * element with Timestamp, LogType, LogLevel, Text and Detail children under a LogList root. The
 * document is fully built before the file is opened. Open and save failures are swallowed, so the
 * caller cannot tell that a save was lost.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DML2.IO.LogIO
{
    /// <summary>
    /// ログリストの保存クラス 
    /// </summary>
    public class FileWriter
    {
        private readonly XmlDocument doc;
        private readonly XmlWriteUtil util;
        private readonly Model.LogList model;
        private readonly string fileName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model">保存元モデル</param>
        public FileWriter(Model.LogList model)
        {
            doc = new XmlDocument();
            util = new XmlWriteUtil(doc);

            this.model = model;
            this.fileName = model.FileName;
        }

        /// <summary>
        /// ファイルの保存を実行する
        /// </summary>
        public void Write()
        {
            XmlElement root = util.AddRoot("LogList");

            // Entries are written in enumeration order, and the LogIO reader restores them in that
            // same order.
            foreach (var log in model.GetEnum())
            {
                WriteLog(util.AddElement(root, "Log"), log);
            }

            StreamWriter sw;
            try
            {
                sw = new StreamWriter(fileName, false, new UTF8Encoding(false));
            }
            catch{
                return;
            }

            try
            {
                doc.Save(sw);
            }
            catch{
                return;
            }
            finally
            {
                // Closes the writer whether or not the save succeeded.
                sw.Close();
            }
        }

        /// <summary>
        /// ログ情報を保存する
        /// </summary>
        /// <param name="parent">親ノード</param>
        /// <param name="log">保存元</param>
        private void WriteLog(XmlElement parent, Model.Log log)
        {
            util.AddValue(parent, "Timestamp", log.Timestamp);
            // Both enums are stored by member name, so renaming a member means names already saved
            // no longer match a member when read back.
            util.AddValue(parent, "LogType", log.LogType.ToString());
            util.AddValue(parent, "LogLevel", log.LogLevel.ToString());
            util.AddValue(parent, "Text", log.Text);
            util.AddValue(parent, "Detail", log.Detail);
        }

    }
}
