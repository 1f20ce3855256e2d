using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace NorlaLia.Tests
{
    /// <summary>
    /// One of the program's data files beside the tested assembly; the test may change or delete
    /// it, and Dispose puts the original back.
    /// </summary>
    public sealed class DataFile : IDisposable
    {
        private readonly byte[] original;

        public DataFile(string relativePath)
        {
            Path = System.IO.Path.GetDirectoryName(typeof(FormConfig).Assembly.Location) + "/" + relativePath;
            original = File.Exists(Path) ? File.ReadAllBytes(Path) : null;
        }

        public string Path { get; private set; }

        public void Write(string text)
        {
            File.WriteAllText(Path, text);
        }

        public void Delete()
        {
            File.Delete(Path);
        }

        public void Dispose()
        {
            if (original != null) File.WriteAllBytes(Path, original);
            else File.Delete(Path);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Shows the form so that its buttons can be clicked, and runs the test on it.
        /// </summary>
        public static void Drive(Form form, Action<Form> test)
        {
            using (form)
            {
                form.Show();
                test(form);
            }
        }

        public static void Click(Form form, string button)
        {
            Find<Button>(form, button).PerformClick();
        }
    }
}
