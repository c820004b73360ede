using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DML2.Enums;
using DML2.Forms;
using DML2.IO.MailIO;
using DML2.Main;
using DML2.Model;
using Xunit;

namespace DML2.Tests
{
    /// <summary>
    /// Mail jobs against the local servers (mailserver/start), joined as FormMain joins them.
    /// </summary>
    public class MailTests
    {
        // A device's data mail: device D0001 (3.65 V, every 10 min from 6 o'clock), then logger
        // T0001 block A (2 channels, 2 lines) and block B (1 channel, 1 line).
        private const string DataSubject = "IDCDATA 24/05/01 09:00 1";
        /// <summary>
        /// The lines are joined with CRLF. The trailing empty element leaves the body ending in a
        /// line break.
        /// </summary>
        private static readonly string DataBody = string.Join("\r\n",
            "DATAMAIL", "3.65", "D0001", "010M06", "#",
            "1A", "3.60", "T0001", "2405010800" + "2405010900" + "010M" + new string('0', 17) + "02",
            "05010850000123000456", "05010900000124000457", "#",
            "1B", "3.55", "T0001", "2405010800" + "2405010900" + "010M" + new string('0', 17) + "01",
            "05010900000321", "");

        /// <summary>Receives as cMenuMailRecv_Click does.</summary>
        private static MailReceiver Recv()
        {
            var receiver = new MailReceiver(Sys.Instance, new MailSorter(Sys.Instance));
            // The new flags are cleared first, so GetNewLogs below returns only the logs from this
            // receive.
            Sys.Instance.LogList.ClearNewFlag();
            receiver.Recv(CancellationToken.None);
            if (receiver.ReceivedMailNums > 0)
            {
                // The last-update file is written only when at least one mail came in. The first
                // test checks that the file exists.
                new IO.LastUpdateIO.FileWriter(Sys.Instance.DataDir).Update();
            }
            if (Sys.Instance.LogList.GetNewLogs().Any())
            {
                // The log list is saved only if this receive added logs.
                Sys.Instance.LogList.Save();
            }
            return receiver;
        }

        [Fact]
        public void Recv_SortsDataMailIntoDeviceAndLoggers()
        {
            var dir = MailServer.InitSys();
            MailServer.Drop("dm0001@example.com", DataSubject, DataBody);

            Assert.Equal(1, Recv().ReceivedMailNums);
            Assert.Empty(MailServer.Mails());   // not retained: deleted from the server
            Assert.True(File.Exists(Path.Combine(dir, "last_update.ini")));

            // Init rereads the folder, so the checks below see only saved state. The device is
            // found by "DM" plus its serial.
            Sys.Instance.Init(dir);             // read back what was saved
            var dm = Sys.Instance.DmList.GetItem("DMD0001");
            // Interval 10 and base hour 6 come from the device's "010M06" line.
            Assert.Equal(new int?[] { 10, 6 }, new[] { dm.Interval, dm.BaseHour });
            Assert.Equal(1, dm.MailBufRecv.Nums);
            dm.CsvBufBatt.Open();
            // The test expects the device's 3.65 header to read back as 36.
            Assert.Equal(36, dm.CsvBufBatt.GetLine(0).Values[0].Value);

            var tmA = Sys.Instance.TmList.GetItem("T0001", TmBlock.A);
            var tmB = Sys.Instance.TmList.GetItem("T0001", TmBlock.B);
            Assert.Equal("DMD0001-TM01A", tmA.ConnectCode);
            tmA.CsvBufNama.Open();
            tmB.CsvBufNama.Open();
            tmB.CsvBufBatt.Open();
            // Block A's two lines are read in order, two channels each: 123, 456, then 124, 457.
            Assert.Equal(new[] { 123, 456, 124, 457 }, tmA.CsvBufNama.GetEnum().SelectMany(l => new[] { l.Values[0].Value, l.Values[1].Value }));
            Assert.Equal(321, tmB.CsvBufNama.GetLine(0).Values[0].Value);
            // Block B's 3.55 header is expected to read back as 35.
            Assert.Equal(35, tmB.CsvBufBatt.GetLine(0).Values[0].Value);
        }

