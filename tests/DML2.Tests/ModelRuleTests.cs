using System;
using System.IO;
using System.Linq;
using DML2.Enums;
using DML2.IO.DataMailIO;
using DML2.Model;
using Xunit;

namespace DML2.Tests
{
    /// <summary>
    /// The rules the jobs rest on: data mail parsing and the stores' save and load.
    /// </summary>
    public class ModelRuleTests
    {
        // Logger header: first time, last time, interval, 17 unread characters, channel count at 41.
        private const string TmHeader = "2405010900" + "2405011000" + "010M" + "00000000000000000" + "02";

        private const string TmSection = "01A\r\n3.5\r\nT123\r\n" + TmHeader + "\r\n"
            + "05010950000123-00045\r\n" + "12311200000007000008\r\n";

        private const string Body = "DML\r\n3.65\r\nD100\r\n010M06\r\n#\r\n" + TmSection
            + "#\r\nERR=020305\r\n#\r\n$INFO$\r\n";

        [Fact]
        public void SubjectPart_ParsesDataSubjectAndRejectsOthers()
        {
            SubjectPart subj = SubjectPart.Create("IDCDATA 24/05/01 10:00 3");
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), subj.CreateTime);
            Assert.Equal(3, subj.Index);

            Assert.Null(SubjectPart.Create("Re: IDCDATA 24/05/01 10:00 3"));
            Assert.Null(SubjectPart.Create("IDCDATA 24/05/01 10:00"));
            Assert.Null(SubjectPart.Create("IDCDATA 24/13/01 10:00 3"));
            Assert.Null(SubjectPart.Create("IDCDATA 24/05/01 10:00 x"));
        }

        [Fact]
        public void DmPart_ReadsBatterySerialIntervalAndBaseHour()
        {
            DmPart dm = DmPart.Create(Body, "dm@example.com");
            Assert.Equal(new object[] { "D100", 36, 10, 6, "dm@example.com" },
                new object[] { dm.SerialNum, dm.BattValue, dm.Interval, dm.BaseHour, dm.FromAddress });

            // Hours unit; no base hour; unreadable battery; no interval line.
            dm = DmPart.Create("DML\r\nxx\r\nD100\r\n002H\r\n#\r\n", "");
            Assert.Equal(new int?[] { null, 120, null }, new[] { dm.BattValue, dm.Interval, dm.BaseHour });
            Assert.Null(DmPart.Create("DML\r\n3.6\r\nD100\r\n#\r\n", "").Interval);

            Assert.Null(DmPart.Create("DML\r\n3.6\r\n#\r\n" + TmSection, ""));
            Assert.Null(DmPart.Create("#", ""));
        }

        [Fact]
        public void TmPart_ReadsHeaderDataLinesAndErrorReply()
        {
            TmPart tm = TmPart.Create(TmSection);
            Assert.Equal(new object[] { 1, TmBlock.A, 35, "T123", 10, 2, false },
                new object[] { tm.TmNum, tm.Block, tm.BattValue, tm.SerialNum, tm.Interval, tm.ChNum, tm.IsError });
            Assert.Equal(new DateTime(2024, 5, 1, 9, 0, 0), tm.FirstTime);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), tm.LastTime);
            Assert.Equal(2, tm.CsvLines.Length);
            Assert.Equal(new DateTime(2024, 5, 1, 9, 50, 0), tm.CsvLines[0].Timestamp);
            Assert.Equal(new[] { 123, -45 }, new[] { tm.CsvLines[0].Values[0].Value, tm.CsvLines[0].Values[1].Value });
            // A reading dated after the last time belongs to the year before.
            Assert.Equal(new DateTime(2023, 12, 31, 12, 0, 0), tm.CsvLines[1].Timestamp);

            // No block letter; all-zero times.
            tm = TmPart.Create("3\r\n3.5\r\nT9\r\n" + new string('0', 20) + TmHeader.Substring(20) + "\r\n");
            Assert.Equal(new object[] { 3, TmBlock.None, new DateTime(2000, 1, 1), new DateTime(2000, 1, 1) },
                new object[] { tm.TmNum, tm.Block, tm.FirstTime, tm.LastTime });

            tm = TmPart.Create("ERR=020305\r\n");
            Assert.Equal(new object[] { true, 2, 3, 5 }, new object[] { tm.IsError, tm.TmNum, tm.CommandNum, tm.ErrorNum });

            Assert.Null(TmPart.Create("ERR=0x0305\r\n"));
            Assert.Null(TmPart.Create("XA\r\n"));
            Assert.Null(TmPart.Create(TmSection.Replace("010M", "0x0M")));
            Assert.Null(TmPart.Create(TmSection.Replace("2405011000", "2405321000")));
        }

        [Fact]
        public void TmParts_SkipsDeviceSectionAndStopsAtDollarSection()
        {
            TmPart[] parts = TmParts.Create(Body);
            Assert.Equal(new[] { "T123", null }, parts.Select(x => x.SerialNum));
            Assert.True(parts[1].IsError);

            // One bad section spoils the whole mail.
            Assert.Null(TmParts.Create(Body.Replace("ERR=020305", "ERR=0x0305")));
        }

        [Fact]
        public void Stores_SaveAndLoadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            Sys sys = Sys.Instance;
            sys.Init(dir);
            var time = new DateTime(2024, 5, 1, 10, 20, 30);
            var minute = new DateTime(2024, 5, 1, 10, 20, 0);

            Config config = sys.Config;
            config.AutoRecvInterval = 15;
            config.AutoRecvBaseTime = 7;
            config.IsAutoRecv = true;
            config.IsUseTaskTray = true;
            config.IsMinimumBoot = true;
            config.IsNotUseXBtn = false;
            config.BattLimit = 100;
            config.LastDrive = "/media";
            config.IsUseAlertMail = true;
            config.ProjectName = "現場A";
            config.AlertMailRecipients = new[] { new MailRecipient(AddressType.Cc, "a@example.com"), new MailRecipient(AddressType.Bcc, "b@example.com") };
            config.Save();

            MailAccount account = sys.MailAccount;
            account.Smtp.FromAddress = "from@example.com";
            account.Smtp.ServerName = "smtp.example.com";
            account.Smtp.Port = 465;
            account.Smtp.Ssl = SslType.SslTls;
            account.Smtp.IsUseAuth = false;
            account.Smtp.IsUsePop = false;
            account.Smtp.User = "su";
            account.Smtp.Pass = "sp";
            account.Pop.ServerName = "pop.example.com";
            account.Pop.Port = 995;
            account.Pop.Ssl = SslType.None;
            account.Pop.User = "pu";
            account.Pop.Pass = "pp";
            account.Pop.IsRetain = true;
            account.Pop.RetentionPeriod = 9;
            account.Save();

            var dm = new DmItem("D100") { MailAddress = "dm@example.com", DeviceName = "端末", Name = "一号", Interval = 10, BaseHour = 6, LastUpdate = time };
            sys.DmList.Add(dm);
            dm.UpdateBattValue(100, 112);
            dm.CsvBufBatt.Add(new CsvLine(minute, new CsvValue[] { new CsvValueBatt(36) }));
            dm.MailBufRecv.Add(new MailItem
            {
                MailType = MailType.Recv,
                ToList = new[] { "to1@example.com", "to2@example.com" },
                CcList = new[] { "cc@example.com" },
                From = "dm@example.com",
                Subject = "IDCDATA 24/05/01 10:00 3",
                Body = Body,
                SendTime = new DateTimeOffset(time, TimeSpan.FromHours(9)),
            });
            var tm = new TmItem("T123", TmBlock.B) { Name = "ロガー", Interval = 60, LastUpdate = time };
            sys.TmList.Add(tm);
            sys.TmList.UpdateConnectInfo(tm, dm.DmID, 4);
            tm.UpdateBattValue(30, 112);
            tm.UpdateRs485ErrFlag(true);
            tm.CsvBufNama.AddRange(new[] { new CsvLine(minute, new CsvValue[] { new CsvValueNama(-5), new CsvValueNama(CsvValue.ErrorValue) }) });
            sys.LogList.Add(time, LogType.Rs485Err, LogLevel.Error, "通信エラー", "Command = 3");

            sys.DmList.Save();
            sys.TmList.Save();
            dm.CsvBufBatt.Save();
            dm.MailBufRecv.Save();
            tm.CsvBufNama.Save();
            sys.LogList.Save();

            sys.Init(dir);

            config = sys.Config;
            Assert.Equal(new object[] { 15, 7, true, true, true, false, 100, "/media", true, "現場A" },
                new object[] { config.AutoRecvInterval, config.AutoRecvBaseTime, config.IsAutoRecv, config.IsUseTaskTray, config.IsMinimumBoot,
                    config.IsNotUseXBtn, config.BattLimit, config.LastDrive, config.IsUseAlertMail, config.ProjectName });
            Assert.Equal(new[] { "Cc a@example.com", "Bcc b@example.com" }, config.AlertMailRecipients.Select(x => x.AddressType + " " + x.MailAddress));

            account = sys.MailAccount;
            Assert.Equal(new object[] { "from@example.com", "smtp.example.com", 465, SslType.SslTls, false, false, "su", "sp" },
                new object[] { account.Smtp.FromAddress, account.Smtp.ServerName, account.Smtp.Port, account.Smtp.Ssl, account.Smtp.IsUseAuth,
                    account.Smtp.IsUsePop, account.Smtp.User, account.Smtp.Pass });
            Assert.Equal(new object[] { "pop.example.com", 995, SslType.None, "pu", "pp", true, 9 },
                new object[] { account.Pop.ServerName, account.Pop.Port, account.Pop.Ssl, account.Pop.User, account.Pop.Pass,
                    account.Pop.IsRetain, account.Pop.RetentionPeriod });

            dm = sys.DmList.GetEnum().Single();
            Assert.Equal(new object[] { "D100", "dm@example.com", "端末", "一号", 10, 6, time, 100, true },
                new object[] { dm.SerialNum, dm.MailAddress, dm.DeviceName, dm.Name, dm.Interval, dm.BaseHour, dm.LastUpdate, dm.BattValue, dm.BattLowFlag });

            tm = sys.TmList.GetEnum().Single();
            Assert.Equal(new object[] { "T123", TmBlock.B, "ロガー", 60, time, "DMD100", 4, 30, true, true },
                new object[] { tm.SerialNum, tm.Block, tm.Name, tm.Interval, tm.LastUpdate, tm.ConnectDmID, tm.ConnectTmNum,
                    tm.BattValue, tm.BattLowFlag, tm.Rs485ErrFlag });

            Log log = sys.LogList.GetEnum().Single();
            Assert.Equal(new object[] { time, LogType.Rs485Err, LogLevel.Error, "通信エラー", "Command = 3", false },
                new object[] { log.Timestamp, log.LogType, log.LogLevel, log.Text, log.Detail, log.IsNew });

            Assert.Equal(1, dm.MailBufRecv.Nums);
            dm.MailBufRecv.Open();
            MailItem mail = dm.MailBufRecv.GetEnum().Single();
            Assert.Equal(new object[] { MailType.Recv, "to1@example.com,to2@example.com", "cc@example.com", "dm@example.com", "IDCDATA 24/05/01 10:00 3", Body, new DateTimeOffset(time, TimeSpan.FromHours(9)) },
                new object[] { mail.MailType, string.Join(",", mail.ToList), string.Join(",", mail.CcList), mail.From, mail.Subject, mail.Body, mail.SendTime });

            // CSV rows keep minutes; the property file keeps columns and the last time.
            Assert.Equal(new object[] { 2, minute }, new object[] { tm.CsvBufNama.Cols, tm.CsvBufNama.LastTimestamp });
            tm.CsvBufNama.Open();
            CsvLine line = tm.CsvBufNama.GetEnum().Single();
            Assert.Equal(new object[] { minute, -5, true }, new object[] { line.Timestamp, line.Values[0].Value, line.Values[1].IsError });
            dm.CsvBufBatt.Open();
            Assert.Equal("3.6", dm.CsvBufBatt.GetEnum().Single().Values[0].DisplayText);
        }
    }
}
