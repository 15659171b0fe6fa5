/*
 * Shows a settings dialog that copies values from a Setting object into checkboxes and text boxes,
 * lets the user edit them, and writes them back. On load it fills the captions from resource
 * strings for the current UI culture, hooks the key and button handlers, and then calls
 * loadSettings. Each of the three hotkey rows pairs four modifier checkboxes with a read-only text
 * box. The box's Text shows the captured key, and its Name holds the key code that saveSettings
 * parses back. Saving checks the password pair, writes the Setting, updates the current user's Run
 * registry value, raises DataSaved and closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using nSpaces.Utilities;
using BS_Hotkey_Hook_Service;

namespace nSpaces
{
    public partial class SettingsForm : Form
    {
        #region "Close Event"
        /// <summary>
        /// Raised from FormClosed, so it fires whenever the form closes: from Cancel, from Save
        /// after DataSaved, or from the window itself.
        /// </summary>
        public delegate void ClosedHandler();
        public event ClosedHandler Closed;

        private void SettingsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.Closed != null)
                this.Closed();
        }
        #endregion

        public delegate void SavedHandler();
        public event SavedHandler DataSaved;

        /// <summary>
        /// The instance that loadSettings fills the controls from and saveSettings writes back to.
        /// </summary>
        private Setting _Setting = Setting.getInstance();

        public SettingsForm()
        {
            InitializeComponent();

            // Wires the closing path that raises Closed. The designer only wires Load.
            this.FormClosed += new FormClosedEventHandler(SettingsForm_FormClosed);
            this.Font = System.Drawing.SystemFonts.DialogFont;
            this.Text = MyResourceManager.getInstance("nSpaces").getString("SettingsFormTitle", System.Threading.Thread.CurrentThread.CurrentUICulture);
            // Enter triggers Save, including its password check, and Escape triggers Cancel.
            this.AcceptButton = btnSave;
            this.CancelButton = btnCancel;
            this.Icon = System.Drawing.Icon.FromHandle(nSpaces.Properties.Resources.setting16.GetHicon());
        }

        private void SettingsForm_Load(object sender, EventArgs e)
        {
            this.groupBox1.Text = MyResourceManager.getInstance("nSpaces").getString("Applications", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.groupBox2.Text = MyResourceManager.getInstance("nSpaces").getString("SwitcherFormTitle", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.chkStartup.Text = MyResourceManager.getInstance("nSpaces").getString("LaunchnSpacesOnLogin", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.chkEnterPassword.Text = MyResourceManager.getInstance("nSpaces").getString("MustEnterPasswordToExitnSpaces", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.chkShowBackgroundImage.Text = MyResourceManager.getInstance("nSpaces").getString("ShowBackgroundImageOnEachThumbnail", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.label1.Text = MyResourceManager.getInstance("nSpaces").getString("HotKeyForSwitcher", System.Threading.Thread.CurrentThread.CurrentUICulture) + ":";
            this.label3.Text = MyResourceManager.getInstance("nSpaces").getString("Password", System.Threading.Thread.CurrentThread.CurrentUICulture) + ":";
            this.label4.Text = MyResourceManager.getInstance("nSpaces").getString("Confirm", System.Threading.Thread.CurrentThread.CurrentUICulture) + ":";
            this.btnCancel.Text = MyResourceManager.getInstance("nSpaces").getString("CancelButton", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.btnSave.Text = MyResourceManager.getInstance("nSpaces").getString("SaveButton", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.label2.Text = MyResourceManager.getInstance("nSpaces").getString("PrevSpace", System.Threading.Thread.CurrentThread.CurrentUICulture);
            this.label5.Text = MyResourceManager.getInstance("nSpaces").getString("NextSpace", System.Threading.Thread.CurrentThread.CurrentUICulture);

            // Overrides the designer's tab indices for the main inputs. The modifier checkboxes
            // keep their designer values.
            this.chkStartup.TabIndex = 1;
            this.chkEnterPassword.TabIndex = 2;
            this.txtPass.TabIndex = 3;
            this.txtPass2.TabIndex = 4;
            this.txtHotkey.TabIndex = 5;
            this.txtHotkeyPrev.TabIndex = 6;
            this.txtHotkeyNext.TabIndex = 7;


            // The boxes stay read-only, so typing never edits them. Only the KeyUp handlers below
            // change their Name and Text.
            this.txtHotkey.Modified = false;
            this.txtHotkey.ReadOnly = true;
            this.txtHotkey.KeyUp += new KeyEventHandler(txtHotkey_KeyUp);

            this.txtHotkeyPrev.ReadOnly = true;
            this.txtHotkeyPrev.KeyUp += new KeyEventHandler(txtHotkeyPrev_KeyUp);

            this.txtHotkeyNext.ReadOnly = true;
            this.txtHotkeyNext.KeyUp += new KeyEventHandler(txtHotkeyNext_KeyUp);

            // This is attached before loadSettings runs, so setting Checked there already toggles
            // the password fields when the value changes.
            this.chkEnterPassword.CheckStateChanged += new EventHandler(chkEnterPassword_CheckStateChanged);
            this.btnSave.Click += new EventHandler(btnSave_Click);
            this.btnCancel.Click += new EventHandler(btnCancel_Click);

            // Runs last, after the handlers are attached and the designer names are in place. It
            // overwrites each hotkey box's Name, which saveSettings later parses as a key.
            this.loadSettings();
        }

        private void txtHotkeyNext_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete or Backspace clears this row's four modifier checkboxes. The key itself still
            // goes through setTextBoxValue.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                this.chkAltNext.Checked = this.chkCtrlNext.Checked = this.chkShiftNext.Checked = this.chkWinNext.Checked = false;

            this.setTextBoxValue(sender, e);
        }

        private void txtHotkeyPrev_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                this.chkAltPrev.Checked = this.chkCtrlPrev.Checked = this.chkShiftPrev.Checked = this.chkWinPrev.Checked = false;

            this.setTextBoxValue(sender, e);
        }

        private void txtHotkey_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                this.chkAlt.Checked = this.chkCtrl.Checked = this.chkShift.Checked = this.chkWin.Checked = false;

            this.setTextBoxValue(sender, e);
        }

        /// <summary>
        /// Stores the key from a KeyUp in the box that raised it. Name receives the key code text
        /// that saveSettings feeds to Enum.Parse, and Text receives the label shown to the user.
        /// </summary>
        private void setTextBoxValue(Object sender, KeyEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            txt.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(e.KeyCode);
            txt.Text = WindowUtilities.convertKeyCodeToString(e.KeyCode);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // A password that the confirm box does not repeat is not saved; the dialog stays open.
            if (chkEnterPassword.Checked && txtPass.Text != txtPass2.Text)
            {
                MessageBox.Show(MyResourceManager.getInstance("nSpaces").getString("WrongPassword", System.Threading.Thread.CurrentThread.CurrentUICulture), this.Text);
                return;
            }
            // The Setting is saved before DataSaved fires, so subscribers see the new values.
            // Close then raises Closed.
            this.saveSettings();
            if (this.DataSaved != null)
                this.DataSaved();

            this.Close();
        }

        /// <summary>
        /// The password and confirm boxes and their labels are shown only while the option is
        /// ticked.
        /// </summary>
        private void chkEnterPassword_CheckStateChanged(object sender, EventArgs e)
        {
            label3.Visible = chkEnterPassword.Checked;
            label4.Visible = chkEnterPassword.Checked;
            txtPass.Visible = chkEnterPassword.Checked;
            txtPass2.Visible = chkEnterPassword.Checked;
        }


        private void loadSettings()
        {
            // Called before any Setting property is read.
            this._Setting.init();

            chkStartup.Checked = this._Setting.IsStartup;
            chkEnterPassword.Checked = this._Setting.isPasswordNeeded;
            chkShowBackgroundImage.Checked = this._Setting.isBackgroundImageShowed;

            // The password boxes are filled only when the option is on. Otherwise they keep
            // whatever they held, which is empty on a new form.
            if (this._Setting.isPasswordNeeded)
            {
                this.txtPass.Text = this._Setting.Password;
                this.txtPass2.Text = this._Setting.Password;
            }

            // Set explicitly because CheckStateChanged does not fire when Checked keeps its value.
            // For example, an unticked option stays false, and the designer-visible boxes would
            // otherwise stay shown.
            this.txtPass.Visible = chkEnterPassword.Checked;
            this.txtPass2.Visible = chkEnterPassword.Checked;
            this.label3.Visible = chkEnterPassword.Checked;
            this.label4.Visible = chkEnterPassword.Checked;


            // The modifiers integer is spread over the Alt, Ctrl, Shift and Win checkboxes in that
            // order. saveSettings uses the same order with setModifiers to rebuild it.
            int modifiers = this._Setting.HotkeyOfSwitcher.Modifiers;
            WindowUtilities.setModifiersCheckBox(modifiers, this.chkAlt, this.chkCtrl, this.chkShift, this.chkWin);
            Keys key = this._Setting.HotkeyOfSwitcher.Hotkey;
            this.txtHotkey.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(key);
            this.txtHotkey.Text = WindowUtilities.convertKeyCodeToString(key);



            // The Next row edits HotkeyOfShowNextWin and the Prev row edits HotkeyOfShowPreWin,
            // with the same steps as the switcher hotkey.
            modifiers = this._Setting.HotkeyOfShowNextWin.Modifiers;
            WindowUtilities.setModifiersCheckBox(modifiers, this.chkAltNext, this.chkCtrlNext, this.chkShiftNext, this.chkWinNext);
            key = this._Setting.HotkeyOfShowNextWin.Hotkey;
            this.txtHotkeyNext.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(key);
            this.txtHotkeyNext.Text = WindowUtilities.convertKeyCodeToString(key);


            modifiers = this._Setting.HotkeyOfShowPreWin.Modifiers;
            WindowUtilities.setModifiersCheckBox(modifiers, this.chkAltPrev, this.chkCtrlPrev, this.chkShiftPrev, this.chkWinPrev);
            key = this._Setting.HotkeyOfShowPreWin.Hotkey;
            this.txtHotkeyPrev.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(key);
            this.txtHotkeyPrev.Text = WindowUtilities.convertKeyCodeToString(key);
        }

        private void saveSettings()
        {
            this._Setting.IsStartup = chkStartup.Checked;
            this._Setting.isPasswordNeeded = chkEnterPassword.Checked;
            // The second box is stored, even when the password option is unchecked; btnSave_Click
            // has checked that it repeats the first.
            this._Setting.Password = txtPass2.Text;
            this._Setting.isBackgroundImageShowed = this.chkShowBackgroundImage.Checked;

            // Rebuilds the switcher's modifier integer from the four checkboxes, in the same order
            // loadSettings used to spread it.
            int modifiers = WindowUtilities.setModifiers(this.chkAlt, this.chkCtrl, this.chkShift, this.chkWin);
            this._Setting.HotkeyOfSwitcher.Modifiers = modifiers;
            // An empty Name is parsed as "0", which is Keys.None. Any other Name must be a Keys
            // name or number, or Enum.Parse throws before anything is saved.
            this._Setting.HotkeyOfSwitcher.Hotkey = (Keys)Enum.Parse(typeof(Keys), this.txtHotkey.Name.Length == 0 ? "0" : this.txtHotkey.Name);


            modifiers = WindowUtilities.setModifiers(this.chkAltNext, this.chkCtrlNext, this.chkShiftNext, chkWinNext);
            this._Setting.HotkeyOfShowNextWin.Modifiers = modifiers;
            this._Setting.HotkeyOfShowNextWin.Hotkey = (Keys)Enum.Parse(typeof(Keys), this.txtHotkeyNext.Name.Length == 0 ? "0" : this.txtHotkeyNext.Name);


            modifiers = WindowUtilities.setModifiers(this.chkAltPrev, this.chkCtrlPrev, this.chkShiftPrev, chkWinPrev);
            this._Setting.HotkeyOfShowPreWin.Modifiers =modifiers;
            this._Setting.HotkeyOfShowPreWin.Hotkey = (Keys)Enum.Parse(typeof(Keys), this.txtHotkeyPrev.Name.Length == 0 ? "0" : this.txtHotkeyPrev.Name);


            // Writes the Setting before the registry is touched, so a registry failure after this
            // point leaves the new settings stored.
            this._Setting.save();

            // The current user's Run key lists programs started at logon. setValue and deleteValue
            // take no key of their own, so they act on the key opened here, and the close call
            // must follow.
            RegistryUtilities.openSubKeyUnderCurrentUserRoot(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (chkStartup.Checked)
            {
                // The value named nSpaces points at this executable, so ticking Startup launches
                // it at logon and unticking it removes the entry.
                RegistryUtilities.setValue("nSpaces", Application.ExecutablePath);
            }
            else
            {
                RegistryUtilities.deleteValue("nSpaces");
            }
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
        }
    }
}
