/*
 * Loads the SMTP and POP settings of an existing MailAccount model from an XML file and updates
 * the model in place. The constructor fixes the path from the model's FileName. Read opens and
 * parses the file, then passes the Smtp and Pop sections to two helpers that overwrite the model's
 * fields one by one. A missing file, a parse failure or a different root element makes Read return
 * early and leaves the model as it was.
 */
using System.IO;
using System.Text;
using System.Xml;
using DML2.Enums;
using DML2.Model;

namespace DML2.IO.MailAccountIO
{
    public class FileReader
    {
        private readonly XmlDocument doc;
        private readonly XmlReadUtil util;
        private readonly MailAccount model;
        private readonly string fileName;

        public FileReader(MailAccount model)
        {
            doc = new XmlDocument();
            util = new XmlReadUtil();
            this.model = model;
            fileName = model.FileName;
        }

        public void Read()
        {
            // A file that does not exist yet is a normal case: the model simply keeps the values
            // it already holds.
            if (File.Exists(fileName) == false)
            {
                return;
            }

            StreamReader reader = null;
            try
            {
                // The file is read as UTF-8. A parse error is swallowed and Read returns, but the
                // finally block still closes the reader.
                reader = new StreamReader(fileName, new UTF8Encoding(false));
                doc.Load(reader);
            }
            catch
            {
                return;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            XmlNode parent = doc.SelectSingleNode("MailAccount");
            if (parent == null)
            {
                return;
            }

            // SMTP情報
            XmlNode node = util.GetNode(parent, "Smtp");
            // Each section is optional. When Smtp or Pop is absent, that part of the model stays
            // untouched.
            if (node != null)
            {
                ReadSmtpSettings(node, model.Smtp);
            }

            // POP情報
            node = util.GetNode(parent, "Pop");
            if (node != null)
            {
                ReadPopSettings(node, model.Pop);
            }
        }

        /// <summary>
        /// Smtp情報を読み込む
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="smtp"></param>
        private void ReadSmtpSettings(XmlNode parent, MailAccount.SmtpSettings smtp)
        {
            // Each field is read from the child element of the same name, with its current value
            // passed along. These names must match the ones the MailAccountIO writer produces. Ssl
            // is read back from the enum name the writer stores.
            smtp.FromAddress = util.GetText(parent, "FromAddress", smtp.FromAddress);
            smtp.ServerName = util.GetText(parent, "ServerName", smtp.ServerName);
            smtp.Port = util.GetInt(parent, "Port", smtp.Port);
            smtp.Ssl = util.GetEnum(parent, "Ssl", smtp.Ssl);
            smtp.IsUseAuth = util.GetBool(parent, "IsUseAuth", smtp.IsUseAuth);
            smtp.IsUsePop = util.GetBool(parent, "IsUsePop", smtp.IsUsePop);
            smtp.User = util.GetText(parent, "User", smtp.User);
            smtp.Pass = util.GetText(parent, "Pass", smtp.Pass);
        }

        /// <summary>
        /// Pop情報を読み込む
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="pop"></param>
        private void ReadPopSettings(XmlNode parent, MailAccount.PopSettings pop)
        {
            pop.ServerName = util.GetText(parent, "ServerName", pop.ServerName);
            pop.Port = util.GetInt(parent, "Port", pop.Port);
            pop.Ssl = util.GetEnum(parent, "Ssl", pop.Ssl);
            pop.User = util.GetText(parent, "User", pop.User);
            pop.Pass = util.GetText(parent, "Pass", pop.Pass);
            pop.IsRetain = util.GetBool(parent, "IsRetain", pop.IsRetain);
            pop.RetentionPeriod = util.GetInt(parent, "RetentionPeriod", pop.RetentionPeriod);
        }
    }

}
