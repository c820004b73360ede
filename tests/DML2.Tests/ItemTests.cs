/*
 * Each test opens Sys.Instance on a new, empty data folder, changes its device and logger lists
 * the way FormMain's handlers do (through the real property or sort dialogs where there is one),
 * saves them and then calls Init on the same folder again. The assertions run only after that
 * reload, so they check what reached the files rather than what is still in memory. Sys.Instance
 * is one object for the whole process, so every test must start with NewSys.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DML2.Enums;
using DML2.Forms;
using DML2.Model;
using Xunit;

namespace DML2.Tests
{
    /// <summary>
    /// Mail devices and loggers: rename, delete, reorder and disconnect, joined as FormMain's
    /// handlers join them and checked after the lists are saved and read again.
    /// </summary>
    public class ItemTests
    {
        /// <summary>Sys opened on a new, empty data folder.</summary>
        private static Sys NewSys()
        {
            // A Guid-named folder per test keeps each test from reading another test's saved
            // lists.
            Sys.Instance.Init(FormDriver.NewDir());
            return Sys.Instance;
        }

        /// <summary>Fills the property dialog's name box (checking it opened with the old name) and clicks OK.</summary>
        private static void Rename(Form dlg, string oldName, string newName)
        {
            // The dialog is shown without blocking so the test can drive it; Show raises its Load
            // before the name box is checked.
            dlg.Show();
            Assert.Equal(oldName, FormDriver.Get<TextBox>(dlg, "txtName").Text);
            FormDriver.SetText(dlg, "txtName", newName);
            FormDriver.Click(dlg, "btnOK");
            // OK means the dialog accepted the name. A rejected name would leave the dialog open
            // with another result.
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
        }

        [Fact]
        public void RenamedDeviceAndLoggerKeepTheirNamesAfterReload()
        {
            var sys = NewSys();
            var dmItem = new DmItem("1001") { Name = "旧端末", MailAddress = "dm@example.com", Interval = 30 };
            var tmItem = new TmItem("2001", TmBlock.A) { Name = "旧ロガー" };
            sys.DmList.Add(dmItem);
            sys.TmList.Add(tmItem);

            // cMenuItemProperty_Click
            using (var dlg = new FormDmItemProperty(dmItem))
            {
                Rename(dlg, "旧端末", "新端末");
                // As the handler does, the name is taken from the dialog's ItemName. Without the
                // Save below, the reload would read the old name.
                dmItem.Name = dlg.ItemName;
                dmItem.OnNotifyUpdated();
                sys.DmList.Save();
            }
            using (var dlg = new FormTmItemProperty(tmItem))
            {
                Rename(dlg, "旧ロガー", "新ロガー");
                tmItem.Name = dlg.ItemName;
                tmItem.OnNotifyUpdated();
                sys.TmList.Save();
            }

            // Init on the same folder drops the in-memory lists and reads the saved files back.
            sys.Init(sys.DataDir);
            Assert.Equal("新端末", sys.DmList.GetItem("DM1001").Name);
            Assert.Equal("新ロガー", sys.TmList.GetItem("2001", TmBlock.A).Name);
        }

        [Fact]
        public void DeletedDeviceLeavesItsLoggersUnassignedAndDeletedLoggerIsGone()
        {
            var sys = NewSys();
            // Listed first, and its id DM10011 holds DM1001: it is not the one deleted.
            sys.DmList.Add(new DmItem("10011"));
            sys.DmList.Add(new DmItem("1001"));
            var tm1 = new TmItem("2001", TmBlock.None);
            var tm2 = new TmItem("2002", TmBlock.None);
            sys.TmList.Add(tm1);
            sys.TmList.Add(tm2);
            // Both loggers are connected to DM1001, at positions 1 and 2.
            sys.TmList.UpdateConnectInfo(tm1, "DM1001", 1);
            sys.TmList.UpdateConnectInfo(tm2, "DM1001", 2);

            // DmItemDelete
            foreach (var item in sys.TmList.GetDmConnectItems("DM1001"))
            {
                sys.TmList.UpdateConnectInfo(item, "", 0);
            }
            // The loggers are saved unassigned before the device is removed.
            sys.TmList.Save();
            sys.DmList.Remove("DM1001");
            sys.DmList.Save();
            // TmItemDelete
            sys.TmList.Remove(tm2.TmID);
            sys.TmList.Save();

            sys.Init(sys.DataDir);
            // DM10011's folder must survive the removal of DM1001, even though its name begins
            // with the same text.
            Assert.Equal(new[] { "10011" }, sys.DmList.GetEnum().Select(x => x.SerialNum));
            Assert.True(Directory.Exists(Path.Combine(sys.DataDir, "DM10011")));
            // An empty device id lists the unassigned loggers. 2002 was removed, so only 2001 is
            // left.
            Assert.Equal(new[] { "2001" }, sys.TmList.GetDmConnectItems("").Select(x => x.SerialNum));
            Assert.False(Directory.Exists(Path.Combine(sys.DataDir, "DM1001")));
            Assert.False(Directory.Exists(Path.Combine(sys.DataDir, "TM2002")));
        }

        [Fact]
        public void DeviceOrderFromTheSortDialogSurvivesReload()
        {
            var sys = NewSys();
            sys.DmList.Add(new DmItem("1001") { Name = "c" });
            sys.DmList.Add(new DmItem("1002") { Name = "a" });
            sys.DmList.Add(new DmItem("1003") { Name = "b" });

            // cMenuItemSort_Click
            using (var images = new ImageList())
            using (var dlg = new FormDmItemSort(images))
            {
                dlg.Show();
                // Sorting by name orders the items a (1002), b (1003), c (1001). Moving index 2 up
                // gives 1002, 1001, 1003.
                FormDriver.Click(dlg, "btnOrderByName");
                // a, b, c; then c moved up by hand stays there: a, c, b.
                FormDriver.Get<ListView>(dlg, "cLView").Items[2].Selected = true;
                FormDriver.Click(dlg, "btnUp");
                FormDriver.Click(dlg, "btnOK");
                foreach (var item in dlg.OrderedArray)
                {
                    // Moving each item to the end in the dialog's order rebuilds the whole list in
                    // that order.
                    sys.DmList.MoveToLast(item.DmID);
                }
                sys.DmList.Save();
            }

            sys.Init(sys.DataDir);
            Assert.Equal(new[] { "1002", "1001", "1003" }, sys.DmList.GetEnum().Select(x => x.SerialNum));
        }

        [Fact]
        public void DisconnectedLoggerIsUnassignedWithItsAlertFlagsClearedAfterReload()
        {
            var sys = NewSys();
            sys.DmList.Add(new DmItem("1001"));
            var tmItem = new TmItem("2001", TmBlock.B);
            sys.TmList.Add(tmItem);
            sys.TmList.UpdateConnectInfo(tmItem, "DM1001", 3);
            // Both flags are set and saved while the logger is connected, so the reload shows that
            // the disconnect cleared them on disk.
            tmItem.SetBattLowFlag(true);
            tmItem.SetRs485ErrFlag(true);
            sys.TmList.Save();

            // cMenuItemDiscon_Click
            sys.TmList.UpdateConnectInfo(tmItem, "", 0);
            sys.TmList.Save();

            sys.Init(sys.DataDir);
            var back = sys.TmList.GetItem("2001", TmBlock.B);
            Assert.Equal("", back.ConnectDmID);
            Assert.False(back.BattLowFlag);
            Assert.False(back.Rs485ErrFlag);
            Assert.Empty(sys.TmList.GetDmConnectItems("DM1001"));
        }
    }
}
