/*
 * Loads saved log entries from an XML file into ReadedItems. Each Log element under the LogList
 * root becomes a Model.Log whose new flag is cleared, so entries restored from disk are not
 * treated as new. A missing file, an open or parse failure, or no root leaves ReadedItems as the
 * empty array from the constructor. The field names are those the LogIO writer emits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace DML2.IO.LogIO
{
    /// <summary>
    /// ログリストの読み取りクラス 
    /// </summary>
    public class FileReader
    {
        private readonly XmlDocument doc;
        private readonly XmlReadUtil util;
        private readonly string fileName;

        /// <summary>
        /// 戻り値格納配列
        /// </summary>
        public Model.Log[] ReadedItems { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model">読取先モデル</param>
        public FileReader(Model.LogList model)
        {
            doc = new XmlDocument();
            util = new XmlReadUtil();

            this.fileName = model.FileName;
            ReadedItems = new Model.Log[0];
        }

        /// <summary>
        /// ファイルの読み取りを実行する
        /// </summary>
        public void Read()
        {
            if(!File.Exists(fileName)){
                return;
            }

            StreamReader sr;
            try{
                sr = new StreamReader(fileName, new UTF8Encoding(false));
            }catch{
                return;
            }

            try{
                doc.Load(sr);
            }catch{
                return;
            }finally{
                // Closes the reader whether or not Load succeeded.
                sr.Close();
            }

            XmlNode node = doc.SelectSingleNode("LogList");
            if(node == null){
                return;
            }

            var temp = new List<Model.Log>();
            foreach(XmlNode child in node.SelectNodes("Log")){
                var log = ReadLog(child);
                log.ClearNewFlag();
                temp.Add(log);
            }

            // Replaced only after every entry is read; entries keep their document order.
            ReadedItems = temp.ToArray();
        }

        /// <summary>
        /// ログ1件を読み取る
        /// </summary>
        /// <param name="parent">親ノード</param>
        /// <returns>読み取ったログ情報</returns>
        private Model.Log ReadLog(XmlNode parent)
        {
            // Absent fields fall back to DateTime.MinValue, Info for both enums, and empty
            // strings, so an incomplete entry is still loaded rather than skipped.
            DateTime timestamp = util.GetDateTime(parent, "Timestamp", DateTime.MinValue);
            Enums.LogType logType = util.GetEnum<Enums.LogType>(parent, "LogType", Enums.LogType.Info);
            Enums.LogLevel logLevel = util.GetEnum<Enums.LogLevel>(parent, "LogLevel", Enums.LogLevel.Info);
            string text = util.GetText(parent, "Text", "");
            string detail = util.GetText(parent, "Detail", "");

            return new Model.Log(timestamp, logType, logLevel, text, detail);
        }
    }
}
