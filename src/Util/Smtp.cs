/*
 * Sends a batch of mail items over SMTP with MailKit on a single connection. Send connects,
 * authenticates when the account asks for it, then builds and sends each item in order. Every step
 * records its outcome in Result, ErrorCode and ErrorDetail, and the first step that leaves Result
 * other than Ok ends the run, so the items after it are not sent. Each successful send raises
 * MailSended before the next item is built, and the session closes with QUIT afterwards unless the
 * connection itself failed.
 */
using DML2.Enums;
using DML2.Model;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using System;
using System.Threading;
using System.Net.Sockets;

namespace DML2.Util
{
    /// <summary>
    /// SMTP通信
    /// </summary>
    public class Smtp
    {
        private readonly MailAccount mailAccount;           // メールアカウント情報

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="mailAccount">メールアカウント情報</param>
        public Smtp(MailAccount mailAccount)
        {
            this.mailAccount = mailAccount;
        }

        /// <summary>
        /// SMTP通信の結果
        /// </summary>
        public ResultCode Result { get; private set; }
        /// <summary>
        /// SMTP通信関数で発生した例外情報
        /// </summary>
        public SmtpError ErrorCode { get; private set; }
        /// <summary>
        /// SMTP通信関数で発生した例外の文字列表現
        /// </summary>
        public string ErrorDetail { get; private set; }

        public void Send(MailItem[] mailList, CancellationToken ct)
        {
            // These are reset here because the helpers set Result only on cancel or failure, so
            // success is assumed from this Ok.
            Result = ResultCode.Ok;
            ErrorCode = SmtpError.None;
            ErrorDetail = "";

            using (SmtpClient smtp = new SmtpClient())
            {
                SmtpConnect(smtp, ct);
                // A failed or cancelled connection returns without disconnecting; the using block
                // still disposes the client.
                if(this.Result != ResultCode.Ok) { return; }

                // When authentication is off, the server is used without logging in.
                if (mailAccount.Smtp.IsUseAuth)
                {
                    SmtpAuthenticate(smtp, ct);
                    if (Result != ResultCode.Ok) { SmtpDisconnect(smtp, ct); return; }
                }
                for (int i=0; i<mailList.Length; i++)
                {
                    // A null message comes back only with Result set to Error, so this check stops
                    // the loop before anything is sent.
                    MimeMessage msg = CreateMimeMessage(mailList[i]);
                    if (Result != ResultCode.Ok) { break; }

                    SmtpSend(smtp, msg, ct);
                    if (Result != ResultCode.Ok) { break; }
                    // Index is zero-based and Count is the batch size, so the last item reports
                    // Count - 1.
                    OnMailSended(mailList[i], i, mailList.Length);
                }
                SmtpDisconnect(smtp, ct);
            }
        }

        private MimeMessage CreateMimeMessage(MailItem mailItem)
        {
            MimeMessage msg = new MimeMessage();
            try
            {
                // Sender and recipients get an empty display name; an exception anywhere while
                // building the message becomes MimeMessageError and stops the batch.
                msg.From.Add(new MailboxAddress("", mailAccount.Smtp.FromAddress));
                foreach (string to in mailItem.ToList)
                {
                    msg.To.Add(new MailboxAddress("", to));
                }
                foreach (string cc in mailItem.CcList)
                {
                    msg.Cc.Add(new MailboxAddress("", cc));
                }
                msg.Subject = mailItem.Subject;
                // The body is sent as a single plain-text part.
                TextPart textPart = new TextPart(MimeKit.Text.TextFormat.Text)
                {
                    Text = mailItem.Body
                };
                msg.Body = textPart;
            }
            // メール作成でエラーが出た場合はSMTP送信処理をキャンセルする
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = SmtpError.MimeMessageError;
                ErrorDetail = "CreateMimeMessage() " + e.ToString();
                return null;
            }

