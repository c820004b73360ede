using System;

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
    }
}
