/*
 * Builds a dialog from a Hashtable that maps each failure code to the hotkey that could not be
 * registered. For HOTKEY_FOR_SPACE the value is instead a dictionary of space name to hotkey.
 * addRow lays out one labelled row for each entry, and the buttons go below the last row.
 * btnSave_Click turns each row's boxes back into a MyHotkey and writes it to the Setting or the
 * matching Space. It then raises DataSaved so the caller can send the register and unregister tags
 * to the service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BS_Hotkey_Hook_Service;
using nSpaces.Constants;
using nSpaces.Utilities;

namespace nSpaces
{
    /// <summary>
    /// Lists the hotkeys the service could not register, each with the key and modifier boxes of
    /// the settings form. Save stores the new keys in the Setting or the Space, raises DataSaved
    /// with the reg_* tag of each new key and the unreg_* tag of each old one, and closes.
    /// </summary>
    public class HotkeyRegisteredFailedForm : Form
    {
        /// <summary>
        /// keys maps register tags to the new hotkeys and unkeys maps unregister tags to the
        /// hotkeys being replaced.
        /// </summary>
        public delegate void Saved(Dictionary<String, MyHotkey> keys, Dictionary<String, MyHotkey> unkeys);
        public event Saved DataSaved;

        /// <summary>
        /// One row: the failed code, the space's name for a space hotkey, and its boxes.
        /// </summary>
        private class HotkeyRow
        {
            public string code;
            /// <summary>
            /// Null for the three fixed hotkeys; for a space row it is the space name used to find
            /// the Space on Save.
            /// </summary>
            public string spaceName;
            public MyHotkey oldKey;
            public TextBox txtHotkey;
            public CheckBox chkAlt, chkCtrl, chkShift, chkWin;
        }

        private Setting _setting;
        private Spaces _spaces;
        private List<HotkeyRow> _rows = new List<HotkeyRow>();
        private Button btnSave;
        private Button btnCancel;

        public HotkeyRegisteredFailedForm(Hashtable failedHotkeys, Setting setting, Spaces spaces)
        {
            _setting = setting;
            _spaces = spaces;
            this.Font = SystemFonts.DialogFont;
            this.Text = MyResourceManager.getInstance("nSpaces").getString("HotkeyRegisteredFailedFormTitle", Thread.CurrentThread.CurrentUICulture);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;

            // codes and titles are parallel arrays: codes[i] is labelled with the resource
            // titles[i], and this order sets the order of the fixed rows.
            string[] codes = new string[] { HotkeyRegsiteredFailedContants.HOTKEY_FOR_SWITCHER,
                HotkeyRegsiteredFailedContants.HOTKEY_FOR_PREVIOUS_SPACE, HotkeyRegsiteredFailedContants.HOTKEY_FOR_NEXT_SPACE };
            string[] titles = new string[] { "HotKeyForSwitcher", "PrevSpace", "NextSpace" };
            for (int i = 0; i < codes.Length; i++)
            {
                if (failedHotkeys.ContainsKey(codes[i]))
                {
                    addRow(codes[i], null, (MyHotkey)failedHotkeys[codes[i]],
                        MyResourceManager.getInstance("nSpaces").getString(titles[i], Thread.CurrentThread.CurrentUICulture));
                }
            }
            if (failedHotkeys.ContainsKey(HotkeyRegsiteredFailedContants.HOTKEY_FOR_SPACE))
            {
                // The value under HOTKEY_FOR_SPACE must be a Dictionary of String to MyHotkey or
                // the cast throws; each space name serves as both the row's key and its title.
                foreach (KeyValuePair<String, MyHotkey> kv in (Dictionary<String, MyHotkey>)failedHotkeys[HotkeyRegsiteredFailedContants.HOTKEY_FOR_SPACE])
                {
                    addRow(HotkeyRegsiteredFailedContants.HOTKEY_FOR_SPACE, kv.Key, kv.Value, kv.Key);
                }
            }

            // Buttons sit below the last row: two rows give top 175 and a client height of 215,
            // and with no rows top is 15.
            int top = 15 + _rows.Count * 80;
            btnSave = new Button();
            btnSave.Text = MyResourceManager.getInstance("nSpaces").getString("SaveButton", Thread.CurrentThread.CurrentUICulture);
            btnSave.Location = new Point(170, top);
            btnSave.Size = new Size(100, 25);
            btnSave.Click += new EventHandler(btnSave_Click);
            btnCancel = new Button();
            btnCancel.Text = MyResourceManager.getInstance("nSpaces").getString("CancelButton", Thread.CurrentThread.CurrentUICulture);
            btnCancel.Location = new Point(280, top);
            btnCancel.Size = new Size(100, 25);
            btnCancel.Click += new EventHandler(btnCancel_Click);
            this.Controls.Add(btnSave);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnSave;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(395, top + 40);
        }

        private void addRow(string code, string spaceName, MyHotkey hotkey, string title)
        {
            HotkeyRow row = new HotkeyRow();
            row.code = code;
            row.spaceName = spaceName;
            row.oldKey = hotkey;
            // The row count is read before the row is added, so the first row starts at 15 and the
            // second at 95.
            int top = 15 + _rows.Count * 80;

            Label label = new Label();
            label.AutoSize = true;
            label.Text = title + ": " + hotkey.ToString();
            label.Location = new Point(14, top);
            this.Controls.Add(label);

            row.chkAlt = addCheckBox("Alt", 20, top + 20);
            row.chkCtrl = addCheckBox("Ctrl", 94, top + 20);
            row.chkShift = addCheckBox("Shift", 171, top + 20);
            row.chkWin = addCheckBox("Win", 255, top + 20);
            // The check boxes start with the failed key's modifiers.
            WindowUtilities.setModifiersCheckBox(hotkey.Modifiers, row.chkAlt, row.chkCtrl, row.chkShift, row.chkWin);

            row.txtHotkey = new TextBox();
            // The box is read-only, so typing inserts no text, but KeyUp still fires and records
            // the key.
            row.txtHotkey.ReadOnly = true;
            row.txtHotkey.BackColor = SystemColors.Window;
            row.txtHotkey.Location = new Point(17, top + 45);
            row.txtHotkey.Size = new Size(360, 22);
            // Name holds the key code text that Save parses, and Text holds only what is shown.
            row.txtHotkey.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(hotkey.Hotkey);
            row.txtHotkey.Text = WindowUtilities.convertKeyCodeToString(hotkey.Hotkey);
            row.txtHotkey.KeyUp += delegate(object sender, KeyEventArgs e)
            {
                // Delete or Backspace clears the modifiers too, as in the settings form.
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                    row.chkAlt.Checked = row.chkCtrl.Checked = row.chkShift.Checked = row.chkWin.Checked = false;
                // The key just released replaces both the stored code and the shown text.
                row.txtHotkey.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(e.KeyCode);
                row.txtHotkey.Text = WindowUtilities.convertKeyCodeToString(e.KeyCode);
            };
            this.Controls.Add(row.txtHotkey);
            _rows.Add(row);
        }

        private CheckBox addCheckBox(string text, int left, int top)
        {
            CheckBox chk = new CheckBox();
            chk.AutoSize = true;
            chk.Text = text;
            chk.Location = new Point(left, top);
            this.Controls.Add(chk);
            return chk;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Dictionary<String, MyHotkey> keys = new Dictionary<String, MyHotkey>();
            Dictionary<String, MyHotkey> unkeys = new Dictionary<String, MyHotkey>();
            foreach (HotkeyRow row in _rows)
            {
                MyHotkey hotkey = new MyHotkey(
                    (Keys)Enum.Parse(typeof(Keys), row.txtHotkey.Name.Length == 0 ? "0" : row.txtHotkey.Name),
                    WindowUtilities.setModifiers(row.chkAlt, row.chkCtrl, row.chkShift, row.chkWin));
                switch (row.code)
                {
                    case HotkeyRegsiteredFailedContants.HOTKEY_FOR_SWITCHER:
                        _setting.HotkeyOfSwitcher = hotkey;
                        keys[WMCopyDataUtilities.REGISTER_SWITCHER_HOTKEY] = hotkey;
                        unkeys[WMCopyDataUtilities.UNREGISTER_SWITCHER_HOTKEY] = row.oldKey;
                        break;
                    case HotkeyRegsiteredFailedContants.HOTKEY_FOR_PREVIOUS_SPACE:
                        _setting.HotkeyOfShowPreWin = hotkey;
                        keys[WMCopyDataUtilities.REGISTER_PREV_HOTKEY] = hotkey;
                        unkeys[WMCopyDataUtilities.UNREGISTER_PREV_HOTKEY] = row.oldKey;
                        break;
                    case HotkeyRegsiteredFailedContants.HOTKEY_FOR_NEXT_SPACE:
                        _setting.HotkeyOfShowNextWin = hotkey;
                        keys[WMCopyDataUtilities.REGISTER_NEXT_HOTKEY] = hotkey;
                        unkeys[WMCopyDataUtilities.UNREGISTER_NEXT_HOTKEY] = row.oldKey;
                        break;
                    default:
                        // Any code other than the three fixed ones is treated as a space row, and
                        // every Space with that name gets the key and is saved.
                        foreach (Space sp in _spaces)
                        {
                            if (sp.name.Equals(row.spaceName))
                            {
                                sp.HotKey = hotkey;
                                sp.save();
                            }
                        }
                        keys[WMCopyDataUtilities.REGISTER_SPACE_HOTKEY] = hotkey;
                        unkeys[WMCopyDataUtilities.UNREGISTER_SPACE_HOTKEY] = row.oldKey;
                        break;
                }
            }
            // The setting is saved on every Save, even when only space rows changed.
            _setting.save();
            if (DataSaved != null)
            {
                // DataSaved is raised before the form closes, with both dictionaries filled from
                // all rows.
                DataSaved(keys, unkeys);
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
