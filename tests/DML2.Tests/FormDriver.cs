using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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

        /// <summary>
        /// Clicks the button, expecting it to open a message box; closes that box and returns its text.
        /// </summary>
        public static string ClickExpectingMessage(Form form, string name)
        {
            string text = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null)
                {
                    return;
                }
                timer.Stop();
                // Mono's message box draws its text itself: read it from the box's string fields.
                text = string.Join("\n", box.GetType()
                    .GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string))
                    .Select(f => (string)f.GetValue(box)));
                box.Close();
            };
            timer.Start();
            Click(form, name);
            timer.Dispose();
            Assert.NotNull(text);
            return text;
        }
    }
}
