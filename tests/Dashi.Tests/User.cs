using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Dashi.Tests
{
    /// <summary>
    /// Answers the modal forms that a page opens, as a user would: closes each message box and
    /// records its text, and hands any other modal form (the file dialog) to Choose.
    /// </summary>
    sealed class User : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        public readonly HashSet<string> FormsSeen = new HashSet<string>();
        public Action<Form> Choose = form => form.Close();
        private readonly Timer timer = new Timer { Interval = 100 };

        public User()
        {
            timer.Tick += (s, e) =>
            {
                List<Form> forms = Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList();
                forms.ForEach(form => FormsSeen.Add(form.GetType().Name));
                Form box = forms.FirstOrDefault(form => Field(form.GetType(), form, "msgbox_text") != null);
                if (box != null)
                {
                    Messages.Add((string)Field(box.GetType(), box, "msgbox_text"));
                    box.Close();
                }
                else
                {
                    forms.Where(form => form.Modal).ToList().ForEach(Choose);
                }
            };
            timer.Start();
        }

        /// <summary>Chooses path in the open file dialog.</summary>
        public static void ChooseFile(Form form, string path)
        {
            object dialog = Field(form.GetType(), form, "owner");
            ((ComboBox)Field(typeof(FileDialog), dialog, "fileNameComboBox")).Text = path;
            ((Button)Field(typeof(FileDialog), dialog, "openSaveButton")).PerformClick();
        }

        private static object Field(Type type, object target, string name)
        {
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? null : field.GetValue(target);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
