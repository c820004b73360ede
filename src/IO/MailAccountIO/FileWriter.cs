/*
 * Serializes a MailAccount's SMTP and POP settings into XML and saves them over the model's
 * FileName. Write first builds a MailAccount root with Smtp and Pop children through the write
 * helper. It then opens the file and saves the document as UTF-8 without a byte order mark. The
 * element names mirror what the MailAccountIO reader looks up, so a rename on one side must be
 * made on the other.
 */
using System.IO;
using System.Text;
using System.Xml;
using DML2.Model;

namespace DML2.IO.MailAccountIO
{
    public class FileWriter
    {
        private readonly XmlDocument doc;
        private readonly XmlWriteUtil util;
        private readonly MailAccount model;
        private readonly string fileName;

        public FileWriter(MailAccount model)
        {
            doc = new XmlDocument();
            util = new XmlWriteUtil(doc);
            this.model = model;
            fileName = model.FileName;
        }

        public void Write()
        {
            XmlElement root = util.AddRoot("MailAccount");

            // SMTP情報　
            WriteSmtpSettings(util.AddElement(root, "Smtp"), model.Smtp);

            // POP情報
            WritePopSettings(util.AddElement(root, "Pop"), model.Pop);

            // ファイルに保存
            StreamWriter writer = null;
            try
            {
                // The second argument, false, truncates an existing file instead of appending to
                // it.
                writer = new StreamWriter(fileName, false, new UTF8Encoding(false));
                // Building the document happens before the file is opened, so a failed open leaves
                // the old file untouched; errors are passed on to the caller.
                doc.Save(writer);
                return;
            }
            catch
            {
                // The exception is rethrown unchanged, so the caller decides how a failed save is
                // reported. The finally block still closes the writer first.
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Smtp情報を書き込む
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="smtp"></param>
        private void WriteSmtpSettings(XmlElement parent, MailAccount.SmtpSettings smtp)
        {
            util.AddValue(parent, "FromAddress", smtp.FromAddress);
            util.AddValue(parent, "ServerName", smtp.ServerName);
            util.AddValue(parent, "Port", smtp.Port);
            // The enum is stored by its name, which the reader parses back into the Ssl value. The
            // same holds for the POP section below.
            util.AddValue(parent, "Ssl", smtp.Ssl.ToString());
            util.AddValue(parent, "IsUseAuth", smtp.IsUseAuth);
            util.AddValue(parent, "IsUsePop", smtp.IsUsePop);
            util.AddValue(parent, "User", smtp.User);
            util.AddValue(parent, "Pass", smtp.Pass);
        }

        /// <summary>
        /// Pop情報を書き込む
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="pop"></param>
        private void WritePopSettings(XmlElement parent, MailAccount.PopSettings pop)
        {
            // The POP section adds the retention settings but has no sender address or
            // authentication flags. The reader expects exactly these element names.
            util.AddValue(parent, "ServerName", pop.ServerName);
            util.AddValue(parent, "Port", pop.Port);
            util.AddValue(parent, "Ssl", pop.Ssl.ToString());
            util.AddValue(parent, "User", pop.User);
            util.AddValue(parent, "Pass", pop.Pass);
            util.AddValue(parent, "IsRetain", pop.IsRetain);
            util.AddValue(parent, "RetentionPeriod", pop.RetentionPeriod);
        }
    }
}
