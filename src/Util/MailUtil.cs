/*
 * Defines error codes for POP and SMTP operations with fixed integer values, where zero means no
 * error. Codes 0 to 5 have the same names in both enums.
 */
using DML2.Enums;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace DML2.Util {
	// ==============================================================================
	// POPエラー種別
	// ==============================================================================
	public enum PopError {
		None = 0,
		HostNotFound = 1,
		HostTimeout = 2,
		ConnectError = 3,
		AuthError = 4,
		NetworkError = 5
	}

	// ==============================================================================
	// SMTPエラー種別
	// ==============================================================================
	public enum SmtpError {
		None = 0,
		HostNotFound = 1,
		HostTimeout = 2,
		ConnectError = 3,
		AuthError = 4,
		NetworkError = 5,
		/// <summary>
		/// Only sending has this code; PopError has no matching member.
		/// </summary>
		MimeMessageError = 6
	}
}
