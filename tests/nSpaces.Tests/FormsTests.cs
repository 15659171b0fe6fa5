/*
 * Drives the tray program's forms in-process, through the NotifyIcon's context menu and the forms'
 * private controls, which TestEnvironment.field reads by name. Each test starts on a fresh data
 * folder with Program.init, so the four default spaces (Default, Space 2, Space 3, Space 4) and
 * the default settings are in place. The constructor then builds the tray icon over the Setting
 * and Spaces singletons. Modal dialogs block the code that opens them, so cancelEach and the
 * Options test answer them from a WinForms Timer whose ticks run inside the modal message loop.
 * Dispose closes every open form and releases the icon, so no window carries into the next test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BS_Hotkey_Hook_Service;
using Microsoft.Win32;
using nSpaces.Constants;
using nSpaces.Utilities;
using Xunit;

namespace nSpaces.Tests
{
    public class FormsTests : IDisposable
    {
        /// <summary>
        /// The tray icon under test; tests reach its inner NotifyIcon and its private handlers by
        /// reflection.
        /// </summary>
        private MyNotifyIcon _icon;

        public FormsTests()
        {
            // The fresh folder must come before Program.init, so that init creates the first-run
            // defaults instead of reading files an earlier test left behind.
            TestEnvironment.useFreshDataFolder();
            Program.init();
            // Built after init because it takes the singletons that init has just filled.
            _icon = new MyNotifyIcon(Setting.getInstance(), Spaces.getInstance());
        }

        public void Dispose()
        {
            // Closes whatever forms the test left open, so Application.OpenForms starts empty for
            // the next test's counts.
            TestEnvironment.closeForms();
            _icon.release();
        }

        private ToolStripItem menuItem(string text)
        {
            // The menu hangs off the private _nIcon field; items are matched by their visible
            // Text, and First throws if no item has that text.
            NotifyIcon icon = (NotifyIcon)TestEnvironment.field(_icon, "_nIcon");
            return icon.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        /// <summary>
        /// Buttons are private fields read by name, and PerformClick runs their Click handler
        /// before it returns.
        /// </summary>
        private static void click(Form form, string button)
        {
            ((Button)TestEnvironment.field(form, button)).PerformClick();
        }

        /// <summary>
        /// Runs the action, which opens modal forms of type T, clicking Cancel on each; returns
        /// how many there were.
        /// </summary>
        private static int cancelEach<T>(Action action) where T : Form
        {
            int count = 0;
            // A System.Windows.Forms.Timer, not a threading one: its Tick is dispatched by
            // whichever message loop is running, including the nested loop of a ShowDialog, so it
            // can answer a modal form that keeps action blocked.
            Timer timer = new Timer();
            timer.Interval = 200;
            // Each 200 ms tick cancels at most one open form of type T; a tick that finds none
            // adds nothing to the count.
            timer.Tick += (s, e) =>
            {
                T form = TestEnvironment.openForm<T>();
                if (form != null)
                {
                    count++;
                    click(form, "btnCancel");
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // Stopped even when action throws, so the timer never goes on cancelling forms in
                // code that runs afterwards.
                timer.Stop();
            }
            // The number of dialogs seen, so callers can assert that one appeared at all (> 0) or
            // exactly how many.
            return count;
        }

        [Fact]
        public void TrayMenuListsTheOtherSpacesAndOpensEachWindow()
        {
            // The submenu leaves out the current space, Default on a fresh run, so it holds the
            // other three, identified by item Name.
            ToolStripMenuItem spaces = (ToolStripMenuItem)menuItem("Spaces");
            Assert.Equal(new[] { "Space 2", "Space 3", "Space 4" }, spaces.DropDownItems.Cast<ToolStripItem>().Select(i => i.Name));

            // Switcher is clicked twice, yet four forms in all are expected, so the second click
            // must not open a second switcher.
            menuItem("Switcher").PerformClick();
            menuItem("Switcher").PerformClick();
            menuItem("Space settings").PerformClick();
            menuItem("Options").PerformClick();
            menuItem("About").PerformClick();
            // Polled because some windows can open after the click has returned.
            Assert.True(TestEnvironment.waitFor(() => Application.OpenForms.Count == 4));
            Assert.NotNull(TestEnvironment.openForm<SpaceSwitcherForm>());
            Assert.NotNull(TestEnvironment.openForm<SpaceSettingsForm>());
            Assert.NotNull(TestEnvironment.openForm<SettingsForm>());
            Assert.NotNull(TestEnvironment.openForm<AboutForm>());
        }

        [Fact]
        public void HelpAndUpdateLinksOpenInTheBrowser()
        {
            // xdg-open, which the links are handed to, is one that notes them.
            string folder = Path.Combine(Path.GetTempPath(), "nspaces_links_" + Guid.NewGuid().ToString("N"));
            // The fake script appends each URL it is given as one line of this file, so the two
            // clicks should give two lines.
            string opened = Path.Combine(folder, "opened");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + opened + "\"\n");
            // The script needs the executable bit, and WaitForExit makes sure it is set before any
            // link is opened.
            System.Diagnostics.Process.Start("chmod", "+x " + folder + "/xdg-open").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Putting the folder first makes this xdg-open be found before any other on PATH; ':'
            // is the Unix PATH separator.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                menuItem("Help").PerformClick();
                menuItem("Check for updates").PerformClick();
                // Polls until both URLs are written, since the launched processes finish in their
                // own time.
                Assert.True(TestEnvironment.waitFor(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 2));
                // Sorted because the two launches can finish in either order.
                Assert.Equal(new[] { "http://www.vendor-site.example/support.html", "http://www.vendor-site.example/update.php?app=nSpaces&version=1.0.0" },
                    File.ReadAllLines(opened).OrderBy(l => l));
            }
            finally
            {
                // PATH is restored even on failure, so later tests do not pick up the fake script.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PasswordFormConfirmsOnlyTheRightPassword()
        {
            // The last space of the fresh set, Space 4.
            Space space = Spaces.getInstance().Last.Value;
            space.password = "secret";
            int confirmed = 0;
            bool closed = false;
            PasswordForm form = new PasswordForm(space);
            form.PasswordConfirmed += (s, e) => confirmed++;
            form.Closed += () => closed = true;
            form.Show();
            TextBox txt = (TextBox)TestEnvironment.field(form, "txtPass");

            // OK is pressed first with an empty box and then with a wrong password; neither may
            // confirm or close the form.
            click(form, "btnOK");
            txt.Text = "wrong";
            click(form, "btnOK");
            Assert.Equal(0, confirmed);
            Assert.False(closed);
            Assert.Equal("Wrong password, try again.", ((Label)TestEnvironment.field(form, "lblMessage")).Text);

            txt.Text = "secret";
            click(form, "btnOK");
            Assert.Equal(1, confirmed);
            // The close may complete after the click has returned, so it is polled.
            Assert.True(TestEnvironment.waitFor(() => closed));
        }

        [Fact]
        public void LockMakesHotkeysDoNothingAndRightClickAsksThePassword()
        {
            // Both the flag and a password are set, so there is something to ask for when
            // unlocking.
            Setting.getInstance().isPasswordNeeded = true;
            Setting.getInstance().Password = "pw";
            menuItem("Lock").PerformClick();
            Assert.True(Program.AppIsLocked);

            // While locked, neither the switcher hotkey nor the next-space hotkey may open any
            // form.
            Program._SwitcherHotkey_OnHotkey();
            Program._PreviewFormHotkey_OnHotkey(Setting.getInstance().HotkeyOfShowNextWin);
            Assert.Empty(Application.OpenForms);

            // The private click handler is invoked directly with a null sender and a right-button
            // event, as a right click on the tray icon would raise it.
            typeof(MyNotifyIcon).GetMethod("_nIcon_MouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(_icon, new object[] { null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0) });
            // The right click must have opened the password prompt.
            PasswordForm form = TestEnvironment.openForm<PasswordForm>();
            ((TextBox)TestEnvironment.field(form, "txtPass")).Text = "pw";
            click(form, "btnOK");
            // The right password unlocks the program as soon as OK is pressed.
            Assert.False(Program.AppIsLocked);
        }

        [Fact]
        public void OptionsSaveStoresTheSettingsAndTheRunValue()
        {
            SettingsForm form = new SettingsForm();
            form.Show();
            // Lets the form finish its load handling before the boxes are changed.
            Application.DoEvents();
            ((CheckBox)TestEnvironment.field(form, "chkStartup")).Checked = true;
            ((CheckBox)TestEnvironment.field(form, "chkShowBackgroundImage")).Checked = false;
            ((CheckBox)TestEnvironment.field(form, "chkEnterPassword")).Checked = true;
            ((TextBox)TestEnvironment.field(form, "txtPass")).Text = "abc";
            ((TextBox)TestEnvironment.field(form, "txtPass2")).Text = "abd";
            // A confirm box that does not repeat the password: a message, and nothing is saved.
            int messages = 0;
            // The mismatch message is modal and keeps the click blocked, so this timer closes
            // every modal form it finds and counts each one.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    messages++;
                    modal.Close();
                }
            };
            timer.Start();
            click(form, "btnSave");
            timer.Stop();
            // Exactly one message, and the form is still open because nothing was saved.
            Assert.Equal(1, messages);
            Assert.False(form.IsDisposed);
            ((TextBox)TestEnvironment.field(form, "txtPass2")).Text = "abc";
            click(form, "btnSave");

            // Re-reads the settings from disk, so the asserts check what Save wrote and not the
            // object in memory.
            Setting.getInstance().init();
            Assert.False(Setting.getInstance().isBackgroundImageShowed);
            Assert.Equal("abc", Setting.getInstance().Password);
            // chkStartup writes the executable path under the current user's Run key, with the
            // value name nSpaces.
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
            {
                Assert.Equal(Application.ExecutablePath, run.GetValue("nSpaces"));
            }
        }

        [Fact]
        public void SpaceSettingsAddARowAndSaveWritesTheNewSpaces()
        {
            // Space 2 has a picture, and the Spaces submenu has been shown with its thumbnail: Save
            // rebuilds that submenu.
            string picture = Path.Combine(Path.GetTempPath(), "nspaces_tests_" + Guid.NewGuid().ToString("N") + ".png");
            // A blank 64×48 PNG is enough to give Space 2 a thumbnail.
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(64, 48))
                bmp.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            Space space2 = Spaces.getInstance().First(s => s.name == "Space 2");
            space2.wallpaper = picture;
            space2.save();
            // Rebuilds the submenu so that Space 2's item picks up the new wallpaper.
            _icon.updateSpaceMenu();
            ToolStripMenuItem spaces = (ToolStripMenuItem)menuItem("Spaces");
            // Showing and then hiding the drop-down makes its thumbnails load, which is the state
            // Save has to rebuild from.
            spaces.ShowDropDown();
            spaces.HideDropDown();
            menuItem("Space settings").PerformClick();
            SpaceSettingsForm form = TestEnvironment.openForm<SpaceSettingsForm>();
            Application.DoEvents();
            // Nothing can be typed before a space is picked.
            Assert.False(((TextBox)TestEnvironment.field(form, "txtLabel")).Enabled);
            click(form, "btnAddRow");
            Panel grid = (Panel)TestEnvironment.field(form, "panel2");
            // The fresh grid is four spaces in two rows; adding a row gives three, and six buttons
            // means three rows of two.
            Assert.Equal(6, grid.Controls.OfType<Button>().Count());
            // The last button is the new slot, and picking it enables txtLabel.
            grid.Controls.OfType<Button>().Last().PerformClick();
            ((TextBox)TestEnvironment.field(form, "txtLabel")).Text = "Mail";
            click(form, "btnSave");

            // Reloads everything from disk: three rows, six spaces, and the picked slot saved with
            // the tag name Mail.
            Program.init();
            Assert.Equal(3, Setting.getInstance().SwitcherRows);
            Assert.Equal(6, Spaces.getInstance().Count);
            Assert.Equal("Mail", Spaces.getInstance().Last.Value.tag.name);
            // spaces is the item found before Save; its Space 2 entry must still have an image
            // after the rebuild.
            Assert.NotNull(spaces.DropDownItems["Space 2"].Image);
            File.Delete(picture);
        }

        [Fact]
        public void PreviewHotkeysWalkTheSpacesAroundTheCurrentOne()
        {
            Setting setting = Setting.getInstance();
            // The walk starts from Default: previous wraps round to Space 4, then goes to Space 3;
            // next twice goes to Space 4 and back to Default.
            Program._PreviewFormHotkey_OnHotkey(setting.HotkeyOfShowPreWin);
            PreviewSpaceForm preview = TestEnvironment.openForm<PreviewSpaceForm>();
            Assert.Equal("Space 4", ((Space)TestEnvironment.field(preview, "_selectedSpace")).name);
            Program._PreviewFormHotkey_OnHotkey(setting.HotkeyOfShowPreWin);
            Assert.Equal("Space 3", ((Space)TestEnvironment.field(preview, "_selectedSpace")).name);
            Program._PreviewFormHotkey_OnHotkey(setting.HotkeyOfShowNextWin);
            Program._PreviewFormHotkey_OnHotkey(setting.HotkeyOfShowNextWin);
            Assert.Equal("Default", ((Space)TestEnvironment.field(preview, "_selectedSpace")).name);
            // Every press reuses the one preview form.
            Assert.Single(Application.OpenForms.OfType<PreviewSpaceForm>());
        }

        [Fact]
        public void ResetFormStoresTheNewKeyAndAsksToRegisterIt()
        {
            Setting setting = Setting.getInstance();
            Hashtable failed = new Hashtable();
            // The failure table maps each kind of failure to the key that failed: the switcher's
            // own key, and for spaces a map from name to key.
            failed.Add(HotkeyRegsiteredFailedContants.HOTKEY_FOR_SWITCHER, setting.HotkeyOfSwitcher);
            // Win+D3 for Space 3, since 8 is Win as MyHotkey's text shows.
            failed.Add(HotkeyRegsiteredFailedContants.HOTKEY_FOR_SPACE, new Dictionary<string, MyHotkey> { { "Space 3", new MyHotkey(Keys.D3, 8) } });
            HotkeyRegisteredFailedForm form = new HotkeyRegisteredFailedForm(failed, setting, Spaces.getInstance());
            Dictionary<string, MyHotkey> keys = null, unkeys = null;
            // DataSaved hands over the keys to register and the keys to unregister.
            form.DataSaved += (k, u) => { keys = k; unkeys = u; };
            form.Show();
            // The boxes come in failure order, switcher first and then Space 3, as the asserts
            // below rely on.
            TextBox[] boxes = form.Controls.OfType<TextBox>().ToArray();
            // The form reads each new key from its box's Name and keeps the modifiers, so both
            // keys stay with Win.
            boxes[0].Name = "F8";
            boxes[1].Name = "F9";
            click(form, "btnSave");

            Assert.Equal(new MyHotkey(Keys.F8, 8), keys[WMCopyDataUtilities.REGISTER_SWITCHER_HOTKEY]);
            Assert.Equal(new MyHotkey(Keys.F9, 8), keys[WMCopyDataUtilities.REGISTER_SPACE_HOTKEY]);
            // The old switcher key, Win+S, is handed back to be unregistered.
            Assert.Equal(new MyHotkey(Keys.S, 8), unkeys[WMCopyDataUtilities.UNREGISTER_SWITCHER_HOTKEY]);
            // Reloads from disk to check that Save also wrote both new keys.
            Program.init();
            Assert.Equal(new MyHotkey(Keys.F8, 8), Setting.getInstance().HotkeyOfSwitcher);
            Assert.Equal(new MyHotkey(Keys.F9, 8), Spaces.getInstance().First(s => s.name == "Space 3").HotKey);
        }

        [Fact]
        public void ExitFromAnotherSpaceAsksWhereToGoAndFromDefaultEndsTheProgram()
        {
            try
            {
                // ONYEYIRI_DESKTOP names the desktop the program treats as current, here Space 2
                // rather than Default.
                Environment.SetEnvironmentVariable("ONYEYIRI_DESKTOP", "Space 2");
                // Exit from a space other than Default shows Move2DesktopForm; once it is
                // cancelled, none may stay open.
                Assert.True(cancelEach<Move2DesktopForm>(() => menuItem("Exit").PerformClick()) > 0);
                Assert.Null(TestEnvironment.openForm<Move2DesktopForm>());

                // Back on Default, Exit ends the program; About is opened first so that there is a
                // form for the exit to close.
                Environment.SetEnvironmentVariable("ONYEYIRI_DESKTOP", null);
                menuItem("About").PerformClick();
                menuItem("Exit").PerformClick();
                // Application.Exit closes every form of the program.
                Assert.True(TestEnvironment.waitFor(() => Application.OpenForms.Count == 0));
            }
            finally
            {
                // Cleared in finally so that later tests run on Default.
                Environment.SetEnvironmentVariable("ONYEYIRI_DESKTOP", null);
            }
        }

        [Fact]
        public void EnteringASpaceWithAPasswordFromTheMenuOrTheSwitcherAsksForItFirst()
        {
            Space space = Spaces.getInstance().First(s => s.name == "Space 3");
            space.password = "pw";
            // Both routes into Space 3, the menu and the switcher, must show a PasswordForm, and
            // the timer cancels each one.
            int asked = cancelEach<PasswordForm>(() =>
            {
                ((ToolStripMenuItem)menuItem("Spaces")).DropDownItems["Space 3"].PerformClick();
                SpaceSwitcherForm switcher = new SpaceSwitcherForm(Spaces.getInstance(), Setting.getInstance());
                switcher.Show();
                switcher.Controls.OfType<Button>().First(b => b.Name == "Space 3").PerformClick();
            });

            // One prompt per route; cancelling leaves the Space 3 desktop uncreated and the
            // switcher open.
            Assert.Equal(2, asked);
            Assert.False(Onyeyiri.Desktop.Exists("Space 3"));
            Assert.NotNull(TestEnvironment.openForm<SpaceSwitcherForm>());
        }
    }
}
