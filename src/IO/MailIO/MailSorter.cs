/*
 * Decides where each received mail belongs and updates the terminal models from it. Sort first
 * parses the subject. Mail without a recognized subject goes to an other-mail buffer: the one of
 * the DmItem whose address matches the sender, or else the shared one. Otherwise the body is
 * parsed into DmPart and TmPart data. UpdateDmItem refreshes the terminal, then each part goes to
 * UpdateTmErr, or to UpdateTmItem plus the connection update. Sorting only changes in-memory
 * models, and Save must be called afterwards to write the modified ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DML2.Model;
using DML2.Enums;
using DML2.IO.DataMailIO;


namespace DML2.IO.MailIO
{
    /// <summary>
    /// メール自動判別クラス
    /// </summary>
    public class MailSorter
    {
        // 設定情報
        private readonly Config config;
        // ログリスト
        private readonly LogList logs;
        // データメールモデル
        private readonly DmList dmList;
        // TM-RS485コンバータモデル
        private readonly TmList tmList;
        // エラーメール受信バッファ
        private readonly MailBuf mailBufFail;
        // その他受信バッファ
        private readonly MailBuf mailBufOther;

        /// <summary>
        /// データメールメール判別クラス生成
        /// </summary>
        /// <param name="sys">システム情報</param>
        public MailSorter(Sys sys)
        {
            config = sys.Config;
            logs = sys.LogList;
            dmList = sys.DmList;
            tmList = sys.TmList;
            mailBufFail = sys.MailBufFail;
            mailBufOther = sys.MailBufOther;
        }

        /// <summary>
        /// メール振り分け処理
        /// </summary>
        /// <param name="mailItem">振り分け対象メールデータ</param>
        public void Sort(MailItem mailItem)
        {
            // A null SubjectPart marks mail outside the managed format. The subject is checked
            // first, so such mail never reaches the body parsers.
            SubjectPart subjPart = SubjectPart.Create(mailItem.Subject);
            if (subjPart == null)
            {
                // 管理外メール
                DmItem dmItem = dmList.GetEnum().FirstOrDefault(x => x.MailAddress == mailItem.From);
                // Matching uses each DmItem's MailAddress, which UpdateDmItem records from earlier
                // data mail. The first match wins, and no match sends the mail to the shared
                // buffer.
                if (dmItem == null)
                {
                    mailBufOther.Add(mailItem);         // Bufへ登録
                    return;
                }
                dmItem.MailBufOther.Add(mailItem);      // Bufへ登録
                return;
            }

            // 通信メール判別
            DmPart dmPart = DmPart.Create(mailItem.Body, mailItem.From);
            if (dmPart == null)
            {
                // エラーメール
                mailBufFail.Add(mailItem);              // Bufへ登録
                // The log text carries the sender, the subject and the subject's creation time as
                // MM/dd HH:mm. The detail string names the parser that failed.
                logs.Add(
                    LogType.MailErr, LogLevel.Error,
                    string.Format(" データメール「{0}」－「{1}」の解析に失敗しました。（{2}）",
                    mailItem.From, mailItem.Subject, subjPart.CreateTime.ToString("MM/dd HH:mm")),
                    "DmPart.Create() == null");
                return;
            }

            // データメール端末情報を更新
            DmItem item = UpdateDmItem(subjPart, dmPart);

            // TM-RS485コンバータ情報を生成
            TmPart[] tmParts = TmParts.Create(mailItem.Body);
            // UpdateDmItem has already run by now. A body whose TmParts fail to parse still
            // updates the terminal's battery, interval and address, yet the mail goes to the
            // failure buffer instead of the terminal's receive buffer.
            if (tmParts == null)
            {
                // エラーメール
                mailBufFail.Add(mailItem);              // Bufへ登録
                logs.Add(
                    LogType.MailErr, LogLevel.Error,
                    string.Format(" データメール「{0}」－「{1}」の解析に失敗しました。（{2}）",
                    mailItem.From, mailItem.Subject, subjPart.CreateTime.ToString("MM/dd HH:mm")),
                    "TmParts.Create() == null");
                return;
            }

            // データメール受信バッファを更新
            item.MailBufRecv.Add(mailItem);

            // TM-RS485コンバータのデータ指示バイトを更新
            foreach (TmPart tmPart in tmParts)
            {
                // Each part is handled on its own. An error reply only touches error flags and
                // logs. A normal reply updates the TmItem and then records the terminal ID and
                // channel it is connected through, using the item returned by UpdateTmItem.
                if (tmPart.IsError == true)
                {
                    // エラー応答
                    UpdateTmErr(subjPart, tmPart, item);
                }
                else
                {
                    // TM-RS485コンバータ情報を更新
                    TmItem tmItem = UpdateTmItem(subjPart, tmPart, item);
                    // 接続端末情報を更新
                    tmList.UpdateConnectInfo(tmItem, item.DmID, tmPart.TmNum);
                }
            }
        }

        /// <summary>
        /// データメール端末情報を更新
        /// </summary>
        /// <param name="subjPart">件名情報</param>
        /// <param name="dmPart">本文のデータメール情報</param>
        /// <returns>更新したデータメール情報</returns>
        private DmItem UpdateDmItem(SubjectPart subjPart, DmPart dmPart)
        {
            // データメール情報
            DmItem dmItem = dmList.GetItem(dmPart.SerialNum);
            // Terminals are keyed by serial number. An unknown serial creates and registers a new
            // DmItem, so the first data mail from a terminal is enough to add it.
            if (dmItem == null)
            {
                dmItem = new DmItem(dmPart.SerialNum);
                dmList.Add(dmItem);
            }

            // 定時打ち
            if (dmPart.BattValue != null)
            {
                // 時間が00分なら定時打ち
                if (subjPart.CreateTime.Minute == 0)
                {
                    // データメール端末CSVバッファのデータを整形
                    CsvValueBatt[] values = new CsvValueBatt[]
                    {
                        new CsvValueBatt(dmPart.BattValue.Value),       // データメール端末電池残量
                    };

                    // データメール端末CSVバッファへ登録
                    dmItem.CsvBufBatt.Add(new CsvLine(subjPart.CreateTime, values));
                }
            }

            // ログ
            bool? isBattLow = dmItem.UpdateBattValue(dmPart.BattValue, config.BattLimit);
            // A battery CSV row has just been added only for a reading stamped on the hour, e.g.
            // 10:00 is recorded but 10:05 is not. The UpdateBattValue result is then logged: true
            // as a drop below the limit, false as a recovery, null not at all.
            if (isBattLow == true)
            {
                logs.Add(LogType.BattLow, LogLevel.Error,
                    string.Format("メール端末「{0}」の電源電圧がしきい値よりも低下しました。（{1}）",
                    dmItem.SerialNum, subjPart.CreateTime.ToString("MM/dd HH:mm")), "");
            }
            else if (isBattLow == false)
            {
                logs.Add(LogType.Info, LogLevel.Info,
                    string.Format("メール端末「{0}」の電源電圧が復旧しました。（{1}）",
                    dmItem.SerialNum, subjPart.CreateTime.ToString("MM/dd HH:mm")), "");
            }

            // 情報を更新
            dmItem.Interval = dmPart.Interval;
            dmItem.BaseHour = dmPart.BaseHour;
            // Storing the sender address here is what lets Sort route later mail with an
            // unrecognized subject from this address to this terminal's own buffer.
            dmItem.MailAddress = dmPart.FromAddress;
            dmItem.LastUpdate = subjPart.CreateTime;
            dmItem.OnNotifyUpdated();

            return dmItem;
        }

        /// <summary>
        /// TM-RS485コンバータのエラー情報応答の時の情報を更新
        /// </summary>
        /// <param name="subjPart">件名情報</param>
        /// <param name="tmPart">本文のTM-RS485コンバータ情報</param>
        /// <param name="dmItem">通信したデータメール端末</param>
        private void UpdateTmErr(SubjectPart subjPart, TmPart tmPart, DmItem dmItem)
        {
            // 通信エラーログ生成用メソッド
            Action action = () =>
            {
                // 端末通信エラーログ
                logs.Add(LogType.Rs485Err, LogLevel.Error,
                    string.Format("メール端末「{0} - CH{1}」で通信エラーが発生しています。エラー番号「{2:00}」。（{3}）",
                    dmItem.SerialNum,
                    tmPart.TmNum,
                    tmPart.ErrorNum,
                    subjPart.CreateTime.ToString("MM/dd HH:mm")), "Command = " + tmPart.CommandNum);
            };

            //Conncet情報が存在しない場合は通信エラーログ生成
            var list = tmList.GetDmConnectItems(dmItem.DmID).Where(x => x.ConnectTmNum == tmPart.TmNum);
            // Connected entries are found by terminal ID and channel number. For each one,
            // UpdateRs485ErrFlag(true) returning true logs the error, except for block B entries.
            if(list.Count() == 0)
            {
                // With no connected entry for this channel, the error is logged on every such
                // reply, because there is no flag to hold it back.
                action();
            }

            // 接続端末情報を更新
            foreach (TmItem m in tmList.GetDmConnectItems(dmItem.DmID).Where(x => x.ConnectTmNum == tmPart.TmNum))
            {
                // フラグ更新
                bool? isRs485ErrLog = m.UpdateRs485ErrFlag(true);
                // フラグが立ってきた
                if(isRs485ErrLog == true && m.Block != TmBlock.B)
                {
                    //通信エラーログ生成
                    action();
                }
            }
        }

        /// <summary>
        /// TM-RS485コンバータ情報を更新
        /// </summary>
        /// <param name="subjPart">件名情報</param>
        /// <param name="tmPart">本文のTM-RS485コンバータ情報</param>
        /// <param name="dmItem">通信したデータメール端末</param>
        /// <returns>更新したTM-RS485コンバータ情報</returns>
        private TmItem UpdateTmItem(SubjectPart subjPart, TmPart tmPart, DmItem dmItem)
        {
            // TM-RS485コンバータ情報
            TmItem tmItem = tmList.GetItem(tmPart.SerialNum,tmPart.Block);
            // Entries are keyed by serial number and block together, so one serial with two blocks
            // gives two TmItem entries.
            if (tmItem == null)
            {
                // 無い場合はnew
                tmItem = new TmItem(tmPart.SerialNum,tmPart.Block);
                tmList.Add(tmItem);
            }

            // 端末通信エラー回復ログ
            bool? isRs485ErrLog = tmItem.UpdateRs485ErrFlag(false);
            // A recovery is logged only when clearing the flag returns false, and never for block
            // B entries, matching the error side in UpdateTmErr.
            if (isRs485ErrLog == false && tmItem.Block !=TmBlock.B)
            {
                logs.Add(LogType.Info, LogLevel.Info,
                    string.Format("メール端末「{0} - CH{1}」が通信エラーから復旧しました。（{2}）",
                    dmItem.SerialNum, tmPart.TmNum, subjPart.CreateTime.ToString("MM/dd HH:mm")), "Command = " + tmPart.CommandNum);
            }

            // 定時打ち
            if (tmPart.BattValue != null)
            {
                // 時間が00分なら定時打ち
                if (subjPart.CreateTime.Minute == 0)
                {
                    // TM-RS485コンバータCSVバッファのデータを整形
                    CsvValueBatt[] values = new CsvValueBatt[]
                    {
                        new CsvValueBatt(tmPart.BattValue.Value),      // TM-RS485コンバータ電池残量
                    };

                    // TM-RS485コンバータCSVバッファへ登録
                    tmItem.CsvBufBatt.Add(new CsvLine(subjPart.CreateTime, values));
                }
            }

            // CH有り収集データCSVバッファにチャンネル数設定
            tmItem.CsvBufNama.Cols = tmPart.ChNum;
            // CH有り収集データCSVバッファに行を追加
            tmItem.CsvBufNama.AddRange(tmPart.CsvLines);

            // 電源異常ログ
            bool? isBattLow = tmItem.UpdateBattValue(tmPart.BattValue, config.BattLimit);
            // Before this, Cols was set from the part's channel count so the appended data rows
            // fit. Battery handling matches UpdateDmItem: an on-the-hour CSV row and the same
            // three-way log, worded here for the data logger.
            if(isBattLow == true)
            {
                logs.Add(LogType.BattLow, LogLevel.Error,
                    string.Format("データロガー「{0}」の電源電圧がしきい値よりも低下しました。（{1}）",
                    tmItem.SerialNum, subjPart.CreateTime.ToString("MM/dd HH:mm")), "");
            }
            else if(isBattLow == false)
            {
                logs.Add(LogType.Info, LogLevel.Info,
                    string.Format("データロガー「{0}」の電源電圧が復旧しました。（{1}）",
                    tmItem.SerialNum, subjPart.CreateTime.ToString("MM/dd HH:mm")), "");
            }

            // 情報を更新
            tmItem.Interval = tmPart.Interval;
            tmItem.LastUpdate = subjPart.CreateTime;
            tmItem.OnNotifyUpdated();

            // Returned after notification so Sort can pass it to UpdateConnectInfo.
            return tmItem;
        }

        /// <summary>
        /// モデル全体をファイル保存する
        /// </summary>
        public void Save()
        {
            // Each list and buffer is written only when its IsModified flag is set. The
            // per-terminal and per-entry buffers below are checked even when their list itself is
            // unchanged.
            if(dmList.IsModified == true)
            {
                dmList.Save();
            }
            if(tmList.IsModified == true)
            {
                tmList.Save();
            }
            foreach (DmItem dmItem in dmList.GetEnum())
            {
                if (dmItem.MailBufRecv.IsModified == true)
                {
                    dmItem.MailBufRecv.Save();
                }
                if (dmItem.MailBufOther.IsModified == true)
                {
                    dmItem.MailBufOther.Save();
                }
                if (dmItem.CsvBufBatt.IsModified == true)
                {
                    dmItem.CsvBufBatt.Save();
                }
            }
            foreach (TmItem tmItem in tmList.GetEnum())
            {
                if (tmItem.CsvBufBatt.IsModified)
                {
                    tmItem.CsvBufBatt.Save();
                }
                if (tmItem.CsvBufNama.IsModified)
                {
                    tmItem.CsvBufNama.Save();
                }
            }
            // The shared failure and other-mail buffers are saved last, under the same IsModified
            // check.
            if (mailBufFail.IsModified == true)
            {
                mailBufFail.Save();
            }
            if (mailBufOther.IsModified == true)
            {
                mailBufOther.Save();
            }
        }
    }

}