            return msg;
        }
        private void SmtpConnect(SmtpClient smtp, CancellationToken ct)
        {
            try
            {
                SecureSocketOptions options;
                // This is the same mapping as for POP: STARTTLS, SSL/TLS from the start, or no
                // encryption for any other setting.
                switch (mailAccount.Smtp.Ssl)
                {
                    case SslType.StartTls: options = SecureSocketOptions.StartTls; break;
                    case SslType.SslTls: options = SecureSocketOptions.SslOnConnect; break;
                    default: options = SecureSocketOptions.None; break;
                }
                // 証明書検証処理（証明書の内容をチェックし、接続しても安全かどうかチェックする）を登録
                smtp.ServerCertificateValidationCallback = 
                    new System.Net.Security.RemoteCertificateValidationCallback(
                        delegate (Object sender, 
                                  System.Security.Cryptography.X509Certificates.X509Certificate certificate, 
                                  System.Security.Cryptography.X509Certificates.X509Chain chain, 
                                  System.Net.Security.SslPolicyErrors sslPolicyErrors)
                        {
                            // 証明書に問題がない場合のみ接続を許可する
                            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                        }
                    );
                // 接続処理
                smtp.Connect(mailAccount.Smtp.ServerName, mailAccount.Smtp.Port, options, ct);
            }
            catch (OperationCanceledException)
            {
                Result = ResultCode.Cancel;
            }
            catch (SocketException se)
            {
                Result = ResultCode.Error;
                // Timeouts, failed name lookups and other socket errors each get their own code,
                // as on the POP side.
                switch (se.SocketErrorCode)
                {
                    case SocketError.TimedOut:      // 10060
                        ErrorCode = SmtpError.HostTimeout;
                        break;
                    case SocketError.HostNotFound:  // 11001
                    case SocketError.NoData:        // 11004
                        ErrorCode = SmtpError.HostNotFound;
                        break;
                    default:
                        ErrorCode = SmtpError.ConnectError;
                        break;
                }
                ErrorDetail = $"SmtpConnect() {se.ToString()}\r\n{se.SocketErrorCode}";
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = SmtpError.ConnectError;
                ErrorDetail = "SmtpConnect() " + e.ToString();
            }
        }
        private void SmtpAuthenticate(SmtpClient smtp, CancellationToken ct)
        {
            try
            {
                string user, pass;
                // With IsUsePop set, the POP user name and password are reused for the SMTP login.
                if (mailAccount.Smtp.IsUsePop)
                {
                    user = mailAccount.Pop.User;
                    pass = mailAccount.Pop.Pass;
                }
                else
                {
                    user = mailAccount.Smtp.User;
                    pass = mailAccount.Smtp.Pass;
                }
                smtp.Authenticate(user, pass, ct);
            }
            catch (OperationCanceledException)
            {
                Result = ResultCode.Cancel;
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = SmtpError.AuthError;
                ErrorDetail = "SmtpAuthentticate() " + e.ToString();
            }
        }
        private void SmtpSend(SmtpClient smtp, MimeMessage msg, CancellationToken ct)
        {
            try
            {
                // If a send fails, the earlier items have already been sent and their MailSended
                // events raised.
                smtp.Send(msg, ct);
            }
            catch (OperationCanceledException)
            {
                Result = ResultCode.Cancel;
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = SmtpError.NetworkError;
                ErrorDetail = "SmtpSend() " + e.ToString();
            }
        }
        private void SmtpDisconnect(SmtpClient smtp, CancellationToken ct)
        {
            try
            {
                // Disconnect(true) sends QUIT before closing; any error while closing is ignored,
                // so it cannot change Result.
                smtp.Disconnect(true, ct);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Carries the item just sent, its zero-based position and the batch size.
        /// </summary>
        public class MailSendedEventArgs : EventArgs
        {
            public MailSendedEventArgs(MailItem mailItem, int index, int count)
            {
                this.MailItem = mailItem;this.Index = index;this.Count = count;
            }
            public MailItem MailItem { get; }
            public int      Index { get; }
            public int      Count { get; }
        }

        public event EventHandler<MailSendedEventArgs> MailSended;

        private void OnMailSended(MailItem mailItem, int index, int count)
        {
            MailSended?.Invoke(this, new MailSendedEventArgs(mailItem, index, count));
        }
    }
}
