/*
 * Runs one POP receive pass and turns its outcome into a status message. The constructor creates a
 * Pop client from the system's mail account and data directory and subscribes to its MailReceived
 * event. During Recv, each received mail comes through Pop_MailReceived, which passes it to the
 * shared MailSorter and counts it. After the POP pass, Recv always asks the sorter to save, then
 * maps the result to a message and logs errors. Progress text goes out through StatusChanged.
 */
using System;
using System.Threading;
using DML2.Model;
using DML2.Enums;
using DML2.Util;

namespace DML2.IO.MailIO
{
    /// <summary>
    /// メール受信クラス
    /// </summary>
    public class MailReceiver
    {
        // POPクラス
        private readonly Pop pop;
        // メール解析クラス
        private readonly MailSorter mailSorter;
        // ログ
        private readonly LogList logs;
        /// <summary>
        /// Counts the mails actually handed to the sorter during the current Recv. It is reset at
        /// the start of each call and read through ReceivedMailNums.
        /// </summary>
        private int receivedMailNums;
                
        /// <summary>
        /// 処理の結果を参照します。
        /// </summary>
        public ResultCode Result
        {
            get;
            private set;
        }

        /// <summary>
        /// メール受信クラス生成
        /// </summary>
        /// <param name="sys">システム情報</param>
        /// <param name="mailSorter">メール振り分けクラス</param>
        public MailReceiver(Sys sys, MailSorter mailSorter)
        {
            pop = new Pop(sys.MailAccount, sys.DataDir);
            this.mailSorter = mailSorter;

            logs = sys.LogList;

            pop.MailReceived += Pop_MailReceived;
        }

        /// <summary>
        /// メールを受信
        /// </summary>
        /// <param name="ct">キャンセル制御</param>
        /// <returns>メール受信メッセージ</returns>
        public string Recv(CancellationToken ct)
        {
            // メール受信数をゼロにリセット
            receivedMailNums = 0;

            OnStatusChanged("メール受信を開始しています・・・");

            // メール受信
            pop.Recv(ct);
            Result = pop.Result;

            // データ保存
            OnStatusChanged("データを保存しています・・・");
            // Saving runs for error and cancel results too, so mails sorted before the pass
            // stopped are kept.
            mailSorter.Save();

            // エラー処理
            if (pop.Result == ResultCode.Error)
            {
                string msg = "";
                // An error code not listed below leaves the message empty, and that empty message
                // is still logged and returned.
                switch (pop.ErrorCode)
                {
                    case PopError.HostNotFound:
                        msg = "メールサーバーが見つかりませんでした。サーバー名が間違っていないか確認してください。";
                        break;

                    case PopError.HostTimeout:
                        msg = "接続先メールサーバーから応答がありません。接続先メールサーバーに障害があるか設定が間違っています。";
                        break;

                    case PopError.ConnectError:
                        msg = "メールサーバーへの接続に失敗しました。";
                        break;

                    case PopError.AuthError:
                        msg = "ログインに失敗しました。ユーザー名・パスワードを確認してください。";
                        break;

                    case PopError.NetworkError:
                        msg = "通信エラーです。";
                        break;
                }
                logs.Add(LogType.PopErr, LogLevel.Error, msg, pop.ErrorDetail);
                return msg;
            }
            else if (pop.Result == ResultCode.Cancel)
            {
                // メール受信がキャンセルされた
                return "メール受信がキャンセルされました";
            }
            else if (receivedMailNums == 0)
            {
                // 新着メールなし
                return "新着メールはありません";
            }

            // 成功
            return string.Format("{0} 件のメールを受信しました", receivedMailNums);
        }

        /// <summary>
        /// メール受信数を参照します。
        /// </summary>
        public int ReceivedMailNums
        {
            get { return receivedMailNums; }
        }

        /// <summary>
        /// メール受信通知を傍受
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pop_MailReceived(object sender, Pop.MailReceivedEventArgs e)
        {
            // Progress is reported for every notification, including those whose MailItem is null.
            OnStatusChanged(string.Format("メールを受信しています（{0} / {1}）・・・", e.Index, e.Count));

            // メールデータがnullの場合は振り分けない
            if (e.MailItem == null)
            {
                // A null MailItem is neither sorted nor counted, so the final count can be lower
                // than the event's Count.
                return;
            }
            mailSorter.Sort(e.MailItem);      //メール振り分け
            receivedMailNums++;             // メール受信数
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
            // With no subscriber the call is skipped. Handlers run on whichever thread raises the
            // status, since nothing here marshals the call.
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(msg));
        }

    }
}
