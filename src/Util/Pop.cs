/*
 * Receives mail over POP3 with MailKit and remembers which messages were taken, so messages left
 * on the server are not fetched twice. Recv runs connect, authenticate and UID listing in turn;
 * each step records its outcome in Result, ErrorCode and ErrorDetail, and the run stops at the
 * first step that leaves Result other than Ok. When the account's retain option is set and the
 * server supports UIDL, received UIDs are stored with the time they were recorded in
 * _PopReceivedUids.csv, and messages are deleted once the retention period has passed. Otherwise
 * each fetched message is deleted from the server. Each new message, null for one dropped for
 * size, goes to MailReceived.
 */
using DML2.Enums;
using DML2.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using MailKit.Net.Pop3;
using MailKit.Security;
using System.Net.Sockets;
using System.IO;

namespace DML2.Util
{
    /// <summary>
    /// POP3通信
    /// </summary>
    public class Pop
    {
        private readonly MailAccount mailAccount;           // メールアカウント情報
        private readonly UidList     receivedUidList;       // 受信済みメールのUID一覧

        /// <summary>
        /// 受信済みメールのUIDと記録日時
        /// </summary>
        private class UidItem
        {
            public string   Uid;
            public DateTime Timestamp;
            public UidItem(string uid): this(uid, DateTime.Now){}
            public UidItem(string uid, DateTime timestamp) { this.Uid = uid;this.Timestamp = timestamp; }
        }
        // 受信済みメール一覧 ＜ テキストファイル
        //  ・1行に1個づつ記録する。先頭に履歴追加日を付け、タブで区切る。

        private class UidList : List<UidItem>
        {
            public string FileName { get; }
            public UidList(string dataDir)
            {
                this.FileName = Path.Combine(dataDir, "_PopReceivedUids.csv");
            }
            /// <summary>
            /// Replaces the contents from the file. A missing or unreadable file leaves the list
            /// empty, lines without a tab or with an unparseable date are skipped, and any text
            /// after a second tab is ignored.
            /// </summary>
            public void Load()
            {
                Clear();
                if(!File.Exists(FileName)) { return; }

                string[] lines;
                try
                {
                    lines = File.ReadAllLines(FileName, new UTF8Encoding(false));
                }
                catch { return; }

                foreach(string line in lines)
                {
                    if(line == "") { continue; }
                    string[] pairs = line.Split('\t');
                    if( pairs.Length >= 2 &&
                        DateTime.TryParse(pairs[0], out DateTime timestamp))
                    {
                        this.Add(new UidItem(pairs[1], timestamp));
                    }
                }
            }
            public void Save()
            {
                StringBuilder buf = new StringBuilder();
                foreach(UidItem uidItem in this)
                {
                    // The timestamp is written with a fixed pattern and read back by
                    // DateTime.TryParse under the current culture, which Program sets to ja-JP.
                    buf.AppendLine(uidItem.Timestamp.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + uidItem.Uid);
                }
                try
                {
                    // The whole file is rewritten on each save; a write failure is ignored, and
                    // the next Load then sees the previous file.
                    File.WriteAllText(FileName, buf.ToString(), new UTF8Encoding(false));
                }
                catch { }
            }
            /// <summary>
            /// Matches by UID string, not by item reference as List.Contains would.
            /// </summary>
            public bool Contains(string uid) { return this.Any(x => x.Uid == uid); }
            public bool Remove(string uid)
            {
                UidItem item = this.GetItem(uid);
                if (item == null) { return false; }
                return base.Remove(item);
            }
            public UidItem GetItem(string uid) { return this.FirstOrDefault(x => x.Uid == uid); }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="mailAccount">メールアカウント情報</param>
        public Pop(MailAccount mailAccount, string dataDir)
        {
            this.mailAccount = mailAccount;
            this.receivedUidList = new UidList(dataDir);     // 受信済みメール一覧
            // The history is read once for each Pop instance, and each Recv run rewrites it at the
            // end.
            this.receivedUidList.Load();
        }

        /// <summary>
        /// POP3通信の結果
        /// </summary>
        public ResultCode Result { get; private set; }
        /// <summary>
        /// POP3通信関数で発生した例外情報
        /// </summary>
        public PopError ErrorCode{ get; private set; }
        /// <summary>
        /// POP3通信関数で発生した例外の文字列表現
        /// </summary>
        public string ErrorDetail { get; private set; }

