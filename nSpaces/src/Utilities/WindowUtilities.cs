using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using nSpaces.Constants;
using nSpaces.Properties;

namespace nSpaces.Utilities
{
    /// <summary>
    /// The hotkey service's process and messages, the hotkey boxes and the thumbnail grid that
    /// the forms share.
    /// </summary>
    public class WindowUtilities
    {
        /// <summary>
        /// The title the hotkey service gives its hidden window, by which messages find it.
        /// </summary>
        public const string SERVICE_WINDOW_TITLE = "BriririxService";
        public const string SERVICE_PROCESS_NAME = "BriririxService";

        private static Control _layoutContainer;

        private WindowUtilities()
        {
        }

        #region The hotkey service
        public static bool isHotkeyServiceStarted()
        {
            return Process.GetProcessesByName(SERVICE_PROCESS_NAME).Length > 0;
        }

        public static void killBsHotkeyService()
        {
            foreach (Process p in Process.GetProcessesByName(SERVICE_PROCESS_NAME))
            {
                try
                {
                    p.Kill();
                    p.WaitForExit(3000);
                }
                catch (Exception)
                {
                    // it has exited already, or cannot be stopped
                }
            }
        }

        /// <summary>
        /// Starts the service with the listener's window handle as its argument, where it sends
        /// its replies.
        /// </summary>
        public static void startBriririxServiceInThread(int handle)
        {
            Thread t = new Thread(delegate()
            {
                Process.Start(FileUtilities.getServicePath(), handle.ToString());
            });
            t.IsBackground = true;
            t.Start();
        }

        private static int sendMessage(string tag, string data)
        {
            int hService = WinAPIUtilities.FindWindow(null, SERVICE_WINDOW_TITLE).ToInt32();
            if (hService == 0)
            {
                return 0;
            }
            return WMCopyDataUtilities.sendMessage(hService, 0, tag, data);
        }

        public static void sendRegisterHotkeyMessage(string tag, string hotkeyXml)
        {
            sendMessage(tag, hotkeyXml);
        }

        public static void sendUnregisterHotkeyMessage(string tag)
        {
            sendMessage(tag, string.Empty);
        }

        public static void sendWallpaperChangingMessage(string wallpaperXml)
        {
            sendMessage(WMCopyDataUtilities.CHANGE_WALLPAPER, wallpaperXml);
        }

        public static void sendWallpaperRemovingMessage()
        {
            sendMessage(WMCopyDataUtilities.REMOVE_WALLPAPER, string.Empty);
        }

        public static void sendColorChangingMessage(int argb)
        {
            sendMessage(WMCopyDataUtilities.CHANGE_COLOR, "0x" + argb.ToString("X8"));
        }

        public static void sendShowTagOnDesktopMessage(string tagXml)
        {
            sendMessage(WMCopyDataUtilities.SHOW_TAG_ON_DESKTOP, tagXml);
        }

        public static void sendLaunchApplicationMessage(string appXml)
        {
            sendMessage(WMCopyDataUtilities.LAUNCH_APPLICATION, appXml);
        }

        /// <summary>
        /// Ends the service of this desktop only; the services of other desktops keep running.
        /// </summary>
        public static void sendExitMessage()
        {
            sendMessage(WMCopyDataUtilities.APP_EXIT, string.Empty);
        }
        #endregion

