/*
 * These tests cover the data folder dialog's checks, the log window and the busy dialog driven by
 * ViewManager. The log test adds an entry from a worker thread and pumps messages with
 * Application.DoEvents for up to five seconds until the list catches up. The busy test reads
 * ViewManager's private loadingDlg field by reflection, clicks its cancel button, and then runs a
 * task that throws. It expects the error to surface on the task and Busy to be reset.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DML2.Enums;
using DML2.Forms;
using DML2.Main;
using DML2.Model;
using Xunit;

namespace DML2.Tests
{
    /// <summary>
    /// Jobs 1-3: the start dialogs, the log window and the busy dialog's cancel.
    /// </summary>
    public class StartDialogTests
    {
        [Fact]
        public void DataDirSelect_RefusesAnEmptyOrMissingFolder()
        {
            using (var dlg = new FormDataDirSelect())
            {
                dlg.Show();
                // An empty folder and a folder that does not exist are each refused with a
                // message.
                FormDriver.SetText(dlg, "txtDataDir", "");
                Assert.Contains("指定してください", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                FormDriver.SetText(dlg, "txtDataDir", Path.Combine(FormDriver.NewDir(), "none"));
                Assert.Contains("存在しません", FormDriver.ClickExpectingMessage(dlg, "btnOK"));
                // DialogResult stays None, so the dialog remains open.
                Assert.Equal(DialogResult.None, dlg.DialogResult);
            }
        }

        [Fact]
        public void FormLog_ListsLogsAndFollowsAddFromWorkerThread()
        {
            var logs = new LogList(FormDriver.NewDir());
            logs.Add(LogType.Info, LogLevel.Info, "起動", "");
            // Clearing the new flag makes the first entry show in a normal font.
            logs.ClearNewFlag();
            using (var dlg = new FormLog(new ImageList()))
            {
                // The log list is attached before Show, so the window opens already listing the
                // existing entry.
                dlg.Attach(logs);
                dlg.Show();
                var view = FormDriver.Get<ListView>(dlg, "cLView");
                Assert.Single(view.Items);

                // The entry is added off the UI thread, and the window picks it up on its own
                // thread. The loop below pumps messages until the row appears or five seconds
                // pass.
                var worker = new Thread(() => logs.Add(LogType.PopErr, LogLevel.Error, "受信失敗", "詳細"));
                worker.Start();
                worker.Join();
                var until = DateTime.Now.AddSeconds(5);
                while (view.Items.Count < 2 && DateTime.Now < until)
                {
                    Application.DoEvents();
                }
                Assert.Equal(2, view.Items.Count);
                ListViewItem li = view.Items[1];
                Assert.Equal(new[] { LogType.PopErr.GetText(), "受信失敗" }, new[] { li.SubItems[1].Text, li.SubItems[2].Text });
                // The error entry shows image "LOG02" and a bold font while it is new. The older
                // entry is not bold.
                Assert.Equal("LOG02", li.ImageKey);
                Assert.True(li.Font.Bold);
                Assert.False(view.Items[0].Font.Bold);

                // Selecting a row shows that entry's detail text.
                li.Selected = true;
                Assert.Equal("詳細", FormDriver.Get<TextBox>(dlg, "txtDetail").Text);

                // Clearing the flag after display also drops the bold from the row already shown.
                logs.ClearNewFlag();
                Assert.False(li.Font.Bold);

                // Closing only hides it, so FormMain can show the same window again.
                dlg.Close();
                Assert.False(dlg.IsDisposed || dlg.Visible);
                dlg.Show();
                Assert.True(dlg.Visible);
            }
        }

        [Fact]
        public void FormLoading_CancelButtonCancelsViewManagerToken()
        {
            using (var owner = new Form())
            {
                owner.Show();
                var vm = new ViewManager(owner);
                // Setting Busy shows the loading dialog, and IsUseCancel enables its cancel
                // button.
                vm.Busy = true;
                vm.IsUseCancel = true;
                var loading = (FormLoading)typeof(ViewManager)
                    .GetField("loadingDlg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm);
                FormDriver.Click(loading, "btnCancel");
                // The cancel click signals ViewManager's token.
                Assert.True(vm.CancellationToken.IsCancellationRequested);
                vm.Busy = false;

                // A run that throws hands its error on and still ends busy, so the dialog goes.
                var run = vm.RunAsync(() => throw new IOException("disk full"));
                var until = DateTime.Now.AddSeconds(5);
                // The UI thread has to keep pumping messages here, or the run cannot complete.
                while (!run.IsCompleted && DateTime.Now < until)
                {
                    Application.DoEvents();
                }
                // The task holds its failure as an AggregateException, and the thrown IOException
                // is its inner exception.
                Assert.IsType<IOException>(run.Exception.InnerException);
                Assert.False(vm.Busy);
                Assert.False(loading.Visible);
                loading.Dispose();
            }
        }
    }
}
