/*
 * Keeps the program's user settings in one shared Setting object that is reached through
 * getInstance. init() first writes a file from the Properties.Settings defaults if none exists,
 * then always reads the XML settings file back. So the values in use are the ones that went
 * through the file. save() turns the object into an XML string and writes it to the settings file
 * in the local data folder. Callers should run getInstance and then init before reading values;
 * until then the field defaults hold.
 */
using nSpaces.Utilities;

using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BS_Hotkey_Hook_Service
{
    [Serializable]
    public class Setting
    {
        /// <summary>
        /// The shared object. loadFromUserSettings replaces it with the object read from the file,
        /// so it can differ from the object init was called on.
        /// </summary>
        private static Setting _instance = null;
        /// <summary>
        /// Stays null until init or the Password setter assigns it.
        /// </summary>
        private string _password;

        /// <summary>
        /// Creates the single instance on first call. After init(), the object returned is the one
        /// read from the settings file.
        /// </summary>
        public static Setting getInstance() {
            if (_instance == null) {
                _instance = new Setting();
            }
            return _instance;
        }

        /// <summary>
        /// Private, so code outside the class gets the object through getInstance.
        /// </summary>
        private Setting() { }

        /// <summary>
        /// These defaults apply until init() runs; the three hotkeys have no key until then, and
        /// keep none when the settings file leaves them out.
        /// </summary>
        bool _isStartup = true;
        nSpaces.MyHotkey _myHotkey = new nSpaces.MyHotkey();
        nSpaces.MyHotkey _myShowNextHotkey = new nSpaces.MyHotkey();
        nSpaces.MyHotkey _myShowPreHotkey = new nSpaces.MyHotkey();
        int _spaceCount = 4;
        bool _isPasswordNeeded = false;

        int _switcherRows=2, _switcherCols=2;

        bool _isBackgroundImageShowed = true;

        public bool IsStartup
        {
            get { return _isStartup; }
            set { _isStartup = value; }
        }
        public nSpaces.MyHotkey HotkeyOfSwitcher
        {
            get { return _myHotkey; }
            set { _myHotkey = value; }
        }
        public nSpaces.MyHotkey HotkeyOfShowNextWin {
            get { return _myShowNextHotkey; }
            set { _myShowNextHotkey = value; }
        }
        public nSpaces.MyHotkey HotkeyOfShowPreWin
        {
            get { return _myShowPreHotkey; }
            set { _myShowPreHotkey = value; }
        }
        public int SpaceCount
        {
            get { return _spaceCount; }
            set { _spaceCount = value; }
        }
        public String Password {
            get {
                return _password;
            }
            set
            {
                _password = value;
            }
        }
        public bool isPasswordNeeded {
            get {
                return _isPasswordNeeded;
            }
            set
            {
                _isPasswordNeeded = value;
            }
        }

        public int SwitcherRows
        {
            get { return _switcherRows; }
            set { _switcherRows = value; }
        }
        public int SwitcherCols
        {
            get { return _switcherCols; }
            set { _switcherCols = value; }
        }

        public bool isBackgroundImageShowed {
            get {
                return _isBackgroundImageShowed;
            }
            set {
                _isBackgroundImageShowed = value;
            }
        }

        /// <summary>
        /// Reads the settings file; on a first run, with no file yet, the defaults of
        /// Properties.Settings are taken and saved.
        /// </summary>
        public void init() {
            if (!FileUtilities.isFileExist(FileUtilities.getSettingFilePath())) {
                nSpaces.Properties.Settings d = nSpaces.Properties.Settings.Default;
                _isStartup = d.startup;
                _spaceCount = d.space_count;
                _password = d.password;
                _isPasswordNeeded = d.enter_password_to_exit;
                _isBackgroundImageShowed = d.show_background_image_on_thumbnail;
                _switcherRows = d.switcher_rows;
                _switcherCols = d.switcher_columns;
                _myHotkey = new nSpaces.MyHotkey(d.hotkey, d.modifiers);
                _myShowPreHotkey = new nSpaces.MyHotkey(d.hotkey_show_pre_win, d.modifiers_show_pre_win);
                _myShowNextHotkey = new nSpaces.MyHotkey(d.hotkey_show_next_win, d.modifiers_show_next_win);
                // Writing the defaults first gives loadFromUserSettings below a file to read. That
                // way the first run and later runs end on the same path.
                save();
            }
            loadFromUserSettings();
        }

        public void save() {
            // The folder is created before the write, since on a first run the local data folder
            // may not exist yet.
            FileUtilities.createFolder(FileUtilities.getLocalDataPath());
            FileUtilities.update(XMLUtilities.toXMLString(this), FileUtilities.getSettingFilePath());
        }

        private void loadFromUserSettings() {
            // The file text is turned back into an object and cast to Setting, with the current
            // shared object also passed to the converter.
            Setting temp = (Setting)XMLUtilities.toObject(FileUtilities.read(FileUtilities.getSettingFilePath()),_instance);
            // From here getInstance returns temp. The copies below bring this object to the same
            // values, so a caller that kept the earlier reference still sees what was read.
            _instance = temp;
            _isStartup = temp.IsStartup;
            _spaceCount = temp.SpaceCount;
            _password = temp.Password;
            _isPasswordNeeded = temp.isPasswordNeeded;
            _isBackgroundImageShowed = temp.isBackgroundImageShowed;

            _switcherRows = temp.SwitcherRows;
            _switcherCols = temp.SwitcherCols;
            {
                // Each hotkey is rebuilt from Hotkey and Modifiers only, so no other MyHotkey
                // state is carried over.
                nSpaces.MyHotkey h = new nSpaces.MyHotkey();
                h.Hotkey = temp.HotkeyOfSwitcher.Hotkey;
                h.Modifiers = temp.HotkeyOfSwitcher.Modifiers;
                _myHotkey = h;
            }{
                nSpaces.MyHotkey h = new nSpaces.MyHotkey();
                h.Hotkey = temp.HotkeyOfShowNextWin.Hotkey;
                h.Modifiers = temp.HotkeyOfShowNextWin.Modifiers;
                _myShowNextHotkey = h;
            }{
                nSpaces.MyHotkey h = new nSpaces.MyHotkey();
                h.Hotkey = temp.HotkeyOfShowPreWin.Hotkey;
                h.Modifiers = temp.HotkeyOfShowPreWin.Modifiers;
                _myShowPreHotkey = h;
            }
        }
    }
}