        #region Hotkey boxes
        /// <summary>
        /// Keys that cannot be a hotkey on their own: the modifiers, and Delete and Back, which
        /// clear a box.
        /// </summary>
        private static bool isSpecialKey(Keys key)
        {
            switch (key)
            {
                case Keys.None:
                case Keys.ShiftKey:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                case Keys.ControlKey:
                case Keys.LControlKey:
                case Keys.RControlKey:
                case Keys.Menu:
                case Keys.LMenu:
                case Keys.RMenu:
                case Keys.LWin:
                case Keys.RWin:
                case Keys.Capital:
                case Keys.NumLock:
                case Keys.Delete:
                case Keys.Back:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The key's name as Enum.Parse reads it back, or empty for a key that is no hotkey.
        /// </summary>
        public static string convertSpecialKeyCodeToEmpty(Keys key)
        {
            return isSpecialKey(key) ? string.Empty : key.ToString();
        }

        /// <summary>
        /// The text a hotkey box shows for the key, empty for a key that is no hotkey.
        /// </summary>
        public static string convertKeyCodeToString(Keys key)
        {
            return isSpecialKey(key) ? string.Empty : new KeysConverter().ConvertToString(key);
        }

        public static int setModifiers(CheckBox alt, CheckBox ctrl, CheckBox shift, CheckBox win)
        {
            HotkeyUtilities.KeyFlags flags = 0;
            if (alt.Checked) flags |= HotkeyUtilities.KeyFlags.MOD_ALT;
            if (ctrl.Checked) flags |= HotkeyUtilities.KeyFlags.MOD_CONTROL;
            if (shift.Checked) flags |= HotkeyUtilities.KeyFlags.MOD_SHIFT;
            if (win.Checked) flags |= HotkeyUtilities.KeyFlags.MOD_WIN;
            return (int)flags;
        }

        public static void setModifiersCheckBox(int modifiers, CheckBox alt, CheckBox ctrl, CheckBox shift, CheckBox win)
        {
            HotkeyUtilities.KeyFlags flags = (HotkeyUtilities.KeyFlags)modifiers;
            alt.Checked = (flags & HotkeyUtilities.KeyFlags.MOD_ALT) != 0;
            ctrl.Checked = (flags & HotkeyUtilities.KeyFlags.MOD_CONTROL) != 0;
            shift.Checked = (flags & HotkeyUtilities.KeyFlags.MOD_SHIFT) != 0;
            win.Checked = (flags & HotkeyUtilities.KeyFlags.MOD_WIN) != 0;
        }
        #endregion

        #region Thumbnail grid
        /// <summary>
        /// Puts one button per space in a grid of layout.Cols columns inside the container, in
        /// place of the buttons of an earlier call: Name is the space's name, Text its 1-based
        /// number; the label is drawn at labelLeft. Sets layout.Width and Height to the grid's
        /// size. When a removed button held the focus, the first new one takes it: under Mono a
        /// form whose focused control is gone gets no more key events.
        /// </summary>
        public static void setSpaceLayout(SpaceLayout layout, Control container, SpaceLayout.KeyUpEventHandler keyUp,
            SpaceLayout.ClickEventHandler click, SpaceLayout.DragDropEventHandler dragDrop, int labelLeft, int tabIndex, bool allowDrop)
        {
            bool hadFocus = false;
            for (int i = container.Controls.Count - 1; i >= 0; i--)
            {
                if (container.Controls[i].Tag is SpaceLayout)
                {
                    hadFocus |= container.Controls[i].Focused;
                    container.Controls[i].Dispose();
                }
            }
            _layoutContainer = container;
            int gap = layout.ThumbnailLeft;
            int cols = Math.Max(layout.Cols, 1);
            int rows = Math.Max(layout.Rows, (layout.Names.Length + cols - 1) / cols);
            for (int i = 0; i < layout.Names.Length; i++)
            {
                Button box = new Button();
                box.Tag = layout;
                box.Name = layout.Names[i];
                box.Text = (i + 1).ToString();
                box.TextAlign = ContentAlignment.TopLeft;
                box.ForeColor = Color.WhiteSmoke;
                box.FlatStyle = FlatStyle.Flat;
                box.FlatAppearance.BorderSize = 2;
                box.FlatAppearance.BorderColor = container.BackColor;
                box.BackColor = Color.FromArgb(SpaceSwitcherFormConstants.SPACE_THUMBNAIL_BACK_COLOR_R,
                    SpaceSwitcherFormConstants.SPACE_THUMBNAIL_BACK_COLOR_G, SpaceSwitcherFormConstants.SPACE_THUMBNAIL_BACK_COLOR_B);
                box.Size = new Size(layout.ThumbnailWidth, layout.ThumbnailHeight);
                box.Location = new Point(gap + (i % cols) * (layout.ThumbnailWidth + gap),
                    layout.ThumbnailTop + (i / cols) * (layout.ThumbnailHeight + gap));
                if (layout.Images != null && i < layout.Images.Length && layout.Images[i] != null)
                {
                    box.BackgroundImage = layout.Images[i];
                    box.BackgroundImageLayout = ImageLayout.Stretch;
                }
                string label = layout.Tags[i];
                bool locked = layout.LockValues[i];
                box.Paint += delegate(object sender, PaintEventArgs e)
                {
                    using (Brush brush = new SolidBrush(Color.WhiteSmoke))
                    {
                        e.Graphics.DrawString(label, box.Font, brush, labelLeft, box.Height / 2);
                    }
                    if (locked)
                    {
                        e.Graphics.DrawImage(Resources.lock16, box.Width - 20, 4, 16, 16);
                    }
                };
                box.TabIndex = tabIndex + i;
                box.AllowDrop = allowDrop;
                box.KeyUp += new KeyEventHandler(keyUp);
                box.Click += new EventHandler(click);
                box.DragDrop += new DragEventHandler(dragDrop);
                container.Controls.Add(box);
                if (hadFocus && i == 0)
                {
                    box.Focus();
                }
            }
            layout.Width = gap + cols * (layout.ThumbnailWidth + gap);
            layout.Height = layout.ThumbnailTop + rows * (layout.ThumbnailHeight + gap);
        }

        /// <summary>
        /// Marks the button of the named space with the colour, and no other.
        /// </summary>
        public static void highlightSpaceLayout(string name, Color color)
        {
            if (_layoutContainer == null)
            {
                return;
            }
            foreach (Control c in _layoutContainer.Controls)
            {
                Button box = c as Button;
                if (box != null && box.Tag is SpaceLayout)
                {
                    box.FlatAppearance.BorderColor = box.Name.Equals(name) ? color : _layoutContainer.BackColor;
                }
            }
        }
        #endregion
    }
}
