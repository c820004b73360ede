/*
 * Loads the settings XML file named by the model back into that same model, updating it in place.
 * The constructor captures the path once; Read is then called to apply the file. A missing file, a
 * load failure or a missing Config root returns early and leaves every model property as it was.
 * Each scalar read passes the model's current value as the fallback, so an absent element keeps
 * that value instead of resetting it. The recipient list is rebuilt from every AlertMailRecipient
 * element, and the element names match those the ConfigIO writer emits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DML2.Model;
using DML2.Enums;

namespace DML2.IO.ConfigIO
{
    /// <summary>
    /// コンフィグの読み取りクラス 
    /// </summary>
    public class FileReader
    {
        private readonly XmlDocument doc;
        private readonly XmlReadUtil util;
        private readonly Model.Config model;
        private readonly string fileName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model">読取先モデル</param>
        public FileReader(Model.Config model)
        {
            doc = new XmlDocument();
            util = new XmlReadUtil();

            this.model = model;
            this.fileName = model.FileName;
        }

        /// <summary>
        /// ファイルの読み込みを実行する
        /// </summary>
        public void Read()
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            StreamReader sr = null;
            try
            {
                // Decoded as UTF-8, the same encoding the ConfigIO writer saves with.
                sr = new StreamReader(fileName, new UTF8Encoding(false));
                doc.Load(sr);
            }
            catch
            {
                // ファイルの読取に失敗した場合
                return;
            }
            finally
            {
                // Runs on both success and a failed load, so the file handle is released before
                // the early return in the catch.
                if (sr != null) sr.Close();
            }

            // The Config root is looked up from the document node, so a file whose root element
            // has another name yields null here and nothing is applied.
            XmlNode node = doc.SelectSingleNode("Config");
            if (node == null)
            {
                return;
            }

            model.AutoRecvInterval = util.GetInt(node, "AutoRecvInterval", model.AutoRecvInterval);
            model.AutoRecvBaseTime = util.GetInt(node, "AutoRecvBaseTime", model.AutoRecvBaseTime);
            model.IsAutoRecv = util.GetBool(node, "IsAutoRecv", model.IsAutoRecv);
            model.IsUseTaskTray = util.GetBool(node, "IsUseTaskTray", model.IsUseTaskTray);
            model.IsMinimumBoot = util.GetBool(node, "IsMinimumBoot", model.IsMinimumBoot);
            model.IsNotUseXBtn = util.GetBool(node, "IsNotUseXBtn", model.IsNotUseXBtn);
            model.BattLimit = util.GetInt(node, "BattLimit", model.BattLimit);
            model.LastDrive = util.GetText(node, "LastDrive", model.LastDrive);
            model.IsUseAlertMail = util.GetBool(node, "IsUseAlertMail", model.IsUseAlertMail);
            model.ProjectName = util.GetText(node, "ProjectName", model.ProjectName);

            // The array is replaced only after the loop, so a file with no AlertMailRecipient
            // elements sets it to an empty array rather than keeping the old recipients.
            var temp = new List<MailRecipient>();
            foreach (XmlNode rcptNode in node.SelectNodes("AlertMailRecipient"))
            {
                // 宛先属性、宛先アドレス
                AddressType type = util.GetEnum<AddressType>(rcptNode, "Type", AddressType.To);
                // A recipient without a MailAddress element is still added, with an empty string
                // address.
                string address = util.GetText(rcptNode, "MailAddress", "");

                temp.Add(new MailRecipient(type, address));
            }
            model.AlertMailRecipients = temp.ToArray();
        }

    }
}
