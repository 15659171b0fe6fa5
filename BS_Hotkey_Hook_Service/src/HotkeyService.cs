/*
 * Runs as a hidden window that takes commands from a listener window and answers it, both by
 * WM_COPYDATA, with the listener's handle given to the constructor. handleMessage turns each tag
 * into a hotkey registration, a release, a wallpaper, colour or label change, an application
 * launch or an exit. Hotkeys are registered on this window under ids: 1 to 3 for the fixed ones
 * and 100 upward for spaces. _hotkeys keeps only those that registered, so unregister and
 * reportHotkey act only on keys the system accepted. WM_HOTKEY presses are looked up there and
 * sent back to the listener, and a failed registration is reported at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using nSpaces;
using nSpaces.Constants;
using nSpaces.Utilities;

namespace BS_Hotkey_Hook_Service
{
    /// <summary>
    /// The hidden window of the hotkey service: it registers the hotkeys the listener asks for,
    /// reports their presses and failures, and applies the look of the current space.
    /// </summary>
    public class HotkeyService : Form
    {
        private const int WM_COPYDATA = 0x004A;
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// Space ids start at FIRST_SPACE_ID so they never meet the fixed ids: the first space
        /// hotkey gets 100, the next 101, and an id is never given out twice.
        /// </summary>
        private const int SWITCHER_ID = 1, PREVIOUS_ID = 2, NEXT_ID = 3, FIRST_SPACE_ID = 100;

        /// <summary>
        /// Handle of the listener window, as an int, used as the receiver of every send.
        /// </summary>
        private int _listener;
        private int _nextSpaceId = FIRST_SPACE_ID;
        /// <summary>
        /// Holds only hotkeys whose RegisterHotKey call succeeded, keyed by the id they were
        /// registered under.
        /// </summary>
        private Dictionary<int, MyHotkey> _hotkeys = new Dictionary<int, MyHotkey>();

        public HotkeyService(int listener)
        {
            _listener = listener;
            this.Text = WindowUtilities.SERVICE_WINDOW_TITLE;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// Creates the window, without showing it, and tells the listener the service is loaded.
        /// </summary>
        public void start()
        {
            // Creating the handle without showing the form lets WndProc receive the listener's
            // messages and hotkey presses.
            this.CreateHandle();
            send(WMCopyDataUtilities.BS_SERVICE_LOADED, string.Empty);
        }

        private void send(string tag, string data)
        {
            // This window's handle goes as the sender so the listener knows where to reply.
            WMCopyDataUtilities.sendMessage(_listener, this.Handle.ToInt32(), tag, data);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                // Both buffers take the native library's maximum tag and data lengths, so
                // getMessage has room for any message it decodes.
                StringBuilder tag = new StringBuilder(WinAPIUtilities.WmCpyDta_MaxTagLen());
                StringBuilder data = new StringBuilder(WinAPIUtilities.WmCpyDta_MaxDataLen());
                // The COPYDATA block pointed to by lParam is decoded into tag and data, and
                // nothing is handled unless decoding succeeds.
                if (WMCopyDataUtilities.getMessage(0, 0, m.LParam.ToInt32(), tag, data))
                {
                    handleMessage(tag.ToString(), data.ToString());
                }
            }
            else if (m.Msg == WM_HOTKEY)
            {
                // WParam carries the id given to RegisterHotKey.
                reportHotkey(m.WParam.ToInt32());
            }
            // Every message, handled or not, still goes to the base form for default processing.
            base.WndProc(ref m);
        }

        private void handleMessage(string tag, string data)
        {
            switch (tag)
            {
                case WMCopyDataUtilities.REGISTER_SWITCHER_HOTKEY:
                    register(SWITCHER_ID, toHotkey(data), HotkeyRegsiteredFailedContants.HOTKEY_FOR_SWITCHER, WMCopyDataUtilities.CHECK_APP_HOTKEY);
                    break;
                case WMCopyDataUtilities.REGISTER_PREV_HOTKEY:
                    register(PREVIOUS_ID, toHotkey(data), HotkeyRegsiteredFailedContants.HOTKEY_FOR_PREVIOUS_SPACE, WMCopyDataUtilities.CHECK_APP_HOTKEY);
                    break;
                case WMCopyDataUtilities.REGISTER_NEXT_HOTKEY:
                    register(NEXT_ID, toHotkey(data), HotkeyRegsiteredFailedContants.HOTKEY_FOR_NEXT_SPACE, WMCopyDataUtilities.CHECK_APP_HOTKEY);
                    break;
                case WMCopyDataUtilities.REGISTER_SPACE_HOTKEY:
                    // The post-increment spends an id even when registration then fails or the key
                    // is None.
                    register(_nextSpaceId++, toHotkey(data), HotkeyRegsiteredFailedContants.HOTKEY_FOR_SPACE, WMCopyDataUtilities.CHECK_SPACE_HOTKEY);
                    break;
                case WMCopyDataUtilities.UNREGISTER_SWITCHER_HOTKEY:
                    unregister(SWITCHER_ID);
                    break;
                case WMCopyDataUtilities.UNREGISTER_PREV_HOTKEY:
                    unregister(PREVIOUS_ID);
                    break;
                case WMCopyDataUtilities.UNREGISTER_NEXT_HOTKEY:
                    unregister(NEXT_ID);
                    break;
                case WMCopyDataUtilities.UNREGISTER_SPACE_HOTKEY:
                    // Only a space hotkey named in the data is released.
                    if (data.Length > 0)
                    {
                        MyHotkey hotkey = toHotkey(data);
                        // The keys are copied first because unregister removes entries, and
                        // changing a Dictionary while enumerating it throws.
                        foreach (int id in new List<int>(_hotkeys.Keys))
                        {
                            // Ids below FIRST_SPACE_ID are skipped, so a fixed hotkey equal to the
                            // key stays registered, while every matching space entry is released.
                            if (id >= FIRST_SPACE_ID && _hotkeys[id].Equals(hotkey))
                                unregister(id);
                        }
                    }
                    break;
                case WMCopyDataUtilities.CHANGE_WALLPAPER:
                    WallpaperUtilities.changeWallpaperInThread((WallpaperInfo)XMLUtilities.toObject(data, new WallpaperInfo()));
                    break;
                case WMCopyDataUtilities.REMOVE_WALLPAPER:
                    // The data is ignored here, and the removal gets a WallpaperInfo whose path is
                    // an empty string.
                    WallpaperInfo empty = new WallpaperInfo();
                    empty.path = string.Empty;
                    WallpaperUtilities.removeWallpaperInThread(empty);
                    break;
                case WMCopyDataUtilities.CHANGE_COLOR:
                    // The data is a hex string read as a 32-bit ARGB value: "FF0000FF" wraps to
                    // -16776961, which is alpha FF and blue FF. A six-digit value gives alpha 0,
                    // and text that is not hex throws FormatException.
                    WallpaperUtilities.applyDesktopColor(Color.FromArgb(Convert.ToInt32(data, 16)));
                    break;
                case WMCopyDataUtilities.SHOW_TAG_ON_DESKTOP:
                    showTag((Tag)XMLUtilities.toObject(data, new Tag()));
                    break;
                case WMCopyDataUtilities.LAUNCH_APPLICATION:
                    Process.Start(((MyApplication)XMLUtilities.toObject(data, new MyApplication())).path);
                    break;
                case WMCopyDataUtilities.APP_EXIT:
                    Application.Exit();
                    break;
            }
        }

        private static MyHotkey toHotkey(string xml)
        {
            return (MyHotkey)XMLUtilities.toObject(xml, new MyHotkey());
        }

        /// <summary>
        /// A hotkey of Keys.None is skipped. A key that cannot be registered is reported with the
        /// failure code and its XML, then the check tag that makes the listener show them.
        /// </summary>
        private void register(int id, MyHotkey hotkey, string failedCode, string checkTag)
        {
            // The key that held this id before is released first, so a new registration replaces
            // it, and a Keys.None request just leaves the id free.
            unregister(id);
            if (hotkey.Hotkey == Keys.None)
            {
                return;
            }
            // The id is stored in the hotkey so the XML sent on a press or a failure carries it.
            hotkey.Id = (uint)id;
            if (WinAPIUtilities.RegisterHotKey(this.Handle, id, hotkey.Modifiers, (int)hotkey.Hotkey))
            {
                _hotkeys[id] = hotkey;
            }
            else
            {
                // The failure code with the key's XML goes first, then the check tag.
                send(failedCode, XMLUtilities.toXMLString(hotkey));
                send(checkTag, string.Empty);
            }
        }

        private void unregister(int id)
        {
            // UnregisterHotKey is called only for ids that registered, so an unknown or failed id
            // makes no native call.
            if (_hotkeys.Remove(id))
            {
                WinAPIUtilities.UnregisterHotKey(this.Handle, id);
            }
        }

        private void reportHotkey(int id)
        {
            MyHotkey hotkey;
            // A press on an id that is not in the table is ignored.
            if (!_hotkeys.TryGetValue(id, out hotkey))
            {
                return;
            }
            if (id == SWITCHER_ID)
            {
                send(WMCopyDataUtilities.SHOW_WINDOWS_SPACE_SWITCHER, string.Empty);
            }
            else if (id == PREVIOUS_ID || id == NEXT_ID)
            {
                // Previous and next send the same tag, and the listener tells them apart by the Id
                // inside the XML.
                send(WMCopyDataUtilities.SHOW_WINDOWS_SPACE_PREVIEW, XMLUtilities.toXMLString(hotkey));
            }
            else
            {
                // Every id from FIRST_SPACE_ID upward is a space hotkey.
                send(WMCopyDataUtilities.SHOW_SPACE, XMLUtilities.toXMLString(hotkey));
            }
        }

        /// <summary>
        /// Draws the label at its position in the primary screen's working area, sized to its
        /// text.
        /// </summary>
        private void showTag(Tag tag)
        {
            Font font = new Font(FontFamily.GenericSansSerif, 36F, FontStyle.Bold);
            SizeF size;
            using (Graphics g = this.CreateGraphics())
            {
                // The label is measured with this window's graphics in the same font that is used
                // to draw it.
                size = g.MeasureString(tag.name, font);
            }
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // The top-left corner is the default, which covers TopLeft and any position not listed
            // below.
            int x = area.Left, y = area.Top;
            switch ((TagPostion)tag.postion)
            {
                case TagPostion.TopRight:
                    x = area.Right - (int)size.Width;
                    break;
                case TagPostion.Center:
                    // Centering subtracts the text size from the area: a 1920-wide area and
                    // 400-wide text give x = Left + 760.
                    x = area.Left + (area.Width - (int)size.Width) / 2;
                    y = area.Top + (area.Height - (int)size.Height) / 2;
                    break;
                case TagPostion.BottomLeft:
                    y = area.Bottom - (int)size.Height;
                    break;
                case TagPostion.BottomRight:
                    x = area.Right - (int)size.Width;
                    y = area.Bottom - (int)size.Height;
                    break;
            }
            WallpaperUtilities.drawTextOnDesktop(tag, font, x, y, size);
        }
    }
}