        [Fact]
        public void Recv_FilesOtherMailAndFailedDataMail()
        {
            var dir = MailServer.InitSys();
            MailServer.Drop("someone@example.com", "Hello", "Hi\r\n");
            // This mail has the data subject but a body that cannot be parsed.
            MailServer.Drop("dm0001@example.com", DataSubject, "broken\r\n");

            // Both mails count as received, including the one that failed to sort.
            Assert.Equal(2, Recv().ReceivedMailNums);

            Sys.Instance.Init(dir);
            Assert.Equal(1, Sys.Instance.MailBufOther.Nums);
            Assert.Equal(1, Sys.Instance.MailBufFail.Nums);
            Assert.Single(Sys.Instance.LogList.GetEnum(), l => l.LogType == LogType.MailErr);
            // The failed data mail creates no device.
            Assert.Equal(0, Sys.Instance.DmList.Count);
        }

        [Fact]
        public void Recv_WithRetentionTakesNothingNewTheSecondTime()
        {
            MailServer.InitSys();
            // Retention is switched on after InitSys and before the mail arrives.
            Sys.Instance.MailAccount.Pop.IsRetain = true;
            MailServer.Drop("someone@example.com", "Hello", "Hi\r\n");

            Assert.Equal(1, Recv().ReceivedMailNums);
            // The second pass finds the same mail still on the server but takes nothing.
            Assert.Equal(0, Recv().ReceivedMailNums);
            Assert.Single(MailServer.Mails());  // still on the server
        }

        [Fact]
        public void Recv_WrongPasswordAndClosedPortArePopErrLogs()
        {
            MailServer.InitSys();
            var pop = Sys.Instance.MailAccount.Pop;
            // Only the receiver's Recv is called, which returns its error text; Recv's last-update
            // and log-save steps are skipped.
            Func<string> recv = () => new MailReceiver(Sys.Instance, new MailSorter(Sys.Instance)).Recv(CancellationToken.None);

            pop.Pass = "wrong";
            // The wrong password should give the authentication error text.
            var authError = recv();
            pop.Pass = MailServer.Password;
            pop.Port = 11119;   // nothing listens there; Pop tries 4 times, 5 s apart
            var connectError = recv();

            // The texts MailReceiver gives for PopError.AuthError and PopError.ConnectError.
            var expected = new[] { "ログインに失敗しました。ユーザー名・パスワードを確認してください。", "メールサーバーへの接続に失敗しました。" };
            Assert.Equal(expected, new[] { authError, connectError });
            // Each failed receive adds one PopErr log holding the same text, in call order.
            Assert.Equal(expected, Sys.Instance.LogList.GetEnum().Where(l => l.LogType == LogType.PopErr).Select(l => l.Text));
        }
    
        [Fact]
        public void AlertMail_ForNewBattLowLogsArrivesWithToAndCc()
        {
            MailServer.InitSys();
            var config = Sys.Instance.Config;
            config.ProjectName = "P1";
            config.AlertMailRecipients = new[] { new MailRecipient(AddressType.To, "to@example.com"), new MailRecipient(AddressType.Cc, "cc@example.com") };
            MailServer.Drop("dm0001@example.com", DataSubject, DataBody);   // 3.65 V etc. are below the default limit
            Recv();

            // As cMenuMailRecv_Click: the new RS485-error and low-battery logs, one alert mail.
            var logs = Sys.Instance.LogList.GetEnum().Where(x => x.IsNew)
                .Where(x => x.LogType == LogType.Rs485Err || x.LogType == LogType.BattLow).ToArray();
            // The alert is built from the project name, the To and Cc recipients, the SMTP From
            // address and the filtered new logs.
            var alert = new AlertMailCreater(config.ProjectName, config.AlertMailRecipients, Sys.Instance.MailAccount.Smtp.FromAddress, logs).Create();
            var sender = new MailSender(Sys.Instance);
            sender.Send(new[] { alert }, CancellationToken.None);

            Assert.Equal(ResultCode.Ok, sender.Result);
            // The SMTP server writes into the same Maildir, so the sent alert shows up in the
            // mailbox.
            var mail = Assert.Single(MailServer.Mails());
            Assert.Equal("［P1］データメーラー通報メール", mail.Subject);
            Assert.Equal("to@example.com", mail.To.Mailboxes.Single().Address);
            Assert.Equal("cc@example.com", mail.Cc.Mailboxes.Single().Address);
            // Three lines are expected, as many as the voltages in DataBody (device, block A,
            // block B).
            Assert.Equal(3, mail.TextBody.Split('\n').Count(l => l.Contains("しきい値よりも低下しました")));
        }