        public void Test()
        {
            using (Pop3Client pop = new Pop3Client())
            {
            }
        }
        public void Recv(CancellationToken ct)
        {
            // All three result properties are reset so a previous run's error does not carry over;
            // the steps after connecting only move Result away from Ok.
            Result = ResultCode.Ok;
            ErrorCode = PopError.None;
            ErrorDetail = "";

            using (Pop3Client pop = new Pop3Client())
            {
                PopConnect(pop, ct);
                // A failed or cancelled connection returns without disconnecting or saving, so the
                // history stays as it was loaded.
                if(this.Result != ResultCode.Ok) { return; }

                PopAuthenticate(pop, ct);
                if (Result != ResultCode.Ok) { PopDisconnect(pop); this.receivedUidList.Save(); return; }

                IList<string> inboxUids = PopGetUids(pop, ct);
                if (Result != ResultCode.Ok ) { PopDisconnect(pop); this.receivedUidList.Save(); return; }

                // Numbering mode needs both the retain setting and a UID list; the list is null
                // when the server does not advertise UIDL.
                bool isNumberingMode = mailAccount.Pop.IsRetain && inboxUids != null;
                if (isNumberingMode)
                {
                    // サーバ内のメールが減っている場合は、受信済みメール一覧から削除されているメールを除外する
                    receivedUidList.RemoveAll(x => !inboxUids.Contains(x.Uid));
                }
                else
                {
                    // ナンバリングを使用しない場合はメール毎の識別がないので、履歴管理できない
                    receivedUidList.Clear();
                }

                // Because the history now holds only UIDs still on the server, this is the number
                // of new messages. For example, 10 messages on the server with 7 recorded give 3,
                // and the event index runs from 1 to 3. Without numbering the history is empty, so
                // every message counts.
                int count = pop.Count - receivedUidList.Count;
                int index = 0;

                // Message indexes are zero-based in the server's order, which matches the
                // positions in inboxUids.
                for (int i=0; i< pop.Count; i++)
                {
                    // Cancellation is checked once per message; deletions already marked are still
                    // carried out by the disconnect below.
                    if(ct.IsCancellationRequested) { break; }

                    // 受信済みメールのナンバリング
                    string uid = (inboxUids == null) ? "" : inboxUids[i];

                    if ( isNumberingMode && receivedUidList.Contains(uid) )
                    {
                        // 受信済みメール
                        UidItem item = receivedUidList.GetItem(uid);
                        TimeSpan elapsed = DateTime.Now - item.Timestamp;
                        // Age is compared in whole days. With a retention period of 7, an entry
                        // recorded 7 days and 23 hours ago is kept, while one recorded 8 days ago
                        // is deleted and dropped from the history.
                        if (elapsed.Days > mailAccount.Pop.RetentionPeriod)
                        {
                            PopDeleteMessage(pop, i);
                            if (Result == ResultCode.Error) { break; }
                            receivedUidList.Remove(uid);
                        }
                        continue;
                    }
                    // メールを受信
                    MailItem mailItem = PopGetMessage(pop, i);
                    if (Result == ResultCode.Error) { break; }
                    index++;
                    if (isNumberingMode)
                    {
                        // 受信済みメールのナンバリングを一覧リストに追加
                        receivedUidList.Add( new UidItem(uid));
                    }
                    else if (mailItem != null) 
                    {
                        // 受信したメールをサーバから削除
                        PopDeleteMessage(pop, i);
                        if (Result == ResultCode.Error) { break; }
                    }
                    // Subscribers run synchronously inside the POP session, on the thread that
                    // called Recv.
                    OnMailReceived(mailItem, index , count);
                }
                // Disconnect sends QUIT, which is when the server carries out the deletions marked
                // in this session.
                PopDisconnect(pop);
            }
            this.receivedUidList.Save();
        }
        private void PopConnect(Pop3Client pop, CancellationToken ct)
        {
            int retryCount = 0;
            while (true)
            {
                PopConnectSub(pop, ct);
                if (Result != ResultCode.Error) { break; }
                // The post-increment allows up to four attempts with three 5-second pauses; a
                // successful or cancelled attempt leaves the loop at once.
                if (retryCount++ >= 3) { break; }
                Thread.Sleep(5000);
            }
        }
        private void PopConnectSub(Pop3Client pop, CancellationToken ct)
        {
            try
            {
                SecureSocketOptions options;
                // The account's SSL choice maps to MailKit's options: STARTTLS upgrades a plain
                // connection, SSL/TLS encrypts from the start, and any other setting connects
                // unencrypted.
                switch (mailAccount.Pop.Ssl)
                {
                    case SslType.StartTls: options = SecureSocketOptions.StartTls; break;
                    case SslType.SslTls: options = SecureSocketOptions.SslOnConnect; break;
                    default: options = SecureSocketOptions.None; break;
                }
                pop.Connect(mailAccount.Pop.ServerName, mailAccount.Pop.Port, options, ct);
                // Setting Ok here lets a retry that succeeds clear the Error left by an earlier
                // attempt.
                Result = ResultCode.Ok;
            }
            catch (OperationCanceledException)
            {
                Result = ResultCode.Cancel;
            }
            catch (SocketException se)
            {
                Result = ResultCode.Error;
                // Socket errors are sorted into a failed name lookup, a timeout, or a general
                // connection error.
                switch (se.SocketErrorCode)
                {
                    case SocketError.HostNotFound:  // 11001
                    case SocketError.NoData:        // 11004
                        ErrorCode = PopError.HostNotFound;
                        break;
                    case SocketError.TimedOut:      // 10060
                        ErrorCode = PopError.HostTimeout;
                        break;
                    default:
                        ErrorCode = PopError.ConnectError;
                        break;
                }
                ErrorDetail = $"PopConnect() {se.ToString()}\r\n{se.SocketErrorCode}";
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = PopError.ConnectError;
                ErrorDetail = "PopConnect() " + e.ToString();
            }
        }
        private void PopAuthenticate(Pop3Client pop, CancellationToken ct)
        {
            try
            {
                // Success leaves Result untouched and relies on the Ok set by the connection step.
                pop.Authenticate(mailAccount.Pop.User, mailAccount.Pop.Pass, ct);
            }
            catch (OperationCanceledException)
            {
                Result = ResultCode.Cancel;
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = PopError.AuthError;
                ErrorDetail = "PopAuthentticate() " + e.ToString();
            }
        }
        private IList<string> PopGetUids(Pop3Client pop, CancellationToken ct)
        {
            try
            {
                // Without the UIDL capability no UIDs are requested, and null is returned with
                // Result still Ok, which puts Recv into delete-after-fetch mode.
                if (pop.Capabilities.HasFlag(Pop3Capabilities.UIDL))
                {
                    return pop.GetMessageUids(ct);
                }
                return null;
            }
            catch (OperationCanceledException)
            {
                Result = ResultCode.Cancel;
                return null;
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = PopError.NetworkError;
                ErrorDetail = "PopGetUids() " + e.ToString();
                return null;
            }
        }
        private MailItem PopGetMessage(Pop3Client pop, int index)
        {
            try
            {
                int sizeLimit = 20000;
                // GetMessageSize reports the size in bytes; larger messages are marked for
                // deletion without being downloaded, and null is returned with Result unchanged.
                if (pop.GetMessageSize(index) > sizeLimit)
                {
                    // データ量が上限を超えている場合は取得せずに削除
                    pop.DeleteMessage(index);
                    return null;
                }
                return new MailItem(pop.GetMessage(index));
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = PopError.NetworkError;
                ErrorDetail = "PopGetMessage() " + e.ToString();
                return null;
            }
        }
        private void PopDeleteMessage(Pop3Client pop, int index)
        {
            try
            {
                pop.DeleteMessage(index);
            }
            catch (Exception e)
            {
                Result = ResultCode.Error;
                ErrorCode = PopError.NetworkError;
                ErrorDetail = "PopDeleteMessage() " + e.ToString();
            }
        }
        private void PopDisconnect(Pop3Client pop)
        {
            try
            {
                pop.Disconnect(true);   // サーバからメールを削除するために「サーバ接続時の情報を反映する」をtrueにする
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Index is the one-based position among new messages and Count is the expected number of
        /// new messages; MailItem can be null.
        /// </summary>
        public class MailReceivedEventArgs : EventArgs
        {
            public MailReceivedEventArgs(MailItem mailItem, int index, int count)
            {
                this.MailItem = mailItem;this.Index = index;this.Count = count;
            }
            public MailItem MailItem { get; }
            public int      Index { get; }
            public int      Count { get; }
        }

        public event EventHandler<MailReceivedEventArgs> MailReceived;

        private void OnMailReceived(MailItem mailItem, int index, int count)
        {
            
            MailReceived?.Invoke(this, new MailReceivedEventArgs(mailItem, index, count));
        }
    }
}
