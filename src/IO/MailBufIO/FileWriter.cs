/*
 * Writes the whole contents of a MailBuf model to its buffer file as XML. Write builds a MailBuf
 * root and adds one MailItem element per item, in the order the model enumerates them. Only then
 * does it open the file and save. WriteMailItem fills each element.
 */
using System.IO;
using System.Text;
using System.Xml;
using DML2.Model;

namespace DML2.IO.MailBufIO
{
    public class FileWriter
    {
        private readonly XmlDocument doc;
        private readonly XmlWriteUtil util;
        private readonly MailBuf model;
        private readonly string fileName;

        public FileWriter(MailBuf model)
        {
            doc = new XmlDocument();
            util = new XmlWriteUtil(doc);
            this.model = model;
            fileName = model.FileNameBuf;
        }

        public void Write()
        {
            XmlElement parent = util.AddRoot("MailBuf");

            // アイテム
            foreach (MailItem item in model.GetEnum())
            {
                WriteMailItem(util.AddElement(parent, "MailItem"), item);
            }

            StreamWriter writer;
            try
            {
                // The file is opened with overwrite; any open or save failure is passed on to the
                // caller, so a failed write is not taken for a saved buffer.
                writer = new StreamWriter(fileName, false, new UTF8Encoding(false));
            }
            catch
            {
                throw;
            }

            try
            {
                doc.Save(writer);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closing in finally releases the file even when Save throws, and the exception
                // still reaches the caller.
                writer.Close();
            }
        }

        private void WriteMailItem(XmlElement parent, MailItem mailItem)
        {
            // To、Cc
            foreach (string address in mailItem.ToList)
            {
                // Each address becomes its own To or Cc element, which is how the reader rebuilds
                // the lists. An empty list writes no element.
                util.AddValue(parent, "To", address);
            }
            foreach (string address in mailItem.CcList)
            {
                util.AddValue(parent, "Cc", address);
            }

            // 各種情報
            util.AddValue(parent, "MailType", mailItem.MailType.ToString());
            // The reader finds each element by name, so their order here does not matter. MailType
            // is stored by its enum name for the reader to parse.
            util.AddValue(parent, "From", mailItem.From);
            util.AddValue(parent, "Subject", mailItem.Subject);
            util.AddValue(parent, "Body", mailItem.Body);
            util.AddValue(parent, "SendTime", mailItem.SendTime);
        }
    }
}
