/*
 * Each test makes its own folder with FormDriver.NewDir. Tests that need the logger list
 * re-initialise Sys.Instance on that folder, so they share the singleton but not files. Reading
 * back goes through Init on the same DataDir or a new CsvBufNama on the same folder, so assertions
 * check what Save wrote to disk. Rows, OpenBuf and Text give fixed input and a plain text form to
 * compare.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DML2.Enums;
using DML2.Forms;
using DML2.IO.CsvBufIO;
using DML2.Model;
using Xunit;

namespace DML2.Tests
{
    /// <summary>
    /// A logger's data: SD card and CSV import, export, row delete, joined as FormMain's handlers
    /// join them, and the value, backup and channel rules they rest on.
    /// </summary>
    public class DataTests
    {
        /// <summary>Rows an hour apart from 2024/01/01 00:00; row r, channel c holds r * 10 + c.</summary>
        private static CsvLine[] Rows(int rows, int cols)
        {
            // For example, Rows(2, 3) gives 00:00 with 1,2,3 and 01:00 with 11,12,13.
            return Enumerable.Range(0, rows).Select(r => new CsvLine(
                new DateTime(2024, 1, 1).AddHours(r),
                Enumerable.Range(1, cols).Select(c => (CsvValue)new CsvValueNama(r * 10 + c)).ToArray())).ToArray();
        }

        /// <summary>An open buffer holding the rows, as the grid shows it.</summary>
        private static CsvBuf OpenBuf(CsvLine[] rows)
        {
            // The buffer is opened before rows are added and is never saved, so it exists only in
            // memory for the test.
            var csvBuf = new CsvBuf(CsvValueNama.Creater, FormDriver.NewDir(), "NamaData.csv");
            csvBuf.Open();
            csvBuf.AddRange(rows);
            return csvBuf;
        }

        /// <summary>The buffer's rows as the raw values FileWriter stores.</summary>
        private static string[] Text(CsvBuf csvBuf)
        {
            // Each line is the timestamp to the minute followed by each channel's raw Value, which
            // makes buffers comparable as strings.
            return csvBuf.GetEnum().Select(l => l.Timestamp.ToString("yyyy/MM/dd HH:mm") + ","
                + string.Join(",", Enumerable.Range(0, l.Cols).Select(i => l.Values[i].Value))).ToArray();
        }

        [Fact]
        public void SdCardFileAddedToALoggerIsThereAfterReopen()
        {
            Sys.Instance.Init(FormDriver.NewDir());
            Sys.Instance.TmList.Add(new TmItem("001234", TmBlock.A));
            // The list is saved so the re-init below finds this logger again.
            Sys.Instance.TmList.Save();
            // The card: <drive>/<serial number>/ﾅﾏ/<file named with its block>.csv
            var namaDir = Path.Combine(FormDriver.NewDir(), "001234", "ﾅﾏ");
            Directory.CreateDirectory(namaDir);
            var fileName = Path.Combine(namaDir, "DATA_A.csv");
            File.WriteAllText(fileName, "\"2024/01/01 00:00\",1,2\r\n\"2024/01/01 01:00\",11,12\r\n");

            // cMenuDataSDCard_Click with the logger not shown: its buffer is in standby
            var tmItem = Sys.Instance.TmList.GetItem("001234", TmBlock.A);
            // An empty string from Read means success. The rows go into a buffer that was never
            // opened and are then saved.
            var reader = new SDReader(tmItem.CsvBufNama.ValueCreater, fileName);
            Assert.Equal("", reader.Read());
            tmItem.CsvBufNama.AddRange(reader.ReadedItems);
            tmItem.CsvBufNama.Save();

            // Init on the same DataDir reloads everything from disk. LastTimestamp is readable
            // before Open, and Open loads the rows for comparison.
            Sys.Instance.Init(Sys.Instance.DataDir);
            var csvBuf = Sys.Instance.TmList.GetItem("001234", TmBlock.A).CsvBufNama;
            Assert.Equal(new DateTime(2024, 1, 1, 1, 0, 0), csvBuf.LastTimestamp);
            csvBuf.Open();
            Assert.Equal(new[] { "2024/01/01 00:00,1,2", "2024/01/01 01:00,11,12" }, Text(csvBuf));
        }

        [Fact]
        public void ImportOfAnExportedFileGivesTheSameRowsBack()
        {
            var src = OpenBuf(Rows(3, 2));
            var fileName = Path.Combine(FormDriver.NewDir(), "export.csv");
            // Rows(3, 2) holds 1,2 / 11,12 / 21,22. MinValue to MaxValue with channels 1 to 2
            // exports every row and channel, with a header line.
            var exporter = new DataExporter { StartTime = DateTime.MinValue, LastTime = DateTime.MaxValue, StartCh = 1, LastCh = 2, IsUseHeader = true };
            Assert.Equal("", exporter.Export(fileName, src));

            Sys.Instance.Init(FormDriver.NewDir());
            Sys.Instance.TmList.Add(new TmItem("2001", TmBlock.None));
            Sys.Instance.TmList.Save();
            var csvBuf = Sys.Instance.TmList.GetItem("2001", TmBlock.None).CsvBufNama;
            csvBuf.Open();

            // cMenuDataImport_Click
            using (var dlg = new FormDataImport(csvBuf))
            {
                dlg.Show();
                FormDriver.SetText(dlg, "txtFileName", fileName);
                // The summary counts 3 rows, so the export's header line is not counted as data.
                Assert.Equal("2024/01/01 00:00 ～ 2024/01/01 02:00 / 3行 / 2CH", FormDriver.Get<TextBox>(dlg, "txtDetail").Text);
                FormDriver.Click(dlg, "btnOK");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                // The dialog only reads the file; the test appends CsvLineArray and saves, as the
                // handler does.
                csvBuf.AddRange(dlg.CsvLineArray);
                csvBuf.Save();
            }

            Sys.Instance.Init(Sys.Instance.DataDir);
            var back = Sys.Instance.TmList.GetItem("2001", TmBlock.None).CsvBufNama;
            back.Open();
            Assert.Equal(Text(src), Text(back));
        }

        [Fact]
        public void ExportWritesTheChosenTimeRangeEvenChannelsAndHeader()
        {
            // Rows(4, 4) gives row r the values r*10+1 to r*10+4. Moving the start to 01:00 drops
            // row 0, and "even" keeps CH2 and CH4, so 01:00 becomes 12,14.
            var srcCsv = OpenBuf(Rows(4, 4));
            var fileName = Path.Combine(FormDriver.NewDir(), "export.csv");

            // cMenuDataExport_Click: the dialog opens on the whole buffer, the start is moved on an hour
            using (var dlg = new FormDataExport(new TmItem("2001", TmBlock.None), srcCsv, ViewMode.Data))
            {
                dlg.Show();
                FormDriver.Get<DateTimePicker>(dlg, "dtpStart").Value = new DateTime(2024, 1, 1, 1, 0, 0);
                FormDriver.Get<RadioButton>(dlg, "rdoEven").Checked = true;
                FormDriver.Click(dlg, "btnOK");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);

                // The dialog's results are copied into the exporter field by field, as the menu
                // handler does.
                var exporter = new DataExporter();
                exporter.StartTime = dlg.StartTime;
                exporter.LastTime = dlg.LastTime;
                exporter.StartCh = dlg.StartCh;
                exporter.LastCh = dlg.LastCh;
                exporter.SelectCh = dlg.SelectCh;
                exporter.IsUseHeader = dlg.IsUseHader;
                Assert.Equal("", exporter.Export(fileName, srcCsv));
            }

            Assert.Equal(new[] { "日付時刻,CH2,CH4", "2024/01/01 01:00,12,14", "2024/01/01 02:00,22,24", "2024/01/01 03:00,32,34" },
                File.ReadAllLines(fileName));
        }

        [Fact]
        public void DeletedRowsAreGoneAfterReopen()
        {
            var dir = FormDriver.NewDir();
            var csvBuf = new CsvBufNama(dir);
            csvBuf.Open();
            // Rows(5, 1) holds 1, 11, 21, 31, 41 at 00:00 to 04:00.
            csvBuf.AddRange(Rows(5, 1));

            // cMenuDataDel_Click: the grid's selection comes in any order
            csvBuf.RemoveRange(new[] { 3, 1, 4 });
            csvBuf.Save();

            var back = new CsvBufNama(dir);
            // The reopened buffer reports 02:00 before Open, so the deleted 04:00 row is gone from
            // the saved data.
            Assert.Equal(new DateTime(2024, 1, 1, 2, 0, 0), back.LastTimestamp);
            back.Open();
            Assert.Equal(new[] { "2024/01/01 00:00,1", "2024/01/01 02:00,21" }, Text(back));
        }

        [Fact]
        public void ReadCsvDropsTheHeaderAndEachBufferMakesItsOwnOutOfRange()
        {
            // One file read for a logger's data and for a battery log (whose limit is lower); the
            // header line is dropped and a non-number is an empty cell.
            var fileName = Path.Combine(FormDriver.NewDir(), "a.csv");
            // One header line and one row. The value 500 is in range for logger data but over the
            // battery limit, and "x" becomes an empty cell.
            File.WriteAllText(fileName, "日付時刻,CH1,CH2\r\n2024/01/01 00:00,500,x\r\n");
            var nama = new FileReader(fileName, CsvValueNama.Creater);
            var batt = new FileReader(fileName, CsvValueBatt.Creater);
            nama.Read();
            batt.Read();
            Assert.Single(nama.ReadedItems);
            Assert.Equal(500, nama.ReadedItems[0].Values[0].Value);
            Assert.True(nama.ReadedItems[0].Values[1].IsEmpty);
            Assert.True(batt.ReadedItems[0].Values[0].IsOver);
        }

        [Fact]
        public void AFullLoggerBufferMovesItsWholeOldestMonthToABackupFile()
        {
            var dir = FormDriver.NewDir();
            var csvBuf = new CsvBufNama(dir);
            // Three rows in December 2023, then enough hourly rows to pass MaxRows by one
            var december = new[] { 1, 15, 31 }.Select(d => new DateTime(2023, 12, d));
            // Three December rows plus MaxRows-2 hourly rows make MaxRows+1 rows, one past the
            // limit.
            var later = Enumerable.Range(0, csvBuf.MaxRows - 2).Select(h => new DateTime(2024, 1, 1).AddHours(h));
            csvBuf.AddRange(december.Concat(later).Select(t => new CsvLine(t, new CsvValue[] { new CsvValueNama(1) })).ToArray());
            // Save moves all three December rows into a backup, not just the one row over the
            // limit, so MaxRows-2 rows remain, starting 2024/01/01 00:00.
            csvBuf.Save();

            // Reopened, the backup is found by its file name
            var back = new CsvBufNama(dir);
            // The backup is looked up by the first day of its month.
            var backup = back.BackupList.GetItem(new DateTime(2023, 12, 1)).CsvBuf;
            backup.Open();
            back.Open();
            Assert.Equal(3, backup.Count);
            Assert.Equal(csvBuf.MaxRows - 2, back.Count);
            Assert.Equal(new DateTime(2024, 1, 1), back.GetFirstLine().Timestamp);
        }

        [Fact]
        public void ImportDialogStaysOpenWithoutAFileOrWithAFileWithoutRows()
        {
            var emptyFile = Path.Combine(FormDriver.NewDir(), "empty.csv");
            // A header line alone gives a file with no data rows.
            File.WriteAllText(emptyFile, "日付時刻,CH1\r\n");

            using (var dlg = new FormDataImport(new CsvBuf(CsvValueNama.Creater, FormDriver.NewDir(), "NamaData.csv")))
            {
                dlg.Show();
                // ClickExpectingMessage returns the shown message text. The first click has no
                // file name and the second has a header-only file.
                Assert.Contains("ファイルが選択されていません", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                FormDriver.SetText(dlg, "txtFileName", emptyFile);
                Assert.Contains("データがありません", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                // Both refusals leave DialogResult at None, so the dialog stays open.
                Assert.Equal(DialogResult.None, dlg.DialogResult);
            }
        }

        [Fact]
        public void ExportDialogRefusesStartAfterLastAndChannelsThatAreNoNumberOrPastCols()
        {
            // A device's battery log: no logger
            using (var dlg = new FormDataExport(null, OpenBuf(Rows(2, 4)), ViewMode.Data))
            {
                dlg.Show();
                var dtpStart = FormDriver.Get<DateTimePicker>(dlg, "dtpStart");
                // A start one minute after the last time is refused. The start is then reset to
                // the first row so that only the channel checks fail below.
                dtpStart.Value = FormDriver.Get<DateTimePicker>(dlg, "dtpLast").Value.AddMinutes(1);
                Assert.Contains("開始日時が終了日時より後", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                dtpStart.Value = new DateTime(2024, 1, 1);

                // "1.5" is not an integer channel, and 5 is past the buffer's 4 channels.
                foreach (var (startCh, lastCh, msg) in new[] { ("1.5", "4", "数値として認識できません"), ("1", "5", "範囲を超えています") })
                {
                    FormDriver.SetText(dlg, "txtStartCh", startCh);
                    FormDriver.SetText(dlg, "txtLastCh", lastCh);
                    Assert.Contains(msg, FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                }
                Assert.Equal(DialogResult.None, dlg.DialogResult);
            }
        }
    }
}
