/*
 * Gives each application enum a display text through a GetText extension. Most of the enums also
 * get integer and string parsing and a definedness check, all routed through EnumUtil. The
 * Dictionary subclasses map every value of an enum to its text. A value not covered by a switch
 * gets a fallback text: an empty string for three enums and a single space for TmBlock and
 * LogType.
 */
using System;
using System.Collections.Generic;

namespace DML2.Enums {
	// ==============================================================================
	// 宛先タイプ
	// ==============================================================================
	public static class AddressTypeExt {
		public static string GetText(this AddressType value) {
			switch (value) {
				case AddressType.To: return "TO";
				case AddressType.Cc: return "CC";
				case AddressType.Bcc: return "BCC";
			}
			return "";
		}

		/// <summary>
		/// Passes the integer straight to EnumUtil, so an integer without a named member still
		/// comes back as that enum value.
		/// </summary>
		public static AddressType GetEnum(int value) { return EnumUtil.GetEnum<AddressType>(value); }

		public static AddressType GetEnum(string value) { return EnumUtil.GetEnum<AddressType>(value); }

		public static bool IsDefined(object value) { return EnumUtil.IsDefined<AddressType>(value); }
	}

	public class AddressTypeDictionary : Dictionary<AddressType, string> {
		public AddressTypeDictionary() {
			// Enum.GetValues returns the values sorted by their numeric value, so entries are
			// added in that order.
			foreach (AddressType v in Enum.GetValues(typeof(AddressType))) {
				Add(v, v.GetText());
			}
		}
	}

	// ==============================================================================
	// EnumUtil
	// ==============================================================================
	public static class EnumUtil {
		public static T GetEnum<T>(int value) { return (T)Enum.ToObject(typeof(T), value); }

		/// <summary>
		/// A numeric string is tried before name parsing: "2" converts to the value 2 whether or
		/// not a member has that value. "cc" is parsed by name, ignoring case, and gives the member
		/// named Cc. A string that is neither makes Enum.Parse throw ArgumentException, and null
		/// makes it throw ArgumentNullException.
		/// </summary>
		public static T GetEnum<T>(string value) {
			int typeValue = 0;
			if (int.TryParse(value, out typeValue)) {
				return (T)Enum.ToObject(typeof(T), typeValue);
			}
			return (T)Enum.Parse(typeof(T), value, true);
		}

		public static bool IsDefined<T>(Object value) {
			// A null value throws NullReferenceException at GetType. Numeric strings become an
			// int, so "1" is checked as the number 1. Other strings are checked as member names,
			// which Enum.IsDefined matches case-sensitively, unlike GetEnum.
			if (value.GetType() == typeof(string)) {
				int typeValue = 0;
				if (int.TryParse((string)value, out typeValue)) {
					value = typeValue;
				}
			}
			return Enum.IsDefined(typeof(T), value);
		}
	}

	// ==============================================================================
	// SSL/TLSタイプ
	// ==============================================================================
	public static class SslTypeExt {
		public static string GetText(this SslType value) {
			switch (value) {
				case SslType.None: return "なし";
				case SslType.StartTls: return "StartTLS";
				case SslType.SslTls: return "SSL/TLS";
			}
			return "";
		}

		public static SslType GetEnum(int value) { return EnumUtil.GetEnum<SslType>(value); }

		public static SslType GetEnum(string value) { return EnumUtil.GetEnum<SslType>(value); }

		public static bool IsDefined(object value) { return EnumUtil.IsDefined<SslType>(value); }
	}

	public class SslTypeDictionary : Dictionary<SslType, string> {
		public SslTypeDictionary() {
			foreach (SslType v in Enum.GetValues(typeof(SslType))) {
				Add(v, v.GetText());
			}
		}
	}

	// ==============================================================================
	// タイマー開始種別
	// ==============================================================================
	public static class TmStartModeExt {
		public static string GetText(this TmStartMode value) {
			switch (value) {
				case TmStartMode.Sokuji: return "即時";
				case TmStartMode.Teiji:  return "定時";
				case TmStartMode.Sitei:  return "指定";
				case TmStartMode.Tuzuki: return "続き";
			}
			return "";
		}

		public static TmStartMode GetEnum(int value) { return EnumUtil.GetEnum<TmStartMode>(value); }

		public static TmStartMode GetEnum(string value) { return EnumUtil.GetEnum<TmStartMode>(value); }

		public static bool IsDefined(object value) { return EnumUtil.IsDefined<TmStartMode>(value); }
	}

	public class TmStartModeDictionary : Dictionary<TmStartMode, string> {
		public TmStartModeDictionary() {
			foreach (TmStartMode v in Enum.GetValues(typeof(TmStartMode))) {
				Add(v, v.GetText());
			}
		}
	}

	// ==============================================================================
	// タイマーブロック
	// ==============================================================================
	public static class TmBlockExt {
		public static string GetText(this TmBlock value) {
			switch (value) {
				case TmBlock.A: return "A";
				case TmBlock.B: return "B";
			}
			// An unknown block shows as a single space, not as an empty string.
			return " ";
		}

		public static TmBlock GetEnum(int value) { return EnumUtil.GetEnum<TmBlock>(value); }

		public static TmBlock GetEnum(string value) { return EnumUtil.GetEnum<TmBlock>(value); }

		public static bool IsDefined(object value) { return EnumUtil.IsDefined<TmBlock>(value); }
	}

	// ==============================================================================
	// ログ種別
	// ==============================================================================
	public static class LogTypeExt {
		/// <summary>
		/// LogType has only this text mapping; there are no parsing helpers or dictionary for it.
		/// </summary>
		public static string GetText(this LogType value) {
			switch (value) {
				case LogType.Info:    return "INFO";
				case LogType.SmtpErr: return "メール送信エラー";
				case LogType.PopErr:  return "メール受信エラー";
				case LogType.MailErr: return "メール解析エラー";
				case LogType.Rs485Err:return "RS485通信エラー";
				case LogType.BattLow: return "電源電圧低下エラー";
			}
			return " ";
		}
	}
}
