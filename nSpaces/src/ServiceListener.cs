/*
 * Runs an invisible window that starts the hotkey service on its first activation and then
 * receives that service's WM_COPYDATA messages. Each message carries a tag string plus a data
 * string, which for most tags is an XML-serialized MyHotkey. When the service reports it has
 * loaded, the window re-reads settings and spaces and asks the service to register the switcher,
 * previous, next and per-space hotkeys. It then applies the wallpaper, color, tag and applications
 * of the space named like the current desktop. Hotkey presses are handed to static handlers on
 * Program. Registration failures gather in a table until a check message, or the end of loading,
 * opens a HotkeyRegisteredFailedForm whose saved result goes back to the service as unregister and
 * register messages.
 */
using System;
using System.Windows.Forms;
using System.Text;
using Onyeyiri;

using nSpaces.Utilities;
using nSpaces.Constants;
using BS_Hotkey_Hook_Service;
using System.Collections;
using System.Collections.Generic;

namespace nSpaces
{
    public class ServiceListener : Form
    {
		#region 私有变量
        /// <summary>
        /// Replaced by the argument when the two-argument constructor is used; this initializer
        /// still runs first.
        /// </summary>
        private Setting _setting = Setting.getInstance();
        /// <summary>
        /// Keyed by the HotkeyRegsiteredFailedContants tag of each failure. The switcher, next and
        /// previous entries hold a MyHotkey, while the HOTKEY_FOR_SPACE entry holds the
        /// _space_hotkeys dictionary itself, so later space failures show through that same
        /// reference.
        /// </summary>
        private Hashtable _failed_hotkeys_table = new Hashtable();
        /// <summary>
        /// Maps a space name to its failed hotkey, for failures since the last reset form.
        /// </summary>
        private Dictionary<String, MyHotkey> _space_hotkeys = new Dictionary<string, MyHotkey>();
        private Spaces _spaces;
        /// <summary>
        /// After the loading loop this holds the last space's name. It is also the key used for a
        /// space failure whose hotkey matches no space.
        /// </summary>
        private string _space_name;
        /// <summary>
        /// True only until the first Activated event, so the service is started once per form.
        /// </summary>
        private bool _isActivated = true;
		#endregion
		#region 构造函数
		public ServiceListener()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor runs first, so InitializeComponent has wired the event
        /// handlers before these fields are set.
        /// </summary>
        public ServiceListener(Setting s, Spaces ss)
            : this()
        {
            this._setting = s;
			this._spaces = ss;
        }

		#endregion
		#region 事件响应
		protected override void WndProc(ref Message m)
        {
            // 0x004A is WM_COPYDATA, the message the service uses to send its tag and data
            // strings.
            if (m.Msg == 0x004A)
            {
				MyHotkey hotkey = new MyHotkey();
                // Both buffers are sized by the utility's maximum tag and data lengths, and
                // getMessage fills them from the message's LParam.
                StringBuilder builder_tag = new StringBuilder(WinAPIUtilities.WmCpyDta_MaxTagLen());
                StringBuilder builder_data = new StringBuilder(WinAPIUtilities.WmCpyDta_MaxDataLen());
                WMCopyDataUtilities.getMessage(0, 0, m.LParam.ToInt32(), builder_tag, builder_data);
                // A tag that matches no case is passed on untouched.
                switch (builder_tag.ToString())
                {
                    // "bs_bsl" stands for "BriririxService_Alvavellistener", means that
                    // briririx service tries to get briririx listener's attention.    

                    case WMCopyDataUtilities.BS_SERVICE_LOADED:
                        // Settings and spaces are re-read before anything is registered, so the
                        // service receives the stored hotkeys.
                        _setting.init();
                        _spaces.init();
                        WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_SWITCHER_HOTKEY, XMLUtilities.toXMLString(_setting.HotkeyOfSwitcher));
                        WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_PREV_HOTKEY, XMLUtilities.toXMLString(_setting.HotkeyOfShowPreWin));
                        WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_NEXT_HOTKEY, XMLUtilities.toXMLString(_setting.HotkeyOfShowNextWin));
                        // Stays null when no space name equals the current desktop's name, as when
                        // the space of this desktop was removed; nothing is applied then.
                        Space _selected = null;
                        // Each space's hotkey is registered whether or not it is the current
                        // space. When several names match the desktop, the last match is kept.
                        foreach (Space sp in _spaces)
                        {
                            // String.Equals is an exact, case-sensitive comparison, and the
                            // current desktop is queried again for every space.
                            if (sp.name.Equals(Desktop.GetCurrent().DesktopName))
                            {
                                _selected = sp;
                            }
                            _space_name = sp.name;
                            WindowUtilities.sendRegisterHotkeyMessage(WMCopyDataUtilities.REGISTER_SPACE_HOTKEY, XMLUtilities.toXMLString(sp.HotKey));
                        }
                        // Only failures already in the table are shown here; failures reported
                        // later are handled by the check messages.
                        if (_failed_hotkeys_table.Count > 0)
                        {
                            showResetKeyForm();
                        }
                        if (_selected == null)
                        {
                            break;
                        }

