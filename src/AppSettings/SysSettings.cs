/*
 * Stores and retrieves the data directory path in Config.ini, a text file in a folder under the
 * user's ApplicationData path named from the CompanyName and ProductName resources. LoadDataDir
 * returns an empty string whenever the stored path cannot be used, and SaveDataDir ignores every
 * failure.
 */
using DML2.Properties;
using System;
using System.IO;
using System.Text;

namespace DML2.AppSettings {
	// ==============================================================================
	// システム設定
	// ==============================================================================
	public class SysSettings {
		//--------------------------------------------------------------------------
		// データ格納先の取得
		//--------------------------------------------------------------------------
		public string LoadDataDir() {
			// 設定ファイル名取得
			string filename = GetFileName();

			// ファイル存在確認
			if (!File.Exists(filename)) {
				// An empty string means "no usable setting", both here and in the failure cases
				// below.
				return "";
			}

			// ファイル読み込み
			string text = "";
			try {
				text = File.ReadAllText(filename, new UTF8Encoding(false));
			} catch {
				return "";
			}

			// 改行までを取得
			string line = new StringReader(text).ReadLine();
			if (line == null) {
				line = "";
			}

			// ディレクトリ存在確認
			if (!Directory.Exists(line)) {
				return "";
			}

			return line;
		}

		//--------------------------------------------------------------------------
		// データ格納先の保存
		//--------------------------------------------------------------------------
		public void SaveDataDir(string dataDir) {
			// 保存フォルダ
			string settingPath = GetSettingPath();

			// 保存フォルダ存在確認
			if (!Directory.Exists(settingPath)) {
				// 保存フォルダ作成
				try {
					Directory.CreateDirectory(settingPath);
				} catch {
					return;
				}
			}

			// 設定ファイル名取得
			string filename = GetFileName();

			// ファイル書込み
			try {
				// Replaces the whole file with the path alone; write errors are swallowed.
				File.WriteAllText(filename, dataDir);
			} catch {
			}
		}

		//--------------------------------------------------------------------------
		// 設定ファイルのフルパス名取得
		//--------------------------------------------------------------------------
		private string GetFileName() {
			return Path.Combine(GetSettingPath(), "Config.ini");
		}

		//--------------------------------------------------------------------------
		// 設定ファイル格納先フォルダのパス取得
		//--------------------------------------------------------------------------
		private string GetSettingPath() {
			string company = Resources.CompanyName;
			string product = Resources.ProductName;
			// Builds ApplicationData\company\product with literal backslash separators.
			return string.Format(@"{0}\{1}\{2}", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), company, product);
		}
	}
}
