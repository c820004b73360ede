/*
 * Serializes the settings model into an in-memory XML document under a Config root, then saves it
 * over the model's file as UTF-8 without a BOM. The document is fully built before the file is
 * opened, so building never touches the existing file. The element names and the string form of
 * the recipient type are the ones the ConfigIO reader looks up, so a write followed by a read
 * restores the same fields.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using DML2.Model;
using DML2.Enums;

namespace DML2.IO.ConfigIO
{
    /// <summary>
    /// コンフィグの保存クラス 
    /// </summary>
    public class FileWriter
    {
        private readonly XmlDocument doc;
        private readonly XmlWriteUtil util;
        private readonly Model.Config model;
        private readonly string fileName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model">保存元モデル</param>
        public FileWriter(Model.Config model)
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
            XmlElement root = util.AddRoot("Config");
            util.AddValue(root, "AutoRecvInterval", model.AutoRecvInterval);
            util.AddValue(root, "AutoRecvBaseTime", model.AutoRecvBaseTime);
            util.AddValue(root, "IsAutoRecv", model.IsAutoRecv);
            util.AddValue(root, "IsUseTaskTray", model.IsUseTaskTray);
            util.AddValue(root, "IsMinimumBoot", model.IsMinimumBoot);
            util.AddValue(root, "IsNotUseXBtn", model.IsNotUseXBtn);
            util.AddValue(root, "BattLimit", model.BattLimit);
            util.AddValue(root, "LastDrive", model.LastDrive);
            util.AddValue(root, "IsUseAlertMail", model.IsUseAlertMail);
            util.AddValue(root, "ProjectName", model.ProjectName);

            // Each recipient becomes its own AlertMailRecipient child; an empty array writes none,
            // which the reader turns back into an empty array.
            foreach (var rcpt in model.AlertMailRecipients)
            {
                WriteMailRecipient(util.AddElement(root, "AlertMailRecipient"), rcpt);
            }

            StreamWriter sw = null;
            try
            {
                // Any open or save failure is passed on to the caller. Because the file is
                // truncated on open, a failed save can leave the settings file empty.
                sw = new StreamWriter(fileName, false, new UTF8Encoding(false));
                doc.Save(sw);
            }
            catch
            {
                // 保存に失敗した場合
                throw;
            }
            finally
            {
                // Runs whether or not Save threw, so the handle is released before the rethrown
                // exception reaches the caller.
                if (sw != null) sw.Close();
            }
        }

        /// <summary>
        /// メール送信先リスト1件を設定する
        /// </summary>
        /// <param name="parent">親ノード</param>
        /// <param name="rcpt">送信先</param>
        private void WriteMailRecipient(XmlElement parent, MailRecipient rcpt)
        {
            // The enum is stored by member name, so renaming an AddressType member means names
            // already saved no longer match a member when read back.
            util.AddValue(parent, "Type", rcpt.AddressType.ToString());
            util.AddValue(parent, "MailAddress", rcpt.MailAddress);
        }
    }
}