                        // Apply the current space's wallpaper, color, tag and applications.
                        String _wall_paper = _selected.wallpaper;
                        int _wall_paper_style = _selected.WallpaperStyle;
                        int _color = _selected.color;

                        // An empty path removes the wallpaper instead of setting one.
                        if (_wall_paper.Length > 0)
                        {
                            WallpaperInfo wi = new WallpaperInfo();
                            // A stored style with no named member is passed on as it is.
                            wi.style = (nSpaces.Utilities.WallpaperUtilities.WallpaperStyle)_wall_paper_style;
                            wi.path = _wall_paper;
                            WindowUtilities.sendWallpaperChangingMessage(XMLUtilities.toXMLString(wi));
                        }
                        else
                        {
                            WindowUtilities.sendWallpaperRemovingMessage();
                        }
                        // The color is sent for every matched space, with or without a wallpaper.
                        WindowUtilities.sendColorChangingMessage(_color);

                        // A tag is drawn only when it is not fully transparent and its position is
                        // not None, the default that new Tag objects get.
                        if (_selected.tag.opacity > 0 && _selected.tag.postion != (int)TagPostion.None)
                        {
                            WindowUtilities.sendShowTagOnDesktopMessage(XMLUtilities.toXMLString(_selected.tag));
                        }

                        // First, get all running applications.
                        if (_selected.apps != null && _selected.apps.Count > 0)
                        {
                            // The window list is read once and reused for every application.
                            Onyeyiri.Desktop.WindowCollection wc = Desktop.GetCurrent().GetWindows();
                            foreach (MyApplication app in _selected.apps)
                            {
                                // The process name is the file name without its last extension,
                                // e.g. "C:\\Tools\\edit.exe" gives "edit"; a name with no "." is kept
                                // whole.
                                String _pro_name = app.path.Substring(app.path.LastIndexOf("\\") + 1);
                                if (_pro_name.LastIndexOf(".") >= 0)
                                    _pro_name = _pro_name.Substring(0, _pro_name.LastIndexOf("."));
                                bool _isRunning = false;
                                foreach (Onyeyiri.Desktop.Window w in wc)
                                {
                                    // This is a case-sensitive substring test on window titles.
                                    // With "edit", a window titled "editor - notes" counts as
                                    // running, so no launch is sent.
                                    if (w.Text.Contains(_pro_name))
                                    {
                                        _isRunning = true;
                                        break;
                                    }
                                }
                                if (!_isRunning)
                                {
                                    // Only applications with no matching window are launched, each
                                    // by its own message.
                                    WindowUtilities.sendLaunchApplicationMessage(XMLUtilities.toXMLString(app));
                                }
                            }
                        }
                        break;
                    // "bs_sess" stands for "BriririxService_Switcherhotkey_Set" , means that
                    // switcher's hotkey will be set.
                    case WMCopyDataUtilities.SHOW_WINDOWS_SPACE_SWITCHER:
                        // The data string is not read for this tag.
                        Program._SwitcherHotkey_OnHotkey();
                        break;
                    // "bs_swsp" stands for "BriririxService_Switcherhotkey_Set", means that
                    // previous or next space's thumbnail will be shown.
                    case WMCopyDataUtilities.SHOW_WINDOWS_SPACE_PREVIEW:
                        // The data string is the XML of the pressed MyHotkey, passed to the
                        // handler as parsed.
                        hotkey = (MyHotkey)XMLUtilities.toObject(builder_data.ToString(), hotkey);
                        Program._PreviewFormHotkey_OnHotkey(hotkey);
                        break;
                    // "bs_ss" stands for "BriririxService_SpaceSwitching", means that
                    // current space is to be switched.
                    case WMCopyDataUtilities.SHOW_SPACE:
                        hotkey = (MyHotkey)XMLUtilities.toObject(builder_data.ToString(), hotkey);
                        Program._SpaceHotkey_OnHotkey(hotkey);
                        break;
                    // The switcher's hotkey could not be registered. The service sends
                    // "check_app_key" after each failure, which clears the table before the next
                    // one arrives.
                    case HotkeyRegsiteredFailedContants.HOTKEY_FOR_SWITCHER:
                        hotkey = (MyHotkey)XMLUtilities.toObject(builder_data.ToString(), hotkey);
                        _failed_hotkeys_table.Add(HotkeyRegsiteredFailedContants.HOTKEY_FOR_SWITCHER, hotkey);
                        break;
                    // The next space's hotkey failed.
                    case HotkeyRegsiteredFailedContants.HOTKEY_FOR_NEXT_SPACE:
                        hotkey = (MyHotkey)XMLUtilities.toObject(builder_data.ToString(), hotkey);
                        _failed_hotkeys_table.Add(HotkeyRegsiteredFailedContants.HOTKEY_FOR_NEXT_SPACE, hotkey);
                        break;
                    // The previous space's hotkey failed.
                    case HotkeyRegsiteredFailedContants.HOTKEY_FOR_PREVIOUS_SPACE:
                        hotkey = (MyHotkey)XMLUtilities.toObject(builder_data.ToString(), hotkey);
                        _failed_hotkeys_table.Add(HotkeyRegsiteredFailedContants.HOTKEY_FOR_PREVIOUS_SPACE, hotkey);
                        break;
                    // A space's hotkey failed.
                    case HotkeyRegsiteredFailedContants.HOTKEY_FOR_SPACE:
                        hotkey = (MyHotkey)XMLUtilities.toObject(builder_data.ToString(), hotkey);
                        // The replies come after all registrations are sent, so the space is the
                        // one whose hotkey failed, not the last one sent.
                        foreach (Space sp in _spaces)
                        {
                            // MyHotkey.Equals ignores Id, so a match needs only the same key and
                            // modifiers. If several spaces match, the last one's name is used; if
                            // none does, _space_name keeps its earlier value.
                            if (sp.HotKey.Equals(hotkey))
                            {
                                _space_name = sp.name;
                            }
                        }
                        // The space failures since the last reset form share one dictionary keyed
                        // by space name; a space that fails again replaces its entry.
                        _space_hotkeys[_space_name] = hotkey;
                        _failed_hotkeys_table.Add(HotkeyRegsiteredFailedContants.HOTKEY_FOR_SPACE, _space_hotkeys);
                        break;
                    // Both check tags act the same way: they open the reset form only if something
                    // failed.
                    case WMCopyDataUtilities.CHECK_APP_HOTKEY:
                        if (_failed_hotkeys_table.Count > 0)
                        {
                            showResetKeyForm();
                        }
                        break;
                    case WMCopyDataUtilities.CHECK_SPACE_HOTKEY:
                        if (_failed_hotkeys_table.Count > 0)
                        {
                            showResetKeyForm();
                        }
                        break;
                }
            }
            // Every message, WM_COPYDATA included, still goes through the default processing.
            base.WndProc(ref m);
        }
		#endregion
		#region 辅助函数
		/// <summary>
		/// Called when the reset form saves, with both dictionaries keyed by the tag each hotkey
		/// message uses. Unregistering comes first, so combinations given up are released before
		/// new ones are requested. Failures of the new registrations arrive again through WndProc.
		/// </summary>
		private void hrff_DataSaved(Dictionary<String, MyHotkey> keys, Dictionary<String, MyHotkey> unkeys)
        {
            foreach (String tag in unkeys.Keys)
            {
                WindowUtilities.sendUnregisterHotkeyMessage(tag);
            }

            foreach (String tag in keys.Keys)
            {
                WindowUtilities.sendRegisterHotkeyMessage(tag, XMLUtilities.toXMLString(keys[tag]));
            }
        }
        /// <summary>
        /// An already running service is stopped, so that HotkeyListener_Activated starts a new one
        /// given this window's handle.
        /// </summary>
        private void HotkeyListener_Load(object sender, EventArgs e)
        {
            if (WindowUtilities.isHotkeyServiceStarted())
            {
                WindowUtilities.killBsHotkeyService();
            }
            WindowState = FormWindowState.Minimized;
        }

        private void HotkeyListener_Activated(object sender, EventArgs e)
        {
            if (_isActivated)
            {
                // The handle is what the service start receives, and WndProc then gets the
                // service's messages on it.
                int selfHWnd = this.Handle.ToInt32();
                WindowUtilities.startBriririxServiceInThread(selfHWnd);
                // The form is hidden but stays alive to receive messages.
                this.Hide();
            }
            _isActivated = false;
        }

        private void ServiceListener_FormClosed(object sender, FormClosedEventArgs e)
        {
            this._failed_hotkeys_table = null;
            this._space_hotkeys = null;
        }

        private void showResetKeyForm()
        {
            // The form gets a copy because the live table is cleared right after Show, and the
            // space failures a new dictionary; new failures can then collect without changing
            // what the form shows.
            HotkeyRegisteredFailedForm _failed_hotkey_form = new HotkeyRegisteredFailedForm((Hashtable)_failed_hotkeys_table.Clone(), _setting, _spaces);
            // Subscribed before Show, so a save made in the form reaches hrff_DataSaved.
            _failed_hotkey_form.DataSaved += new HotkeyRegisteredFailedForm.Saved(hrff_DataSaved);
            _failed_hotkey_form.Show();
            _failed_hotkeys_table.Clear();
            // A new dictionary is used rather than Clear because Hashtable.Clone is shallow. The
            // form's copy still points at the old dictionary, which must keep its entries.
            _space_hotkeys = new Dictionary<String, MyHotkey>();
        }
		#endregion
		#region Windows窗体设计器生成的代码

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a window that is never seen: zero opacity, no border and no taskbar button, yet
        /// it has a handle that messages can reach. The Load, Activated and FormClosed handlers
        /// wired here drive the service's lifetime.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ServiceListener
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServiceListener";
            this.Opacity = 0;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "HotkeyListener";
            this.Load += new System.EventHandler(this.HotkeyListener_Load);
            this.Activated += new System.EventHandler(this.HotkeyListener_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ServiceListener_FormClosed);
            this.ResumeLayout(false);

        }
		#endregion
        #region 组件变量

        private System.ComponentModel.IContainer components;
		#endregion
    }
    /// <summary>
    /// Label drawn on a desktop. Position None is the default and means it is not shown; opacity 0
    /// also hides it.
    /// </summary>
    [Serializable]
    public class Tag
    {
        /// <summary>
        /// Defaults come from the field initializers below.
        /// </summary>
        public Tag()
        {}

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public int color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }
        public int opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
            }
        }
        /// <summary>
        /// Holds a TagPostion value as an int; WndProc compares it with TagPostion.None.
        /// </summary>
        public int postion
        {
            get
            {
                return _postion;
            }
            set
            {
                _postion = value;
            }
        }

        private string _name = string.Empty;
        /// <summary>
        /// Stored as an ARGB int, like the color a space holds.
        /// </summary>
        private int _color = System.Drawing.Color.Gray.ToArgb();
        private int _postion = (int)TagPostion.None;
        /// <summary>
        /// Starts fully opaque, so a new tag is hidden only by its None position; WndProc treats 0
        /// as hidden.
        /// </summary>
        private int _opacity = 255;
    }
    [Serializable]
    public class MyHotkey
    {
        private System.Windows.Forms.Keys _hotkey;
        private int _Modifiers;
        /// <summary>
        /// Kept with the hotkey but left out of Equals and GetHashCode.
        /// </summary>
        private uint _id;

        public MyHotkey()
        { }

        public MyHotkey(Keys k, int m)
        {
            this._hotkey = k;
            this._Modifiers = m;
        }

        public System.Windows.Forms.Keys Hotkey
        {
            get { return _hotkey; }
            set { _hotkey = value; }
        }
        public int Modifiers
        {
            get { return _Modifiers; }
            set { _Modifiers = value; }
        }
        public uint Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// With Modifiers of MOD_ALT | MOD_CONTROL and Keys.S this gives "Alt+Ctrl+S"; with no
        /// flags set it is just "S".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Only the combinations listed get a prefix; any other value, such as Ctrl+Shift+Win,
            // shows just the key name.
            switch ((nSpaces.Utilities.HotkeyUtilities.KeyFlags)_Modifiers)
            {
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_ALT: sb.Append("Alt");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_CONTROL: sb.Append("Ctrl"); sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_SHIFT: sb.Append("Shift"); sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_WIN: sb.Append("Win");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_ALT | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_CONTROL:
                    sb.Append("Alt");sb.Append("+");sb.Append("Ctrl");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_ALT | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_SHIFT:
                    sb.Append("Alt");sb.Append("+"); sb.Append("Shift");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_ALT | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_WIN:
                    sb.Append("Alt");sb.Append("+");sb.Append("Win");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_CONTROL | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_SHIFT:
                    sb.Append("Ctrl");sb.Append("+");sb.Append("Shift");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_CONTROL | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_WIN:
                    sb.Append("Ctrl");sb.Append("+"); sb.Append("Win");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_WIN | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_SHIFT:
                    // For Win with Shift, Shift is written first.
                    sb.Append("Shift");sb.Append("+");sb.Append("Win");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_ALT | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_CONTROL | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_SHIFT:
                    sb.Append("Alt");sb.Append("+"); sb.Append("Ctrl");sb.Append("+");sb.Append("Shift");sb.Append("+"); break;
                case nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_ALT | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_CONTROL | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_SHIFT | nSpaces.Utilities.HotkeyUtilities.KeyFlags.MOD_WIN:
                    sb.Append("Alt");sb.Append("+"); sb.Append("Ctrl");sb.Append("+");sb.Append("Shift");sb.Append("+");sb.Append("Win");sb.Append("+"); break;
            }
            // Keys.ToString gives the enum member's name, such as "Right" or "S".
            return sb.Append(_hotkey.ToString()).ToString();
        }

        /// <summary>
        /// Only the key and modifiers are compared, so a hotkey parsed from a message equals a
        /// space's hotkey whatever their Ids. The is test also returns false for null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MyHotkey))
            {
                return false;
            }
            MyHotkey k = obj as MyHotkey;
            return k.Hotkey == this._hotkey && k.Modifiers == this._Modifiers;
        }

        /// <summary>
        /// Uses the same two fields as Equals, so equal hotkeys hash alike. For Keys.S (83) with
        /// Modifiers 2: 37*17 = 629, 629+83 = 712, 712*37 = 26344, and 26344+2 = 26346. Default
        /// unchecked arithmetic wraps on large values.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 17;
            result = 37 * result + (int)_hotkey;
            result = 37 * result + _Modifiers;
            return result;
        }
    }
}
