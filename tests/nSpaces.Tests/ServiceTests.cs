/*
 * Runs the tray program's ServiceListener against the real hotkey service process. Keys are sent
 * with xdotool, and results are read from hotkey registrations, the registry, the screen and
 * files. Each test starts from fresh data and the default spaces; the constructor puts the service
 * launcher beside the test host, where the listener starts it. Dispose closes the forms and kills
 * the service, so each test starts its own. A test must save its space changes before
 * startListener, because the service applies them as it starts, and whether the service holds a
 * key is probed by trying to register that key in isFree.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BS_Hotkey_Hook_Service;
using Microsoft.Win32;
using nSpaces.Utilities;
using Xunit;

namespace nSpaces.Tests
{
    /// <summary>
    /// The listener as the program runs it, with the real hotkey service that it starts.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Set by startListener; isFree registers its probe on this window's handle, so
        /// startListener must run first.
        /// </summary>
        private ServiceListener _listener;

        public ServiceTests()
        {
            TestEnvironment.useFreshDataFolder();
            Program.init();
            // The listener starts the service beside the running program, here the test host: the
            // service's launcher built beside the tests is copied there.
            string launcher = Path.Combine(Application.StartupPath, "BriririxService.exe");
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BriririxService.exe");
            // Copies the launcher only when it is missing or differs byte for byte from the one
            // built beside the tests.
            if (!File.Exists(launcher) || !File.ReadAllBytes(launcher).SequenceEqual(File.ReadAllBytes(built)))
                File.Copy(built, launcher, true);
        }

        public void Dispose()
        {
            TestEnvironment.closeForms();
            // Killing the service frees its hotkeys for the next test.
            WindowUtilities.killBsHotkeyService();
        }

        /// <summary>
        /// Shows the listener, which starts the service, and waits until the service has
        /// registered the switcher's hotkey.
        /// </summary>
        private void startListener()
        {
            _listener = new ServiceListener(Setting.getInstance(), Spaces.getInstance());
            _listener.Show();
            _listener.Activate();
            // First the service's window must exist, then its switcher hotkey must be taken, which
            // shows that registration has run.
            Assert.True(TestEnvironment.waitFor(() => WinAPIUtilities.FindWindow(null, WindowUtilities.SERVICE_WINDOW_TITLE) != IntPtr.Zero));
            Assert.True(TestEnvironment.waitFor(() => !isFree(Setting.getInstance().HotkeyOfSwitcher)));
        }

        /// <summary>
        /// Whether the key can be registered, that is, whether the service does not hold it. The
        /// probe holds the key for a moment, so it waits first for the service's registrations.
        /// </summary>
        private bool isFree(MyHotkey hotkey)
        {
            // A 1000 ms pause, since the condition never holds, so the probe does not grab the key
            // before the service has registered it.
            TestEnvironment.waitFor(() => false, 1000);
            // Id 999 is the probe's own registration; success means nobody else holds the key, and
            // the key is released at once so the probe never keeps it.
            bool free = WinAPIUtilities.RegisterHotKey(_listener.Handle, 999, hotkey.Modifiers, (int)hotkey.Hotkey);
            if (free)
                WinAPIUtilities.UnregisterHotKey(_listener.Handle, 999);
            return free;
        }

        /// <summary>
        /// Whether a pixel of the screen's area has the colour, give or take rounding.
        /// </summary>
        private static bool screenShows(Rectangle area, Color color)
        {
            using (Bitmap b = new Bitmap(area.Width, area.Height))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.CopyFromScreen(area.Location, Point.Empty, area.Size);
                // Scans every pixel, and the first close match ends the scan.
                for (int x = 0; x < area.Width; x++)
                    for (int y = 0; y < area.Height; y++)
                    {
                        Color c = b.GetPixel(x, y);
                        // The summed channel difference may be at most 3, so (1,81,127) still
                        // matches (0,80,128).
                        if (Math.Abs(c.R - color.R) + Math.Abs(c.G - color.G) + Math.Abs(c.B - color.B) <= 3)
                            return true;
                    }
                return false;
            }
        }

        [Fact]
        public void ServiceRegistersTheHotkeysAndTheirPressesOpenTheSwitcherAndThePreview()
        {
            startListener();
            // Ctrl+Shift+Left is the default previous-space key, so from Default the preview
            // selects Space 4.
            TestEnvironment.xdotool("key ctrl+shift+Left");
            Assert.True(TestEnvironment.waitFor(() => TestEnvironment.openForm<PreviewSpaceForm>() != null));
            Assert.Equal("Space 4", ((Space)TestEnvironment.field(TestEnvironment.openForm<PreviewSpaceForm>(), "_selectedSpace")).name);
            TestEnvironment.openForm<PreviewSpaceForm>().Close();

            // Win+S, the default switcher key, opens the switcher.
            TestEnvironment.xdotool("key super+s");
            Assert.True(TestEnvironment.waitFor(() => TestEnvironment.openForm<SpaceSwitcherForm>() != null));
        }

        [Fact]
        public void CollidingSpaceHotkeyOpensTheResetFormAndSavingRegistersTheNewKey()
        {
            Space space = Spaces.getInstance().First(s => s.name == "Space 3");
            // Space 3 takes the switcher's Win+S and Space 4 the preview's Ctrl+Shift+Left, so
            // both space registrations collide.
            space.HotKey = new MyHotkey(Keys.S, 8);
            space.save();
            Space other = Spaces.getInstance().First(s => s.name == "Space 4");
            other.HotKey = new MyHotkey(Keys.Left, 6);
            other.save();
            startListener();

            // Each failure gets a form of its own, which lists only that space.
            Assert.True(TestEnvironment.waitFor(() => Application.OpenForms.OfType<HotkeyRegisteredFailedForm>().Count() == 2));
            HotkeyRegisteredFailedForm form = TestEnvironment.openForm<HotkeyRegisteredFailedForm>();
            Assert.Contains(form.Controls.OfType<Label>(), l => l.Text.StartsWith("Space 3"));
            Assert.Equal(new[] { "Space 4: Ctrl+Shift+Left" }, Application.OpenForms.OfType<HotkeyRegisteredFailedForm>().Last().Controls.OfType<Label>().Select(l => l.Text));
            // The form reads the new key from the box's Name; with Win kept, this gives Win+F9.
            form.Controls.OfType<TextBox>().Single().Name = "F9";
            ((Button)TestEnvironment.field(form, "btnSave")).PerformClick();

            MyHotkey newKey = new MyHotkey(Keys.F9, 8);
            // The key being taken shows that the service registered it.
            Assert.True(TestEnvironment.waitFor(() => !isFree(newKey)));
            // Reloads from disk to show that the new key was saved as well.
            Program.init();
            Assert.Equal(newKey, Spaces.getInstance().First(s => s.name == "Space 3").HotKey);
        }

        [Fact]
        public void EnteringASpaceAppliesItsWallpaperColourLabelAndApps()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nspaces_tests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string picture = Path.Combine(folder, "picture.png");
            using (Bitmap bmp = new Bitmap(64, 48))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.FromArgb(0, 160, 0));
                bmp.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            }
            string marker = Path.Combine(folder, "started.txt");
            string app = Path.Combine(folder, "marker-app.sh");
            // Each start of the app appends one line, so the line count is the number of starts.
            File.WriteAllText(app, "#!/bin/sh\necho started >> '" + marker + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x '" + app + "'").WaitForExit();

            Space space = Spaces.getInstance().First.Value;
            space.wallpaper = picture;
            // An opaque (200,30,40); the desktop colour is later compared in Win32 form, which has
            // no alpha.
            space.color = Color.FromArgb(255, 200, 30, 40).ToArgb();
            space.tag.postion = (int)TagPostion.TopLeft;
            space.tag.color = Color.FromArgb(0, 0, 255).ToArgb();
            // About half: blue (0,0,255) at 128 over green (0,160,0) gives about (0,80,128), which
            // is checked below.
            space.tag.opacity = 128;
            MyApplication myApp = new MyApplication();
            myApp.path = app;
            space.apps.Add(myApp);
            space.save();
            // The service keeps the BMP copy in the data folder that the tray program makes at its start.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "nspaces_briririx", "Data"));
            using (RegistryKey desktop = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true))
                desktop.SetValue("ConvertedWallpaper", "");
            startListener();

            // The BMP copy is named in the registry.
            Assert.True(TestEnvironment.waitFor(() => File.Exists(marker) && WallpaperUtilities.getConvertedWallpaper() == picture
                && WallpaperUtilities.getCurrentWallpaper().EndsWith("\\Data\\tmpwallpaper.bmp") && File.Exists(WallpaperUtilities.getCurrentWallpaper())));
            Assert.True(TestEnvironment.waitFor(() => WinAPIUtilities.FindWindow(null, "TagForm") != IntPtr.Zero));
            Assert.Equal(ColorTranslator.ToWin32(Color.FromArgb(200, 30, 40)), WallpaperUtilities.getCurrentDesktopColor());
            // The picture is stretched over the whole screen, the colour under it.
            Assert.True(TestEnvironment.waitFor(() => screenShows(new Rectangle(20, Screen.PrimaryScreen.Bounds.Height / 2, 1, 1), Color.FromArgb(0, 160, 0))));
            // The label's blue glyphs, blended half over the green picture, at the top left.
            Assert.True(TestEnvironment.waitFor(() => screenShows(new Rectangle(0, 0, 200, 60), Color.FromArgb(0, 80, 128))));
            // Leaves time for a second start to show up before the lines are counted.
            Thread.Sleep(500);
            Assert.Single(File.ReadAllLines(marker));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ASpaceWhosePictureIsGoneStartsAndShowsItsColourAndTheServiceStays()
        {
            string picture = Path.Combine(Path.GetTempPath(), "nspaces_tests_" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bmp = new Bitmap(8, 8))
                bmp.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            Space space = Spaces.getInstance().First.Value;
            space.wallpaper = picture;
            space.color = Color.FromArgb(255, 10, 120, 30).ToArgb();
            space.save();
            // Deleted after saving, so the space points to a picture that no longer exists.
            File.Delete(picture);
            // Reloads so the listener starts from the saved spaces.
            Program.init();
            startListener();

            Assert.True(TestEnvironment.waitFor(() => WallpaperUtilities.getCurrentDesktopColor() == ColorTranslator.ToWin32(Color.FromArgb(10, 120, 30))));
            // A 1000 ms pause, after which the service must still be running.
            TestEnvironment.waitFor(() => false, 1000);
            Assert.True(WindowUtilities.isHotkeyServiceStarted());
            // Its preview shows it without the picture.
            Program._PreviewFormHotkey_OnHotkey(Setting.getInstance().HotkeyOfShowPreWin);
            Program._PreviewFormHotkey_OnHotkey(Setting.getInstance().HotkeyOfShowNextWin);
            Assert.Equal("Default", ((Space)TestEnvironment.field(TestEnvironment.openForm<PreviewSpaceForm>(), "_selectedSpace")).name);
        }

        [Fact]
        public void ListenerOnADesktopThatHasNoSpaceRegistersTheHotkeysWithoutFailing()
        {
            Space space = Spaces.getInstance().First.Value;
            // Marks Default as deleted, so the desktop the listener starts on has no space.
            space.action = nSpaces.Constants.SpaceConstants.ACTION_DELETED;
            space.save();
            Exception failure = null;
            // Exceptions raised on the UI thread go to ThreadException; capturing them turns any
            // such exception into a test failure, and the handler is removed in finally.
            System.Threading.ThreadExceptionEventHandler handler = (sender, e) => failure = e.Exception;
            Application.ThreadException += handler;
            try
            {
                startListener();
                TestEnvironment.waitFor(() => false, 1000);
            }
            finally
            {
                Application.ThreadException -= handler;
            }
            Assert.Null(failure);
        }
    }
}
