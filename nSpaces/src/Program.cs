using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BS_Hotkey_Hook_Service;
using nSpaces.Utilities;

namespace nSpaces
{
    /// <summary>
    /// The start of the tray program and the actions of the hotkeys that the hotkey service
    /// reports to the listener.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Set by the tray menu's lock entry; while it is set the hotkeys do nothing.
        /// </summary>
        public static bool AppIsLocked = false;

        private static Setting _setting;
        private static Spaces _spaces;
        private static MyNotifyIcon _notifyIcon;
        private static ServiceListener _listener;
        private static SpaceSwitcherForm _swf;
        private static PreviewSpaceForm _pvf;
        private static Space _previewSpace;

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            init();
            _notifyIcon = new MyNotifyIcon(_setting, _spaces);
            _notifyIcon.SettingDataSaved += delegate(Setting s) { restartService(); };
            _notifyIcon.SpaceSettingDataSaved += delegate(Spaces ss) { restartService(); };
            _notifyIcon.show();
            _listener = new ServiceListener(_setting, _spaces);
            Application.Run(_listener);
            _notifyIcon.hide();
            WindowUtilities.sendExitMessage();
        }

        /// <summary>
        /// Creates the data folder and reads the settings and spaces.
        /// </summary>
        public static void init()
        {
            FileUtilities.createFolder(FileUtilities.getLocalDataPath());
            _setting = Setting.getInstance();
            _setting.init();
            _spaces = Spaces.getInstance();
            _spaces.init();
        }

        /// <summary>
        /// A new service registers the saved hotkeys and applies the current space again when
        /// it says it is loaded.
        /// </summary>
        private static void restartService()
        {
            WindowUtilities.killBsHotkeyService();
            WindowUtilities.startBriririxServiceInThread(_listener.Handle.ToInt32());
        }

        public static void _SwitcherHotkey_OnHotkey()
        {
            if (AppIsLocked || _swf != null)
            {
                return;
            }
            _swf = new SpaceSwitcherForm(_spaces, _setting);
            _swf.Closed += delegate() { _swf = null; };
            _swf.Show();
            _swf.Activate();
        }

        /// <summary>
        /// Shows the space before or after the current one, or, while the preview is open, the
        /// one before or after the space it shows.
        /// </summary>
        public static void _PreviewFormHotkey_OnHotkey(MyHotkey hotkey)
        {
            if (AppIsLocked || _spaces.Count == 0)
            {
                return;
            }
            Space from = _pvf != null ? _previewSpace : SpaceUtilities.getCurrentSpace(_spaces);
            LinkedListNode<Space> node = from == null ? _spaces.First : _spaces.Find(from);
            if (hotkey.Equals(_setting.HotkeyOfShowPreWin))
            {
                node = node.Previous ?? _spaces.Last;
            }
            else if (hotkey.Equals(_setting.HotkeyOfShowNextWin))
            {
                node = node.Next ?? _spaces.First;
            }
            else
            {
                return;
            }
            _previewSpace = node.Value;
            if (_pvf == null)
            {
                _pvf = new PreviewSpaceForm(_previewSpace);
                _pvf.Closed += delegate() { _pvf = null; };
                _pvf.Show();
            }
            else
            {
                _pvf.change(_previewSpace);
            }
        }

        /// <summary>
        /// Switches to the space with that hotkey, once its password, if it has one, is given.
        /// </summary>
        public static void _SpaceHotkey_OnHotkey(MyHotkey hotkey)
        {
            if (AppIsLocked)
            {
                return;
            }
            Space space = null;
            foreach (Space s in _spaces)
            {
                if (s.HotKey.Equals(hotkey))
                {
                    space = s;
                    break;
                }
            }
            if (space == null || !PasswordForm.isConfirmed(space))
            {
                return;
            }
            SpaceUtilities.showDesktop(space);
        }
    }
}
