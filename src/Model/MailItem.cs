/*
 * Holds one mail as plain strings and arrays. The parameterless constructor makes an empty sent
 * mail. The MimeMessage constructor copies a received message into the same shape, turning each
 * address into its MimeKit string form, so every recipient list keeps its length.
 */
using System;
using System.Collections.Generic;
using DML2.Enums;
using MimeKit;

namespace DML2.Model
{
    /// <summary>
    /// 送受信するメールを格納するクラス
    /// </summary>
    public class MailItem
    {
        public MailType MailType { get; set; }
        public string[] ToList { get; set; }
        public string[] CcList { get; set; }
        public string[] BccList { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTimeOffset SendTime { get; set; }

        public MailItem()
        {
            this.MailType = MailType.Sent;
            // The lists start as empty arrays rather than null, so a new mail's lists can be
            // enumerated directly.
            this.ToList = new string[0];
            this.CcList = new string[0];
            this.BccList = new string[0];
            this.From = "";
            this.Subject = "";
            this.Body = "";
            this.SendTime = DateTimeOffset.MinValue;
        }

        public MailItem(MimeMessage mimeMsg)
        {
            Func<InternetAddressList, string[]> ConvertAddressList = list =>
              {
                  List<string> result = new List<string>();
                  foreach (var mailBox in list) { result.Add(mailBox.ToString()); }
                  return result.ToArray();
              };

            // A mail built from a MimeMessage is always marked as received.
            this.MailType = MailType.Recv;
            this.ToList = ConvertAddressList(mimeMsg.To);
            this.CcList = ConvertAddressList(mimeMsg.Cc);
            this.BccList = ConvertAddressList(mimeMsg.Bcc);
            // Only the first From address is kept, and a message with an empty From list throws
            // here.
            this.From = mimeMsg.From[0].ToString();
            this.Subject = mimeMsg.Subject;
            // Takes the plain-text part only; this may be null for mails with no such part.
            // Line breaks are made CRLF, as the data-mail parsers split on CRLF (MimeKit gives LF under Mono).
            this.Body = mimeMsg.GetTextBody(MimeKit.Text.TextFormat.Text)?.Replace("\r\n", "\n").Replace("\n", "\r\n");
            // The message's Date header is copied as a DateTimeOffset.
            this.SendTime = mimeMsg.Date;
        }
    }
}
