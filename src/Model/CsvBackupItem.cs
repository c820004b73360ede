/*
 * Pairs the first-day timestamp of a month with its backup buffer; for May 2023 the file is
 * 2023-05-Backup.csv in the data directory.
 */
using System;

namespace DML2.Model
{
    public class CsvBackupItem
    {
		public CsvBuf	CsvBuf { get; }
		public DateTime	Timestamp { get; }

		public CsvBackupItem(DateTime timestamp, string dataDir)
		{
			string	filename = timestamp.ToString("yyyy-MM") + "-Backup.csv";

            this.CsvBuf		= new CsvBuf(CsvValueNama.Creater, dataDir, filename);
			this.Timestamp	= timestamp;

		}
	}
}
