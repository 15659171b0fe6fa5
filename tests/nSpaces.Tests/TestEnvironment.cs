using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using nSpaces.Utilities;
using Xunit;

// The tests share the program's singletons, the display and the registry: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace nSpaces.Tests
{
    /// <summary>
    /// A data folder of the test's own, a message pump for the forms, and key presses on the display.
    /// </summary>
    static class TestEnvironment
    {
        private static string _folder;

        /// <summary>
        /// Gives the program a data folder of its own, in place of the previous test's.
        /// </summary>
        public static void useFreshDataFolder()
        {
            if (_folder == null)
                AppDomain.CurrentDomain.DomainUnload += (sender, e) => removeDataFolder();
            removeDataFolder();
            string name = "nspaces_tests_" + Guid.NewGuid().ToString("N");
            _folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);
            FileUtilities.setAppName(name);
            Program.AppIsLocked = false;
        }

        private static void removeDataFolder()
        {
            if (_folder != null && System.IO.Directory.Exists(_folder))
                System.IO.Directory.Delete(_folder, true);
        }

        public static bool waitFor(Func<bool> condition, int milliseconds = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        public static T openForm<T>() where T : Form
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f is T)
                    return (T)f;
            }
            return null;
        }

        public static void closeForms()
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                Application.OpenForms[i].Close();
            Application.DoEvents();
        }

        public static void xdotool(string args)
        {
            Process.Start("xdotool", args).WaitForExit();
        }

        public static object field(object target, string name)
        {
            return target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
        }
    }
}
