/*
 * Holds the SMTP and POP account settings and stores them in _MailAccount.xml under the data
 * directory. The constructor first fills every field with a default and then calls Load, so any
 * field the file does not supply keeps its default. Smtp and Pop are get-only, but their fields
 * can be set, so the settings are changed in place rather than replaced. Load and Save each create
 * a new reader or writer for this object on every call.
 */
using DML2.Enums;
using DML2.IO.MailAccountIO;
using System.IO;

namespace DML2.Model
{
    /// <summary>
    /// 送受信のアカウント情報
    /// </summary>
    public class MailAccount
    {
        /// <summary>送受信のSMTPに関するアカウント情報</summary>
        public SmtpSettings Smtp { get; }
        /// <summary>送受信のPOPに関するアカウント情報</summary>
        public PopSettings Pop { get; }
        /// <summary>アカウントファイル名</summary>
        public string FileName { get; }

        /// <summary>
        /// 送受信のアカウント情報の初期化
        /// </summary>
        public MailAccount(string dataDir)
        {
            this.Smtp = new SmtpSettings();
            this.Pop = new PopSettings();

            this.Smtp.FromAddress = "";
            this.Smtp.ServerName = "";
            // 587 is the common mail submission port and is paired with STARTTLS here.
            this.Smtp.Port = 587;
            this.Smtp.Ssl = SslType.StartTls;
            this.Smtp.IsUseAuth = true;
            // IsUsePop defaults to true alongside SMTP authentication.
            this.Smtp.IsUsePop = true;
            this.Smtp.User = "";
            this.Smtp.Pass = "";

            this.Pop.ServerName = "";
            // 110 is the standard POP3 port.
            this.Pop.Port = 110;
            this.Pop.Ssl = SslType.StartTls;
            this.Pop.User = "";
            this.Pop.Pass = "";
            this.Pop.IsRetain = false;
            this.Pop.RetentionPeriod = 3;

            // FileName is set before Load, which runs last, once all defaults are in place.
            this.FileName = Path.Combine(dataDir, "_MailAccount.xml");
            this.Load();
        }

        public void Load()
        {
            var reader = new FileReader(this);
            reader.Read();
        }

        public void Save()
        {
            var writer = new FileWriter(this);
            writer.Write();
        }

        /// <summary>
        /// 送受信のSMTPに関するアカウント情報
        /// </summary>
        public class SmtpSettings
        {
            public string FromAddress { get; set; }
            public string ServerName { get; set; }
            public int Port { get; set; }
            public SslType Ssl { get; set; }
            public bool IsUseAuth { get; set; }
            public bool IsUsePop { get; set; }
            public string User { get; set; }
            public string Pass { get; set; }
        }
        /// <summary>送受信のPOPに関するアカウント情報</summary>
        public class PopSettings
        {
            public string ServerName { get; set; }
            public int Port { get; set; }
            public SslType Ssl { get; set; }
            public string User { get; set; }
            public string Pass { get; set; }
            public bool IsRetain { get; set; }
            public int RetentionPeriod { get; set; }
        }
    }
}
