using System;
using System.IO;
using System.Linq;
using DML2.Enums;
using MimeKit;

namespace DML2.Tests
{
    /// <summary>
    /// The local mail servers that mailserver/start runs on 127.0.0.1 (dovecot POP3, aiosmtpd SMTP),
    /// both on one Maildir.
    /// </summary>
    public static class MailServer
    {
        public const string Host = "127.0.0.1";
        public const int PopPort = 11110;
        public const int SmtpPort = 10025;
        public const string User = "dml2";
        public const string Password = "dml2";

        public static string Maildir =>
            Environment.GetEnvironmentVariable("DML2_MAILDIR") ?? "/tmp/dml2-mail/Maildir";

        /// <summary>
        /// Inits Sys.Instance on a new data folder, points its mail account at these servers
        /// and empties the mailbox. Returns the data folder.
        /// </summary>
        public static string InitSys()
        {
            var dir = FormDriver.NewDir();
            Sys.Instance.Init(dir);

            var account = Sys.Instance.MailAccount;
            account.Pop.ServerName = Host;
            account.Pop.Port = PopPort;
            account.Pop.Ssl = SslType.None;
            account.Pop.User = User;
            account.Pop.Pass = Password;
            account.Smtp.ServerName = Host;
            account.Smtp.Port = SmtpPort;
            account.Smtp.Ssl = SslType.None;
            account.Smtp.IsUseAuth = false;
            account.Smtp.FromAddress = "dml2@localhost";

            Clear();
            return dir;
        }

        /// <summary>Empties the mailbox.</summary>
        public static void Clear()
        {
            foreach (var file in Files()) { File.Delete(file); }
        }

        /// <summary>Puts a mail into the mailbox (new/) as a device's mail would arrive.</summary>
        public static void Drop(string from, string subject, string body)
        {
            var name = $"{DateTime.Now.Ticks}.{Guid.NewGuid():N}.dml2";
            File.WriteAllText(Path.Combine(Maildir, "tmp", name),
                $"From: {from}\nTo: dml2@localhost\nSubject: {subject}\nDate: {DateTime.UtcNow:R}\n\n{body.Replace("\r\n", "\n")}");
            File.Move(Path.Combine(Maildir, "tmp", name), Path.Combine(Maildir, "new", name));
        }

        /// <summary>The mails in the mailbox.</summary>
        public static MimeMessage[] Mails()
        {
            return Files().Select(f => MimeMessage.Load(f)).ToArray();
        }

        private static string[] Files()
        {
            return new[] { "cur", "new" }.SelectMany(d => Directory.GetFiles(Path.Combine(Maildir, d))).ToArray();
        }
    }
}
