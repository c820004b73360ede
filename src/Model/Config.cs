/*
 * Holds the application settings, starting from built-in defaults and then filled from an XML file
 * in the data directory by a reader from the config IO namespace. Save hands the same object to a
 * writer. Because the defaults are assigned before Load, any value the reader leaves unset keeps
 * its default.
 */
using System.IO;
using DML2.IO.ConfigIO;

namespace DML2.Model
{
	public class Config
	{
		public int		AutoRecvInterval { get; set; }
		public int		AutoRecvBaseTime { get; set; }
		public bool		IsAutoRecv { get; set; }
		public bool		IsUseTaskTray { get; set; }
		public bool		IsMinimumBoot { get; set; }
		public bool		IsNotUseXBtn { get; set; }
		public int		BattLimit { get; set; }
		public string	LastDrive { get; set; }
		public bool		IsUseAlertMail { get; set; }
		public string	ProjectName { get; set; }
        public MailRecipient[]  AlertMailRecipients { get; set; }

        public string	FileName { get; }


		public Config(string dataDir)
		{
			// デフォルト値を設定
			this.AutoRecvInterval	 = 5;
			this.AutoRecvBaseTime	 = 3;
			this.IsAutoRecv			 = false;
			this.IsUseTaskTray		 = false;
			this.IsMinimumBoot		 = false;
			this.IsNotUseXBtn		 = true;
			this.BattLimit			 = 112;
			this.LastDrive			 = @"C:\";
			this.IsUseAlertMail		 = false;
			this.ProjectName		 = "";
			this.AlertMailRecipients = new MailRecipient[0];

			// 設定ファイル名（フルパス名）
			this.FileName = Path.Combine(dataDir, "_AppConfig.xml");

			// 設定ファイルから値情報を読みます
			this.Load();
		}

		public void Load()
		{
			var	reader = new FileReader(this);

			reader.Read();
		}

		public void Save()
		{
			var writer = new FileWriter(this);

			writer.Write();
		}

	}
}
