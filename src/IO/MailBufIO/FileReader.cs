/*
 * Loads a mail buffer from its XML file into an array of MailItem objects, exposed through
 * ReadedItems. Read checks for the file, opens it as UTF-8 and parses it. It turns every MailItem
 * element under the MailBuf root into a MailItem via ReadMailItem, which uses ReadTextArray for
 * the repeated To and Cc elements. On any early return, ReadedItems keeps the empty array set in
 * the constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using DML2.Enums;
using DML2.Model;

namespace DML2.IO.MailBufIO
{
    public class FileReader
    {
        private readonly XmlDocument doc;
        private readonly XmlReadUtil util;
        private readonly MailBuf model;
        private readonly string fileName;

        public MailItem[] ReadedItems
        {
            get; private set;
        }

        public FileReader(MailBuf model)
        {
            doc = new XmlDocument();
            util = new XmlReadUtil();
            this.model = model;
            fileName = model.FileNameBuf;

            // Starting from an empty array means callers never see null, even when the file is
            // missing or unreadable.
            ReadedItems = new MailItem[] { };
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
                // Closed in finally so the file handle is released whether or not parsing
                // succeeds.
                reader.Close();
            }

            XmlNode parent = doc.SelectSingleNode("MailBuf");
            if (parent == null)
            {
                return;
            }

            List<MailItem> items = new List<MailItem>();
            foreach (XmlNode node in parent.SelectNodes("MailItem"))
            {
                items.Add(ReadMailItem(node));
            }

            ReadedItems = items.ToArray();
        }

        private MailItem ReadMailItem(XmlNode parent)
        {
            MailItem mailItem = new MailItem();

            // Recv is passed as the fallback for MailType. The other fields pass the new
            // MailItem's own initial values.
            mailItem.MailType = util.GetEnum(parent, "MailType", MailType.Recv);
            mailItem.ToList = ReadTextArray(parent, "To");
            mailItem.CcList = ReadTextArray(parent, "Cc");
            mailItem.From = util.GetText(parent, "From", mailItem.From);
            mailItem.Subject = util.GetText(parent, "Subject", mailItem.Subject);
            mailItem.Body = util.GetText(parent, "Body", mailItem.Body);
            mailItem.SendTime = util.GetDateTimeOffset(parent, "SendTime", mailItem.SendTime);
            return mailItem;
        }

        private string[] ReadTextArray(XmlNode parent, string name)
        {
            // Collects the InnerText of every direct child with the given name, in document order.
            // No matches give an empty array.
            XmlNodeList nodes = parent.SelectNodes(name);
            List<string> tmp = new List<string>();
            foreach (XmlNode node in nodes)
            {
                tmp.Add(node.InnerText);
            }
            return tmp.ToArray();
        }
    }
}
