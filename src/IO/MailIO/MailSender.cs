/*
 * Sends a batch of MailItems over SMTP and turns the result into a status message. The constructor
 * builds an Smtp client from the system mail account and subscribes to its MailSended event.
 * Smtp_MailSended only turns that event into progress text on StatusChanged. Send runs the SMTP
 * pass, keeps its result in Result, and on error logs a message chosen from the error code before
 * returning it.
 */
using System;
using System.Threading;
using DML2.Model;
using DML2.Enums;
using DML2.Util;

namespace DML2.IO.MailIO
{
    /// <summary>
    /// メール送信クラス
    /// </summary>
    public class MailSender
    {
        // SMTPクラス
        private readonly Smtp smtp;

        // ログ
        private readonly LogList logs;

        /// <summary>
        /// 処理の結果を参照します。
        /// </summary>
        public ResultCode Result
        {
            get;
            private set;
        }

        /// <summary>
        /// メール送信クラス生成
        /// </summary>
        /// <param name="sys">システム情報</param>
        public MailSender(Sys sys)
        {
            smtp = new Smtp(sys.MailAccount);

            logs = sys.LogList;

            smtp.MailSended += Smtp_MailSended;
        }

        /// <summary>
        /// メールを送信
        /// </summary>
        /// <param name="mailList">送信対象のメールリスト</param>
        /// <param name="ct">キャンセル制御</param>
        /// <returns></returns>
        public string Send(MailItem[] mailList, CancellationToken ct)
        {
            OnStatusChanged("メール送信を開始しています・・・");

            // メール送信
            smtp.Send(mailList, ct);
            // Any result other than Error or Cancel is treated as success. Its message counts the
            // whole input array, e.g. three items give "3 件", not the number of MailSended events.
            Result = smtp.Result;

            // エラー処理
            if (smtp.Result == ResultCode.Error)
            {
                string msg = "";
                // An SMTP error code not listed below leaves the message empty, and it is still
                // logged and returned.
                switch (smtp.ErrorCode)
                {
                    case SmtpError.HostNotFound:
                        msg = "メールサーバーが見つかりませんでした。サーバー名が間違っていないか確認してください。";
                        break;

                    case SmtpError.HostTimeout:
                        msg = "接続先メールサーバーから応答がありません。接続先メールサーバーに障害があるか設定が間違っています。";
                        break;

                    case SmtpError.ConnectError:
                        msg = "メールサーバーへの接続に失敗しました。";
                        break;

                    case SmtpError.AuthError:
                        msg = "ログインに失敗しました。ユーザー名・パスワードを確認してください。";
                        break;

                    case SmtpError.NetworkError:
                        msg = "通信エラーです。";
                        break;
                }
                logs.Add(LogType.SmtpErr, LogLevel.Error, msg, smtp.ErrorDetail);
                // The same message goes to the log and to the caller. ErrorDetail appears only in
                // the log entry.
                return msg;
            }
            else if (smtp.Result == ResultCode.Cancel)
            {
                // メール送信がキャンセルされた
                return "メール送信がキャンセルされました";
            }

            // 成功
            return string.Format("{0} 件のメールを送信しました", mailList.Length);
        }

        /// <summary>
        /// 進捗状況表示処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Smtp_MailSended(object sender, Smtp.MailSendedEventArgs e)
        {
            // Progress only: nothing is counted here.
            OnStatusChanged(string.Format("メールを送信しています（{0} / {1}）・・・", e.Index, e.Count));
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public class StatusChangedEventArgs : EventArgs
        {
            public StatusChangedEventArgs(string msg)
            {
                Msg = msg;
            }

            public string Msg
            {
                get;
            }
        }

        private void OnStatusChanged(string msg)
        {
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(msg));
        }
    }
}
