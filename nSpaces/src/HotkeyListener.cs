using System;
using System.Text;
using System.Windows.Forms;
using nSpaces.Utilities;
using BS_Hotkey_Hook_Service;

namespace nSpaces{
    /// <summary>
    /// 在 WndProc 中完成热键的监听
    /// </summary>
    public partial class HotkeyListener : Form
    {
        private Setting _setting = null;
        private Spaces _spaces = null;
        private bool _isActivated = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotkeyListener"/> class.
        /// </summary>
        public HotkeyListener()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HotkeyListener"/> class.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="ss">The ss.</param>
        public HotkeyListener(Setting s, Spaces ss)
            : this()
        {
            _setting = s;
            _spaces = ss;
        }

        /// <summary>
        /// 钩子消息处理函数
        /// </summary>
        /// <param name="m">Windows消息</param>
        protected override void WndProc(ref Message m)
        {
            // Message 74 is WM_COPYDATA (0x4A), the channel the helper hotkey service uses to send
            // a tag and a payload to this window's handle.
            if (m.Msg == 74){
                MyHotkey hot = new MyHotkey();
                StringBuilder msg_type = new StringBuilder(WinAPIUtilities.WmCpyDta_MaxTagLen());
                StringBuilder msg = new StringBuilder(WinAPIUtilities.WmCpyDta_MaxDataLen());
                WMCopyDataUtilities.getMessage(0, 0, m.LParam.ToInt32(), msg_type, msg);
                // The tag must be numeric text; int.Parse throws on an empty or non-numeric tag,
                // so the message has to be filled in before this switch.
                switch (int.Parse(msg_type.ToString()))
                {
                    // Tag 4 is a refresh: settings and spaces are reloaded first, so every later
                    // step reads the new configuration.
                    case 4:
                        _setting.init();
                        _spaces.init();
                        Space sp = null;

                        // Every space's hotkey is registered again, not only the current one,
                        // because a refresh can change any of them.
                        foreach (Space s in _spaces)
                        {
                            WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_SPACE_HOTKEY, XMLUtilities.toXMLString(s.HotKey));
                            if (s.name.Equals(Onyeyiri.Desktop.GetCurrent().DesktopName))
                            {
                                sp = s;
                            }
                        }

                        // sp stays null when no space name matches the current desktop name; the
                        // look and the applications are then left as they are.
                        if (null != sp)
                        {
                            string wp = sp.wallpaper;
                            int wpst = sp.WallpaperStyle;
                            int color = sp.color;
                            // An empty wallpaper path removes the wallpaper instead of setting one;
                            // the colour is sent in both branches.
                            if (0 != wp.Length)
                            {
                                WallpaperInfo wallpaper = new WallpaperInfo();
                                // A stored style with no named member is passed on as it is.
                                wallpaper.style = (WallpaperUtilities.WallpaperStyle)wpst;
                                wallpaper.path = wp;
                                WindowUtilities.sendWallpaperChangingMessage(XMLUtilities.toXMLString(wallpaper));
                                WindowUtilities.sendColorChangingMessage(color);
                            }
                            else
                            {
                                WindowUtilities.sendWallpaperRemovingMessage();
                                WindowUtilities.sendColorChangingMessage(color);
                            }
                        }

                        WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_SWITCHER_HOTKEY, XMLUtilities.toXMLString(_setting.HotkeyOfSwitcher));
                        WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_PREV_HOTKEY, XMLUtilities.toXMLString(_setting.HotkeyOfShowPreWin));
                        WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_NEXT_HOTKEY, XMLUtilities.toXMLString(_setting.HotkeyOfShowNextWin));

                        if (null != sp && null != sp.apps && 0 != sp.apps.Count)
                        {
                            Onyeyiri.Desktop.WindowCollection desktopWindows = Onyeyiri.Desktop.GetCurrent().GetWindows();
                            foreach (MyApplication app in sp.apps)
                            {
                                // The process name is the file name without folder or extension:
                                // for C:\Tools\notepad.exe, appname is "notepad". A name with no
                                // dot is kept whole.
                                string appname = app.path.Substring(app.path.LastIndexOf("\\") + 1);
                                if (appname.LastIndexOf(".") >= 0)
                                    appname = appname.Substring(0, appname.LastIndexOf("."));
                                Boolean appIsStarted = false;
                                foreach (Onyeyiri.Desktop.Window win in desktopWindows)
                                {
                                    // A program counts as running when any window title on the
                                    // current desktop contains appname, so a longer title that
                                    // only includes it also counts.
                                    if (win.Text.Contains(appname))
                                    {
                                        appIsStarted = true;
                                        break;
                                    }
                                }
                                if (!appIsStarted)
                                {
                                    WindowUtilities.sendLaunchApplicationMessage(XMLUtilities.toXMLString(app));
                                }
                            }
                        }
                        break;
                    case 1:
                        Program._SwitcherHotkey_OnHotkey();
                        break;
                    case 2:
                        // The payload is a MyHotkey as XML; the new instance passed in tells
                        // toObject the target type.
                        hot = (MyHotkey)XMLUtilities.toObject(msg.ToString(), hot);
                        Program._PreviewFormHotkey_OnHotkey(hot);
                        break;
                    case 3:
                        hot = (MyHotkey)XMLUtilities.toObject(msg.ToString(), hot);
                        Program._SpaceHotkey_OnHotkey(hot);
                        break;
                    default:
                        break;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// When The Form is loaded
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HotkeyListener_Load(object sender, EventArgs e)
        {
            // A service still running from an earlier session is stopped, so the one started in
            // Activated has this window's handle.
            if (WindowUtilities.isHotkeyServiceStarted())
            {
                WindowUtilities.killBsHotkeyService();
            }
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Handles the Activated event of the HotkeyListener control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HotkeyListener_Activated(object sender, EventArgs e)
        {
            // The service is started once, on the first activation; _isActivated is cleared
            // afterwards so later activations do not start it again.
            if (_isActivated)
            {
                int handle = this.Handle.ToInt32();
                WindowUtilities.startBriririxServiceInThread(handle);
            }
            _isActivated = false;
        }
    }
}
