/*
 * These tests run the private static Program.AppStart and main window handlers by reflection,
 * answering each dialog through FormDriver.Answer. Answer returns the number of matching windows
 * it handled. The stored data folder lives in SysSettings across runs, so each test that changes
 * it saves the old value first and restores it in finally. FormDriver.ShowMain builds the main
 * window over whatever folder Sys was last initialized with.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DML2.AppSettings;
using DML2.Enums;
using DML2.Forms;
using DML2.Main;
using DML2.Model;
using Xunit;

namespace DML2.Tests
{
    /// <summary>
    /// Jobs 1 and 2: the first start on a fresh folder and the main window built over it; the main
    /// window's data folder change (4), start-up shortcut (26) and about (28).
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStart_CreatesFilesAndLogs_ThenMainWindowShowsTheFolder()
        {
            string dir = FormDriver.NewDir();
            var settings = new SysSettings();
            string old = settings.LoadDataDir();
            // Clearing the stored folder makes AppStart ask for a folder.
            settings.SaveDataDir("");
            try
            {
                // The first start asks for the data folder: the user types it and clicks OK.
                var appStart = typeof(Sys).Assembly.GetType("DML2.Program")
                    .GetMethod("AppStart", BindingFlags.Static | BindingFlags.NonPublic);
                bool started = false;
                // The handler fills in the folder and clicks OK while AppStart runs.
                FormDriver.Answer("FormDataDirSelect", dlg =>
                {
                    FormDriver.SetText(dlg, "txtDataDir", dir);
                    FormDriver.Click(dlg, "btnOK");
                }, () => started = (bool)appStart.Invoke(null, null));
                Assert.True(started);

                // The chosen folder is both saved in the settings and used by Sys.
                Assert.Equal(dir, settings.LoadDataDir());
                Assert.Equal(dir, Sys.Instance.DataDir);
                Assert.True(File.Exists(Path.Combine(dir, "version.txt")));
                Assert.True(File.Exists(Path.Combine(dir, "last_update.ini")));
                // The start-up log has a start entry and an entry naming the folder.
                var texts = Sys.Instance.LogList.GetEnum().Select(l => l.Text).ToArray();
                Assert.Contains(texts, t => t.StartsWith("アプリケーション起動"));
                Assert.Contains(texts, t => t.Contains(dir));

                // A device of the data folder appears under the device root of the main window.
                Sys.Instance.DmList.Add(new DmItem("123456"));
                Sys.Instance.DmList.Save();
                Sys.Instance.Init(dir);
                using (var main = FormDriver.ShowMain())
                {
                    var tree = FormDriver.Get<TreeViewMain>(main, "cTViewMain");
                    // The four root nodes are in a fixed order, and the two mail roots show a
                    // count of 0.
                    Assert.Equal(new[] { "メール端末", "未所属ロガー", "認識失敗メール (0)", "その他メール (0)" },
                        tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                    Assert.Single(tree.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text.Contains("123456"));
                    main.Close();
                }
                // Closing the main window writes an end entry as the last log.
                Assert.StartsWith("アプリケーション終了", Sys.Instance.LogList.GetEnum().Last().Text);
            }
            finally
            {
                settings.SaveDataDir(old);
            }
        }

        [Fact]
        public void ChangeDir_ForgetsTheFolderAndClosesTheMainWindow()
        {
            var settings = new SysSettings();
            string old = settings.LoadDataDir();
            string dir = FormDriver.NewDir();
            settings.SaveDataDir(dir);
            Sys.Instance.Init(dir);
            try
            {
                var main = FormDriver.ShowMain();
                // OK in the change dialog is answered once.
                Assert.Equal(1, FormDriver.Answer("FormDataDirChange", dlg => FormDriver.Click(dlg, "btnOK"),
                    () => FormDriver.Raise(main, "cMenuFileChangeDir_Click")));

                // The stored folder becomes an empty string, so the next start asks again, and the
                // main window is closed and disposed.
                Assert.Equal("", new SysSettings().LoadDataDir());
                Assert.True(main.IsDisposed);
            }
            finally
            {
                settings.SaveDataDir(old);
            }
        }

        [Fact]
        public void StartUp_WritesAShortcutNamingTheProgramAndItsFolder()
        {
            Sys.Instance.Init(FormDriver.NewDir());
            // Mono's Startup folder is empty: the shortcut lands in the working folder.
            var link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "DataMailer2.lnk");
            // Removing any earlier shortcut ensures the file read below comes from this run.
            File.Delete(link);
            using (var main = FormDriver.ShowMain())
            {
                // The question, then the completion notice.
                Assert.Equal(2, FormDriver.Answer("MessageBoxForm", FormDriver.Yes, () => FormDriver.Raise(main, "cMenuToolStartUp_Click")));
                main.Close();
            }

            // The shortcut is read as text and must hold the program path and its folder.
            var text = File.ReadAllText(link);
            Assert.Contains(Application.ExecutablePath, text);
            Assert.Contains(Application.StartupPath, text);
        }

        [Fact]
        public void About_ShowsTheProductNameAndVersion()
        {
            Sys.Instance.Init(FormDriver.NewDir());
            string[] texts = null;
            using (var main = FormDriver.ShowMain())
            {
                FormDriver.Answer("FormAbout", dlg =>
                {
                    // The label texts are captured before OK closes the about dialog.
                    texts = new[] { FormDriver.Get<Label>(dlg, "lblProduct").Text, FormDriver.Get<Label>(dlg, "lblVersion").Text };
                    FormDriver.Click(dlg, "btnOK");
                }, () => FormDriver.Raise(main, "cMenuHelpAbout_Click"));
                main.Close();
            }

            // The version label is "バージョン " followed by Sys.VersionText.
            Assert.Equal(new[] { "DataMailer2", "バージョン " + Sys.Instance.VersionText }, texts);
        }
    }
}
