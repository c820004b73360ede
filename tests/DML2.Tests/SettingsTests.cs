/*
 * These tests drive the mail account, environment and interval dialogs through FormDriver. After
 * OK, they copy each dialog property into the model, as the main window's menu handlers do. They
 * then save and build a new model from the same folder to check what was written. The interval
 * test sends the change mail through MailSender to the test MailServer and reads the delivered
 * message back from its maildir. The input-check test clicks OK or Add, expects message text back,
 * and checks that the dialog did not end with OK. InitDevice resets the shared Sys instance over a
 * new folder, so the tests that use Sys rely on it being called first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DML2.Enums;
using DML2.Forms;
using DML2.IO.MailIO;
using DML2.Model;
using MimeKit;
using Xunit;

namespace DML2.Tests
{
    /// <summary>
    /// Mail account settings, environment settings and the interval-change mail (jobs 23-25).
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void MailAccountDialog_SavesAndReloads()
        {
            var dir = FormDriver.NewDir();
            var item = new MailAccount(dir);
            using (var dlg = new FormMailAccount(item))
            {
                dlg.Show();
                FormDriver.SetText(dlg, "txtFromAddress", "dml2@example.com");
                FormDriver.SetText(dlg, "txtSmtpServer", "smtp.example.com");
                FormDriver.SetText(dlg, "txtSmtpPort", "465");
                FormDriver.Get<ComboBox>(dlg, "cmbSmtpSsl").SelectedItem = SslType.SslTls.GetText();
                // The SMTP user box starts disabled while "use POP" is checked, and unchecking it
                // enables the box.
                Assert.False(FormDriver.Get<TextBox>(dlg, "txtSmtpUser").Enabled);
                FormDriver.Get<CheckBox>(dlg, "chkSmtpIsUsePop").Checked = false;
                Assert.True(FormDriver.Get<TextBox>(dlg, "txtSmtpUser").Enabled);
                FormDriver.SetText(dlg, "txtSmtpUser", "suser");
                FormDriver.SetText(dlg, "txtSmtpPass", "spass");
                FormDriver.SetText(dlg, "txtPopServer", "pop.example.com");
                FormDriver.SetText(dlg, "txtPopPort", "995");
                FormDriver.Get<ComboBox>(dlg, "cmbPopSsl").SelectedItem = SslType.None.GetText();
                FormDriver.SetText(dlg, "txtPopUser", "puser");
                FormDriver.SetText(dlg, "txtPopPass", "ppass");
                FormDriver.Get<CheckBox>(dlg, "chkPopIsRetain").Checked = true;
                FormDriver.SetText(dlg, "txtPopRetentionPeriod", "14");
                FormDriver.Click(dlg, "btnOK");
                // OK ends the dialog with DialogResult.OK only when its input checks pass.
                Assert.Equal(DialogResult.OK, dlg.DialogResult);

                // FormMain.cMenuToolMailAccount_Click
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
                // Save writes into dir, and the MailAccount built over the same dir below reads
                // those values back.
                item.Save();
            }

            var read = new MailAccount(dir);
            // IsUseAuth is expected true even though the test never touches an auth control.
            Assert.Equal(new object[] { "dml2@example.com", "smtp.example.com", 465, SslType.SslTls, true, false, "suser", "spass" },
                new object[] { read.Smtp.FromAddress, read.Smtp.ServerName, read.Smtp.Port, read.Smtp.Ssl, read.Smtp.IsUseAuth, read.Smtp.IsUsePop, read.Smtp.User, read.Smtp.Pass });
            Assert.Equal(new object[] { "pop.example.com", 995, SslType.None, "puser", "ppass", true, 14 },
                new object[] { read.Pop.ServerName, read.Pop.Port, read.Pop.Ssl, read.Pop.User, read.Pop.Pass, read.Pop.IsRetain, read.Pop.RetentionPeriod });
        }

        [Fact]
        public void ConfigDialog_SavesAndReloadsWithRecipients()
        {
            var dir = FormDriver.NewDir();
            var item = new Config(dir);
            // This old recipient is the first row of cLViewRcpt, which is deleted below before a
            // Cc address is added.
            item.AlertMailRecipients = new[] { new MailRecipient(AddressType.To, "old@example.com") };
            using (var dlg = new FormConfig(item))
            {
                dlg.Show();
                FormDriver.SetText(dlg, "txtAutoRecvInterval", "15");
                FormDriver.SetText(dlg, "txtAutoRecvBaseTime", "7");
                FormDriver.Get<CheckBox>(dlg, "chkIsUseTaskTray").Checked = true;
                FormDriver.Get<CheckBox>(dlg, "chkIsMinimumBoot").Checked = true;
                FormDriver.Get<CheckBox>(dlg, "chkIsNotUseXBtn").Checked = false;
                // A battery limit of 105 is accepted and read back as is.
                FormDriver.SetText(dlg, "txtBattLimit", "105");
                FormDriver.Get<CheckBox>(dlg, "chkIsUseAlertMail").Checked = true;
                FormDriver.SetText(dlg, "txtProjectName", "現場A");
                FormDriver.Get<ListView>(dlg, "cLViewRcpt").Items[0].Selected = true;
                FormDriver.Click(dlg, "btnDel");
                FormDriver.Get<ComboBox>(dlg, "cmbAddressType").SelectedItem = AddressType.Cc.GetText();
                FormDriver.SetText(dlg, "txtAddress", "cc@example.com");
                FormDriver.Click(dlg, "btnAdd");
                FormDriver.Click(dlg, "btnOK");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);

                // FormMain.cMenuToolConfig_Click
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
            }

            var read = new Config(dir);
            Assert.Equal(new object[] { 15, 7, true, true, false, 105, true, "現場A" },
                new object[] { read.AutoRecvInterval, read.AutoRecvBaseTime, read.IsUseTaskTray, read.IsMinimumBoot, read.IsNotUseXBtn, read.BattLimit, read.IsUseAlertMail, read.ProjectName });
            // Only the added Cc recipient remains, which shows that the delete also reached the
            // saved list.
            var rcpt = Assert.Single(read.AlertMailRecipients);
            Assert.Equal((AddressType.Cc, "cc@example.com"), (rcpt.AddressType, rcpt.MailAddress));
        }

        /// <summary>A device with a Normal logger on CH01 and a block A/B pair on CH02.</summary>
        private static DmItem InitDevice(string mailAddress)
        {
            // Init replaces the shared Sys state with empty lists over a new folder.
            Sys.Instance.Init(FormDriver.NewDir());
            var dm = new DmItem("900001") { MailAddress = mailAddress, DeviceName = "OLDNAME" };
            Sys.Instance.DmList.Add(dm);
            // CH01 has one logger with no block. CH02 has two loggers with the same serial and
            // ConnectTmNum, one for block A and one for block B.
            Sys.Instance.TmList.Add(new TmItem("800001", TmBlock.None) { ConnectDmID = dm.DmID, ConnectTmNum = 1, Interval = 10 });
            // Block B is added before block A, yet the mail row below puts A's interval first, so
            // list order does not set the column order.
            Sys.Instance.TmList.Add(new TmItem("800002", TmBlock.B) { ConnectDmID = dm.DmID, ConnectTmNum = 2, Interval = 120 });
            Sys.Instance.TmList.Add(new TmItem("800002", TmBlock.A) { ConnectDmID = dm.DmID, ConnectTmNum = 2, Interval = 5 });
            // SMTP points at the local test server with no SSL and no auth.
            var smtp = Sys.Instance.MailAccount.Smtp;
            smtp.FromAddress = "dml2@example.com";
            smtp.ServerName = MailServer.Host;
            smtp.Port = MailServer.SmtpPort;
            smtp.Ssl = SslType.None;
            smtp.IsUseAuth = false;
            return dm;
        }

        [Fact]
        public void IntervalDialog_MailIsDeliveredToDevice()
        {
            var dmItem = InitDevice("dm900001@example.com");
            // A unique name lets the test pick its own message out of a maildir that other runs
            // may share.
            var deviceName = "DEV" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var dlg = new FormInterval(dmItem, Sys.Instance))
            {
                dlg.Show();
                // The dialog is filled from the device's current name.
                Assert.Equal("OLDNAME", FormDriver.Get<TextBox>(dlg, "txtDeviceName").Text);
                FormDriver.SetText(dlg, "txtDeviceName", deviceName);
                // Row 1 is CH02, and its block B interval changes from 120 minutes to 30.
                FormDriver.Get<ListView>(dlg, "cLView").Items[1].Selected = true;
                FormDriver.Get<ComboBox>(dlg, "cmbIntervalB").SelectedItem = "30分";
                FormDriver.Click(dlg, "btnOK");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.Equal(deviceName, dlg.DeviceName);

                // FormMain.cMenuRemoteChangeInterval_Click
                var mailSender = new MailSender(Sys.Instance);
                // The dialog builds RemoteMailItem on OK, and it is sent as a one-item batch.
                mailSender.Send(new[] { dlg.RemoteMailItem }, CancellationToken.None);
                Assert.Equal(ResultCode.Ok, mailSender.Result);
            }

            // Delivered mail lands in the maildir's "new" folder, and the subject carries the
            // device name.
            var msg = Directory.GetFiles(Path.Combine(MailServer.Maildir, "new"))
                .Select(f => MimeMessage.Load(f)).Single(m => m.Subject.Contains(deviceName));
            Assert.Equal("dm900001@example.com", msg.To.Mailboxes.Single().Address);
            var lines = msg.TextBody.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Each row is channel, serial, block A interval, block B interval, a fixed word, and
            // an empty last field. CH01 has no block B, so its fourth field is empty: "010M,,".
            Assert.Equal(new[] { "CH01,800001,010M,,定時,", "CH02,800002,005M,030M,定時," }, lines);
        }

        [Fact]
        public void InputChecks_RejectBadAddressPortAndWideName()
        {
            using (var dlg = new FormMailAccount(new MailAccount(FormDriver.NewDir())))
            {
                dlg.Show();
                // An address with two '@' signs is refused with a message.
                FormDriver.SetText(dlg, "txtFromAddress", "a@b@example.com");
                Assert.Contains("二つ以上", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                FormDriver.SetText(dlg, "txtFromAddress", "a@example.com");
                // The address is fixed first so that only the port check fails, since 65536 is
                // past the highest port, 65535.
                FormDriver.SetText(dlg, "txtPopPort", "65536");
                Assert.Contains("設定範囲", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
            }
            using (var dlg = new FormConfig(new Config(FormDriver.NewDir())))
            {
                dlg.Show();
                // Add with an empty address shows a message and adds no row.
                Assert.Contains("入力されていません", FormDriver.ClickExpectingMessage(dlg, "btnAdd"));
                Assert.Empty(FormDriver.Get<ListView>(dlg, "cLViewRcpt").Items);
            }
            // This device has no mail address.
            using (var dlg = new FormInterval(InitDevice(null), Sys.Instance))
            {
                dlg.Show();
                // A full-width name fails first. An ASCII name then passes that check, and the
                // missing device address is refused next.
                FormDriver.SetText(dlg, "txtDeviceName", "端末");
                Assert.Contains("全角", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                FormDriver.SetText(dlg, "txtDeviceName", "DEV");
                Assert.Contains("メールアドレス", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
            }
        }
    }
}