        [Fact]
        public void Forward_SendsTheMailToTheAddressEntered()
        {
            MailServer.InitSys();
            // This item never passes through the server. It only supplies the subject and body to
            // forward.
            var item = new MailItem { MailType = MailType.Recv, From = "dm0001@example.com", Subject = DataSubject, Body = DataBody };

            using (var dlg = new FormMailForward(1))
            {
                dlg.Show();
                // An empty address opens a message box, and the dialog stays open.
                Assert.Contains("入力してください", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                FormDriver.SetText(dlg, "txtToAddress", "fw@example");
                Assert.Contains("メールアドレスが不正です", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                // After a rejected address, DialogResult stays None, so the dialog has not closed.
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                FormDriver.SetText(dlg, "txtToAddress", "fw@example.com");
                FormDriver.Click(dlg, "btnOK");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);

                // As cMenuMailForward_Click.
                var forward = new MailItem { ToList = new[] { dlg.ToAddress }, Subject = item.Subject, Body = item.Body };
                // The forward carries only the entered address, the subject and the body.
                new MailSender(Sys.Instance).Send(new[] { forward }, CancellationToken.None);
            }

            Assert.Equal("fw@example.com", Assert.Single(MailServer.Mails()).To.Mailboxes.Single().Address);
            // The forwarded copy is received back from the same mailbox and still sorts into
            // device D0001.
            Recv();     // the forwarded data mail still sorts
            Assert.NotNull(Sys.Instance.DmList.GetItem("DMD0001"));
        }

        /// <summary>Selects the folder's node in the main window's tree; returns the mail list it fills.</summary>
        private static ListViewMail ShowFolder(FormMain main, string nodeName)
        {
            var tree = FormDriver.Get<TreeViewMain>(main, "cTViewMain");
            // Nodes are looked up by key. Selecting one makes the main window fill the mail list.
            tree.SelectedNode = tree.Nodes[nodeName];
            return FormDriver.Get<ListViewMail>(main, "cLViewMail");
        }

        /// <summary>Selects the listed mails of these subjects only.</summary>
        private static void Select(ListViewMail list, params string[] subjects)
        {
            foreach (ListViewItem li in list.Items)
            {
                // Every item's selection is set, so a mail that was selected earlier but is not
                // named is deselected.
                li.Selected = subjects.Contains(((MailItem)li.Tag).Subject);
            }
        }

        [Fact]
        public void View_TheSelectedMailsAddressAndBodyFillTheBodyPane()
        {
            MailServer.InitSys();
            MailServer.Drop("someone@example.com", "First", "first body\r\n");
            MailServer.Drop("someone@example.com", "Second", "second body\r\n");
            Recv();

            using (var main = FormDriver.ShowMain())
            {
                // Only "First" is selected, so the body pane must hold its address and body but
                // not those of the second mail.
                Select(ShowFolder(main, "DirOther"), "First");
                var body = FormDriver.Get<TextBox>(main, "cTextBody").Text;
                Assert.Contains("TO：dml2@localhost", body);
                Assert.Contains("first body", body);
                Assert.DoesNotContain("second body", body);
                main.Close();
            }
        }

        [Fact]
        public void View_AMailAddedWhileTheFolderWasClosedIsListedAndSaved()
        {
            var file = Path.Combine(FormDriver.NewDir(), "MailOther.xml");
            // The buffer is used on a standalone file, without Sys.
            var buf = new MailBuf(MailBufType.Other, "", file);
            // The item is added before Open, as when the sorter adds to a folder that has not been
            // read yet.
            buf.Add(new MailItem { MailType = MailType.Recv, From = "someone@example.com", Subject = "a", Body = "" });
            // The folder is shown before the sorter saved.
            buf.Open();
            // Open must keep the added item.
            Assert.Equal(new[] { "a" }, buf.GetEnum().Select(x => x.Subject));
            buf.Save();

            var saved = new MailBuf(MailBufType.Other, "", file);
            saved.Open();
            Assert.Equal(new[] { "a" }, saved.GetEnum().Select(x => x.Subject));
            // One mail, not two: the Add and the Open did not duplicate it.
            Assert.Equal(1, saved.Nums);
        }

        [Fact]
        public void EditAndReload_ARetypedFailedMailIsSavedThenSortedIntoItsDevice()
        {
            var dir = MailServer.InitSys();
            // A data-subject mail whose body cannot be parsed, saved into the failed folder.
            Sys.Instance.MailBufFail.Add(new MailItem { MailType = MailType.Recv, From = "dm0001@example.com", Subject = DataSubject, Body = "garbage\r\n" });
            Sys.Instance.MailBufFail.Save();

            using (var main = FormDriver.ShowMain())
            {
                ShowFolder(main, "DirFail");    // its only mail is selected
                // The body retyped; a multi-line TextBox under Mono gives typed line breaks as LF.
                Assert.Equal(1, FormDriver.Answer("FormMailEdit", dlg =>
                {
                    FormDriver.SetText(dlg, "txtBody", DataBody.Replace("\r\n", "\n"));
                    FormDriver.Click(dlg, "btnOK");
                }, () => FormDriver.Raise(main, "cMenuMailEdit_Click")));
                var saved = new MailBuf(MailBufType.Fail, "", Path.Combine(dir, "MailFail.xml"));
                saved.Open();
                // The body was typed with LF breaks but is expected to be saved with CRLF, equal
                // to DataBody.
                Assert.Equal(DataBody, saved.GetEnum().Single().Body);

                // Reload asks for confirmation in one message box, which is answered with its
                // first button.
                Assert.Equal(1, FormDriver.Answer("MessageBoxForm", FormDriver.Yes, () => FormDriver.Raise(main, "cMenuMailReload_Click")));
                main.Close();
            }

            Sys.Instance.Init(dir);
            // The failed folder is empty after the reload, and the mail has gone to its device
            // with the logger connected.
            Assert.Equal(0, Sys.Instance.MailBufFail.Nums);
            Assert.Equal(1, Sys.Instance.DmList.GetItem("DMD0001").MailBufRecv.Nums);
            Assert.Equal("DMD0001-TM01A", Sys.Instance.TmList.GetItem("T0001", TmBlock.A).ConnectCode);
        }

        [Fact]
        public void Delete_TheSelectedMailsAreGoneFromTheFolderAndItsFile()
        {
            var dir = MailServer.InitSys();
            foreach (var subject in new[] { "a", "b", "c" })
            {
                Sys.Instance.MailBufOther.Add(new MailItem { MailType = MailType.Recv, From = "x@example.com", Subject = subject, Body = subject });
            }
            Sys.Instance.MailBufOther.Save();

            using (var main = FormDriver.ShowMain())
            {
                var list = ShowFolder(main, "DirOther");
                Select(list, "a", "c");
                // One confirmation box is expected for both selected mails.
                Assert.Equal(1, FormDriver.Answer("MessageBoxForm", FormDriver.Yes, () => FormDriver.Raise(main, "cMenuMailDel_Click")));
                // Only "b" remains listed.
                Assert.Equal("b", ((MailItem)list.Items.Cast<ListViewItem>().Single().Tag).Subject);
                main.Close();
            }

            var readBack = new MailBuf(MailBufType.Other, "", Path.Combine(dir, "MailOther.xml"));
            readBack.Open();
            Assert.Equal("b", readBack.GetEnum().Single().Subject);
        }

        [Fact]
        public void AutoRecvTimer_CallsUpOnItsMinuteAndHoldsItWhileLocked()
        {
            // The private tick handler is called directly, so the test does not wait for the
            // timer.
            var tickMethod = typeof(AutoRecvTimer).GetMethod("Timer_Tick", BindingFlags.Instance | BindingFlags.NonPublic);
            Action<AutoRecvTimer> tick = t => tickMethod.Invoke(t, new object[] { null, EventArgs.Empty });
            int calls = 0;

            // BaseTime is set 30 minutes away from the current minute, so with a 60-minute
            // interval this tick is not due.
            var notDue = new AutoRecvTimer { Interval = 60, BaseTime = (DateTime.Now.Minute + 30) % 60 };
            notDue.CallUp += (s, e) => calls++;
            tick(notDue);
            Assert.Equal(0, calls);

            // With Interval 1, every minute is due.
            var due = new AutoRecvTimer { Interval = 1 };   // every minute is due
            due.CallUp += (s, e) => calls++;
            due.Lock(true);
            tick(due);
            Assert.Equal(0, calls);     // held while locked
            due.Lock(false);
            tick(due);
            Assert.Equal(1, calls);     // raised once unlocked
            // LastTime is kept so the next tick can be checked against the same minute.
            var minute = due.LastTime;
            tick(due);
            // Once a minute: raised again only if the clock's minute has turned meanwhile.
            Assert.Equal(due.LastTime == minute ? 1 : 2, calls);
        }
    }
}
