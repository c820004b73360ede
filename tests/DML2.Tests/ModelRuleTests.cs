/*
 * These tests fix how the data mail parsers read a subject line and a CRLF body, and check that
 * each Save throws when its file cannot be written. The constants nest: TmHeader is one line of
 * TmSection, and TmSection is one '#'-separated section of Body. The parse tests pass these
 * strings, or lightly edited copies, to SubjectPart, DmPart, TmPart and TmParts. They expect a
 * value object back, or null when any field cannot be read. The save test points Sys at a fresh
 * folder and puts a directory where every file should go.
 */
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
    /// The rules the jobs rest on: data mail parsing, and saves that fail.
    /// </summary>
    public class ModelRuleTests
    {
        // Logger header: first time, last time, interval, 17 unread characters, channel count at 41.
        private const string TmHeader = "2405010900" + "2405011000" + "010M" + "00000000000000000" + "02";

        /// <summary>
        /// A logger section holds the logger number and block ("01A"), the battery ("3.5"), the
        /// serial, the header, and then data lines. Each data line is an eight-digit MMddHHmm time
        /// followed by six-character slots. In "05010950000123-00045" that gives 05-01 09:50 with
        /// slots "000123" and "-00045".
        /// </summary>
        private const string TmSection = "01A\r\n3.5\r\nT123\r\n" + TmHeader + "\r\n"
            + "05010950000123-00045\r\n" + "12311200000007000008\r\n";

        /// <summary>
        /// A device section is "DML", the battery ("3.65"), the serial, and "010M06" for a
        /// 10-minute interval and base hour 6. Then come the logger section, an error section and a
        /// "$INFO$" section, all split by '#'.
        /// </summary>
        private const string Body = "DML\r\n3.65\r\nD100\r\n010M06\r\n#\r\n" + TmSection
            + "#\r\nERR=020305\r\n#\r\n$INFO$\r\n";

        [Fact]
        public void SubjectPart_ParsesDataSubjectAndRejectsOthers()
        {
            // The subject reads as "IDCDATA yy/MM/dd HH:mm index", so this one gives 2024-05-01
            // 10:00 and index 3.
            SubjectPart subj = SubjectPart.Create("IDCDATA 24/05/01 10:00 3");
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), subj.CreateTime);
            Assert.Equal(3, subj.Index);

            // Each of these returns null: a prefix before IDCDATA, a missing index, month 13, and
            // an index that is not a number.
            Assert.Null(SubjectPart.Create("Re: IDCDATA 24/05/01 10:00 3"));
            Assert.Null(SubjectPart.Create("IDCDATA 24/05/01 10:00"));
            Assert.Null(SubjectPart.Create("IDCDATA 24/13/01 10:00 3"));
            Assert.Null(SubjectPart.Create("IDCDATA 24/05/01 10:00 x"));
        }

        [Fact]
        public void DmPart_ReadsBatterySerialIntervalAndBaseHour()
        {
            // Battery "3.65" becomes 36, so the tenths are cut, not rounded. The sender address
            // passed in is kept as FromAddress.
            DmPart dm = DmPart.Create(Body, "dm@example.com");
            Assert.Equal(new object[] { "D100", 36, 10, 6, "dm@example.com" },
                new object[] { dm.SerialNum, dm.BattValue, dm.Interval, dm.BaseHour, dm.FromAddress });

            // Hours unit; no base hour; unreadable battery; no interval line.
            dm = DmPart.Create("DML\r\nxx\r\nD100\r\n002H\r\n#\r\n", "");
            // "002H" is 2 hours, stored as 120 minutes. "xx" gives no battery, and with no digits
            // after the unit there is no base hour.
            Assert.Equal(new int?[] { null, 120, null }, new[] { dm.BattValue, dm.Interval, dm.BaseHour });
            // The line after the serial is already '#', so the interval stays null while the part
            // itself is still created.
            Assert.Null(DmPart.Create("DML\r\n3.6\r\nD100\r\n#\r\n", "").Interval);

            // With no serial line before the first '#', the whole device part is null.
            Assert.Null(DmPart.Create("DML\r\n3.6\r\n#\r\n" + TmSection, ""));
            Assert.Null(DmPart.Create("#", ""));
        }

        [Fact]
        public void TmPart_ReadsHeaderDataLinesAndErrorReply()
        {
            TmPart tm = TmPart.Create(TmSection);
            // "01A" gives logger 1 and block A. "3.5" gives battery 35, "010M" gives 10 minutes,
            // and the "02" at offset 41 of the header gives two channels.
            Assert.Equal(new object[] { 1, TmBlock.A, 35, "T123", 10, 2, false },
                new object[] { tm.TmNum, tm.Block, tm.BattValue, tm.SerialNum, tm.Interval, tm.ChNum, tm.IsError });
            // Header times are yyMMddHHmm: "2405010900" is 2024-05-01 09:00.
            Assert.Equal(new DateTime(2024, 5, 1, 9, 0, 0), tm.FirstTime);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), tm.LastTime);
            Assert.Equal(2, tm.CsvLines.Length);
            Assert.Equal(new DateTime(2024, 5, 1, 9, 50, 0), tm.CsvLines[0].Timestamp);
            Assert.Equal(new[] { 123, -45 }, new[] { tm.CsvLines[0].Values[0].Value, tm.CsvLines[0].Values[1].Value });
            // A reading dated after the last time belongs to the year before.
            Assert.Equal(new DateTime(2023, 12, 31, 12, 0, 0), tm.CsvLines[1].Timestamp);

            // A slot that is no number stays empty in its channel; a last slot under six characters is not read.
            tm = TmPart.Create(TmSection + "05010955------000046 \r\n");
            // The trailing " " is a one-character last slot, so Cols is 2. "------" is no number
            // and leaves channel 1 empty, while "000046" fills channel 2 with 46.
            Assert.Equal(new[] { 2, CsvValue.EmptyValue, 46 },
                new[] { tm.CsvLines[2].Cols, tm.CsvLines[2].Values[0].Value, tm.CsvLines[2].Values[1].Value });

            // No block letter; all-zero times.
            tm = TmPart.Create("3\r\n3.5\r\nT9\r\n" + new string('0', 20) + TmHeader.Substring(20) + "\r\n");
            // A bare "3" gives logger 3 with no block. All-zero header times become 2000-01-01.
            Assert.Equal(new object[] { 3, TmBlock.None, new DateTime(2000, 1, 1), new DateTime(2000, 1, 1) },
                new object[] { tm.TmNum, tm.Block, tm.FirstTime, tm.LastTime });

            tm = TmPart.Create("ERR=020305\r\n");
            // "ERR=020305" splits into two-digit logger, command and error numbers: 2, 3 and 5.
            Assert.Equal(new object[] { true, 2, 3, 5 }, new object[] { tm.IsError, tm.TmNum, tm.CommandNum, tm.ErrorNum });

            // These cases return null: a non-digit in the error code, a logger number that is not
            // a number, an unreadable interval, and day 32 in the last time.
            Assert.Null(TmPart.Create("ERR=0x0305\r\n"));
            Assert.Null(TmPart.Create("XA\r\n"));
            Assert.Null(TmPart.Create(TmSection.Replace("010M", "0x0M")));
            Assert.Null(TmPart.Create(TmSection.Replace("2405011000", "2405321000")));
        }

        [Fact]
        public void Saves_ThatCannotWriteTheirFileFailAndDoNotPassForSaved()
        {
            Sys.Instance.Init(FormDriver.NewDir());
            var sys = Sys.Instance;
            var tmItem = new TmItem("2001", TmBlock.A);
            sys.TmList.Add(tmItem);
            // The buffer is opened before lines are added to it.
            tmItem.CsvBufNama.Open();
            tmItem.CsvBufNama.AddRange(new[] { new CsvLine(new DateTime(2024, 5, 1), new CsvValue[] { new CsvValueNama(1) }) });
            sys.MailBufFail.Open();
            sys.MailBufFail.Add(new MailItem { MailType = MailType.Recv, From = "dm@example.com", Subject = "a", Body = "" });

            // A folder where each file should be: the file cannot be written.
            foreach (var file in new[] { tmItem.CsvBufNama.FileNameCsv, sys.MailBufFail.FileNameBuf, sys.TmList.FileName,
                sys.DmList.FileName, sys.MailAccount.FileName, sys.Config.FileName })
            {
                // Any file at the path is removed and a directory is made in its place, so the
                // next write to that path fails.
                File.Delete(file);
                Directory.CreateDirectory(file);
            }
            // Each Save has to pass the write failure on rather than report success.
            Assert.ThrowsAny<Exception>(() => tmItem.CsvBufNama.Save());
            Assert.ThrowsAny<Exception>(() => sys.MailBufFail.Save());
            Assert.ThrowsAny<Exception>(() => sys.TmList.Save());
            Assert.ThrowsAny<Exception>(() => sys.DmList.Save());
            Assert.ThrowsAny<Exception>(() => sys.MailAccount.Save());
            Assert.ThrowsAny<Exception>(() => sys.Config.Save());
        }

        [Fact]
        public void TmParts_SkipsDeviceSectionAndStopsAtDollarSection()
        {
            // The device section at the head of Body yields no part. The logger section gives
            // T123, and the error section gives a part with no serial. Parsing stops at "$INFO$",
            // so there are exactly two parts.
            TmPart[] parts = TmParts.Create(Body);
            Assert.Equal(new[] { "T123", null }, parts.Select(x => x.SerialNum));
            Assert.True(parts[1].IsError);

            // One bad section spoils the whole mail.
            Assert.Null(TmParts.Create(Body.Replace("ERR=020305", "ERR=0x0305")));
        }
    }
}
