/*
 * Main window for managing mail terminals (DmItem) and data loggers (TmItem), their mail folders
 * and their CSV data buffers, all reached through Sys.Instance. Selecting a tree node sets the
 * title and refills cComboView. The combo's own select event then picks the right-hand pane
 * (terminal list, grid, or mail list with body) and sets the ViewMode. Menu, toolbar and
 * context-menu items share handlers, which bracket their work with autoRecvTimer.Lock and run long
 * jobs through viewManager.RunAsync. ViewManager_ViewModeChanged turns Busy and the view mode into
 * command states. lastFocusedControl decides which pane a terminal command reads its selection
 * from.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using IWshRuntimeLibrary;//参照に追加した[Windows Script Host Object Model]を使用（ショートカット作るため）
using DML2.AppSettings;
using DML2.Util;
using DML2.Enums;
using DML2.Model;
using DML2.IO;
using DML2.IO.MailIO;
using DML2.IO.CsvBufIO;

namespace DML2.Main
{
    public class FormMain : Form
    {
        /// <summary>
        /// Created in the constructor with this form. Other code reads its LoadingMsg, Busy,
        /// IsUseCancel, CancellationToken, CurrentTask and CurrentViewMode, and runs background
        /// work through RunAsync. Its ViewModeChanged event drives every menu and toolbar enable
        /// state.
        /// </summary>
        private readonly ViewManager viewManager;
        /// <summary>
        /// Raises CallUp for timed receives. Its Interval, BaseTime and Enabled come from
        /// Sys.Instance.Config at load, and Interval and BaseTime are set again after the settings
        /// dialog.
        /// </summary>
        private readonly AutoRecvTimer autoRecvTimer;
        /// <summary>
        /// One log window for the form's lifetime, attached to Sys.Instance.LogList in the
        /// constructor. It is opened with Show rather than ShowDialog, so it does not block the
        /// main window.
        /// </summary>
        private readonly Forms.FormLog logDlg;
        /// <summary>
        /// The last pane that raised Enter: tree, terminal list, mail list, body text or grid. It
        /// stays null until the first one does. GetSelectedDmItem and GetSelectedTmItem test it by
        /// control Name, so it decides which view a terminal command acts on.
        /// </summary>
        private Control lastFocusedControl;

        /// <summary>
        /// GetSystemMenu, RemoveMenu and DrawMenuBar are the user32 calls that SetXBtnEnabled uses
        /// to remove or restore the window's close command.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        static extern int GetMenuItemCount(IntPtr hMenu);

        [DllImport("user32.dll")]
        static extern bool DrawMenuBar(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool RemoveMenu(IntPtr hMenu, uint uPosition, uint uFlags);

        #region "ファイルメニュー"

        /// <summary>
        /// Shows the shared log window modelessly. The toolbar log button is wired to this same
        /// handler.
        /// </summary>
        private void cMenuFileLog_Click(object sender, EventArgs e)
        {
            logDlg.Show();
        }

        /// <summary>
        /// The dialog starts from the current Sys.Instance.DataDir. On any result other than
        /// Cancel, a new SysSettings writes the data-folder value and the main form is closed at
        /// once. Lock(false) still runs after the using block.
        /// </summary>
        private void cMenuFileChangeDir_Click(object sender, EventArgs e)
        {
            // This Lock(true) and the Lock(false) at the end bracket the modal dialog. Nearly
            // every handler below uses the same pairing, and each early return unlocks first, as
            // in the SD-card and remote-control handlers.
            autoRecvTimer.Lock(true);

            using (var dlg = new Forms.FormDataDirChange(Sys.Instance.DataDir))
            {
                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    var tmpSettings = new SysSettings();

                    tmpSettings.SaveDataDir("");
                    
                    Close();
                }
            }

            autoRecvTimer.Lock(false);
        }

        private void cMenuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region "端末メニュー"

        /// <summary>
        /// Serves both the terminal menu and the context menu. The DmItem block and the TmItem
        /// block run one after the other. Each one acts only when its lookup finds an item in the
        /// last focused pane. An accepted dialog copies ItemName, calls OnNotifyUpdated and saves
        /// the owning list.
        /// </summary>
        private void cMenuItemProperty_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            #region "DmItem"

            var dmItem = GetSelectedDmItem();

            if (dmItem != null)
            {
                using (var dlg = new Forms.FormDmItemProperty(dmItem))
                {
                    dlg.ShowDialog(this);
                    
                    if (dlg.DialogResult != DialogResult.Cancel)
                    {
                        dmItem.Name = dlg.ItemName;
                        dmItem.OnNotifyUpdated();

                        Sys.Instance.DmList.Save();
                    }
                }
            }

            #endregion

            #region "TmItem"

            var tmItem = GetSelectedTmItem();

            if (tmItem != null)
            {
                using (var dlg = new Forms.FormTmItemProperty(tmItem))
                {
                    dlg.ShowDialog(this);

                    if (dlg.DialogResult != DialogResult.Cancel)
                    {
                        tmItem.Name = dlg.ItemName;
                        tmItem.OnNotifyUpdated();

                        Sys.Instance.TmList.Save();
                    }
                }
            }

            #endregion

            autoRecvTimer.Lock(false);
        }
        
        /// <summary>
        /// Terminal lookup comes first. When a DmItem is found it is deleted and the TmItem lookup
        /// is skipped. Timer locking happens inside the two delete helpers, not here.
        /// </summary>
        private void cMenuItemDel_Click(object sender, EventArgs e)
        {
            var dmItem = GetSelectedDmItem();

            if (dmItem != null)
            {
                DmItemDelete(dmItem);
                return;
            }

            var tmItem = GetSelectedTmItem();

            if (tmItem != null)
            {
                TmItemDelete(tmItem);
                return;
            }
        }

        /// <summary>
        /// Only No cancels, and the box offers only Yes and No. Every logger attached to the
        /// terminal is first reset with UpdateConnectInfo(item, "", 0), the same call
        /// cMenuItemDiscon_Click makes for one logger. TmList is saved before the terminal leaves
        /// DmList, so the saved loggers no longer carry its id when it disappears.
        /// </summary>
        private void DmItemDelete(DmItem dmItem)
        {
            autoRecvTimer.Lock(true);

            var result = MsgBoxEx.Show(this, "選択されたメール端末を削除します。\r\nよろしいですか？", "メール端末の削除", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            
            if (result != DialogResult.No)
            {
                var sys = Sys.Instance;

                //所属するデータロガーの端末IDを消しておく
                var connItems = sys.TmList.GetDmConnectItems(dmItem.DmID);

                foreach (var item in connItems)
                {
                    sys.TmList.UpdateConnectInfo(item, "", 0);
                }

                sys.TmList.Save();

                //メール端末リスト更新
                sys.DmList.Remove(dmItem.DmID);
                sys.DmList.Save();
            }

            autoRecvTimer.Lock(false);
        }

        /// <summary>
        /// Removes the logger from TmList and saves the list. The confirmation text says the
        /// logger's observation data goes with it; that part happens inside TmList.Remove.
        /// </summary>
        private void TmItemDelete(TmItem tmItem)
        {
            autoRecvTimer.Lock(true);
            
            var result = MsgBoxEx.Show(this, "選択されたデータロガーを削除します。\r\n削除を実行すると観測データも全て削除されます。\r\nよろしいですか？", "データロガーの削除", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            
            if (result != DialogResult.No)
            {
                var sys = Sys.Instance;

                //データロガーリスト更新
                sys.TmList.Remove(tmItem.TmID);
                sys.TmList.Save();
            }

            autoRecvTimer.Lock(false);
        }
        
        /// <summary>
        /// Each entry of the dialog's OrderedArray is moved to the end in turn, so the final order
        /// equals the dialog order. Example: list A,B,C with ordered B,A,C gives A,C,B after B,
        /// then C,B,A after A, then B,A,C after C. The shared image list is passed to the dialog.
        /// </summary>
        private void cMenuItemSort_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            using (var dlg = new Forms.FormDmItemSort(cImageList))
            {
                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    // Both views stay in update mode across all the moves and the save, and are
                    // released in reverse order.
                    cTViewMain.BeginUpdate();
                    cLViewDm.BeginUpdate();

                    foreach (var item in dlg.OrderedArray)
                    {
                        Sys.Instance.DmList.MoveToLast(item.DmID);
                    }

                    Sys.Instance.DmList.Save();

                    cLViewDm.EndUpdate();
                    cTViewMain.EndUpdate();
                }
            }

            autoRecvTimer.Lock(false);
        }

        /// <summary>
        /// Detaches the selected logger from its terminal with no confirmation and no timer lock.
        /// These are the same arguments DmItemDelete uses for each attached logger.
        /// </summary>
        private void cMenuItemDiscon_Click(object sender, EventArgs e)
        {            
            var tmItem = GetSelectedTmItem();

            if (tmItem != null)
            {
                Sys.Instance.TmList.UpdateConnectInfo(tmItem, "", 0);
                Sys.Instance.TmList.Save();
            }
        }

        #endregion

        #region "データメニュー"

        /// <summary>
        /// Imports a raw data file from an SD card. The dialog starts from the tree's selected
        /// logger and the last-used drive, and the drive is stored back on accept. The file's
        /// serial number and block pick the logger. With no match the user may register a new
        /// TmItem, which is added and saved before the import. Answering No unlocks the timer and
        /// returns.
        /// </summary>
        private async void cMenuDataSDCard_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);
            
            using (var dlg = new Forms.FormDataSDCard(cTViewMain.SelectedTmItem, Sys.Instance.Config.LastDrive))
            {
                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    Sys.Instance.Config.LastDrive = dlg.LastDrive;

                    var tmItem = Sys.Instance.TmList.GetItem(dlg.SelectedSerialNum, dlg.SelectedBlock);

                    //一致するロガー無し
                    if (tmItem == null)
                    {
                        var ret = MsgBoxEx.Show(this, "選択した生データファイルに対応したデータロガーが見つかりませんでした。\r\n新規にデータロガーを登録してもよろしいですか？", "データロガーの登録", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                        if (ret == DialogResult.No)
                        {
                            autoRecvTimer.Lock(false);
                            return;
                        }

                        tmItem = new TmItem(dlg.SelectedSerialNum, dlg.SelectedBlock);
                        Sys.Instance.TmList.Add(tmItem);
                        Sys.Instance.TmList.Save();
                    }

                    // The grid is held in update mode only when it is showing data and the target
                    // logger is the one selected in the tree. Importing into any other logger
                    // leaves the visible grid alone.
                    var isUseUpdate = viewManager.CurrentViewMode == ViewMode.Data && tmItem == cTViewMain.SelectedTmItem;

                    viewManager.LoadingMsg = "データをインポートしています・・・";

                    if (isUseUpdate)
                    {
                        cGridView.BeginUpdate();
                    }

                    var statusText = await viewManager.RunAsync
                    (
                        () =>
                        {
                            // Runs on the background task. Read's result is compared with an empty
                            // string; any other text is returned as the status message before a
                            // single line is added to the buffer.
                            var csv = tmItem.CsvBufNama;
                            var reader = new SDReader(tmItem.CsvBufNama.ValueCreater, dlg.SelectedFileName);
                            var tmp = reader.Read();

                            if (tmp != "")
                            {
                                return tmp;
                            }

                            var readedItems = reader.ReadedItems;
                            var i = 0;

                            // Lines are appended in chunks of at most 1000 so LoadingMsg can
                            // report progress. Example with 2500 lines: chunks of 1000, 1000 and
                            // 500, with progress 1000 / 2500, 2000 / 2500 and 2500 / 2500. The
                            // buffer is saved once, after the last chunk.
                            while (i < readedItems.Length)
                            {
                                var maxNums = 1000;
                                var nums = readedItems.Length - i;

                                if (maxNums > nums)
                                {
                                    maxNums = nums;
                                }

                                var copyBuf = new CsvLine[maxNums];

                                Array.Copy(readedItems, i, copyBuf, 0, maxNums);

                                i += maxNums;

                                //以下をバックグラウンドで行う
                                csv.AddRange(copyBuf);
                                viewManager.LoadingMsg = $"データをインポートしています（{i} / {readedItems.Length}）・・・";
                            }                            

                            csv.Save();

                            return "データのインポートが完了しました";
                        }
                    );

                    // EndUpdate pairs with the conditional BeginUpdate above. The status text and
                    // ScrollToLast run either way.
                    if (isUseUpdate)
                    {
                        cGridView.EndUpdate();
                    }

                    SetStatusLabel(statusText);
                    cGridView.ScrollToLast();
                }
            }

            autoRecvTimer.Lock(false);
        }
        
        /// <summary>
        /// Imports into the buffer the grid currently shows. That buffer is read before the dialog
        /// opens, so the dialog and the loop work on the same one. Lines come from the dialog's
        /// CsvLineArray and are added in the same 1000-line chunks as the SD-card import, then
        /// saved once. The grid stays in update mode for the whole run.
        /// </summary>
        private async void cMenuDataImport_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            var csvBuf = cGridView.AttachedCsvBuf;

            using (var dlg = new Forms.FormDataImport(csvBuf))
            {
                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    viewManager.LoadingMsg = "データをインポートしています・・・";
                    cGridView.BeginUpdate();

                    var statusText = await viewManager.RunAsync
                    (
                        () =>
                        {
                            var readedItems = dlg.CsvLineArray;
                            var i = 0;

                            while (i < readedItems.Length)
                            {
                                var maxNums = 1000;
                                var nums = readedItems.Length - i;

                                if (maxNums > nums)
                                {
                                    maxNums = nums;
                                }

                                var copyBuf = new CsvLine[maxNums];

                                Array.Copy(readedItems, i, copyBuf, 0, maxNums);

                                i += maxNums;

                                //以下をバックグラウンドで行う
                                csvBuf.AddRange(copyBuf);
                                viewManager.LoadingMsg = $"データをインポートしています（{i} / {readedItems.Length}）・・・";
                            }

                            csvBuf.Save();

                            return "データのインポートが完了しました";
                        });

                    cGridView.EndUpdate();
                    SetStatusLabel(statusText);
                    cGridView.ScrollToLast();
                }
            }

            autoRecvTimer.Lock(false);
        }
        
        /// <summary>
        /// The logger and buffer are captured before either dialog opens. Time range, channel
        /// range, channel selection and the header flag come from the export dialog, and the target
        /// path comes from a CSV save dialog. Cancelling either dialog skips the export. The work
        /// runs on Task.Run.
        /// </summary>
        private async void cMenuDataExport_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            var tmItem = cTViewMain.SelectedTmItem;
            var srcCsv = cGridView.AttachedCsvBuf;

            using (var dlg = new Forms.FormDataExport(tmItem, srcCsv, viewManager.CurrentViewMode))
            {
                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    using (var dlgSave = new SaveFileDialog())
                    {
                        dlgSave.Filter = "CSVテキストファイル (*.csv)|*.csv";

                        if (dlgSave.ShowDialog(this) != DialogResult.Cancel)
                        {
                            viewManager.LoadingMsg = "データをエクスポートしています・・・";

                            var statusText = await Task.Run
                            (
                                () =>
                                {
                                    var exporter = new DataExporter();

                                    exporter.StartTime = dlg.StartTime;
                                    exporter.LastTime = dlg.LastTime;
                                    exporter.StartCh = dlg.StartCh;
                                    exporter.LastCh = dlg.LastCh;
                                    exporter.SelectCh = dlg.SelectCh;
                                    exporter.IsUseHeader = dlg.IsUseHader;

                                    // Export's result is compared with an empty string. Any other
                                    // text becomes the status message; otherwise the completion
                                    // text is returned.
                                    var tmp = exporter.Export(dlgSave.FileName, srcCsv);

                                    if (tmp != "")
                                    {
                                        return tmp;
                                    }

                                    return "データのエクスポートが完了しました";
                                }
                            );

                            SetStatusLabel(statusText);
                        }
                    }
                }
            }

            autoRecvTimer.Lock(false);
        }
        
        /// <summary>
        /// Deletes the grid rows chosen in the row-number column. With none selected, an error box
        /// appears and nothing else happens. Otherwise the user confirms with the row count, and
        /// any answer but No proceeds.
        /// </summary>
        private async void cMenuDataDel_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            Cursor = Cursors.WaitCursor;

            // The row indexes are taken once, before the background task. The removal works on
            // this snapshot, not on a later selection.
            // Highest first, so removing one chunk leaves the indexes of the later chunks valid.
            var indexes = cGridView.SelectedRowIndexes.OrderByDescending(x => x).ToArray();
            var selectedCount = indexes.Length;

            if (selectedCount == 0)
            {
                MsgBoxEx.Show(this, "行が選択されていません。\r\n※行の選択は左端セルの行番号列から選択してください。", "データ行の削除", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Cursor = Cursors.Default;
            }
            else
            {
                Cursor = Cursors.Default;

                var ret = MsgBoxEx.Show(this, $"選択された「{selectedCount}行」のデータを削除します。\r\nよろしいですか？", "データ行の削除", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (ret != DialogResult.No)
                {
                    viewManager.LoadingMsg = "データ行を削除しています・・・";

                    cGridView.BeginUpdate();

                    var statusText = await viewManager.RunAsync
                    (
                        () =>
                        {
                            var csvBuf = cGridView.AttachedCsvBuf;
                            var i = 0;

                            // Indexes are removed 1000 at a time to update progress.
                            while (i < indexes.Length)
                            {
                                var maxNums = 1000;
                                var nums = indexes.Length - i;

                                if (maxNums > nums)
                                {
                                    maxNums = nums;
                                }

                                // Example with 2300 indexes: chunks of 1000, 1000 and 300 entries.
                                // Each chunk is a consecutive slice of the descending array, so it
                                // stays in descending order too.
                                var copyBuf = new int[maxNums];

                                Array.Copy(indexes, i, copyBuf, 0, maxNums);

                                i += maxNums;

                                //以下をバックグラウンドで行う
                                csvBuf.RemoveRange(copyBuf);
                                viewManager.LoadingMsg = $"データ行を削除しています（{i} / {indexes.Length}）・・・";
                            }

                            csvBuf.Save();

                            return "データ行を削除しました";
                        }
                    );

                    // The selection is cleared afterwards because the snapshot indexes no longer
                    // name the same rows.
                    cGridView.EndUpdate();
                    cGridView.ClearSelection();
                    SetStatusLabel(statusText);
                }
            }

            autoRecvTimer.Lock(false);
        }

        #endregion

        #region "メールメニュー"

        /// <summary>
        /// Manual receive; AutoRecvTimer_CallUp also calls this with null arguments. MailReceiver
        /// gets a MailSorter for filing the received mail. Both helpers forward their StatusChanged
        /// text into LoadingMsg, so the wait display follows each step.
        /// </summary>
        private async void cMenuMailRecv_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            //受信＆転送クラス
            var mailReceiver = new MailReceiver(Sys.Instance, new MailSorter(Sys.Instance));

            //アラートメール送信クラス
            var mailSender = new MailSender(Sys.Instance);                           

            mailReceiver.StatusChanged += (s, a) =>
            {
                viewManager.LoadingMsg = a.Msg;
            };

            mailSender.StatusChanged += (s, a) =>
            {
                viewManager.LoadingMsg = a.Msg;
            };

            // LoadingMsg starts empty, and IsUseCancel is on when RunAsync starts the run that
            // watches viewManager.CancellationToken.
            viewManager.LoadingMsg = "";
            viewManager.IsUseCancel = true;

            // New-log flags are cleared before receiving, so the IsNew query below sees only
            // entries flagged during this run.
            Sys.Instance.LogList.ClearNewFlag();

            var recvTask = viewManager.RunAsync
            (
                () =>
                {
                    var config = Sys.Instance.Config;

                    //1. メール受信して振り分け
                    var tmpStatus = mailReceiver.Recv(viewManager.CancellationToken);

                    //2. バッテリ状態記録用ファイル（LastUpdate.txt）を上書き
                    if (mailReceiver.ReceivedMailNums > 0)
                    {
                        var writer = new IO.LastUpdateIO.FileWriter(Sys.Instance.DataDir);

                        writer.Update();
                    }

                    // An alert mail needs all of these: alerting enabled, at least one recipient,
                    // and at least one new Rs485Err or BattLow entry. If any condition fails, the
                    // receive status is returned unchanged.
                    if (!config.IsUseAlertMail)
                    {
                        return tmpStatus;
                    }

                    if (config.AlertMailRecipients.Length == 0)
                    {
                        return tmpStatus;
                    }

                    var logQuery = from x in Sys.Instance.LogList.GetEnum()
                                   where x.IsNew
                                   where (x.LogType == LogType.Rs485Err || x.LogType == LogType.BattLow)
                                   select x;

                    if (logQuery.Count() == 0)//新規の警告が無い場合
                    {
                        return tmpStatus;
                    }

                    //3. 新規の警告があったら通報メール送信
                    var amc = new AlertMailCreater(
                        config.ProjectName, config.AlertMailRecipients, Sys.Instance.MailAccount.Smtp.FromAddress, logQuery.ToArray()
                        );

                    // One alert mail is built from the project name, the recipients, the SMTP
                    // sender address and the matching log entries, and it is sent in a single Send
                    // call.
                    var alert = amc.Create();

                    viewManager.LoadingMsg = "通報メールを送信します";

                    //通報メール送信の失敗を記録するログを追記しないように遅延を挿入
                    System.Threading.Thread.Sleep(1000);

                    // The same CancellationToken covers receiving and this send. From here on the
                    // sender's status text replaces the receive status.
                    tmpStatus = mailSender.Send(new[] { alert }, viewManager.CancellationToken);

                    // Only a send with Result Ok is recorded. SendTime is stamped, and the mail
                    // goes into the global Sys.Instance.MailBufOther, which is then saved.
                    if (mailSender.Result == ResultCode.Ok)
                    {
                        alert.SendTime = DateTime.Now;
                        Sys.Instance.MailBufOther.Add(alert);
                        Sys.Instance.MailBufOther.Save();
                    }

                    return tmpStatus;
                }
            );

            viewManager.IsUseCancel = false;

            // The status arrives back on the UI thread. The grid then scrolls to its last row, and
            // the timer is unlocked before the log check.
            var statusText = await recvTask;

            cGridView.ScrollToLast();            
            SetStatusLabel(statusText);
            autoRecvTimer.Lock(false);

            // Any new log entry, not only the alert types, saves LogList and brings up the log
            // window.
            if (Sys.Instance.LogList.GetNewLogs().Count() > 0)
            {
                Sys.Instance.LogList.Save();
                logDlg.Show();
            }
        }

        /// <summary>
        /// Flips the timer. AutoRecvTimer_EnabledChanged then updates the menu check, the toolbar
        /// button and Config.IsAutoRecv. The toolbar button is wired to this same handler.
        /// </summary>
        private void cMenuMailIsAutoRecv_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Enabled = !autoRecvTimer.Enabled;
        }

        /// <summary>
        /// Each selected mail becomes a new MailItem addressed only to the dialog's ToAddress, with
        /// the subject and body copied; CC lists are not carried over. All mails go out in one Send
        /// call on the background task. Nothing happens when no mail is selected.
        /// </summary>
        private async void cMenuMailForward_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);
            
            if (cLViewMail.SelectedMailItems.Length != 0)
            {
                using (var dlg = new Forms.FormMailForward(cLViewMail.SelectedMailItems.Length))
                {
                    dlg.ShowDialog(this);

                    if (dlg.DialogResult != DialogResult.Cancel)
                    {
                        var mailList = new List<MailItem>();

                        foreach (var item in cLViewMail.SelectedMailItems)
                        {
                            mailList.Add(new MailItem
                            {
                                ToList = new[] { dlg.ToAddress },
                                Subject = item.Subject,
                                Body = item.Body
                            });
                        }

                        //アラートメール送信クラス
                        var mailSender = new MailSender(Sys.Instance);

                        mailSender.StatusChanged += (s, a) =>
                        {
                            viewManager.LoadingMsg = a.Msg;
                        };

                        viewManager.LoadingMsg = "";
                        
                        var statusText = await viewManager.RunAsync
                        (
                            () => 
                            {                                
                                return mailSender.Send(mailList.ToArray(), viewManager.CancellationToken);
                            }
                        );

                        SetStatusLabel(statusText);
                    }
                }
            }

            autoRecvTimer.Lock(false);
        }

        /// <summary>
        /// Edits only the first selected mail. On accept, the subject and body are written into the
        /// item itself, the attached buffer is told through OnItemModified, the body pane is
        /// rebuilt with SetMailBody, and the buffer is saved.
        /// </summary>
        private void cMenuMailEdit_Click(object sender, EventArgs e)
        {
            Forms.FormMailEdit dlg = null;

            autoRecvTimer.Lock(true);

            var selectedItems = cLViewMail.SelectedMailItems;

            if (selectedItems.Length != 0)
            {
                var selectedItem = selectedItems[0];

                dlg = new Forms.FormMailEdit(selectedItem);

                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    selectedItem.Subject = dlg.Subject;
                    selectedItem.Body = dlg.Body;

                    cLViewMail.GetAttachedMailBuf().OnItemModified(selectedItem);
                    SetMailBody(selectedItem);
                    cLViewMail.GetAttachedMailBuf().Save();
                }
            }

            if (dlg != null)
            {
                dlg.Dispose();
            }

            autoRecvTimer.Lock(false);
        }
        
        /// <summary>
        /// The body pane is cleared before RemoveRange, so it stops showing a mail that is being
        /// deleted; the buffer is then saved. The confirmation count comes from SelectedIndices,
        /// and the work runs on the UI thread under a wait cursor.
        /// </summary>
        private void cMenuMailDel_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            var selectedItems = cLViewMail.SelectedMailItems;

            if (selectedItems.Length != 0)
            {
                var selectedCount = cLViewMail.SelectedIndices.Count;
                var msg = $"選択された「{selectedCount}件」のメールを削除します。\r\nよろしいですか？";

                var ret = MsgBoxEx.Show(this, msg, "メールの削除", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (ret != DialogResult.No)
                {
                    Cursor = Cursors.WaitCursor;

                    var buf = cLViewMail.GetAttachedMailBuf();

                    cTextBody.Text = "";
                    buf.RemoveRange(selectedItems);
                    buf.Save();

                    SetStatusLabel("メールを削除しました");
                    Cursor = Cursors.Default;
                }
            }

            autoRecvTimer.Lock(false);
        }

        /// <summary>
        /// Each selected mail is removed from the buffer shown and passed again through a new
        /// MailSorter, the same type the receive path hands to MailReceiver. The sorter's Save
        /// writes the result, and OnViewModeChanged recomputes the command states.
        /// </summary>
        private void cMenuMailReload_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            var selectedItems = cLViewMail.SelectedMailItems;

            if (selectedItems.Length != 0)
            {
                var selectedCount = cLViewMail.SelectedIndices.Count;
                var msg = $"選択された「{selectedCount}件」のメールを再読み込みします。\r\nよろしいですか？";

                var ret = MsgBoxEx.Show(this, msg, "メールの再読み込み", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (ret != DialogResult.No)
                {
                    Cursor = Cursors.WaitCursor;

                    var buf = cLViewMail.GetAttachedMailBuf();
                    var mailSorter = new MailSorter(Sys.Instance);

                    buf.RemoveRange(selectedItems);

                    foreach (var item in selectedItems)
                    {
                        mailSorter.Sort(item);
                    }

                    mailSorter.Save();
                                        
                    SetStatusLabel("メールを再読み込みしました");
                    viewManager.OnViewModeChanged();//画面に反映させる

                    Cursor = Cursors.Default;
                }
            }

            autoRecvTimer.Lock(false);
        }

        #endregion

        #region "遠隔制御メニュー"

        /// <summary>
        /// Sends an interval-change mail to a terminal. A blank SMTP sender address stops with an
        /// error. The target is the selected terminal or, when a logger is selected, the terminal
        /// named by its non-empty ConnectDmID. With neither, an error is shown. Each early return
        /// unlocks the timer first.
        /// </summary>
        private async void cMenuRemoteChangeInterval_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            //メールSMTP設定がされているかどうか
            if (Sys.Instance.MailAccount.Smtp.FromAddress == "")
            {
                MsgBoxEx.Show(this, "メールアカウント設定が設定されていません。\r\n「設定」－「メールアカウント設定」からメールアカウントを設定してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                autoRecvTimer.Lock(false);
                return;
            }

            var dmItem = GetSelectedDmItem();

            if (dmItem == null)
            {
                //データロガー端末が選択されていたら、所属するメール端末を探す
                var tmItem = GetSelectedTmItem();

                if (tmItem != null)
                {
                    if (tmItem.ConnectDmID != "")
                    {
                        dmItem = Sys.Instance.DmList.GetItem(tmItem.ConnectDmID);
                    }
                }
            }

            if (dmItem == null)//選択された端末が無い場合
            {
                MsgBoxEx.Show(this, "対象となるメール端末が選択されていません。\r\n遠隔制御対象とするメール端末を選択してから実行してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                autoRecvTimer.Lock(false);
                return;
            }

            using (var dlg = new Forms.FormInterval(dmItem, Sys.Instance))
            {
                dlg.ShowDialog();

                // The dialog supplies two items: RemoteMailItem, which is sent, and
                // SendedMailItem, which is recorded.
                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    //アラートメール送信クラス
                    var mailSender = new MailSender(Sys.Instance);

                    mailSender.StatusChanged += (s, a) =>
                    {
                        viewManager.LoadingMsg = a.Msg;
                    };

                    viewManager.LoadingMsg = "";

                    var statusText = await viewManager.RunAsync
                    (
                        () =>
                        {
                            return mailSender.Send(new[] { dlg.RemoteMailItem }, viewManager.CancellationToken);
                        }
                    );

                    SetStatusLabel(statusText);

                    // Only a send with Result Ok keeps the dialog's device name on the terminal
                    // and saves DmList. The recorded mail is then stamped with SendTime and saved
                    // into the terminal's own MailBufOther, not the global one.
                    if (mailSender.Result == ResultCode.Ok)
                    {
                        dmItem.DeviceName = dlg.DeviceName;//送信メールに指定した端末名を記憶
                        Sys.Instance.DmList.Save();//メイル端末名はすぐに上書き保存しておくことにする

                        //送信記録を「その他メール」に記録しておく
                        dlg.SendedMailItem.SendTime = DateTime.Now;
                        dmItem.MailBufOther.Add(dlg.SendedMailItem);
                        dmItem.MailBufOther.Save();
                    }
                    
                    dlg.Dispose();
                }
            }

            autoRecvTimer.Lock(false);
        }

        #endregion

        #region "ツールメニュー"

        /// <summary>
        /// Copies every SMTP and POP field from the dialog onto the shared Sys.Instance.MailAccount
        /// and saves it. Cancel leaves the account object untouched.
        /// </summary>
        private void cMenuToolMailAccount_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            var item = Sys.Instance.MailAccount;

            using (var dlg = new Forms.FormMailAccount(item))
            {
                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    item.Smtp.FromAddress = dlg.FromAddress;
                    item.Smtp.ServerName = dlg.SmtpServer;
                    item.Smtp.Port = dlg.SmtpPort;
                    item.Smtp.Ssl = dlg.SmtpSsl;
                    item.Smtp.IsUseAuth = dlg.SmtpIsUseAuth;
                    item.Smtp.IsUsePop = dlg.SmtpIsUsePop;
                    item.Smtp.User = dlg.SmtpUser;
                    item.Smtp.Pass = dlg.SmtpPass;
                    item.Pop.ServerName = dlg.PopServer;
                    item.Pop.Port = dlg.PopPort;
                    item.Pop.Ssl = dlg.PopSsl;
                    item.Pop.User = dlg.PopUser;
                    item.Pop.Pass = dlg.PopPass;
                    item.Pop.IsRetain = dlg.PopIsRetain;
                    item.Pop.RetentionPeriod = dlg.PopRetentionPeriod;

                    item.Save();
                }
            }

            autoRecvTimer.Lock(false);
        }

        /// <summary>
        /// After Config is saved, the new interval and base time are pushed into the running timer
        /// and the close-button setting is applied immediately.
        /// </summary>
        private void cMenuToolConfig_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            var item = Sys.Instance.Config;

            using (var dlg = new Forms.FormConfig(item))
            {
                dlg.ShowDialog(this);

                if (dlg.DialogResult != DialogResult.Cancel)
                {
                    item.AutoRecvInterval = dlg.AutoRecvInterval;
                    item.AutoRecvBaseTime = dlg.AutoRecvBaseTime;
                    item.IsUseTaskTray = dlg.IsUseTaskTray;
                    item.IsMinimumBoot = dlg.IsMinimumBoot;
                    item.IsNotUseXBtn = dlg.IsNotUseXBtn;
                    item.BattLimit = dlg.BattLimit;
                    item.IsUseAlertMail = dlg.IsUseAlertMail;
                    item.ProjectName = dlg.ProjectName;
                    item.AlertMailRecipients = dlg.AlertMailRecipients;

                    item.Save();

                    autoRecvTimer.Interval = item.AutoRecvInterval;
                    autoRecvTimer.BaseTime = item.AutoRecvBaseTime;

                    SetXBtnEnabled(!Sys.Instance.Config.IsNotUseXBtn);
                }
            }

            autoRecvTimer.Lock(false);
        }

        /// <summary>
        /// Creates DataMailer2.lnk in the current user's Startup folder through the Windows Script
        /// Host COM object. The shortcut points at this executable, with its folder as the working
        /// directory.
        /// </summary>
        private void cMenuToolStartUp_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            var ret = MsgBoxEx.Show(this, "DataMailer2のショートカットをスタートアップに登録します。\r\nスタートアップに登録するとWindows起動時に自動的にソフトが立ち上がります。", "スタートアップへ登録", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            
            if (ret != DialogResult.No)
            {
                //スタートアップへ登録（ショートカットファイル設置）
                var dirPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                var shell = new WshShell();
                var link = (IWshShortcut)shell.CreateShortcut(Path.Combine(dirPath, "DataMailer2.lnk"));

                link.TargetPath = Application.ExecutablePath;
                link.WorkingDirectory = Application.StartupPath;
                link.Save();

                MsgBoxEx.Show(this, "スタートアップへの登録が完了しました！", "スタートアップへ登録", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            autoRecvTimer.Lock(false);
        }

        #endregion

        #region "ヘルプメニュー"

        /// <summary>
        /// Looks for DataMailer2.chm beside the executing assembly. When the file is absent the
        /// command does nothing.
        /// </summary>
        private void cMenuHelpHelp_Click(object sender, EventArgs e)
        {
            var assemblyFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(assemblyFile.DirectoryName, "DataMailer2.chm");

            if (System.IO.File.Exists(path))
            {
                Help.ShowHelp(new Control(), path);
            }
        }

        /// <summary>
        /// The about box is modal, but it is opened without an owner window.
        /// </summary>
        private void cMenuHelpAbout_Click(object sender, EventArgs e)
        {
            autoRecvTimer.Lock(true);

            using (var dlg = new Forms.FormAbout())
            {
                dlg.ShowDialog();
            }

            autoRecvTimer.Lock(false);
        }

        #endregion        

        #region "ウィンドウ"


        /// <summary>
        /// The designer layout comes first, then code overrides it. Every pane is docked Fill with
        /// a single border, and the splitters lose theirs. The tree sits alone in the left panel.
        /// The mail splitter, terminal list, grid and wait label share the right panel, so Visible
        /// toggles in the select handlers choose which one shows.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();

            cTViewMain.BorderStyle = BorderStyle.FixedSingle;
            cLViewDm.BorderStyle = BorderStyle.FixedSingle;
            cLViewMail.BorderStyle = BorderStyle.FixedSingle;
            cTextBody.BorderStyle = BorderStyle.FixedSingle;
            cGridView.BorderStyle = BorderStyle.FixedSingle;
            cSplitContainer1.BorderStyle = BorderStyle.None;
            cSplitContainer2.BorderStyle = BorderStyle.None;

            cTextBody.Dock = DockStyle.Fill;
            cLViewDm.Dock = DockStyle.Fill;
            cLViewMail.Dock = DockStyle.Fill;
            cTViewMain.Dock = DockStyle.Fill;
            cGridView.Dock = DockStyle.Fill;
            cSplitContainer2.Dock = DockStyle.Fill;

            // The wait label is not docked; it stays at this fixed offset in the right panel.
            lblWaitMsg.Top = 32;
            lblWaitMsg.Left = 32;

            #region "初期化"

            // The busy bar starts with no text, and the tray icon takes the product name and
            // application icon.
            cStatusBusyBar.Text = "";            
            cNotifyIcon.Text = Properties.Resources.ProductName;
            cNotifyIcon.Icon = Properties.Resources.IconApp;

            // ViewManager and AutoRecvTimer are wired here. The timer's interval, base time and
            // enabled state are applied later, in FormMain_Load.
            viewManager = new ViewManager(this);
            viewManager.ViewModeChanged += ViewManager_ViewModeChanged;

            autoRecvTimer = new AutoRecvTimer();
            autoRecvTimer.CallUp += AutoRecvTimer_CallUp;
            autoRecvTimer.EnabledChanged += AutoRecvTimer_EnabledChanged;

            logDlg = new Forms.FormLog(cImageList);
            logDlg.Attach(Sys.Instance.LogList);

            // The list passed to FormLog above is this same ImageList object, so these keyed
            // images are on it too.
            cImageList.Images.Add("DMITEM", Properties.Resources.Img_20x20_Dm);
            cImageList.Images.Add("TMITEM", Properties.Resources.Img_20x20_Tm);
            cImageList.Images.Add("FOLDER", Properties.Resources.Img_20x20_Folder);
            cImageList.Images.Add("MAIL", Properties.Resources.Img_20x20_Mail);
            cImageList.Images.Add("LOG01", Properties.Resources.Img_20x20_Log01);
            cImageList.Images.Add("LOG02", Properties.Resources.Img_20x20_Log02);            

            #endregion
        }

        /// <summary>
        /// The settings object is built from Sys.Instance.DataDir. Saved geometry and splitter
        /// distances are applied only when the form is in the Normal state.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            var item = new FormMainSettings(Sys.Instance.DataDir);

            item.Load();

            if (WindowState == FormWindowState.Normal)
            {
                Left = item.Window.Left;
                Top = item.Window.Top;
                Width = item.Window.Width;
                Height = item.Window.Height;
                cSplitContainer1.SplitterDistance = item.Window.SplitterVPos;
                cSplitContainer2.SplitterDistance = item.Window.SplitterHPos;
            }

            // Export here and Import in FormMain_FormClosed pass column state between the settings
            // object and the two list views.
            item.LViewDm.Export(cLViewDm);
            item.LViewMail.Export(cLViewMail);

            // Interval and base time are set before Enabled. Any EnabledChanged this raises
            // updates the menu, the toolbar button and Config.
            autoRecvTimer.Interval = Sys.Instance.Config.AutoRecvInterval;
            autoRecvTimer.BaseTime = Sys.Instance.Config.AutoRecvBaseTime;
            autoRecvTimer.Enabled = Sys.Instance.Config.IsAutoRecv;

            SetXBtnEnabled(!(Sys.Instance.Config.IsNotUseXBtn));
            Text = $"{Properties.Resources.ProductName} Ver{Sys.Instance.VersionText}";//バージョン番号表示

            Icon = Properties.Resources.IconApp;

            // InitView runs after the title and close-button setup. With IsMinimumBoot, the form
            // is then minimized, and FormMain_Resize decides whether that means the tray.
            InitView();

            //最小化して起動する設定になっている場合
            if (Sys.Instance.Config.IsMinimumBoot)
            {
                WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// When the user closes while work is running, a prompt asks first, and No cancels. Any
        /// busy close, whatever its reason, cancels the work, vetoes this close, waits, and then
        /// calls Close again. That second call re-enters this handler; once Busy is false it falls
        /// through and the form closes.
        /// </summary>
        private async void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)//ユーザビリティ向上のため
            {
                if (viewManager.Busy)
                {
                    //データ受信中の場合
                    var result = MsgBoxEx.Show(this, "現在実行途中の処理があります。\r\nこのまま強制的に終了してもよろしいですか？", "アプリケーションの終了処理", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                    if (result == DialogResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            if (viewManager.Busy)
            {
                //指定時間待つ or バックグラウンド処理が終了するまで待つ
                viewManager.Cancel();

                // e.Cancel must be set before the first await, because WinForms reads it when this
                // async void handler returns at that await.
                e.Cancel = true;

                viewManager.LoadingMsg = "処理を中断しています・・・";

                // At most 20 rounds of 100 ms, about two seconds of delay in all, plus whatever
                // time the awaited CurrentTask takes.
                for (int i = 0; i < 20; i++)
                {
                    if (!viewManager.Busy)
                    {
                        break;
                    }

                    await Task.Delay(100);
                    await viewManager.CurrentTask;
                }

                Close();//ここで本当に終了する
            }
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            //[CloseReason.WindowsShutDown]をセットしてるのにタイミングによって上手く動かない時があったので、
            //タスクトレイアイコンが残らないように破棄するようにした。
            cNotifyIcon.Visible = false;
            cNotifyIcon.Icon = null;

            #region "システム設定（INIファイル）"

            // Config is saved first, then window geometry, then the closing log entry.
            Sys.Instance.Config.Save();

            #endregion

            #region "ランタイム設定"

            var item = new FormMainSettings(Sys.Instance.DataDir);

            // When the form is minimized or maximized, RestoreBounds supplies the normal-state
            // rectangle, so the saved geometry is the restorable size.
            if (WindowState == FormWindowState.Normal)
            {
                item.Window.Left = Left;
                item.Window.Top = Top;
                item.Window.Width = Width;
                item.Window.Height = Height;
            }
            else
            {
                item.Window.Left = RestoreBounds.Left;
                item.Window.Top = RestoreBounds.Top;
                item.Window.Width = RestoreBounds.Width;
                item.Window.Height = RestoreBounds.Height;
            }

            item.Window.SplitterVPos = cSplitContainer1.SplitterDistance;
            item.Window.SplitterHPos = cSplitContainer2.SplitterDistance;

            item.LViewDm.Import(cLViewDm);
            item.LViewMail.Import(cLViewMail);

            item.Save();

            #endregion

            #region "ログ出力"

            string reason;

            // Example: TaskManagerClosing gives a title ending in （タスクマネージャーから終了） and the detail
            // TaskManagerClosing. Reasons not listed fall to the default text.
            switch (e.CloseReason)
            {
                case CloseReason.WindowsShutDown:
                    reason = "OSシャットダウン";
                    break;

                case CloseReason.TaskManagerClosing:
                    reason = "タスクマネージャーから終了";
                    break;

                case CloseReason.UserClosing:
                    reason = "通常の終了";
                    break;

                default:
                    reason = "その他の終了要因";
                    break;
            }

            var log = Sys.Instance.LogList;
            var logType = LogType.Info;
            var level = LogLevel.Info;
            var title = "アプリケーション終了。（" + reason + "）";
            var detail = e.CloseReason.ToString();

            log.Add(logType, level, title, detail);

            // The log is saved straight after Add, so the closing entry is written before the
            // process ends.
            Sys.Instance.LogList.Save();

            #endregion
        }
        
        /// <summary>
        /// Acts only when the form is minimized and IsUseTaskTray is set. The form then leaves the
        /// taskbar and hides, and the tray icon appears; cNotifyIcon_MouseClick reverses this.
        /// </summary>
        private void FormMain_Resize(object sender, EventArgs e)
        {
            //タスクトレイアイコンが残らないように。
            if (WindowState == FormWindowState.Minimized)
            {
                if(Sys.Instance.Config.IsUseTaskTray)
                {
                    Application.DoEvents();//これを挿入すると上手く動くみたい・・・
                    ShowInTaskbar = false;
                    Visible = false;
                    cNotifyIcon.Visible = true;
                }
            }
        }

        //タスクトレイアイコンクリック
        private void cNotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            //左ボタンクリックの場合
            if(e.Button == MouseButtons.Left)
            {
                // A left click restores the window and hides the tray icon; other buttons do
                // nothing. The tree is also expanded and the wait label sent to the back.
                ShowInTaskbar = true;
                Visible = true;
                WindowState = FormWindowState.Normal;

                cNotifyIcon.Visible = false;
                cTViewMain.ExpandAll();
                lblWaitMsg.SendToBack();//受信待機を解除
            }
        }

        #endregion

        /// <summary>
        /// A timed receive is the manual one, with the same locking, alert mail and log handling.
        /// </summary>
        private void AutoRecvTimer_CallUp(object sender, EventArgs e)
        {
            cMenuMailRecv_Click(null, null);
        }

        /// <summary>
        /// Keeps the menu check, the toolbar button text and image, and Config.IsAutoRecv in step
        /// with the timer. Config is written to disk at close or by the settings dialog.
        /// </summary>
        private void AutoRecvTimer_EnabledChanged(object sender, EventArgs e)
        {
            var target = sender as AutoRecvTimer;
            var value = target.Enabled;

            cMenuMailIsAutoRecv.Checked = value;
            Sys.Instance.Config.IsAutoRecv = value;

            if (value)
            {
                cToolBtnIsAutoRecv.Text = "自動受信（有効）";
                cToolBtnIsAutoRecv.Image = Properties.Resources.Img_32x36_Auto;
            }
            else
            {
                cToolBtnIsAutoRecv.Text = "自動受信（停止）";
                cToolBtnIsAutoRecv.Image = Properties.Resources.Img_32x36_Stop;
            }
        }


        /// <summary>
        /// Hides the mail splitter, terminal list and grid, then initializes each view and attaches
        /// it to the Sys data. The first tree node is selected last, so anything its selection
        /// triggers finds every view ready.
        /// </summary>
        private void InitView()
        {
            cSplitContainer2.Visible = false;
            cLViewDm.Visible = false;
            cGridView.Visible = false;

            cTViewMain.Init(cImageList);
            cTViewMain.Attach(Sys.Instance);

            cLViewDm.Init(cImageList);
            cLViewDm.Attach(Sys.Instance.DmList, Sys.Instance.TmList);

            cLViewMail.Init(cImageList);

            cGridView.Init();

            cComboView.Init();

            cTViewMain.SelectedNode = cTViewMain.Nodes[0];
        }

        #region "TViewMain"

        /// <summary>
        /// Tree select handlers only set the title and refill the view combo. The matching
        /// cComboView select event builds the right-hand pane, and the tree's leave handlers undo
        /// what it attached.
        /// </summary>
        private void cTViewMain_DmRootSelect(object sender, EventArgs e)
        {
            cLabelTitle.Text = "「メール端末」フォルダ";
            cComboView.InitForDmRootSelect();
        }

        private void cTViewMain_DmRootLeave(object sender, EventArgs e)
        {
            cLViewDm.Visible = false;//LViewDmのアンロード処理には入れないことで何か不具合でないかテストしてみた。
        }

        /// <summary>
        /// Shows every terminal: the list is filtered with "ALL", whereas the unattached-logger
        /// folder passes an empty id.
        /// </summary>
        private void cComboView_DmRootDmListSelect(object sender, EventArgs e)
        {
            cLViewDm.FilterByDmID("ALL");
            cLViewDm.Visible = true;

            SetStatusLabel("");
            viewManager.CurrentViewMode = ViewMode.DmList;

            cTViewMain.Focus();
        }

        private void cTViewMain_DmItemSelect(object sender, TreeViewMain.DmItemEventArgs e)
        {
            cLabelTitle.Text = "メール端末：" + new DmItemViewer(e.DmItem).NodeText;
            cComboView.InitForDmItemSelect(e.DmItem);
        }

        /// <summary>
        /// Hides and detaches the grid, and puts the terminal's battery buffer on standby. DmItem
        /// is checked for null first.
        /// </summary>
        private void cTViewMain_DmItemLeave(object sender, TreeViewMain.DmItemEventArgs e)
        {
            cLViewDm.Visible = false;//一覧もアンロード

            cGridView.Visible = false;
            cGridView.Detach();

            if (e.DmItem != null)
            {
                e.DmItem.CsvBufBatt.GoToStandby();
            }
        }
        
        /// <summary>
        /// Lists one terminal's loggers by filtering on its DmID, and hides the grid.
        /// </summary>
        private void cComboView_DmItemTmListSelect(object sender, ComboBoxMain.DmItemEventArgs e)
        {
            cLViewDm.FilterByDmID(e.DmItem.DmID);
            cLViewDm.Visible = true;

            cGridView.Visible = false;

            SetStatusLabel("");
            viewManager.CurrentViewMode = ViewMode.TmList;

            cTViewMain.Focus();
        }

        /// <summary>
        /// Opens the battery buffer on demand under a wait cursor. lblWaitMsg.Update paints the
        /// label before the blocking Open. The buffer is then attached to the grid, and the status
        /// shows the first and last timestamps with the row count, or a no-data text when the
        /// buffer is empty.
        /// </summary>
        private void cComboView_DmItemBattLogSelect(object sender, ComboBoxMain.DmItemEventArgs e)
        {
            cLViewDm.Visible = false;
            cGridView.Visible = false;
            lblWaitMsg.Visible = true;
            lblWaitMsg.Update();

            var buf = e.DmItem.CsvBufBatt;

            Cursor = Cursors.WaitCursor;

            if (!buf.IsOpened)
            {
                buf.Open();
            }

            cGridView.AttachCsvBufBatt(buf);
            Cursor = Cursors.Default;

            if (buf.Count == 0)
            {
                SetStatusLabel("データはありません");
            }
            else
            {
                SetStatusLabel($"{buf.GetFirstLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} ～ {buf.GetLastLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} （全 {buf.Count}行）");
            }

            cGridView.Visible = true;
            cGridView.HideCellSelection();//何故かフォーカス当てると選択されてしまう
            lblWaitMsg.Visible = false;

            viewManager.CurrentViewMode = ViewMode.Data;

            cTViewMain.Focus();
        }

        private void cTViewMain_TmItemSelect(object sender, TreeViewMain.TmItemEventArgs e)
        {
            cLabelTitle.Text = "ロガー：" + new TmItemViewer(e.TmItem).NodeText;
            cComboView.InitForTmItemSelect(e.TmItem);
        }
        
        /// <summary>
        /// Each of the logger's two buffers is checked for null before going to standby.
        /// </summary>
        private void cTViewMain_TmItemLeave(object sender, TreeViewMain.TmItemEventArgs e)
        {
            cGridView.Visible = false;
            cGridView.Detach();

            if (e.TmItem.CsvBufNama != null)
            {
                e.TmItem.CsvBufNama.GoToStandby();
            }

            if (e.TmItem.CsvBufBatt != null)
            {
                e.TmItem.CsvBufBatt.GoToStandby();
            }
        }

        /// <summary>
        /// Follows the same load sequence as the battery view, but for the raw-data buffer. The
        /// status adds the column count, so 500 rows over 8 columns ends in （全 500行、8CH）.
        /// ViewMode.Data enables import, export and row deletion.
        /// </summary>
        private void cComboView_TmItemNamaDataSelect(object sender, ComboBoxMain.TmItemEventArgs e)
        {
            cGridView.Visible = false;
            lblWaitMsg.Visible = true;
            lblWaitMsg.Update();

            var buf = e.TmItem.CsvBufNama;

            Cursor = Cursors.WaitCursor;

            if (!buf.IsOpened)
            {
                buf.Open();
            }

            cGridView.AttachCsvBufNama(buf);
            Cursor = Cursors.Default;

            if (buf.Count == 0)
            {
                SetStatusLabel("データはありません");
            }
            else
            {
                SetStatusLabel($"{buf.GetFirstLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} ～ {buf.GetLastLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} （全 {buf.Count}行、{buf.Cols}CH）");
            }

            cGridView.Visible = true;
            cGridView.HideCellSelection();//何故かフォーカス当てると選択されてしまう
            lblWaitMsg.Visible = false;

            viewManager.CurrentViewMode = ViewMode.Data;

            cTViewMain.Focus();
        }
        
        /// <summary>
        /// A logger's battery log. ViewMode.Batt allows export and row deletion but not import.
        /// </summary>
        private void cComboView_TmItemBattLogSelect(object sender, ComboBoxMain.TmItemEventArgs e)
        {
            cGridView.Visible = false;
            lblWaitMsg.Visible = true;
            lblWaitMsg.Update();

            var buf = e.TmItem.CsvBufBatt;

            Cursor = Cursors.WaitCursor;

            if (!buf.IsOpened)
            {
                buf.Open();
            }

            cGridView.AttachCsvBufBatt(buf);
            Cursor = Cursors.Default;

            if (buf.Count == 0)
            {
                SetStatusLabel("データはありません");
            }
            else
            {
                SetStatusLabel($"{buf.GetFirstLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} ～ {buf.GetLastLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} （全 {buf.Count}行）");
            }

            cGridView.Visible = true;
            cGridView.HideCellSelection();//何故かフォーカス当てると選択されてしまう
            lblWaitMsg.Visible = false;

            viewManager.CurrentViewMode = ViewMode.Batt;

            cTViewMain.Focus();
        }

        /// <summary>
        /// 旧CsvDataファイルを開く場合
        /// </summary>
        private void cComboView_BackupItemSelect(object sender, ComboBoxMain.BackupItemSelectEventArgs e)
        {
            cGridView.Visible = false;
            lblWaitMsg.Visible = true;
            lblWaitMsg.Update();

            // The backup buffer is looked up by the timestamp in the event. ViewMode.Backup allows
            // export and deletion but not import.
            var buf = e.TmItem.CsvBufNama.BackupList.GetItem(e.Timestamp).CsvBuf;

            Cursor = Cursors.WaitCursor;

            if (!buf.IsOpened)
            {
                buf.Open();
            }

            cGridView.AttachCsvBufNama(buf);
            Cursor = Cursors.Default;

            if (buf.Count == 0)
            {
                SetStatusLabel("データはありません");
            }
            else
            {
                SetStatusLabel($"{buf.GetFirstLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} ～ {buf.GetLastLine().Timestamp.ToString("yyyy/MM/dd HH:mm")} （全 {buf.Count}行）");
            }

            cGridView.Visible = true;
            cGridView.HideCellSelection();
            lblWaitMsg.Visible = false;

            viewManager.CurrentViewMode = ViewMode.Backup;

            cTViewMain.Focus();
        }
        
        private void cTViewMain_TmRootSelect(object sender, EventArgs e)
        {
            cLabelTitle.Text = "「未所属ロガー」フォルダ";
            cComboView.InitForTmRootSelect();
        }

        private void cTViewMain_TmRootLeave(object sender, EventArgs e)
        {
            cLViewDm.Visible = false;//一覧もアンロード
        }

        private void cComboView_TmRootTmListSelect(object sender, EventArgs e)
        {
            cLViewDm.FilterByDmID("");
            cLViewDm.Visible = true;

            SetStatusLabel("未所属データロガー");
            viewManager.CurrentViewMode = ViewMode.TmList;

            cTViewMain.Focus();
        }

        /// <summary>
        /// One terminal's processed-mail folder. Leaving it detaches the mail list and puts
        /// MailBufRecv on standby.
        /// </summary>
        private void cTViewMain_DmRecvSelect(object sender, TreeViewMain.DmItemEventArgs e)
        {
            cLabelTitle.Text = "「処理済みメール」フォルダ";
            cComboView.InitForDmRecvSelect(e.DmItem);
        }

        private void cTViewMain_DmRecvLeave(object sender, TreeViewMain.DmItemEventArgs e)
        {
            LeaveMailListView(e.DmItem.MailBufRecv);
        }

        private void cComboView_DmRecvMailListSelect(object sender, ComboBoxMain.DmItemEventArgs e)
        {
            InitMailListView(e.DmItem.MailBufRecv);

            cTViewMain.Focus();
        }

        private void cTViewMain_DmOtherSelect(object sender, TreeViewMain.DmItemEventArgs e)
        {
            cLabelTitle.Text = "「その他メール」フォルダ";
            cComboView.InitForDmOtherSelect(e.DmItem);
        }

        private void cTViewMain_DmOtherLeave(object sender, TreeViewMain.DmItemEventArgs e)
        {
            LeaveMailListView(e.DmItem.MailBufOther);
        }

        private void cComboView_DmOtherMailListSelect(object sender, ComboBoxMain.DmItemEventArgs e)
        {
            InitMailListView(e.DmItem.MailBufOther);

            cTViewMain.Focus();
        }

        /// <summary>
        /// The failed-recognition folder and the global other-mail folder read their buffers from
        /// Sys.Instance, not from a terminal.
        /// </summary>
        private void cTViewMain_DirFailSelect(object sender, EventArgs e)
        {
            cLabelTitle.Text = "「認識失敗メール」フォルダ";
            cComboView.InitForDirFailSelect();
        }

        private void cTViewMain_DirFailLeave(object sender, EventArgs e)
        {   
            LeaveMailListView(Sys.Instance.MailBufFail);
        }

        private void cComboView_DirFailMailListSelect(object sender, EventArgs e)
        {
            InitMailListView(Sys.Instance.MailBufFail);

            cTViewMain.Focus();
        }

        private void cTViewMain_DirOtherSelect(object sender, EventArgs e)
        {
            cLabelTitle.Text = "「その他メール」フォルダ";
            cComboView.InitForDirOtherSelect();
        }

        private void cTViewMain_DirOtherLeave(object sender, EventArgs e)
        {
            LeaveMailListView(Sys.Instance.MailBufOther);
        }

        private void cComboView_DirOtherMailListSelect(object sender, EventArgs e)
        {
            InitMailListView(Sys.Instance.MailBufOther);

            cTViewMain.Focus();
        }

        /// <summary>
        /// Opens the buffer every time the list is shown and attaches it, then shows the mail
        /// splitter and sets ViewMode.Mail, which enables the mail-only commands. LeaveMailListView
        /// is its counterpart.
        /// </summary>
        private void InitMailListView(MailBuf buf)
        {
            Cursor = Cursors.WaitCursor;
            lblWaitMsg.Visible = true;
            lblWaitMsg.Update();

            buf.Open();

            cLViewMail.Attach(buf);

            lblWaitMsg.Visible = false;
            Cursor = Cursors.Default;

            if (buf.Nums == 0)
            {
                SetStatusLabel("メールはありません");
            }
            else
            {
                SetStatusLabel("全 " + buf.Nums + "件のメール");
            }

            cSplitContainer2.Visible = true;
            viewManager.CurrentViewMode = ViewMode.Mail;
        }

        /// <summary>
        /// Hides the pane and clears the body before detaching, then puts the buffer on standby.
        /// </summary>
        private void LeaveMailListView(MailBuf buf)
        {
            cSplitContainer2.Visible = false;
            cTextBody.Text = "";

            cLViewMail.Detach();
            buf.GoToStandby();
        }

        /// <summary>
        /// A right click opens the terminal context menu at the click point, in tree coordinates.
        /// </summary>
        private void cTViewMain_NodeClick(object sender, TreeViewMain.NodeClickEventArgs e)
        {            
            if (e.Button == MouseButtons.Right)
            {
                var target = sender as TreeViewMain;

                cContextMenuItem.Show(target, e.X, e.Y);

                return;
            }
        }
        
        /// <summary>
        /// Every pane's Enter lands here. The control is remembered and command states are
        /// recomputed, because the selection lookups depend on it.
        /// </summary>
        private void Control_Enter(object sender, EventArgs e)
        {   
            lastFocusedControl = (Control)sender;
            viewManager.OnViewModeChanged();
        }

        #endregion

        #region "GridView"

        /// <summary>
        /// Releasing the right button over the grid opens the data context menu at the pointer.
        /// </summary>
        private void cGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var target = sender as GridView;

                cContextMenuData.Show(target, e.X, e.Y);
                return;
            }
        }

        #endregion

        #region "cLViewDm"

        /// <summary>
        /// Selection changes in the terminal list only recompute command states.
        /// </summary>
        private void cLViewDm_DmItemSelect(object sender, ListViewDm.DmItemSelectEventArgs e)
        {
            viewManager.OnViewModeChanged();
        }

        private void cLViewDm_TmItemSelect(object sender, ListViewDm.TmItemSelectEventArgs e)
        {
            viewManager.OnViewModeChanged();
        }

        private void cLViewDm_DmItemClick(object sender, ListViewDm.DmItemClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var target = sender as ListViewDm;

                cContextMenuItem.Show(target, e.X, e.Y);
                return;
            }
        }

        private void cLViewDm_TmItemClick(object sender, ListViewDm.TmItemClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var target = sender as ListViewDm;

                cContextMenuItem.Show(target, e.X, e.Y);
                return;
            }
        }

        /// <summary>
        /// Resolves the item through GetSelectedDmItem, which reads the list only while it is
        /// lastFocusedControl, then moves the tree to that terminal.
        /// </summary>
        private void cLViewDm_DmItemDoubleClick(object sender, ListViewDm.DmItemEventArgs e)
        {
            var dmItem = GetSelectedDmItem();

            if (dmItem == null)
            {
                return;
            }

            cTViewMain.SelectItem(dmItem);
        }

        private void cLViewDm_TmItemDoubleClick(object sender, ListViewDm.TmItemEventArgs e)
        {
            var tmItem = GetSelectedTmItem();

            if (tmItem == null)
            {
                return;
            }

            cTViewMain.SelectItem(tmItem);
        }

        #endregion

        /// <summary>
        /// A right click opens the mail context menu at the pointer.
        /// </summary>
        private void cLViewMail_ItemClick(object sender, ListViewMail.ItemClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var target = sender as ListViewMail;

                cContextMenuMail.Show(target, e.X, e.Y);
                return;
            }
        }

        /// <summary>
        /// Rebuilds the body pane for the selected mail.
        /// </summary>
        private void cLViewMail_ItemSelect(object sender, ListViewMail.ItemSelectEventArgs e)
        {
            SetMailBody(e.MailItem);
        }

        /// <summary>
        /// While Busy, a wait cursor is shown and the title, combo, menus, terminal context items
        /// and all four panes are disabled. When idle, the file, terminal, SD-card, remote,
        /// settings and help commands are enabled. Properties and delete need a resolved item, and
        /// moving a logger to the unattached folder needs a resolved logger.
        /// </summary>
        private void ViewManager_ViewModeChanged(object sender, EventArgs e)
        {
            if (viewManager.Busy)
            {
                Cursor = Cursors.WaitCursor;

                cLabelTitle.Enabled = false;
                cComboView.Enabled = false;

                cMenuFile.Enabled = false;
                cMenuFileLog.Enabled = false;
                cMenuFileChangeDir.Enabled = false;
                cMenuFileExit.Enabled = false;

                cMenuItem.Enabled = false;
                cMenuItemProperty.Enabled = false;
                cMenuItemDel.Enabled = false;
                cMenuItemDiscon.Enabled = false;
                cMenuItemSort.Enabled = false;

                cContextMenuItemProperty.Enabled = false;
                cContextMenuItemDel.Enabled = false;
                cContextMenuItemSort.Enabled = false;
                cContextMenuItemDiscon.Enabled = false;

                cMenuData.Enabled = false;
                cMenuDataSDCard.Enabled = false;
                cMenuDataImport.Enabled = false;
                cMenuDataExport.Enabled = false;
                cMenuDataDel.Enabled = false;

                cMenuMail.Enabled = false;
                cMenuMailRecv.Enabled = false;
                cMenuMailIsAutoRecv.Enabled = false;
                cMenuMailForward.Enabled = false;
                cMenuMailEdit.Enabled = false;
                cMenuMailDel.Enabled = false;
                cMenuMailReload.Enabled = false;
                
                cMenuRemote.Enabled = false;
                cMenuRemoteChangeInterval.Enabled = false;

                cMenuTool.Enabled = false;
                cMenuToolConfig.Enabled = false;
                cMenuToolMailAccount.Enabled = false;

                cMenuHelp.Enabled = false;
                cMenuHelpAbout.Enabled = false;

                cTViewMain.Enabled = false;
                cLViewDm.Enabled = false;
                cLViewMail.Enabled = false;
                cGridView.Enabled = false;
            }
            else
            {
                Cursor = Cursors.Default;

                var itemSelected = IsItemSelected;

                cLabelTitle.Enabled = true;
                cComboView.Enabled = true;

                cMenuFile.Enabled = true;
                cMenuFileLog.Enabled = true;
                cMenuFileChangeDir.Enabled = true;
                cMenuFileExit.Enabled = true;

                cMenuItem.Enabled = true;
                cMenuItemProperty.Enabled = itemSelected;
                cMenuItemDel.Enabled = itemSelected;
                cMenuItemSort.Enabled = true;
                cMenuItemDiscon.Enabled = GetSelectedTmItem() != null;

                cContextMenuItemProperty.Enabled = itemSelected;
                cContextMenuItemDel.Enabled = itemSelected;
                cContextMenuItemSort.Enabled = true;
                cContextMenuItemDiscon.Enabled = GetSelectedTmItem() != null;

                cMenuData.Enabled = true;
                cMenuDataSDCard.Enabled = true;

                cMenuRemote.Enabled = true;
                cMenuRemoteChangeInterval.Enabled = true;

                cMenuTool.Enabled = true;
                cMenuToolConfig.Enabled = true;
                cMenuToolMailAccount.Enabled = true;

                cMenuHelp.Enabled = true;
                cMenuHelpAbout.Enabled = true;

                cTViewMain.Enabled = true;
                cLViewDm.Enabled = true;
                cLViewMail.Enabled = true;
                cGridView.Enabled = true;

                // Terminal and logger lists allow no data or mail-item commands. Data allows
                // import, export and delete. Batt and Backup allow export and delete. Mail allows
                // forward, edit, delete and reload. Receive and auto-receive stay enabled in every
                // listed mode.
                if (viewManager.CurrentViewMode == ViewMode.DmList)
                {
                    cMenuDataImport.Enabled = false;
                    cMenuDataExport.Enabled = false;
                    cMenuDataDel.Enabled = false;

                    cMenuMail.Enabled = true;
                    cMenuMailRecv.Enabled = true;
                    cMenuMailIsAutoRecv.Enabled = true;
                    cMenuMailForward.Enabled = false;
                    cMenuMailEdit.Enabled = false;
                    cMenuMailDel.Enabled = false;
                    cMenuMailReload.Enabled = false;
                }
                else if (viewManager.CurrentViewMode == ViewMode.TmList)
                {
                    cMenuDataImport.Enabled = false;
                    cMenuDataExport.Enabled = false;
                    cMenuDataDel.Enabled = false;

                    cMenuMail.Enabled = true;
                    cMenuMailRecv.Enabled = true;
                    cMenuMailIsAutoRecv.Enabled = true;
                    cMenuMailForward.Enabled = false;
                    cMenuMailEdit.Enabled = false;
                    cMenuMailDel.Enabled = false;
                    cMenuMailReload.Enabled = false;
                }
                else if (viewManager.CurrentViewMode == ViewMode.Data)
                {
                    cMenuDataImport.Enabled = true;
                    cMenuDataExport.Enabled = true;
                    cMenuDataDel.Enabled = true;

                    cMenuMail.Enabled = true;
                    cMenuMailRecv.Enabled = true;
                    cMenuMailIsAutoRecv.Enabled = true;
                    cMenuMailForward.Enabled = false;
                    cMenuMailEdit.Enabled = false;
                    cMenuMailDel.Enabled = false;
                    cMenuMailReload.Enabled = false;
                }
                else if (viewManager.CurrentViewMode == ViewMode.Batt)
                {
                    cMenuDataImport.Enabled = false;
                    cMenuDataExport.Enabled = true;
                    cMenuDataDel.Enabled = true;

                    cMenuMail.Enabled = true;
                    cMenuMailRecv.Enabled = true;
                    cMenuMailIsAutoRecv.Enabled = true;
                    cMenuMailForward.Enabled = false;
                    cMenuMailEdit.Enabled = false;
                    cMenuMailDel.Enabled = false;
                    cMenuMailReload.Enabled = false;
                }
                else if (viewManager.CurrentViewMode == ViewMode.Backup)
                {
                    cMenuDataImport.Enabled = false;
                    cMenuDataExport.Enabled = true;
                    cMenuDataDel.Enabled = true;

                    cMenuMail.Enabled = true;
                    cMenuMailRecv.Enabled = true;
                    cMenuMailIsAutoRecv.Enabled = true;
                    cMenuMailForward.Enabled = false;
                    cMenuMailEdit.Enabled = false;
                    cMenuMailDel.Enabled = false;
                    cMenuMailReload.Enabled = false;
                }
                else if (viewManager.CurrentViewMode == ViewMode.Mail)
                {
                    cMenuDataImport.Enabled = false;
                    cMenuDataExport.Enabled = false;
                    cMenuDataDel.Enabled = false;

                    cMenuMail.Enabled = true;
                    cMenuMailRecv.Enabled = true;
                    cMenuMailIsAutoRecv.Enabled = true;
                    cMenuMailForward.Enabled = true;
                    cMenuMailEdit.Enabled = true;
                    cMenuMailDel.Enabled = true;
                    cMenuMailReload.Enabled = true;
                }
            }

            #region "ツールバーボタンを合わせる"

            // Toolbar buttons copy the state of their menu counterparts, so this block has to stay
            // after every menu change above.
            cToolBtnLog.Enabled = cMenuFileLog.Enabled;
            cToolBtnSDCard.Enabled = cMenuDataSDCard.Enabled;
            cToolBtnImport.Enabled = cMenuDataImport.Enabled;
            cToolBtnExport.Enabled = cMenuDataExport.Enabled;
            cToolBtnMailRecv.Enabled = cMenuMailRecv.Enabled;
            cToolBtnIsAutoRecv.Enabled = cMenuMailIsAutoRecv.Enabled;

            #endregion
        }

        #region "SplitContainer"

        /// <summary>
        /// Gives focus back to the last focused pane, or to the tree when no pane has been focused
        /// yet.
        /// </summary>
        private void cSplitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (lastFocusedControl == null)
            {
                cTViewMain.Focus();
                return;
            }

            lastFocusedControl.Focus();
        }

        /// <summary>
        /// Same as the other splitter, but it falls back to the mail list.
        /// </summary>
        private void cSplitContainer2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (lastFocusedControl == null)
            {
                cLViewMail.Focus();
                return;
            }

            lastFocusedControl.Focus();
        }

        #endregion

        #region "Utility"

        /// <summary>
        /// Compares lastFocusedControl.Name with the designer names cTViewMain and cLViewDm, so
        /// renaming either control breaks this lookup. Focus on the mail list, body or grid gives
        /// null.
        /// </summary>
        private DmItem GetSelectedDmItem()
        {
            if (lastFocusedControl == null)
            {
                return null;
            }

            if (lastFocusedControl.Name == "cTViewMain")
            {
                return cTViewMain.SelectedDmItem;
            }

            if (lastFocusedControl.Name == "cLViewDm")
            {
                return cLViewDm.SelectedDmItem;
            }

            return null;
        }

        /// <summary>
        /// Uses the same name test as GetSelectedDmItem and returns the selected logger.
        /// </summary>
        private TmItem GetSelectedTmItem()
        {
            if (lastFocusedControl == null)
            {
                return null;
            }

            if (lastFocusedControl.Name == "cTViewMain")
            {
                return cTViewMain.SelectedTmItem;
            }

            if (lastFocusedControl.Name == "cLViewDm")
            {
                return cLViewDm.SelectedTmItem;
            }

            return null;
        }

        /// <summary>
        /// True when either lookup finds an item. It drives the enable state of properties and
        /// delete.
        /// </summary>
        private bool IsItemSelected
        {
            get
            {
                return (GetSelectedDmItem() != null) || (GetSelectedTmItem() != null);
            }
        }

        /// <summary>
        /// Layout: a bar, a heading and a bar; then TO and CC lines only when their lists are
        /// non-empty; a blank line; a second bar-framed heading; and the raw body. Example: ToList
        /// a and b with an empty CcList gives TO：a, b and no CC line.
        /// </summary>
        private void SetMailBody(MailItem mailItem)
        {
            var builder = new StringBuilder();
            var bar = "==================================================";

            builder.AppendLine(bar);
            builder.AppendLine("◆ 宛先アドレス");
            builder.AppendLine(bar);

            if (mailItem.ToList.Length > 0)
            {
                builder.Append("TO：");

                for (int i = 0; i < mailItem.ToList.Length; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(", ");
                    }

                    builder.Append(mailItem.ToList[i]);
                }

                builder.AppendLine();
            }

            if (mailItem.CcList.Length > 0)
            {
                builder.Append("CC：");

                for (int i = 0; i < mailItem.CcList.Length; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(", ");
                    }

                    builder.Append(mailItem.CcList[i]);
                }

                builder.AppendLine();
            }
            
            builder.AppendLine();
            builder.AppendLine(bar);
            builder.AppendLine("◆ メール本文");
            builder.AppendLine(bar);
            builder.Append(mailItem.Body);
            cTextBody.Text = builder.ToString();
        }

        /// <summary>
        /// Called from a non-UI thread, the label update is marshalled with Invoke, which blocks
        /// the caller until the UI thread has run it. On the UI thread it runs directly.
        /// </summary>
        private void SetStatusLabel(string msg)
        {
            var proc = new Action(() =>
            {
                cStatusLabel.Text = msg;
            });

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate ()
                {
                    proc();
                });
            }
            else
            {
                proc();
            }
        }

        /// <summary>
        /// Callers pass the negated IsNotUseXBtn, so turning that setting on removes the close
        /// command from the window's system menu.
        /// </summary>
        private void SetXBtnEnabled(bool value)
        {
            if (value)
            {
                //無効にした「閉じるボタン」有効
                // DrawMenuBar takes the window handle; GetSystemMenu with true only resets the menu.
                GetSystemMenu(this.Handle, true);
                DrawMenuBar(this.Handle);
            }
            else
            {
                //閉じるボタン無効
                var hmenu = GetSystemMenu(this.Handle, false);//ウィンドウのハンドルからメニューのハンドル取得
                RemoveMenu(hmenu, 0xF060, 0x00000000);//削除
                DrawMenuBar(this.Handle);//描画
            }
        }

        #endregion

        #region "デザイナ"

        /// <summary>
        /// Container given to the context menus, the image list and the tray icon. Dispose releases
        /// it together with those components.
        /// </summary>
        private IContainer components;
        private SplitContainer cSplitContainer1;
        private SplitContainer cSplitContainer2;
        private MenuStrip cMenuBar;
        private ToolStripMenuItem cMenuFile;
        private ToolStrip cToolBar;
        private ToolStripButton cToolBtnLog;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton cToolBtnImport;
        private ToolStripButton cToolBtnExport;
        private TreeViewMain cTViewMain;
        private ListViewDm cLViewDm;
        private StatusStrip cStatusBar;
        private ToolStripMenuItem cMenuMail;
        private ToolStripMenuItem cMenuMailRecv;
        private ToolStripSeparator toolStripSeparator2;
        private ListViewMail cLViewMail;
        private TextBox cTextBody;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton cToolBtnMailRecv;
        private GridView cGridView;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripLabel cLabelTitle;
        private ComboBoxMain cComboView;
        private ColumnHeader cLViewDmCH1;
        private ColumnHeader cLViewDmCH2;
        private ColumnHeader cLViewDmCH3;
        private ColumnHeader cLViewDmCH4;
        private ColumnHeader cLViewDmCH5;
        private ColumnHeader cLViewMailCH1;
        private ColumnHeader cLViewMailCH2;
        private ColumnHeader cLViewMailCH3;
        private ToolStripMenuItem cMenuMailForward;
        private ToolStripMenuItem cMenuMailEdit;
        private ToolStripMenuItem cMenuMailDel;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem cMenuMailReload;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem cMenuHelp;
        private ToolStripMenuItem cMenuHelpAbout;
        private ToolStripMenuItem cMenuData;
        private ToolStripMenuItem cMenuDataDel;
        private ToolStripMenuItem cMenuFileLog;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem cMenuFileChangeDir;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem cMenuFileExit;
        private ToolStripMenuItem cMenuItem;
        private ToolStripMenuItem cMenuItemProperty;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem cMenuItemDel;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem cMenuItemDiscon;
        private ToolStripMenuItem cMenuDataImport;
        private ToolStripMenuItem cMenuDataExport;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem cMenuTool;
        private ToolStripMenuItem cMenuToolConfig;
        private ToolStripStatusLabel cStatusLabel;
        private ToolStripStatusBusyBar cStatusBusyBar;
        private ToolStripMenuItem cMenuDataSDCard;
        private ToolStripSeparator toolStripSeparator13;
        /// <summary>
        /// Wait text shown by the select handlers while a buffer or mail list is opening.
        /// </summary>
        private Label lblWaitMsg;
        private ToolStripButton cToolBtnSDCard;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripButton cToolBtnIsAutoRecv;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripMenuItem cMenuMailIsAutoRecv;
        /// <summary>
        /// Shared icon list, passed to the tree, the terminal and mail lists, the sort dialog and
        /// the log window. Keyed images are added in the constructor.
        /// </summary>
        private ImageList cImageList;
        private ToolStripMenuItem cMenuItemSort;
        /// <summary>
        /// Tray icon. It is shown while the form is minimized to the tray, and is hidden with its
        /// icon cleared when the form closes.
        /// </summary>
        private NotifyIcon cNotifyIcon;
        private ToolStripMenuItem cMenuToolMailAccount;
        private ToolStripSeparator toolStripSeparator16;
        private ToolStripMenuItem cMenuRemote;
        private ToolStripMenuItem cMenuRemoteChangeInterval;
        private ColumnHeader cLViewDmCH6;
        /// <summary>
        /// Terminal context menu, opened from the tree and from the terminal list. Its items share
        /// handlers with the terminal menu.
        /// </summary>
        private ContextMenuStrip cContextMenuItem;
        private ToolStripMenuItem cContextMenuItemProperty;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripMenuItem cContextMenuItemDel;
        private ToolStripSeparator toolStripSeparator17;
        private ToolStripMenuItem cContextMenuItemSort;
        private ToolStripMenuItem cContextMenuItemDiscon;
        private ContextMenuStrip cContextMenuMail;
        private ToolStripMenuItem cContextMenuMailForward;
        private ToolStripMenuItem cContextMenuMailEdit;
        private ToolStripMenuItem cContextMenuMailDel;
        private ToolStripSeparator toolStripSeparator18;
        private ToolStripMenuItem cContextMenuMailReload;
        /// <summary>
        /// Grid context menu. Its items use the Data menu handlers, so they go through the same
        /// locking and confirmations.
        /// </summary>
        private ContextMenuStrip cContextMenuData;
        private ToolStripMenuItem cContextMenuDataSDCard;
        private ToolStripSeparator toolStripSeparator19;
        private ToolStripMenuItem cContextMenuDataImport;
        private ToolStripMenuItem cContextMenuDataExport;
        private ToolStripSeparator toolStripSeparator20;
        private ToolStripMenuItem cContextMenuDataDel;
        private ToolStripMenuItem cMenuToolStartUp;
        private ColumnHeader cLViewDmCH7;
        private ToolStripMenuItem cMenuHelpHelp;
        private ToolStripSeparator toolStripSeparator21;

        /// <summary>
        /// Disposes the component container when disposing is true, then lets the base class
        /// release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: builds the menus, toolbar, status bar, both splitters and the context
        /// menus, and wires each item. Toolbar buttons and context items reuse the menu handlers,
        /// and every pane's Enter goes to Control_Enter. The constructor replaces the border and
        /// dock values set here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            cMenuBar = new MenuStrip();
            cMenuFile = new ToolStripMenuItem();
            cMenuFileLog = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            cMenuFileChangeDir = new ToolStripMenuItem();
            toolStripSeparator8 = new ToolStripSeparator();
            cMenuFileExit = new ToolStripMenuItem();
            cMenuItem = new ToolStripMenuItem();
            cMenuItemProperty = new ToolStripMenuItem();
            toolStripSeparator9 = new ToolStripSeparator();
            cMenuItemDel = new ToolStripMenuItem();
            toolStripSeparator10 = new ToolStripSeparator();
            cMenuItemSort = new ToolStripMenuItem();
            cMenuItemDiscon = new ToolStripMenuItem();
            cMenuData = new ToolStripMenuItem();
            cMenuDataSDCard = new ToolStripMenuItem();
            toolStripSeparator13 = new ToolStripSeparator();
            cMenuDataImport = new ToolStripMenuItem();
            cMenuDataExport = new ToolStripMenuItem();
            toolStripSeparator11 = new ToolStripSeparator();
            cMenuDataDel = new ToolStripMenuItem();
            cMenuMail = new ToolStripMenuItem();
            cMenuMailRecv = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            cMenuMailIsAutoRecv = new ToolStripMenuItem();
            toolStripSeparator6 = new ToolStripSeparator();
            cMenuMailForward = new ToolStripMenuItem();
            cMenuMailEdit = new ToolStripMenuItem();
            cMenuMailDel = new ToolStripMenuItem();
            toolStripSeparator7 = new ToolStripSeparator();
            cMenuMailReload = new ToolStripMenuItem();
            cMenuRemote = new ToolStripMenuItem();
            cMenuRemoteChangeInterval = new ToolStripMenuItem();
            cMenuTool = new ToolStripMenuItem();
            cMenuToolMailAccount = new ToolStripMenuItem();
            cMenuToolConfig = new ToolStripMenuItem();
            toolStripSeparator16 = new ToolStripSeparator();
            cMenuToolStartUp = new ToolStripMenuItem();
            cMenuHelp = new ToolStripMenuItem();
            cMenuHelpHelp = new ToolStripMenuItem();
            toolStripSeparator21 = new ToolStripSeparator();
            cMenuHelpAbout = new ToolStripMenuItem();
            cToolBar = new ToolStrip();
            cToolBtnLog = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            cToolBtnSDCard = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            cToolBtnImport = new ToolStripButton();
            cToolBtnExport = new ToolStripButton();
            toolStripSeparator5 = new ToolStripSeparator();
            cToolBtnMailRecv = new ToolStripButton();
            cComboView = new ComboBoxMain();
            cLabelTitle = new ToolStripLabel();
            toolStripSeparator12 = new ToolStripSeparator();
            cToolBtnIsAutoRecv = new ToolStripButton();
            toolStripSeparator14 = new ToolStripSeparator();
            cStatusBar = new StatusStrip();
            cStatusLabel = new ToolStripStatusLabel();
            cStatusBusyBar = new ToolStripStatusBusyBar();
            cSplitContainer1 = new SplitContainer();
            cTViewMain = new TreeViewMain();
            cSplitContainer2 = new SplitContainer();
            cLViewMail = new ListViewMail();
            cLViewMailCH1 = new ColumnHeader();
            cLViewMailCH2 = new ColumnHeader();
            cLViewMailCH3 = new ColumnHeader();
            cTextBody = new TextBox();
            cLViewDm = new ListViewDm();
            cLViewDmCH1 = new ColumnHeader();
            cLViewDmCH2 = new ColumnHeader();
            cLViewDmCH3 = new ColumnHeader();
            cLViewDmCH4 = new ColumnHeader();
            cLViewDmCH5 = new ColumnHeader();
            cLViewDmCH6 = new ColumnHeader();
            cLViewDmCH7 = new ColumnHeader();
            cGridView = new GridView();
            lblWaitMsg = new Label();
            cContextMenuItem = new ContextMenuStrip(components);
            cContextMenuItemProperty = new ToolStripMenuItem();
            toolStripSeparator15 = new ToolStripSeparator();
            cContextMenuItemDel = new ToolStripMenuItem();
            toolStripSeparator17 = new ToolStripSeparator();
            cContextMenuItemSort = new ToolStripMenuItem();
            cContextMenuItemDiscon = new ToolStripMenuItem();
            cImageList = new ImageList(components);
            cNotifyIcon = new NotifyIcon(components);
            cContextMenuMail = new ContextMenuStrip(components);
            cContextMenuMailForward = new ToolStripMenuItem();
            cContextMenuMailEdit = new ToolStripMenuItem();
            cContextMenuMailDel = new ToolStripMenuItem();
            toolStripSeparator18 = new ToolStripSeparator();
            cContextMenuMailReload = new ToolStripMenuItem();
            cContextMenuData = new ContextMenuStrip(components);
            cContextMenuDataSDCard = new ToolStripMenuItem();
            toolStripSeparator19 = new ToolStripSeparator();
            cContextMenuDataImport = new ToolStripMenuItem();
            cContextMenuDataExport = new ToolStripMenuItem();
            toolStripSeparator20 = new ToolStripSeparator();
            cContextMenuDataDel = new ToolStripMenuItem();
            cMenuBar.SuspendLayout();
            cToolBar.SuspendLayout();
            cStatusBar.SuspendLayout();
            ((ISupportInitialize)cSplitContainer1).BeginInit();
            cSplitContainer1.Panel1.SuspendLayout();
            cSplitContainer1.Panel2.SuspendLayout();
            cSplitContainer1.SuspendLayout();
            ((ISupportInitialize)cSplitContainer2).BeginInit();
            cSplitContainer2.Panel1.SuspendLayout();
            cSplitContainer2.Panel2.SuspendLayout();
            cSplitContainer2.SuspendLayout();
            ((ISupportInitialize)cGridView).BeginInit();
            cContextMenuItem.SuspendLayout();
            cContextMenuMail.SuspendLayout();
            cContextMenuData.SuspendLayout();
            SuspendLayout();
            // 
            // cMenuBar
            // 
            cMenuBar.Items.AddRange(new ToolStripItem[] { cMenuFile, cMenuItem, cMenuData, cMenuMail, cMenuRemote, cMenuTool, cMenuHelp });
            cMenuBar.Location = new Point(0, 0);
            cMenuBar.Name = "cMenuBar";
            cMenuBar.Padding = new Padding(7, 2, 0, 2);
            cMenuBar.Size = new Size(934, 24);
            cMenuBar.TabIndex = 1;
            cMenuBar.Text = "menuStrip1";
            // 
            // cMenuFile
            // 
            cMenuFile.DropDownItems.AddRange(new ToolStripItem[] { cMenuFileLog, toolStripSeparator4, cMenuFileChangeDir, toolStripSeparator8, cMenuFileExit });
            cMenuFile.Name = "cMenuFile";
            cMenuFile.Size = new Size(67, 20);
            cMenuFile.Text = "ファイル(&F)";
            // 
            // cMenuFileLog
            // 
            cMenuFileLog.Name = "cMenuFileLog";
            cMenuFileLog.Size = new Size(184, 22);
            cMenuFileLog.Text = "ログの表示(&L)...";
            cMenuFileLog.Click += cMenuFileLog_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(181, 6);
            // 
            // cMenuFileChangeDir
            // 
            cMenuFileChangeDir.Name = "cMenuFileChangeDir";
            cMenuFileChangeDir.Size = new Size(184, 22);
            cMenuFileChangeDir.Text = "データフォルダ変更(&D)...";
            cMenuFileChangeDir.Click += cMenuFileChangeDir_Click;
            // 
            // toolStripSeparator8
            // 
            toolStripSeparator8.Name = "toolStripSeparator8";
            toolStripSeparator8.Size = new Size(181, 6);
            // 
            // cMenuFileExit
            // 
            cMenuFileExit.Name = "cMenuFileExit";
            cMenuFileExit.Size = new Size(184, 22);
            cMenuFileExit.Text = "アプリケーション終了(&X)";
            cMenuFileExit.Click += cMenuFileExit_Click;
            // 
            // cMenuItem
            // 
            cMenuItem.DropDownItems.AddRange(new ToolStripItem[] { cMenuItemProperty, toolStripSeparator9, cMenuItemDel, toolStripSeparator10, cMenuItemSort, cMenuItemDiscon });
            cMenuItem.Name = "cMenuItem";
            cMenuItem.Size = new Size(54, 20);
            cMenuItem.Text = "端末(&I)";
            // 
            // cMenuItemProperty
            // 
            cMenuItemProperty.Name = "cMenuItemProperty";
            cMenuItemProperty.Size = new Size(190, 22);
            cMenuItemProperty.Text = "プロパティ(&P)...";
            cMenuItemProperty.Click += cMenuItemProperty_Click;
            // 
            // toolStripSeparator9
            // 
            toolStripSeparator9.Name = "toolStripSeparator9";
            toolStripSeparator9.Size = new Size(187, 6);
            // 
            // cMenuItemDel
            // 
            cMenuItemDel.Name = "cMenuItemDel";
            cMenuItemDel.Size = new Size(190, 22);
            cMenuItemDel.Text = "削除(&D)";
            cMenuItemDel.Click += cMenuItemDel_Click;
            // 
            // toolStripSeparator10
            // 
            toolStripSeparator10.Name = "toolStripSeparator10";
            toolStripSeparator10.Size = new Size(187, 6);
            // 
            // cMenuItemSort
            // 
            cMenuItemSort.Name = "cMenuItemSort";
            cMenuItemSort.Size = new Size(190, 22);
            cMenuItemSort.Text = "メール端末並び替え(&S)...";
            cMenuItemSort.Click += cMenuItemSort_Click;
            // 
            // cMenuItemDiscon
            // 
            cMenuItemDiscon.Name = "cMenuItemDiscon";
            cMenuItemDiscon.Size = new Size(190, 22);
            cMenuItemDiscon.Text = "未所属ロガーへ移動(&M)";
            cMenuItemDiscon.Click += cMenuItemDiscon_Click;
            // 
            // cMenuData
            // 
            cMenuData.DropDownItems.AddRange(new ToolStripItem[] { cMenuDataSDCard, toolStripSeparator13, cMenuDataImport, cMenuDataExport, toolStripSeparator11, cMenuDataDel });
            cMenuData.Name = "cMenuData";
            cMenuData.Size = new Size(61, 20);
            cMenuData.Text = "データ(&D)";
            // 
            // cMenuDataSDCard
            // 
            cMenuDataSDCard.Name = "cMenuDataSDCard";
            cMenuDataSDCard.Size = new Size(162, 22);
            cMenuDataSDCard.Text = "SDカード読込(&S)...";
            cMenuDataSDCard.Click += cMenuDataSDCard_Click;
            // 
            // toolStripSeparator13
            // 
            toolStripSeparator13.Name = "toolStripSeparator13";
            toolStripSeparator13.Size = new Size(159, 6);
            // 
            // cMenuDataImport
            // 
            cMenuDataImport.Name = "cMenuDataImport";
            cMenuDataImport.Size = new Size(162, 22);
            cMenuDataImport.Text = "インポート(&I)...";
            cMenuDataImport.Click += cMenuDataImport_Click;
            // 
            // cMenuDataExport
            // 
            cMenuDataExport.Name = "cMenuDataExport";
            cMenuDataExport.Size = new Size(162, 22);
            cMenuDataExport.Text = "エクスポート(&E)...";
            cMenuDataExport.Click += cMenuDataExport_Click;
            // 
            // toolStripSeparator11
            // 
            toolStripSeparator11.Name = "toolStripSeparator11";
            toolStripSeparator11.Size = new Size(159, 6);
            // 
            // cMenuDataDel
            // 
            cMenuDataDel.Name = "cMenuDataDel";
            cMenuDataDel.Size = new Size(162, 22);
            cMenuDataDel.Text = "データ行の削除(&D)";
            cMenuDataDel.Click += cMenuDataDel_Click;
            // 
            // cMenuMail
            // 
            cMenuMail.DropDownItems.AddRange(new ToolStripItem[] { cMenuMailRecv, toolStripSeparator2, cMenuMailIsAutoRecv, toolStripSeparator6, cMenuMailForward, cMenuMailEdit, cMenuMailDel, toolStripSeparator7, cMenuMailReload });
            cMenuMail.Name = "cMenuMail";
            cMenuMail.Size = new Size(59, 20);
            cMenuMail.Text = "メール(&F)";
            // 
            // cMenuMailRecv
            // 
            cMenuMailRecv.Name = "cMenuMailRecv";
            cMenuMailRecv.Size = new Size(146, 22);
            cMenuMailRecv.Text = "受信実行(&R)";
            cMenuMailRecv.Click += cMenuMailRecv_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(143, 6);
            // 
            // cMenuMailIsAutoRecv
            // 
            cMenuMailIsAutoRecv.Name = "cMenuMailIsAutoRecv";
            cMenuMailIsAutoRecv.Size = new Size(146, 22);
            cMenuMailIsAutoRecv.Text = "自動受信(&U)";
            cMenuMailIsAutoRecv.Click += cMenuMailIsAutoRecv_Click;
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new Size(143, 6);
            // 
            // cMenuMailForward
            // 
            cMenuMailForward.Name = "cMenuMailForward";
            cMenuMailForward.Size = new Size(146, 22);
            cMenuMailForward.Text = "転送(&F)...";
            cMenuMailForward.Click += cMenuMailForward_Click;
            // 
            // cMenuMailEdit
            // 
            cMenuMailEdit.Name = "cMenuMailEdit";
            cMenuMailEdit.Size = new Size(146, 22);
            cMenuMailEdit.Text = "編集(&E)...";
            cMenuMailEdit.Click += cMenuMailEdit_Click;
            // 
            // cMenuMailDel
            // 
            cMenuMailDel.Name = "cMenuMailDel";
            cMenuMailDel.Size = new Size(146, 22);
            cMenuMailDel.Text = "削除(&D)";
            cMenuMailDel.Click += cMenuMailDel_Click;
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new Size(143, 6);
            // 
            // cMenuMailReload
            // 
            cMenuMailReload.Name = "cMenuMailReload";
            cMenuMailReload.Size = new Size(146, 22);
            cMenuMailReload.Text = "再読み込み(&L)";
            cMenuMailReload.Click += cMenuMailReload_Click;
            // 
            // cMenuRemote
            // 
            cMenuRemote.DropDownItems.AddRange(new ToolStripItem[] { cMenuRemoteChangeInterval });
            cMenuRemote.Name = "cMenuRemote";
            cMenuRemote.Size = new Size(82, 20);
            cMenuRemote.Text = "遠隔制御(&R)";
            // 
            // cMenuRemoteChangeInterval
            // 
            cMenuRemoteChangeInterval.Name = "cMenuRemoteChangeInterval";
            cMenuRemoteChangeInterval.Size = new Size(142, 22);
            cMenuRemoteChangeInterval.Text = "周期変更(&I)...";
            cMenuRemoteChangeInterval.Click += cMenuRemoteChangeInterval_Click;
            // 
            // cMenuTool
            // 
            cMenuTool.DropDownItems.AddRange(new ToolStripItem[] { cMenuToolMailAccount, cMenuToolConfig, toolStripSeparator16, cMenuToolStartUp });
            cMenuTool.Name = "cMenuTool";
            cMenuTool.Size = new Size(58, 20);
            cMenuTool.Text = "設定(&C)";
            // 
            // cMenuToolMailAccount
            // 
            cMenuToolMailAccount.Name = "cMenuToolMailAccount";
            cMenuToolMailAccount.Size = new Size(196, 22);
            cMenuToolMailAccount.Text = "メールアカウント設定(M)...";
            cMenuToolMailAccount.Click += cMenuToolMailAccount_Click;
            // 
            // cMenuToolConfig
            // 
            cMenuToolConfig.Name = "cMenuToolConfig";
            cMenuToolConfig.Size = new Size(196, 22);
            cMenuToolConfig.Text = "環境設定(&C)...";
            cMenuToolConfig.Click += cMenuToolConfig_Click;
            // 
            // toolStripSeparator16
            // 
            toolStripSeparator16.Name = "toolStripSeparator16";
            toolStripSeparator16.Size = new Size(193, 6);
            // 
            // cMenuToolStartUp
            // 
            cMenuToolStartUp.Name = "cMenuToolStartUp";
            cMenuToolStartUp.Size = new Size(196, 22);
            cMenuToolStartUp.Text = "スタートアップへ登録(&S)...";
            cMenuToolStartUp.Click += cMenuToolStartUp_Click;
            // 
            // cMenuHelp
            // 
            cMenuHelp.DropDownItems.AddRange(new ToolStripItem[] { cMenuHelpHelp, toolStripSeparator21, cMenuHelpAbout });
            cMenuHelp.Name = "cMenuHelp";
            cMenuHelp.Size = new Size(65, 20);
            cMenuHelp.Text = "ヘルプ(&H)";
            // 
            // cMenuHelpHelp
            // 
            cMenuHelpHelp.Name = "cMenuHelpHelp";
            cMenuHelpHelp.ShortcutKeys = Keys.F1;
            cMenuHelpHelp.Size = new Size(180, 22);
            cMenuHelpHelp.Text = "ヘルプ(&H)...";
            cMenuHelpHelp.Click += cMenuHelpHelp_Click;
            // 
            // toolStripSeparator21
            // 
            toolStripSeparator21.Name = "toolStripSeparator21";
            toolStripSeparator21.Size = new Size(177, 6);
            // 
            // cMenuHelpAbout
            // 
            cMenuHelpAbout.Name = "cMenuHelpAbout";
            cMenuHelpAbout.Size = new Size(180, 22);
            cMenuHelpAbout.Text = "バージョン情報(&A)...";
            cMenuHelpAbout.Click += cMenuHelpAbout_Click;
            // 
            // cToolBar
            // 
            cToolBar.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            cToolBar.Items.AddRange(new ToolStripItem[] { cToolBtnLog, toolStripSeparator1, cToolBtnSDCard, toolStripSeparator3, cToolBtnImport, cToolBtnExport, toolStripSeparator5, cToolBtnMailRecv, cComboView, cLabelTitle, toolStripSeparator12, cToolBtnIsAutoRecv, toolStripSeparator14 });
            cToolBar.Location = new Point(0, 24);
            cToolBar.Name = "cToolBar";
            cToolBar.Size = new Size(934, 58);
            cToolBar.TabIndex = 2;
            cToolBar.Text = "toolStrip1";
            // 
            // cToolBtnLog
            // 
            cToolBtnLog.Image = Properties.Resources.Img_32x36_Log;
            cToolBtnLog.ImageScaling = ToolStripItemImageScaling.None;
            cToolBtnLog.ImageTransparentColor = Color.Magenta;
            cToolBtnLog.Name = "cToolBtnLog";
            cToolBtnLog.Size = new Size(63, 55);
            cToolBtnLog.Text = "ログの表示";
            cToolBtnLog.TextImageRelation = TextImageRelation.ImageAboveText;
            cToolBtnLog.Click += cMenuFileLog_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 58);
            // 
            // cToolBtnSDCard
            // 
            cToolBtnSDCard.Image = Properties.Resources.Img_32x36_Sd;
            cToolBtnSDCard.ImageScaling = ToolStripItemImageScaling.None;
            cToolBtnSDCard.ImageTransparentColor = Color.Magenta;
            cToolBtnSDCard.Name = "cToolBtnSDCard";
            cToolBtnSDCard.Size = new Size(55, 55);
            cToolBtnSDCard.Text = "SDカード";
            cToolBtnSDCard.TextImageRelation = TextImageRelation.ImageAboveText;
            cToolBtnSDCard.Click += cMenuDataSDCard_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(6, 58);
            // 
            // cToolBtnImport
            // 
            cToolBtnImport.Image = Properties.Resources.Img_32x36_Import;
            cToolBtnImport.ImageScaling = ToolStripItemImageScaling.None;
            cToolBtnImport.ImageTransparentColor = Color.Magenta;
            cToolBtnImport.Name = "cToolBtnImport";
            cToolBtnImport.Size = new Size(57, 55);
            cToolBtnImport.Text = "インポート";
            cToolBtnImport.TextImageRelation = TextImageRelation.ImageAboveText;
            cToolBtnImport.Click += cMenuDataImport_Click;
            // 
            // cToolBtnExport
            // 
            cToolBtnExport.Image = Properties.Resources.Img_32x36_Export;
            cToolBtnExport.ImageScaling = ToolStripItemImageScaling.None;
            cToolBtnExport.ImageTransparentColor = Color.Magenta;
            cToolBtnExport.Name = "cToolBtnExport";
            cToolBtnExport.Size = new Size(65, 55);
            cToolBtnExport.Text = "エクスポート";
            cToolBtnExport.TextImageRelation = TextImageRelation.ImageAboveText;
            cToolBtnExport.Click += cMenuDataExport_Click;
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new Size(6, 58);
            // 
            // cToolBtnMailRecv
            // 
            cToolBtnMailRecv.Image = Properties.Resources.Img_32x36_MailRecv;
            cToolBtnMailRecv.ImageScaling = ToolStripItemImageScaling.None;
            cToolBtnMailRecv.ImageTransparentColor = Color.Magenta;
            cToolBtnMailRecv.Name = "cToolBtnMailRecv";
            cToolBtnMailRecv.Size = new Size(63, 55);
            cToolBtnMailRecv.Text = "メール受信";
            cToolBtnMailRecv.TextImageRelation = TextImageRelation.ImageAboveText;
            cToolBtnMailRecv.Click += cMenuMailRecv_Click;
            // 
            // cComboView
            // 
            cComboView.Alignment = ToolStripItemAlignment.Right;
            cComboView.DropDownStyle = ComboBoxStyle.DropDownList;
            cComboView.FlatStyle = FlatStyle.Standard;
            cComboView.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            cComboView.Name = "cComboView";
            cComboView.Size = new Size(150, 58);
            cComboView.DmRootDmListSelect += cComboView_DmRootDmListSelect;
            cComboView.DmItemTmListSelect += cComboView_DmItemTmListSelect;
            cComboView.DmItemBattLogSelect += cComboView_DmItemBattLogSelect;
            cComboView.DmRecvMailListSelect += cComboView_DmRecvMailListSelect;
            cComboView.DmOtherMailListSelect += cComboView_DmOtherMailListSelect;
            cComboView.TmRootTmListSelect += cComboView_TmRootTmListSelect;
            cComboView.TmItemNamaDataSelect += cComboView_TmItemNamaDataSelect;
            cComboView.TmItemBattLogSelect += cComboView_TmItemBattLogSelect;
            cComboView.BackupItemSelect += cComboView_BackupItemSelect;
            cComboView.DirFailMailListSelect += cComboView_DirFailMailListSelect;
            cComboView.DirOtherMailListSelect += cComboView_DirOtherMailListSelect;
            // 
            // cLabelTitle
            // 
            cLabelTitle.Alignment = ToolStripItemAlignment.Right;
            cLabelTitle.BackColor = SystemColors.Control;
            cLabelTitle.DisplayStyle = ToolStripItemDisplayStyle.Text;
            cLabelTitle.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            cLabelTitle.Name = "cLabelTitle";
            cLabelTitle.Padding = new Padding(6);
            cLabelTitle.Size = new Size(90, 55);
            cLabelTitle.Text = "タイトル文字列";
            // 
            // toolStripSeparator12
            // 
            toolStripSeparator12.Name = "toolStripSeparator12";
            toolStripSeparator12.Size = new Size(6, 58);
            // 
            // cToolBtnIsAutoRecv
            // 
            cToolBtnIsAutoRecv.Image = Properties.Resources.Img_32x36_Auto;
            cToolBtnIsAutoRecv.ImageScaling = ToolStripItemImageScaling.None;
            cToolBtnIsAutoRecv.ImageTransparentColor = Color.Magenta;
            cToolBtnIsAutoRecv.Name = "cToolBtnIsAutoRecv";
            cToolBtnIsAutoRecv.Size = new Size(107, 55);
            cToolBtnIsAutoRecv.Text = "自動受信（有効）";
            cToolBtnIsAutoRecv.TextImageRelation = TextImageRelation.ImageAboveText;
            cToolBtnIsAutoRecv.Click += cMenuMailIsAutoRecv_Click;
            // 
            // toolStripSeparator14
            // 
            toolStripSeparator14.Name = "toolStripSeparator14";
            toolStripSeparator14.Size = new Size(6, 58);
            // 
            // cStatusBar
            // 
            cStatusBar.Items.AddRange(new ToolStripItem[] { cStatusLabel, cStatusBusyBar });
            cStatusBar.Location = new Point(0, 487);
            cStatusBar.Name = "cStatusBar";
            cStatusBar.Padding = new Padding(1, 0, 16, 0);
            cStatusBar.Size = new Size(934, 24);
            cStatusBar.TabIndex = 3;
            cStatusBar.Text = "statusStrip1";
            // 
            // cStatusLabel
            // 
            cStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.Right;
            cStatusLabel.DisplayStyle = ToolStripItemDisplayStyle.Text;
            cStatusLabel.Name = "cStatusLabel";
            cStatusLabel.Size = new Size(767, 19);
            cStatusLabel.Spring = true;
            cStatusLabel.Text = "ステータスバーラベル";
            cStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cStatusBusyBar
            // 
            cStatusBusyBar.AutoSize = false;
            cStatusBusyBar.Font = new Font("ＭＳ ゴシック", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            cStatusBusyBar.ForeColor = Color.FromArgb(255, 128, 0);
            cStatusBusyBar.Name = "cStatusBusyBar";
            cStatusBusyBar.Size = new Size(150, 19);
            cStatusBusyBar.Text = "toolStripStatusBusyBar1";
            // 
            // cSplitContainer1
            // 
            cSplitContainer1.BorderStyle = BorderStyle.FixedSingle;
            cSplitContainer1.Dock = DockStyle.Fill;
            cSplitContainer1.FixedPanel = FixedPanel.Panel1;
            cSplitContainer1.Location = new Point(0, 82);
            cSplitContainer1.Margin = new Padding(3, 4, 3, 4);
            cSplitContainer1.Name = "cSplitContainer1";
            cSplitContainer1.Panel1.Controls.Add(cTViewMain);
            cSplitContainer1.Panel2.BackColor = SystemColors.Control;
            cSplitContainer1.Panel2.Controls.Add(cSplitContainer2);
            cSplitContainer1.Panel2.Controls.Add(cLViewDm);
            cSplitContainer1.Panel2.Controls.Add(cGridView);
            cSplitContainer1.Panel2.Controls.Add(lblWaitMsg);
            cSplitContainer1.Size = new Size(934, 405);
            cSplitContainer1.SplitterDistance = 268;
            cSplitContainer1.SplitterWidth = 5;
            cSplitContainer1.TabIndex = 0;
            cSplitContainer1.TabStop = false;
            cSplitContainer1.SplitterMoved += cSplitContainer1_SplitterMoved;
            // 
            // cTViewMain
            // 
            cTViewMain.BorderStyle = BorderStyle.FixedSingle;
            cTViewMain.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            cTViewMain.HideSelection = false;
            cTViewMain.Location = new Point(13, 9);
            cTViewMain.Margin = new Padding(3, 4, 3, 4);
            cTViewMain.Name = "cTViewMain";
            cTViewMain.ShowLines = false;
            cTViewMain.ShowPlusMinus = false;
            cTViewMain.ShowRootLines = false;
            cTViewMain.Size = new Size(148, 192);
            cTViewMain.TabIndex = 0;
            cTViewMain.DmRootSelect += cTViewMain_DmRootSelect;
            cTViewMain.DmRootLeave += cTViewMain_DmRootLeave;
            cTViewMain.DmItemSelect += cTViewMain_DmItemSelect;
            cTViewMain.DmItemLeave += cTViewMain_DmItemLeave;
            cTViewMain.DmRecvSelect += cTViewMain_DmRecvSelect;
            cTViewMain.DmRecvLeave += cTViewMain_DmRecvLeave;
            cTViewMain.DmOtherSelect += cTViewMain_DmOtherSelect;
            cTViewMain.DmOtherLeave += cTViewMain_DmOtherLeave;
            cTViewMain.TmRootSelect += cTViewMain_TmRootSelect;
            cTViewMain.TmRootLeave += cTViewMain_TmRootLeave;
            cTViewMain.TmItemSelect += cTViewMain_TmItemSelect;
            cTViewMain.TmItemLeave += cTViewMain_TmItemLeave;
            cTViewMain.DirFailSelect += cTViewMain_DirFailSelect;
            cTViewMain.DirFailLeave += cTViewMain_DirFailLeave;
            cTViewMain.DirOtherSelect += cTViewMain_DirOtherSelect;
            cTViewMain.DirOtherLeave += cTViewMain_DirOtherLeave;
            cTViewMain.NodeClick += cTViewMain_NodeClick;
            cTViewMain.Enter += Control_Enter;
            // 
            // cSplitContainer2
            // 
            cSplitContainer2.BorderStyle = BorderStyle.FixedSingle;
            cSplitContainer2.Location = new Point(8, 8);
            cSplitContainer2.Margin = new Padding(3, 4, 3, 4);
            cSplitContainer2.Name = "cSplitContainer2";
            cSplitContainer2.Orientation = Orientation.Horizontal;
            cSplitContainer2.Panel1.BackColor = SystemColors.Control;
            cSplitContainer2.Panel1.Controls.Add(cLViewMail);
            cSplitContainer2.Panel2.Controls.Add(cTextBody);
            cSplitContainer2.Size = new Size(160, 322);
            cSplitContainer2.SplitterDistance = 154;
            cSplitContainer2.SplitterWidth = 5;
            cSplitContainer2.TabIndex = 0;
            cSplitContainer2.TabStop = false;
            cSplitContainer2.SplitterMoved += cSplitContainer2_SplitterMoved;
            // 
            // cLViewMail
            // 
            cLViewMail.Columns.AddRange(new ColumnHeader[] { cLViewMailCH1, cLViewMailCH2, cLViewMailCH3 });
            cLViewMail.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cLViewMail.FullRowSelect = true;
            cLViewMail.GridLines = true;
            cLViewMail.HideSelection = false;
            cLViewMail.Location = new Point(8, 8);
            cLViewMail.Margin = new Padding(3, 4, 3, 4);
            cLViewMail.Name = "cLViewMail";
            cLViewMail.Size = new Size(116, 74);
            cLViewMail.TabIndex = 0;
            cLViewMail.UseCompatibleStateImageBehavior = false;
            cLViewMail.View = View.Details;
            cLViewMail.ItemSelect += cLViewMail_ItemSelect;
            cLViewMail.ItemClick += cLViewMail_ItemClick;
            cLViewMail.Enter += Control_Enter;
            // 
            // cLViewMailCH1
            // 
            cLViewMailCH1.Text = "件名";
            cLViewMailCH1.Width = 200;
            // 
            // cLViewMailCH2
            // 
            cLViewMailCH2.Text = "差出人";
            cLViewMailCH2.Width = 140;
            // 
            // cLViewMailCH3
            // 
            cLViewMailCH3.Text = "日付";
            cLViewMailCH3.Width = 150;
            // 
            // cTextBody
            // 
            cTextBody.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cTextBody.Location = new Point(8, 8);
            cTextBody.Margin = new Padding(3, 4, 3, 4);
            cTextBody.Multiline = true;
            cTextBody.Name = "cTextBody";
            cTextBody.ReadOnly = true;
            cTextBody.ScrollBars = ScrollBars.Both;
            cTextBody.Size = new Size(116, 74);
            cTextBody.TabIndex = 0;
            cTextBody.WordWrap = false;
            cTextBody.Enter += Control_Enter;
            // 
            // cLViewDm
            // 
            cLViewDm.Columns.AddRange(new ColumnHeader[] { cLViewDmCH1, cLViewDmCH2, cLViewDmCH3, cLViewDmCH4, cLViewDmCH5, cLViewDmCH6, cLViewDmCH7 });
            cLViewDm.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cLViewDm.FullRowSelect = true;
            cLViewDm.GridLines = true;
            cLViewDm.HideSelection = false;
            cLViewDm.Location = new Point(176, 8);
            cLViewDm.Margin = new Padding(3, 4, 3, 4);
            cLViewDm.MultiSelect = false;
            cLViewDm.Name = "cLViewDm";
            cLViewDm.Size = new Size(436, 96);
            cLViewDm.TabIndex = 1;
            cLViewDm.UseCompatibleStateImageBehavior = false;
            cLViewDm.View = View.Details;
            cLViewDm.Visible = false;
            cLViewDm.DmItemSelect += cLViewDm_DmItemSelect;
            cLViewDm.TmItemSelect += cLViewDm_TmItemSelect;
            cLViewDm.DmItemClick += cLViewDm_DmItemClick;
            cLViewDm.TmItemClick += cLViewDm_TmItemClick;
            cLViewDm.DmItemDoubleClick += cLViewDm_DmItemDoubleClick;
            cLViewDm.TmItemDoubleClick += cLViewDm_TmItemDoubleClick;
            cLViewDm.Enter += Control_Enter;
            // 
            // cLViewDmCH1
            // 
            cLViewDmCH1.Text = "製造番号";
            cLViewDmCH1.Width = 85;
            // 
            // cLViewDmCH2
            // 
            cLViewDmCH2.Text = "CH";
            cLViewDmCH2.Width = 50;
            // 
            // cLViewDmCH3
            // 
            cLViewDmCH3.Text = "名前";
            cLViewDmCH3.Width = 120;
            // 
            // cLViewDmCH4
            // 
            cLViewDmCH4.Text = "周期";
            cLViewDmCH4.TextAlign = HorizontalAlignment.Center;
            // 
            // cLViewDmCH5
            // 
            cLViewDmCH5.Text = "電源電圧";
            cLViewDmCH5.TextAlign = HorizontalAlignment.Right;
            cLViewDmCH5.Width = 65;
            // 
            // cLViewDmCH6
            // 
            cLViewDmCH6.Text = "最終データ";
            cLViewDmCH6.Width = 120;
            // 
            // cLViewDmCH7
            // 
            cLViewDmCH7.Text = "最終更新";
            cLViewDmCH7.Width = 120;
            // 
            // cGridView
            // 
            cGridView.AllowUserToAddRows = false;
            cGridView.AllowUserToDeleteRows = false;
            cGridView.AllowUserToResizeColumns = false;
            cGridView.AllowUserToResizeRows = false;
            cGridView.BackgroundColor = SystemColors.Window;
            cGridView.BorderStyle = BorderStyle.Fixed3D;
            cGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            cGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            cGridView.Location = new Point(176, 168);
            cGridView.Margin = new Padding(3, 4, 3, 4);
            cGridView.Name = "cGridView";
            cGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            cGridView.RowTemplate.Height = 21;
            cGridView.Size = new Size(117, 75);
            cGridView.StandardTab = true;
            cGridView.TabIndex = 3;
            cGridView.Visible = false;
            cGridView.Enter += Control_Enter;
            cGridView.MouseUp += cGridView_MouseUp;
            // 
            // lblWaitMsg
            // 
            lblWaitMsg.ForeColor = Color.Gray;
            lblWaitMsg.Location = new Point(180, 252);
            lblWaitMsg.Name = "lblWaitMsg";
            lblWaitMsg.Size = new Size(148, 52);
            lblWaitMsg.TabIndex = 4;
            lblWaitMsg.Text = "しばらくお待ちください・・・";
            // 
            // cContextMenuItem
            // 
            cContextMenuItem.Items.AddRange(new ToolStripItem[] { cContextMenuItemProperty, toolStripSeparator15, cContextMenuItemDel, toolStripSeparator17, cContextMenuItemSort, cContextMenuItemDiscon });
            cContextMenuItem.Name = "cContextMenuItem";
            cContextMenuItem.Size = new Size(191, 104);
            // 
            // cContextMenuItemProperty
            // 
            cContextMenuItemProperty.Name = "cContextMenuItemProperty";
            cContextMenuItemProperty.Size = new Size(190, 22);
            cContextMenuItemProperty.Text = "プロパティ(&P)...";
            cContextMenuItemProperty.Click += cMenuItemProperty_Click;
            // 
            // toolStripSeparator15
            // 
            toolStripSeparator15.Name = "toolStripSeparator15";
            toolStripSeparator15.Size = new Size(187, 6);
            // 
            // cContextMenuItemDel
            // 
            cContextMenuItemDel.Name = "cContextMenuItemDel";
            cContextMenuItemDel.Size = new Size(190, 22);
            cContextMenuItemDel.Text = "削除(&D)";
            cContextMenuItemDel.Click += cMenuItemDel_Click;
            // 
            // toolStripSeparator17
            // 
            toolStripSeparator17.Name = "toolStripSeparator17";
            toolStripSeparator17.Size = new Size(187, 6);
            // 
            // cContextMenuItemSort
            // 
            cContextMenuItemSort.Name = "cContextMenuItemSort";
            cContextMenuItemSort.Size = new Size(190, 22);
            cContextMenuItemSort.Text = "メール端末並び替え(&S)...";
            cContextMenuItemSort.Click += cMenuItemSort_Click;
            // 
            // cContextMenuItemDiscon
            // 
            cContextMenuItemDiscon.Name = "cContextMenuItemDiscon";
            cContextMenuItemDiscon.Size = new Size(190, 22);
            cContextMenuItemDiscon.Text = "未所属ロガーへ移動(&M)";
            cContextMenuItemDiscon.Click += cMenuItemDiscon_Click;
            // 
            // cImageList
            // 
            cImageList.ColorDepth = ColorDepth.Depth32Bit;
            cImageList.ImageSize = new Size(20, 20);
            cImageList.TransparentColor = Color.Transparent;
            // 
            // cNotifyIcon
            // 
            cNotifyIcon.MouseClick += cNotifyIcon_MouseClick;
            // 
            // cContextMenuMail
            // 
            cContextMenuMail.Items.AddRange(new ToolStripItem[] { cContextMenuMailForward, cContextMenuMailEdit, cContextMenuMailDel, toolStripSeparator18, cContextMenuMailReload });
            cContextMenuMail.Name = "cContextMenuMail";
            cContextMenuMail.Size = new Size(147, 98);
            // 
            // cContextMenuMailForward
            // 
            cContextMenuMailForward.Name = "cContextMenuMailForward";
            cContextMenuMailForward.Size = new Size(146, 22);
            cContextMenuMailForward.Text = "転送(&F)...";
            cContextMenuMailForward.Click += cMenuMailForward_Click;
            // 
            // cContextMenuMailEdit
            // 
            cContextMenuMailEdit.Name = "cContextMenuMailEdit";
            cContextMenuMailEdit.Size = new Size(146, 22);
            cContextMenuMailEdit.Text = "編集(&E)...";
            cContextMenuMailEdit.Click += cMenuMailEdit_Click;
            // 
            // cContextMenuMailDel
            // 
            cContextMenuMailDel.Name = "cContextMenuMailDel";
            cContextMenuMailDel.Size = new Size(146, 22);
            cContextMenuMailDel.Text = "削除(&D)";
            cContextMenuMailDel.Click += cMenuMailDel_Click;
            // 
            // toolStripSeparator18
            // 
            toolStripSeparator18.Name = "toolStripSeparator18";
            toolStripSeparator18.Size = new Size(143, 6);
            // 
            // cContextMenuMailReload
            // 
            cContextMenuMailReload.Name = "cContextMenuMailReload";
            cContextMenuMailReload.Size = new Size(146, 22);
            cContextMenuMailReload.Text = "再読み込み(&L)";
            cContextMenuMailReload.Click += cMenuMailReload_Click;
            // 
            // cContextMenuData
            // 
            cContextMenuData.Items.AddRange(new ToolStripItem[] { cContextMenuDataSDCard, toolStripSeparator19, cContextMenuDataImport, cContextMenuDataExport, toolStripSeparator20, cContextMenuDataDel });
            cContextMenuData.Name = "cContextMenuData";
            cContextMenuData.Size = new Size(163, 104);
            // 
            // cContextMenuDataSDCard
            // 
            cContextMenuDataSDCard.Name = "cContextMenuDataSDCard";
            cContextMenuDataSDCard.Size = new Size(162, 22);
            cContextMenuDataSDCard.Text = "SDカード読込(&S)...";
            cContextMenuDataSDCard.Click += cMenuDataSDCard_Click;
            // 
            // toolStripSeparator19
            // 
            toolStripSeparator19.Name = "toolStripSeparator19";
            toolStripSeparator19.Size = new Size(159, 6);
            // 
            // cContextMenuDataImport
            // 
            cContextMenuDataImport.Name = "cContextMenuDataImport";
            cContextMenuDataImport.Size = new Size(162, 22);
            cContextMenuDataImport.Text = "インポート(&I)...";
            cContextMenuDataImport.Click += cMenuDataImport_Click;
            // 
            // cContextMenuDataExport
            // 
            cContextMenuDataExport.Name = "cContextMenuDataExport";
            cContextMenuDataExport.Size = new Size(162, 22);
            cContextMenuDataExport.Text = "エクスポート(&E)...";
            cContextMenuDataExport.Click += cMenuDataExport_Click;
            // 
            // toolStripSeparator20
            // 
            toolStripSeparator20.Name = "toolStripSeparator20";
            toolStripSeparator20.Size = new Size(159, 6);
            // 
            // cContextMenuDataDel
            // 
            cContextMenuDataDel.Name = "cContextMenuDataDel";
            cContextMenuDataDel.Size = new Size(162, 22);
            cContextMenuDataDel.Text = "データ行の削除(&D)";
            cContextMenuDataDel.Click += cMenuDataDel_Click;
            // 
            // FormMain
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(934, 511);
            Controls.Add(cSplitContainer1);
            Controls.Add(cToolBar);
            Controls.Add(cMenuBar);
            Controls.Add(cStatusBar);
            Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
            Margin = new Padding(3, 4, 3, 4);
            Name = "FormMain";
            StartPosition = FormStartPosition.Manual;
            Text = "ProductName";
            FormClosing += FormMain_FormClosing;
            FormClosed += FormMain_FormClosed;
            Load += FormMain_Load;
            Resize += FormMain_Resize;
            cMenuBar.ResumeLayout(false);
            cMenuBar.PerformLayout();
            cToolBar.ResumeLayout(false);
            cToolBar.PerformLayout();
            cStatusBar.ResumeLayout(false);
            cStatusBar.PerformLayout();
            cSplitContainer1.Panel1.ResumeLayout(false);
            cSplitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)cSplitContainer1).EndInit();
            cSplitContainer1.ResumeLayout(false);
            cSplitContainer2.Panel1.ResumeLayout(false);
            cSplitContainer2.Panel2.ResumeLayout(false);
            cSplitContainer2.Panel2.PerformLayout();
            ((ISupportInitialize)cSplitContainer2).EndInit();
            cSplitContainer2.ResumeLayout(false);
            ((ISupportInitialize)cGridView).EndInit();
            cContextMenuItem.ResumeLayout(false);
            cContextMenuMail.ResumeLayout(false);
            cContextMenuData.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
