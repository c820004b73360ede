using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DML2.Main;
using Xunit;

// Sys.Instance is one object for the whole process and the mail tests share one mailbox,
// so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DML2.Tests
{
    /// <summary>
    /// Drives a dialog the way a user does: fills its controls and clicks its buttons.
    /// </summary>
    public static class FormDriver
    {
        /// <summary>A new, empty folder under the temp folder: a data folder, a card or an export target.</summary>
        public static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The dialog's control of that field name.</summary>
        public static T Get<T>(Form form, string name) where T : class
        {
            var field = form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Assert.NotNull(field);
            return (T)field.GetValue(form);
        }

        public static void SetText(Form form, string name, string text)
        {
            Get<Control>(form, name).Text = text;
        }

        public static void Click(Form form, string name)
        {
            Get<Button>(form, name).PerformClick();
        }

        /// <summary>The main window over Sys.Instance's data folder, shown as Program.Main shows it.</summary>
        public static FormMain ShowMain()
        {
            var main = new FormMain();
            main.Show();
            return main;
        }

        /// <summary>Calls the form's event handler of that name, as its menu or view raises it.</summary>
        public static void Raise(Form form, string handler)
        {
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Runs the call; each form of that type name that it opens meanwhile (a modal dialog or a
        /// message box) is handed to answer. Returns how many were answered.
        /// </summary>
        public static int Answer(string typeName, Action<Form> answer, Action call)
        {
            var answered = new HashSet<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>()
                    .FirstOrDefault(f => f.GetType().Name == typeName && f.Visible && !answered.Contains(f));
                if (form != null)
                {
                    answered.Add(form);
                    answer(form);
                }
            };
            timer.Start();
            try
            {
                call();
            }
            finally
            {
                timer.Dispose();
            }
            return answered.Count;
        }

        /// <summary>The text of Mono's message box, which draws it itself.</summary>
        public static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        }

        /// <summary>Answers Mono's message box with its first button: Yes, or OK.</summary>
        public static void Yes(Form box)
        {
            ((Button[])box.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box))[0].PerformClick();
        }

        /// <summary>
        /// Clicks the button, expecting it to open a message box; closes that box and returns its text.
        /// </summary>
        public static string ClickExpectingMessage(Form form, string name)
        {
            string text = null;
            Answer("MessageBoxForm", box => { text = MessageText(box); box.Close(); }, () => Click(form, name));
            Assert.NotNull(text);
            return text;
        }
    }
}
