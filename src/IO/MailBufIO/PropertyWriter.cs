/*
 * Saves a MailBuf model's count to its property file as XML, the counterpart that PropertyReader
 * reads back as Nums. The value written is the model's RealNums, under a MailBuf.Property root.
 */
using System.IO;
using System.Text;
using System.Xml;
using DML2.Model;

namespace DML2.IO.MailBufIO
{
    public class PropertyWriter
    {
        private readonly XmlDocument doc;
        private readonly XmlWriteUtil util;
        private readonly MailBuf model;
        private readonly string fileName;

        public PropertyWriter(MailBuf model)
        {
            doc = new XmlDocument();
            util = new XmlWriteUtil(doc);
            this.model = model;
            fileName = model.FileNameProperty;
        }

        public void Write()
        {
            XmlElement parent = util.AddRoot("MailBuf.Property");

            // アイテム
            util.AddValue(parent, "Nums", model.RealNums);

            StreamWriter writer;
            try
            {
                // Here an open or save failure is dropped and Write returns normally, so the
                // caller gets no sign that the count was not stored.
                writer = new StreamWriter(fileName, false, new UTF8Encoding(false));
            }
            catch
            {
                return;
            }

            try
            {
                doc.Save(writer);
            }
            catch
            {
                return;
            }
            finally
            {
                writer.Close();
            }
        }
    }
}
