using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace nSpaces.Tests
{
    /// <summary>
    /// The tray program as the user starts it, in a home and temp folder of the test's own: a new
    /// space gets a desktop of its own with the tray program and the service on it.
    /// </summary>
    public class SwitchingTests : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), "nspaces_home_" + Guid.NewGuid().ToString("N"));
        private readonly string _tmp;
        private readonly string _bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../bin/"));

        public SwitchingTests()
        {
            _tmp = Path.Combine(_home, "tmp");
            Directory.CreateDirectory(_tmp);
            run("mono", "\"" + _bin + "RegistryKeys.exe\"", null).WaitForExit();
        }

        /// <summary>
        /// Stops every process started with the test's temp folder: the programs, the services and
        /// the new desktop's display and shell.
        /// </summary>
        public void Dispose()
        {
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                try
                {
                    if (int.TryParse(Path.GetFileName(dir), out pid) && File.ReadAllText(dir + "/environ").Contains("TMPDIR=" + _tmp + "\0"))
                        Process.GetProcessById(pid).Kill();
                }
                catch (Exception) { }
            }
            Thread.Sleep(500);
            try { Directory.Delete(_home, true); } catch (Exception) { }
        }

        private Process run(string file, string args, string display)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args);
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["HOME"] = _home;
            psi.EnvironmentVariables["TMPDIR"] = _tmp;
            if (display != null)
                psi.EnvironmentVariables["DISPLAY"] = display;
            return Process.Start(psi);
        }

        private bool hasWindow(string display, string title)
        {
            Process p = run("xdotool", "search --name \"^" + title + "$\"", display);
            p.WaitForExit();
            return p.ExitCode == 0;
        }

        /// <summary>
        /// Looks every half second for up to a minute: a new space's display, shell and programs
        /// take a while to come up.
        /// </summary>
        private static bool waitSlowly(Func<bool> condition)
        {
            return TestEnvironment.waitFor(() => { Thread.Sleep(500); return condition(); }, 60000);
        }

        private void press(string display, string keys)
        {
            run("xdotool", keys, display).WaitForExit();
        }

        /// <summary>
        /// Presses the keys until the window shows: the service registers the hotkeys a moment
        /// after it starts.
        /// </summary>
        private bool pressUntil(string display, string keys, string title)
        {
            return TestEnvironment.waitFor(() => { press(display, keys); Thread.Sleep(1000); return hasWindow(display, title); }, 30000);
        }

        /// <summary>
        /// Holds Ctrl+Shift, presses the arrow for the preview, then lets go to switch to its space.
        /// </summary>
        private void switchWithPreview(string display, string arrow)
        {
            Assert.True(pressUntil(display, "keydown ctrl+shift+" + arrow + " keyup " + arrow, "PreviewSpaceForm"));
            press(display, "keyup ctrl+shift");
        }

        /// <summary>
        /// Right-clicks the tray icon at the bottom right of the display (stubs/shell.sh) and
        /// clicks the menu's last item, Exit. A new space's display has the size of the first.
        /// </summary>
        private void exitFromTrayMenu(string display)
        {
            int width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            press(display, "mousemove " + (width - 12) + " " + (height - 12) + " click 3 sleep 1 mousemove " + (width - 112) + " " + (height - 26) + " click 1");
        }

        [Fact]
        public void SwitchingToANewSpaceAndBackByASpaceHotkeyLeavesTheHotkeysWorkingOnEach()
        {
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            run("mono", "\"" + _bin + "nSpaces.exe\"", display);
            Assert.True(waitSlowly(() => hasWindow(display, "BriririxService")));
            // Default's hotkey, Win+F9, as Space settings saves it; the tray program on the new
            // space reads it.
            string file = Path.Combine(_home, ".config", "nspaces_briririx", "Data", "Default.xml");
            File.WriteAllText(file, File.ReadAllText(file).Replace("<Hotkey>None</Hotkey>", "<Hotkey>F9</Hotkey>").Replace("<Modifiers>0</Modifiers>", "<Modifiers>8</Modifiers>"));

            switchWithPreview(display, "Right");
            string state = Path.Combine(_tmp, "onyeyiri-desktops", "Space 2");
            Assert.True(waitSlowly(() => File.Exists(state)));
            string display2 = File.ReadAllText(state).Trim();
            Assert.True(waitSlowly(() => hasWindow(display2, "HotkeyListener") && hasWindow(display2, "BriririxService")));
            Assert.False(hasWindow(display, "BriririxService"));
            Assert.True(pressUntil(display2, "key super+s", "Space Switcher"));
            press(display2, "key Escape");

            press(display2, "key super+F9");
            Assert.True(waitSlowly(() => hasWindow(display, "BriririxService") && !hasWindow(display2, "BriririxService")));
            Assert.True(pressUntil(display, "key super+s", "Space Switcher"));
        }

        [Fact]
        public void PreviewPressedTwiceSwitchesTwoOnAndExitFromThereLeavesDefaultWithItsService()
        {
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            Process program = run("mono", "\"" + _bin + "nSpaces.exe\"", display);
            Assert.True(waitSlowly(() => hasWindow(display, "BriririxService")));
            // Right twice before the keys are let go: the preview goes on to Space 3.
            Assert.True(pressUntil(display, "keydown ctrl+shift+Right keyup Right", "PreviewSpaceForm"));
            press(display, "key Right keyup ctrl+shift");
            string state = Path.Combine(_tmp, "onyeyiri-desktops", "Space 3");
            Assert.True(waitSlowly(() => File.Exists(state)));
            string display3 = File.ReadAllText(state).Trim();
            Assert.True(waitSlowly(() => hasWindow(display3, "HotkeyListener") && hasWindow(display3, "BriririxService")));

            // Exit from Space 3 asks where to go; Default is picked.
            exitFromTrayMenu(display3);
            Assert.True(waitSlowly(() => hasWindow(display3, "Exit")));
            press(display3, "key Return");
            Assert.True(waitSlowly(() => !hasWindow(display3, "HotkeyListener") && hasWindow(display, "BriririxService")));
            Assert.True(pressUntil(display, "key super+s", "Space Switcher"));
            press(display, "key Escape");

            exitFromTrayMenu(display);
            Assert.True(program.WaitForExit(15000));
            Assert.True(waitSlowly(() => !hasWindow(display, "BriririxService")));
        }
    }
}
