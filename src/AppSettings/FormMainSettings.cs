/*
 * Keeps the main window's position, size and two splitter positions, plus the column widths of two
 * list views, and stores them as XML in _FormMainSettings.xml under the data directory given to
 * the constructor. Load copies values from the file into these objects, and Save writes all of
 * them back. Each list view section moves widths between the form and these objects through Import
 * and Export. Every failure path in Load keeps the defaults or earlier values, and Save discards
 * write errors, so neither method reports a problem to its caller.
 */
using DML2.IO;
using DML2.Main;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace DML2.AppSettings {
	// ==============================================================================
	// FormMain設定
	// ==============================================================================
	public class FormMainSettings {
		//--------------------------------------------------------------------------
		// 型定義
		//--------------------------------------------------------------------------
		public class WindowSettings {
			public int Left;
			public int Top;
			public int Width;
			public int Height;
			public int SplitterVPos;
			public int SplitterHPos;

			/// <summary>
			/// Defaults used when the file or a WindowSettings element is absent; Load overwrites
			/// them one value at a time.
			/// </summary>
			public WindowSettings() {
				Left = 100;
				Top = 100;
				Width = 900;
				Height = 600;
				SplitterVPos = 230;
				SplitterHPos = 200;
			}
		}

		public class LViewDmSettings : LViewSettings {
			/// <summary>
			/// The base Import and Export are protected, so these typed wrappers are the only
			/// public entry points, and each settings object accepts only its own kind of list
			/// view.
			/// </summary>
			public void Import(ListViewDm lv) { base.Import(lv); }
			public void Export(ListViewDm lv) { base.Export(lv); }
		}

		public class LViewMailSettings : LViewSettings {
			public void Import(ListViewMail lv) { base.Import(lv); }
			public void Export(ListViewMail lv) { base.Export(lv); }
		}

		public abstract class LViewSettings {
			/// <summary>
			/// Starts empty, so calling Export before any Import or Load changes no column.
			/// </summary>
			public int[] ColWidth = new int[0];

			protected void Import(ListView lv) {
				// Resizes the array to the current column count and discards any widths loaded
				// earlier.
				ColWidth = new int[lv.Columns.Count];
				for (int i = 0; i < lv.Columns.Count && i < ColWidth.Length; i++) {
					ColWidth[i] = lv.Columns[i].Width;
				}
			}
			protected void Export(ListView lv) {
				// Copies only as many widths as both sides have: with 5 columns and 3 saved
				// widths, the first 3 columns are set and the last 2 keep their current width.
				for (int i = 0; i < lv.Columns.Count && i < ColWidth.Length; i++) {
					lv.Columns[i].Width = ColWidth[i];
				}
			}
		}

		//--------------------------------------------------------------------------
		// インスタンス変数
		//--------------------------------------------------------------------------
		public string FileName { get; }
		public WindowSettings Window { get; }
		public LViewDmSettings LViewDm { get; }
		public LViewMailSettings LViewMail { get; }

		public FormMainSettings(string dataDir) {
			Window = new WindowSettings();
			LViewDm = new LViewDmSettings();
			LViewMail = new LViewMailSettings();
			FileName = Path.Combine(dataDir, "_FormMainSettings.xml");
		}

		//--------------------------------------------------------------------------
		// 読込
		//--------------------------------------------------------------------------
		public void Load() {
			var doc = new XmlDocument();
			var util = new XmlReadUtil();

			// ファイル存在確認
			if (!File.Exists(FileName)) {
				return;
			}

			// XMLファイル読み込み
			StreamReader sr = null;
			try {
				// Reads as UTF-8 without a byte order mark, the same encoding Save writes.
				sr = new StreamReader(FileName, new UTF8Encoding(false));
				doc.Load(sr);
			} catch {
				// A file that cannot be opened or is not well-formed XML is ignored, and the
				// defaults stay in place.
				return;
			} finally {
				if (sr != null) {
					sr.Close();
				}
			}

			// 親ノード取得
			var parent = doc.SelectSingleNode("FormMainSettings");
			if (parent == null) {
				return;
			}

			// Windowノード取得
			XmlNode wNode = util.GetNode(parent, "WindowSettings");
			if (wNode != null) {
				LoadWindowSettings(util, wNode);
			}

			// LViewDmノード取得
			XmlNode lvDmNode = util.GetNode(parent, "LViewDmSettings");
			if (lvDmNode != null) {
				LoadLViewSettings(util, lvDmNode, LViewDm);
			}

			// LViewMailノード取得
			XmlNode lvMailNode = util.GetNode(parent, "LViewMailSettings");
			if (lvMailNode != null) {
				LoadLViewSettings(util, lvMailNode, LViewMail);
			}
		}

		private void LoadWindowSettings(XmlReadUtil util, XmlNode parent) {
			// The current value is passed as the third argument, so on first load the constructor
			// default is offered as the fallback for this element.
			Window.Left = util.GetInt(parent, "Left", Window.Left);
			Window.Top = util.GetInt(parent, "Top", Window.Top);
			Window.Width = util.GetInt(parent, "Width", Window.Width);
			Window.Height = util.GetInt(parent, "Height", Window.Height);
			Window.SplitterVPos = util.GetInt(parent, "SplitterVPos", Window.SplitterVPos);
			Window.SplitterHPos = util.GetInt(parent, "SplitterHPos", Window.SplitterHPos);
		}

		private void LoadLViewSettings(XmlReadUtil util, XmlNode parent, LViewSettings lvSettings) {
			// Widths are read from repeated ColWidth children in document order, the same order
			// Save writes them.
			XmlNodeList nodes = parent.SelectNodes("ColWidth");
			lvSettings.ColWidth = new int[nodes.Count];
			int i = 0;
			foreach (XmlNode node in nodes) {
				int v;
				if (int.TryParse(node.InnerText, out v)) {
					lvSettings.ColWidth[i] = v;
				} else {
					// A non-numeric entry becomes 80 instead of dropping a slot: children "120",
					// "x", "60" give {120, 80, 60}. With no ColWidth children the array is empty.
					lvSettings.ColWidth[i] = 80;
				}
				i++;
			}
		}

		//--------------------------------------------------------------------------
		// 設定処理
		//--------------------------------------------------------------------------
		public void Save() {
			var doc = new XmlDocument();
			var wutil = new XmlWriteUtil(doc);

			// ルート追加
			XmlElement root = wutil.AddRoot("FormMainSettings");

			// Windowノード追加
			XmlElement wNode = wutil.AddElement(root, "WindowSettings");
			WriteWindowSettings(wutil, wNode);

			// LViewDmノード追加
			XmlElement lvDmNode = wutil.AddElement(root, "LViewDmSettings");
			WriteLViewSettings(wutil, lvDmNode, LViewDm);

			// LViewMailノード追加
			XmlElement lvMaulNode = wutil.AddElement(root, "LViewMailSettings");
			WriteLViewSettings(wutil, lvMaulNode, LViewMail);

			// XMLファイル保存
			StreamWriter sw = null;
			try {
				sw = new StreamWriter(FileName, false, new UTF8Encoding(false));
				// Writes with the same BOM-less UTF-8 encoding that Load reads; the catch swallows
				// any IO error.
				doc.Save(sw);
				return;
			} catch {
				return;
			} finally {
				if (sw != null) {
					sw.Close();
				}
			}
		}

		private void WriteWindowSettings(XmlWriteUtil util, XmlElement parent) {
			util.AddValue(parent, "Left", Window.Left);
			util.AddValue(parent, "Top", Window.Top);
			util.AddValue(parent, "Width", Window.Width);
			util.AddValue(parent, "Height", Window.Height);
			util.AddValue(parent, "SplitterVPos", Window.SplitterVPos);
			util.AddValue(parent, "SplitterHPos", Window.SplitterHPos);
		}

		private void WriteLViewSettings(XmlWriteUtil util, XmlElement parent, LViewSettings lvSettings) {
			// Writes one ColWidth element per width in column order; an empty array leaves the
			// section element with no children.
			for (int i = 0; i < lvSettings.ColWidth.Length; i++) {
				util.AddValue(parent, "ColWidth", lvSettings.ColWidth[i]);
			}
		}
	}
}
