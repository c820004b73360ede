/*
 * Reads the buffer's property file and exposes the stored count as Nums. Read needs a root element
 * named MailBuf.Property with a Nums child. A missing file, a failed open, a parse error or a
 * different root leaves Nums at 0.
 */
using System.IO;
using System.Text;
using System.Xml;
using DML2.Enums;
using DML2.Model;

namespace DML2.IO.MailBufIO
{
    public class PropertyReader
    {
        private readonly XmlDocument doc;
        private readonly XmlReadUtil util;
        private readonly string fileName;

        public int Nums
        {
            get; private set;
        }

        public PropertyReader(MailBuf model)
        {
            doc = new XmlDocument();
            util = new XmlReadUtil();
            fileName = model.FileNameProperty;

            // Zero is what callers get whenever Read finds nothing usable.
            Nums = 0;
        }

        public void Read()
        {
            // 検査
            if (File.Exists(fileName) == false)
            {
                return;
            }

            StreamReader reader;
            try
            {
                reader = new StreamReader(fileName, new UTF8Encoding(false));
            }
            catch
            {
                return;
            }

            try
            {
                doc.Load(reader);
            }
            catch
            {
                return;
            }
            finally
            {
                // The reader is closed in finally, including when parsing fails and Read returns
                // early.
                reader.Close();
            }

            XmlNode parent = doc.SelectSingleNode("MailBuf.Property");
            if (parent == null)
            {
                return;
            }
            Nums = util.GetInt(parent, "Nums", Nums);
        }
    }
}
