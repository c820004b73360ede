/*
 * Builds an alert MailItem that reports logged errors for a project. The constructor only stores
 * the project name, recipients, sender address and logs. Create sets From and fills the subject,
 * the recipient lists and the body through three private steps, each writing one part of the same
 * MailItem. Recipients are split by AddressType into To, Cc and Bcc in input order, and a
 * recipient of any other type lands in none of them. Nothing is sent here.
 */
using DML2.Enums;
using DML2.Model;
using System.Linq;
using System.Text;

namespace DML2.IO.MailIO
{
    /// <summary>
    /// 通報メールデータ生成クラス
    /// </summary>
    public class AlertMailCreater
    {
        private readonly string projectName;
        private readonly MailRecipient[] targetRcpts;
        private readonly string fromAddress;
        private readonly Log[] targetLogs;

        /// <summary>
        /// 通報メール生成
        /// </summary>
        /// <param name="projectName">プロジェクト名</param>
        /// <param name="targetRcpts">対象受信者リスト</param>
        /// <param name="fromAddress">送信元アドレス</param>
        /// <param name="targetLogs">対象ログリスト</param>
        public AlertMailCreater(string projectName, MailRecipient[] targetRcpts, string fromAddress, Log[] targetLogs)
        {
            this.projectName = projectName;
            this.targetRcpts = targetRcpts;
            this.fromAddress = fromAddress;
            this.targetLogs = targetLogs;
        }

        /// <summary>
        /// 通報メールデータを生成します。
        /// </summary>
        /// <returns></returns>
        public MailItem Create()
        {
            // 通報メールデータ生成
            MailItem mailItem = new MailItem();
            mailItem.From = fromAddress;

            // 件名を生成
            CreateSubject(mailItem);
            // 宛先を生成
            CreateRcptList(mailItem);
            // 本文を生成
            CreateBody(mailItem);

            return mailItem;
        }

        /// <summary>
        /// 件名作成
        /// </summary>
        /// <param name="mailItem">メールデータ</param>
        private void CreateSubject(MailItem mailItem)
        {
            // The project name sits inside full-width brackets at the front of the subject, the
            // same form the body's first line uses.
            mailItem.Subject = string.Format("［{0}］データメーラー通報メール", projectName);
        }

        /// <summary>
        /// 宛先作成
        /// </summary>
        /// <param name="mailItem">メールデータ</param>
        private void CreateRcptList(MailItem mailItem)
        {
            // To
            mailItem.ToList = targetRcpts.Where(x => x.AddressType == AddressType.To)
                .Select(x => x.MailAddress)
                .ToArray();

            // Cc
            mailItem.CcList = targetRcpts.Where(x => x.AddressType == AddressType.Cc)
                .Select(x => x.MailAddress)
                .ToArray();

            // Bcc
            mailItem.BccList = targetRcpts.Where(x => x.AddressType == AddressType.Bcc)
                .Select(x => x.MailAddress)
                .ToArray();
        }

        /// <summary>
        /// 本文作成
        /// </summary>
        /// <param name="mailItem">メールデータ</param>
        private void CreateBody(MailItem mailItem)
        {
            StringBuilder body = new StringBuilder();
            // 説明テキスト
            body.AppendFormat("［{0}］データメーラー通報メールです。", projectName);
            // The introduction is followed by a fixed line and a blank line, so the log lines
            // start after a visible gap.
            body.AppendLine();
            body.AppendLine("下記のエラーが発生しています。");
            body.AppendLine();

            // ログ
            foreach (Log log in targetLogs)
            {
                // Each log adds one line: the timestamp as yyyy/MM/dd HH:mm on a 24-hour clock, a
                // space, then the text. An empty log array leaves only the introduction and blank
                // lines.
                body.AppendFormat("{0} {1}",
                    log.Timestamp.ToString("yyyy/MM/dd HH:mm"),
                    log.Text);
                body.AppendLine();
            }
            body.AppendLine();

            mailItem.Body = body.ToString();
        }
    }
}
