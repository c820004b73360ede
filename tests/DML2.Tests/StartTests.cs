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
    /// Jobs 1 and 2: the first start on a fresh folder and the main window built over it.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStart_CreatesFilesAndLogs_ThenMainWindowShowsTheFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var settings = new SysSettings();
            string old = settings.LoadDataDir();
            settings.SaveDataDir("");
            try
            {
                // The first start asks for the data folder: the user types it and clicks OK.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    var dlg = Application.OpenForms.OfType<FormDataDirSelect>().FirstOrDefault();
                    if (dlg == null || !dlg.Visible)
                    {
                        return;
                    }
                    timer.Stop();
                    FormDriver.SetText(dlg, "txtDataDir", dir);
                    FormDriver.Click(dlg, "btnOK");
                };
                timer.Start();
                var appStart = typeof(Sys).Assembly.GetType("DML2.Program")
                    .GetMethod("AppStart", BindingFlags.Static | BindingFlags.NonPublic);
                Assert.True((bool)appStart.Invoke(null, null));
                timer.Dispose();

                Assert.Equal(dir, settings.LoadDataDir());
                Assert.Equal(dir, Sys.Instance.DataDir);
                Assert.True(File.Exists(Path.Combine(dir, "version.txt")));
                Assert.True(File.Exists(Path.Combine(dir, "last_update.ini")));
                var texts = Sys.Instance.LogList.GetEnum().Select(l => l.Text).ToArray();
                Assert.Contains(texts, t => t.StartsWith("アプリケーション起動"));
                Assert.Contains(texts, t => t.Contains(dir));

                // A device of the data folder appears under the device root of the main window.
                Sys.Instance.DmList.Add(new DmItem("123456"));
                Sys.Instance.DmList.Save();
                Sys.Instance.Init(dir);
                using (var main = new FormMain())
                {
                    main.Show();
                    var tree = FormDriver.Get<TreeViewMain>(main, "cTViewMain");
                    Assert.Equal(new[] { "メール端末", "未所属ロガー", "認識失敗メール (0)", "その他メール (0)" },
                        tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                    Assert.Single(tree.Nodes[0].Nodes.Cast<TreeNode>(), n => n.Text.Contains("123456"));
                    main.Close();
                }
                Assert.StartsWith("アプリケーション終了", Sys.Instance.LogList.GetEnum().Last().Text);
            }
            finally
            {
                settings.SaveDataDir(old);
            }
        }
    }
}
