/*
 * A settings dialog for the grid of spaces. The user picks a thumbnail, and the tabs below it then
 * edit that space's label, wallpaper, color, launch apps, hotkey and password; each control's
 * change handler writes straight into the selected Space. The constructor loads the settings and
 * the spaces and keeps a clone of the loaded set. The row and column buttons add or remove spaces,
 * then rebuild the per-space arrays, the thumbnail layout and the panel size, in that order. Save
 * deletes every space in the clone, adds every current space, stores the grid size and raises
 * DataSaved before closing, and any close raises Closed.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using nSpaces.Properties;
using nSpaces.Utilities;
using BS_Hotkey_Hook_Service;
using Microsoft.Win32;
namespace nSpaces
{
    public class SpaceSettingsForm : Form
    {
        #region Attribute
        /// <summary>
        /// Pairs of wallpaper style value (the enum cast to int) and display text. The style combo
        /// box is bound to these, so its SelectedValue and each item's Key are that int.
        /// </summary>
        private ArrayList _WallpaperStyleType;
        /// <summary>
        /// Pairs of tag position value and display text, bound the same way to the label position
        /// combo box.
        /// </summary>
        private ArrayList _LabelPostion;
        private Setting _setting = Setting.getInstance();
        private Space _selectedSpace;
        /// <summary>
        /// Both the in-memory spaces being edited and the source of the clone that Save deletes.
        /// </summary>
        private Spaces _spaces = Spaces.getInstance();
        private RemovedSpaces _removedSpaces = new RemovedSpaces();
        /// <summary>
        /// The checked launch apps of the selected space, keyed by their position in the checked
        /// list box. The Apps list is rebuilt from this dictionary on every check change.
        /// </summary>
        private Dictionary<int, MyApplication> _LaunchAppCol = new Dictionary<int, MyApplication>();
        private int per_row_space_nums;
        private int per_col_space_nums;
        /// <summary>
        /// The grid size being edited. It starts from the settings, changes with the add and remove
        /// buttons, and is written back to the settings only on Save.
        /// </summary>
        private int _rows;
        private int _columns;
        //the clone of default _spaces
        private Spaces _primarySpaces;
        /// <summary>
        /// Four parallel arrays, one slot per space in list order, which feed the thumbnail layout.
        /// They must be rebuilt after any change to the number of spaces.
        /// </summary>
        private string[] _Tags;
        private Image[] _Images;
        private string[] _Names;
        private bool[] _lockValues;
        /// <summary>
        /// The size and position of the thumbnail panel as designed, captured on Load.
        /// adjustThumbnailPanelSize falls back to them when the layout is larger than the outer
        /// panel.
        /// </summary>
        private int orgThumbnailPanelHeight;
        private int orgThumbnailPanelWidth;
        private int orgThumbnailPanelTop;
        private int orgThumbnailPanelLeft;
        #endregion
        #region Controls
        private IContainer components;
        private TabControl tabControl1;
        private TabPage tbWallpaper;
        private TabPage tbColor;
        private Panel panel1;
        private Panel panel2;
        private Label lblRows;
        private Label lblColumns;
        private Button btnAddRow;
        private Button btnRemoveRow;
        private Button btnAddColumn;
        private Button btnRemoveColumn;
        private Button btnSave;
        private Button btnCancel;
        private TabPage tbApps;
        private TabPage tbHotKey;
        private Button btnFile;
        private ComboBox cmbWallpaperStyle;
        private TextBox txtWallpaperPath;
        private Button btnColor;
        private CheckedListBox clbApps;
        private ColorDialog colorDialog1;
        private Button btnApps;
        private TextBox txtHotkey;
        private OpenFileDialog openFileDialog1;
        private TabPage tbLabel;
        private TextBox txtLabel;
        private CheckBox chkWin;
        private CheckBox chkShift;
        private CheckBox chkCtrl;
        private CheckBox chkAlt;
        private TabPage tbPass;
        private TextBox txtPass;
        private ComboBox cmbLabelPostion;
        private Button btnLabelColor;
        private Label lblTagOpacity;
        private Label lblTagPostion;
        private NumericUpDown numOpacity;
        #endregion
        #region Constructor
        public SpaceSettingsForm()
        {
            InitializeComponent();
            _WallpaperStyleType = new ArrayList();
            _WallpaperStyleType.Add(new DictionaryEntry((int)WallpaperUtilities.WallpaperStyle.Centered, "Center"));
            _WallpaperStyleType.Add(new DictionaryEntry((int)WallpaperUtilities.WallpaperStyle.Stretched, "Stretched"));
            _WallpaperStyleType.Add(new DictionaryEntry((int)WallpaperUtilities.WallpaperStyle.Tiled, "Tile"));
            _LabelPostion = new ArrayList();
            _LabelPostion.Add(new DictionaryEntry((int)TagPostion.None, "None"));
            _LabelPostion.Add(new DictionaryEntry((int)TagPostion.TopLeft, "TopLeft"));
            _LabelPostion.Add(new DictionaryEntry((int)TagPostion.TopRight, "TopRight"));
            _LabelPostion.Add(new DictionaryEntry((int)TagPostion.Center, "Center"));
            _LabelPostion.Add(new DictionaryEntry((int)TagPostion.BottomLeft, "BottomLeft"));
            _LabelPostion.Add(new DictionaryEntry((int)TagPostion.BottomRight, "BottomRight"));

            // initSpaces loads the settings and the spaces before the clone is taken, so the clone
            // holds the set as it was loaded and Save can delete exactly that set.
            initSpaces();
            _primarySpaces = (Spaces)_spaces.Clone();
        }
        #endregion
        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tabControl1 = new TabControl();
            tbLabel = new TabPage();
            lblTagPostion = new Label();
            numOpacity = new NumericUpDown();
            lblTagOpacity = new Label();
            cmbLabelPostion = new ComboBox();
            btnLabelColor = new Button();
            txtLabel = new TextBox();
            tbWallpaper = new TabPage();
            btnFile = new Button();
            cmbWallpaperStyle = new ComboBox();
            txtWallpaperPath = new TextBox();
            tbColor = new TabPage();
            btnColor = new Button();
            tbApps = new TabPage();
            btnApps = new Button();
            clbApps = new CheckedListBox();
            tbHotKey = new TabPage();
            chkWin = new CheckBox();
            chkShift = new CheckBox();
            chkCtrl = new CheckBox();
            chkAlt = new CheckBox();
            txtHotkey = new TextBox();
            tbPass = new TabPage();
            txtPass = new TextBox();
            panel1 = new Panel();
            panel2 = new Panel();
            lblRows = new Label();
            lblColumns = new Label();
            btnAddRow = new Button();
            btnRemoveRow = new Button();
            btnAddColumn = new Button();
            btnRemoveColumn = new Button();
            btnSave = new Button();
            btnCancel = new Button();
            colorDialog1 = new ColorDialog();
            openFileDialog1 = new OpenFileDialog();
            tabControl1.SuspendLayout();
            tbLabel.SuspendLayout();
            ((ISupportInitialize)numOpacity).BeginInit();
            tbWallpaper.SuspendLayout();
            tbColor.SuspendLayout();
            tbApps.SuspendLayout();
            tbHotKey.SuspendLayout();
            tbPass.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            //tabControl1
            tabControl1.Controls.Add(tbLabel);
            tabControl1.Controls.Add(tbWallpaper);
            tabControl1.Controls.Add(tbColor);
            tabControl1.Controls.Add(tbApps);
            tabControl1.Controls.Add(tbHotKey);
            tabControl1.Controls.Add(tbPass);
            tabControl1.Location = new Point(12, 383);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(491, 133);
            tabControl1.TabIndex = 5;
            //tbLabel
            tbLabel.Controls.Add(lblTagPostion);
            tbLabel.Controls.Add(numOpacity);
            tbLabel.Controls.Add(lblTagOpacity);
            tbLabel.Controls.Add(cmbLabelPostion);
            tbLabel.Controls.Add(btnLabelColor);
            tbLabel.Controls.Add(txtLabel);
            tbLabel.Location = new Point(4, 23);
            tbLabel.Name = "tbLabel";
            tbLabel.Padding = new Padding(3);
            tbLabel.Size = new Size(483, 106);
            tbLabel.TabIndex = 4;
            tbLabel.Text = "Label";
            tbLabel.UseVisualStyleBackColor = true;
            //lblTagPostion
            lblTagPostion.AutoSize = true;
            lblTagPostion.Location = new Point(174, 46);
            lblTagPostion.Name = "lblTagPostion";
            lblTagPostion.Size = new Size(47, 14);
            lblTagPostion.TabIndex = 5;
            lblTagPostion.Text = "Postion";
            //numOpacity
            numOpacity.Location = new Point(20, 63);
            numOpacity.Maximum = 255;
            numOpacity.Name = "numOpacity";
            numOpacity.Size = new Size(151, 22);
            numOpacity.TabIndex = 4;
            numOpacity.ValueChanged += new EventHandler(numOpacity_ValueChanged);
            //lblTagOpacity
            lblTagOpacity.AutoSize = true;
            lblTagOpacity.Location = new Point(18, 46);
            lblTagOpacity.Name = "lblTagOpacity";
            lblTagOpacity.Size = new Size(94, 14);
            lblTagOpacity.TabIndex = 3;
            lblTagOpacity.Text = "Opacity (0-255)";
            //cmbLabelPostion
            cmbLabelPostion.FormattingEnabled = true;
            cmbLabelPostion.Location = new Point(177, 63);
            cmbLabelPostion.Name = "cmbLabelPostion";
            cmbLabelPostion.Size = new Size(141, 22);
            cmbLabelPostion.TabIndex = 2;
            cmbLabelPostion.SelectionChangeCommitted += new EventHandler(cmbLabelPostion_SelectionChangeCommitted);
            //btnLabelColor
            btnLabelColor.Location = new Point(324, 16);
            btnLabelColor.Name = "btnLabelColor";
            btnLabelColor.Size = new Size(141, 23);
            btnLabelColor.TabIndex = 1;
            btnLabelColor.Text = "Label Color";
            btnLabelColor.UseVisualStyleBackColor = true;
            btnLabelColor.BackColorChanged += new EventHandler(btnLabelColor_BackColorChanged);
            btnLabelColor.Click += new EventHandler(btnLabelColor_Click);
            //txtLabel
            txtLabel.Location = new Point(20, 16);
            txtLabel.Name = "txtLabel";
            txtLabel.Size = new Size(298, 22);
            txtLabel.TabIndex = 0;
            txtLabel.TextChanged += new EventHandler(txtLabel_TextChanged);
            //tbWallpaper
            tbWallpaper.Controls.Add(btnFile);
            tbWallpaper.Controls.Add(cmbWallpaperStyle);
            tbWallpaper.Controls.Add(txtWallpaperPath);
            tbWallpaper.Location = new Point(4, 23);
            tbWallpaper.Name = "tbWallpaper";
            tbWallpaper.Padding = new Padding(3);
            tbWallpaper.Size = new Size(483, 106);
            tbWallpaper.TabIndex = 0;
            tbWallpaper.Text = "Wallpaper";
            tbWallpaper.UseVisualStyleBackColor = true;
            //btnFile
            btnFile.Location = new Point(355, 22);
            btnFile.Name = "btnFile";
            btnFile.Size = new Size(107, 23);
            btnFile.TabIndex = 7;
            btnFile.Text = "Browser...";
            btnFile.UseVisualStyleBackColor = true;
            btnFile.Click += new EventHandler(btnFile_Click);
            //cmbWallpaperStyle
            cmbWallpaperStyle.FormattingEnabled = true;
            cmbWallpaperStyle.Location = new Point(20, 64);
            cmbWallpaperStyle.Name = "cmbWallpaperStyle";
            cmbWallpaperStyle.Size = new Size(131, 22);
            cmbWallpaperStyle.TabIndex = 8;
            cmbWallpaperStyle.SelectionChangeCommitted += new EventHandler(cmbWallpaperStyle_SelectionChangeCommitted);
            //txtWallpaperPath
            txtWallpaperPath.Location = new Point(20, 22);
            txtWallpaperPath.Name = "txtWallpaperPath";
            txtWallpaperPath.Size = new Size(329, 22);
            txtWallpaperPath.TabIndex = 6;
            txtWallpaperPath.TextChanged += new EventHandler(txtWallpaperPath_TextChanged);
            //tbColor
            tbColor.Controls.Add(btnColor);
            tbColor.Location = new Point(4, 23);
            tbColor.Name = "tbColor";
            tbColor.Padding = new Padding(3);
            tbColor.Size = new Size(483, 106);
            tbColor.TabIndex = 1;
            tbColor.Text = "Color";
            tbColor.UseVisualStyleBackColor = true;
            //btnColor
            btnColor.Location = new Point(20, 37);
            btnColor.Name = "btnColor";
            btnColor.Size = new Size(442, 32);
            btnColor.TabIndex = 0;
            btnColor.Text = "Desktop Background Color";
            btnColor.UseVisualStyleBackColor = true;
            btnColor.BackColorChanged += new EventHandler(btnColor_BackColorChanged);
            btnColor.Click += new EventHandler(btnColor_Click);
            //tbApps
            tbApps.Controls.Add(btnApps);
            tbApps.Controls.Add(clbApps);
            tbApps.Location = new Point(4, 23);
            tbApps.Name = "tbApps";
            tbApps.Size = new Size(483, 106);
            tbApps.TabIndex = 2;
            tbApps.Text = "Apps";
            tbApps.UseVisualStyleBackColor = true;
            //btnApps
            btnApps.Location = new Point(20, 9);
            btnApps.Name = "btnApps";
            btnApps.Size = new Size(442, 23);
            btnApps.TabIndex = 1;
            btnApps.Text = "Browser...";
            btnApps.UseVisualStyleBackColor = true;
            btnApps.Click += new EventHandler(btnApps_Click);
            //clbApps
            clbApps.FormattingEnabled = true;
            clbApps.Location = new Point(20, 38);
            clbApps.Name = "clbApps";
            clbApps.Size = new Size(442, 55);
            clbApps.TabIndex = 0;
            clbApps.ItemCheck += new ItemCheckEventHandler(clbApps_ItemCheck);
            //tbHotKey
            tbHotKey.Controls.Add(chkWin);
            tbHotKey.Controls.Add(chkShift);
            tbHotKey.Controls.Add(chkCtrl);
            tbHotKey.Controls.Add(chkAlt);
            tbHotKey.Controls.Add(txtHotkey);
            tbHotKey.Location = new Point(4, 23);
            tbHotKey.Name = "tbHotKey";
            tbHotKey.Size = new Size(483, 106);
            tbHotKey.TabIndex = 3;
            tbHotKey.Text = "HotKey";
            tbHotKey.UseVisualStyleBackColor = true;
            //chkWin
            chkWin.AutoSize = true;
            chkWin.Location = new Point(256, 26);
            chkWin.Name = "chkWin";
            chkWin.Size = new Size(47, 18);
            chkWin.TabIndex = 21;
            chkWin.Text = "Win";
            chkWin.UseVisualStyleBackColor = true;
            //chkShift
            chkShift.AutoSize = true;
            chkShift.Location = new Point(172, 26);
            chkShift.Name = "chkShift";
            chkShift.Size = new Size(51, 18);
            chkShift.TabIndex = 20;
            chkShift.Text = "Shift";
            chkShift.UseVisualStyleBackColor = true;
            //chkCtrl
            chkCtrl.AutoSize = true;
            chkCtrl.Location = new Point(95, 26);
            chkCtrl.Name = "chkCtrl";
            chkCtrl.Size = new Size(44, 18);
            chkCtrl.TabIndex = 19;
            chkCtrl.Text = "Ctrl";
            chkCtrl.UseVisualStyleBackColor = true;
            //chkAlt
            chkAlt.AutoSize = true;
            chkAlt.Location = new Point(21, 26);
            chkAlt.Name = "chkAlt";
            chkAlt.Size = new Size(41, 18);
            chkAlt.TabIndex = 18;
            chkAlt.Text = "Alt";
            chkAlt.UseVisualStyleBackColor = true;
            //txtHotkey
            txtHotkey.BackColor = SystemColors.Window;
            txtHotkey.Location = new Point(20, 50);
            txtHotkey.Name = "txtHotkey";
            txtHotkey.ReadOnly = true;
            txtHotkey.Size = new Size(442, 22);
            txtHotkey.TabIndex = 0;
            txtHotkey.KeyUp += new KeyEventHandler(txtHotkey_KeyUp);
            //tbPass
            tbPass.Controls.Add(txtPass);
            tbPass.Location = new Point(4, 23);
            tbPass.Name = "tbPass";
            tbPass.Padding = new Padding(3);
            tbPass.Size = new Size(483, 106);
            tbPass.TabIndex = 5;
            tbPass.Text = "Password";
            tbPass.UseVisualStyleBackColor = true;
            //txtPass
            txtPass.Location = new Point(16, 43);
            txtPass.Name = "txtPass";
            txtPass.PasswordChar = '*';
            txtPass.Size = new Size(448, 22);
            txtPass.TabIndex = 0;
            //panel1
            panel1.Controls.Add(panel2);
            panel1.Location = new Point(-1, -1);
            panel1.Name = "panel1";
            panel1.Size = new Size(518, 293);
            panel1.TabIndex = 2;
            //panel2
            panel2.AutoScroll = true;
            panel2.Location = new Point(17, 28);
            panel2.Name = "panel2";
            panel2.Size = new Size(483, 236);
            panel2.TabIndex = 0;
            //lblRows
            lblRows.AutoSize = true;
            lblRows.Location = new Point(13, 317);
            lblRows.Name = "lblRows";
            lblRows.Size = new Size(40, 14);
            lblRows.TabIndex = 3;
            lblRows.Text = "Rows:";
            //lblColumns
            lblColumns.AutoSize = true;
            lblColumns.Location = new Point(13, 347);
            lblColumns.Name = "lblColumns";
            lblColumns.Size = new Size(56, 14);
            lblColumns.TabIndex = 4;
            lblColumns.Text = "Columns:";
            //btnAddRow
            btnAddRow.Location = new Point(92, 313);
            btnAddRow.Name = "btnAddRow";
            btnAddRow.Size = new Size(75, 23);
            btnAddRow.TabIndex = 1;
            btnAddRow.Text = "+";
            btnAddRow.UseVisualStyleBackColor = true;
            btnAddRow.Click += new EventHandler(btnAddRow_Click);
            //btnRemoveRow
            btnRemoveRow.Location = new Point(184, 313);
            btnRemoveRow.Name = "btnRemoveRow";
            btnRemoveRow.Size = new Size(75, 23);
            btnRemoveRow.TabIndex = 2;
            btnRemoveRow.Text = "-";
            btnRemoveRow.UseVisualStyleBackColor = true;
            btnRemoveRow.Click += new EventHandler(btnRemoveRow_Click);
            //btnAddColumn
            btnAddColumn.Location = new Point(92, 342);
            btnAddColumn.Name = "btnAddColumn";
            btnAddColumn.Size = new Size(75, 23);
            btnAddColumn.TabIndex = 3;
            btnAddColumn.Text = "+";
            btnAddColumn.UseVisualStyleBackColor = true;
            btnAddColumn.Click += new EventHandler(btnAddColumn_Click);
            //btnRemoveColumn
            btnRemoveColumn.Location = new Point(184, 342);
            btnRemoveColumn.Name = "btnRemoveColumn";
            btnRemoveColumn.Size = new Size(75, 23);
            btnRemoveColumn.TabIndex = 4;
            btnRemoveColumn.Text = "-";
            btnRemoveColumn.UseVisualStyleBackColor = true;
            btnRemoveColumn.Click += new EventHandler(btnRemoveColumn_Click);
            //btnSave
            btnSave.Location = new Point(284, 547);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(100, 25);
            btnSave.TabIndex = 9;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            //btnCancel
            btnCancel.Location = new Point(400, 547);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 25);
            btnCancel.TabIndex = 10;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            //openFileDialog1
            openFileDialog1.FileName = "openFileDialog1";
            //SpaceSettingsForm
            AutoScaleDimensions = new SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(515, 593);
            Controls.Add(btnCancel);
            Controls.Add(btnSave);
            Controls.Add(btnRemoveColumn);
            Controls.Add(btnAddColumn);
            Controls.Add(btnRemoveRow);
            Controls.Add(btnAddRow);
            Controls.Add(lblColumns);
            Controls.Add(lblRows);
            Controls.Add(panel1);
            Controls.Add(tabControl1);
            Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SpaceSettingsForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SpaceSettingsForm";
            Load += new EventHandler(SpaceSettingForm_Load);
            tabControl1.ResumeLayout(false);
            tbLabel.ResumeLayout(false);
            tbLabel.PerformLayout();
            ((ISupportInitialize)numOpacity).EndInit();
            tbWallpaper.ResumeLayout(false);
            tbWallpaper.PerformLayout();
            tbColor.ResumeLayout(false);
            tbApps.ResumeLayout(false);
            tbHotKey.ResumeLayout(false);
            tbHotKey.PerformLayout();
            tbPass.ResumeLayout(false);
            tbPass.PerformLayout();
            panel1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
        #region Event
        /// <summary>
        /// Selects the space behind a thumbnail button and copies its values into the tab controls.
        /// _selectedSpace is assigned before any control is filled, because filling fires
        /// TextChanged, BackColorChanged, ValueChanged and CheckStateChanged, whose handlers write
        /// back into _selectedSpace. They therefore write the new space's own values into it and
        /// leave the previous space untouched.
        /// </summary>
        private void picBox_KeyUp(object sender, KeyEventArgs e)
        {
            Button box = ((Button)sender);
            WindowUtilities.highlightSpaceLayout(box.Name, Color.YellowGreen);
            // The button text holds the 1-based space number, so "3" selects the element at
            // position 2.
            _selectedSpace = _spaces.ElementAt(int.Parse(box.Text) - 1);
            tabControl1.Enabled = true;
            if (_selectedSpace != null)
            {
                txtWallpaperPath.Text = _selectedSpace.wallpaper;
                // SelectedValue matches an item's Key. SelectionChangeCommitted only fires on user
                // choice, so setting it here writes nothing back.
                cmbWallpaperStyle.SelectedValue = _selectedSpace.WallpaperStyle;
                btnColor.BackColor = Color.FromArgb(_selectedSpace.color);
                txtLabel.Text = _selectedSpace.tag.name;
                btnLabelColor.BackColor = Color.FromArgb(_selectedSpace.tag.color);
                cmbLabelPostion.SelectedValue = _selectedSpace.tag.postion;
                // The NumericUpDown setter throws for a value outside its 0 to 255 range.
                numOpacity.Value = _selectedSpace.tag.opacity;
                // The list is refilled from the space's apps, and the dictionary is recreated only
                // when the space has apps.
                clbApps.Items.Clear();
                _LaunchAppCol = null;
                if (_selectedSpace.apps != null)
                {
                    _LaunchAppCol = new Dictionary<int, MyApplication>();
                    foreach (MyApplication app in _selectedSpace.apps)
                    {
                        clbApps.Items.Add(app.path, true);
                    }
                }
                // The boxes change one at a time. Each change makes a handler recompute Modifiers
                // from all four boxes, so the final value matches the stored modifiers.
                WindowUtilities.setModifiersCheckBox(_selectedSpace.HotKey.Modifiers, chkAlt, chkCtrl, chkShift, chkWin);
                Keys key = _selectedSpace.HotKey.Hotkey;
                // The Name property of txtHotkey carries the parsable key name, or empty for no
                // key, while Text carries the display form. txtHotkey_KeyUp parses Name back into
                // a Keys value.
                txtHotkey.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(key);
                txtHotkey.Text = WindowUtilities.convertKeyCodeToString(key);
                txtPass.Text = _selectedSpace.password;
            }
        }

        private void picBox_Click(object sender, EventArgs e)
        {
            //don't need any parameter for performing KeyUp
            picBox_KeyUp(sender, null);
        }
        private void picBox_DragDrop(object sender, DragEventArgs e)
        {
        }
        #region wallpaper tab
        private void btnFile_Click(object sender, EventArgs e)
        {
            openFileDialog1.InitialDirectory = "c:\\";
            openFileDialog1.Filter = "BMP Files (*.bmp)|*.bmp|JPEG files (*.jpg)|*.jpg";
            // FilterIndex is 1-based, so 2 preselects the JPEG filter.
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                     // Opening the file only proves it is readable, so it is closed at once. On
                     // failure the message is shown and the path is left unchanged.
                     System.IO.Stream stream = openFileDialog1.OpenFile();
                     if (stream != null)
                     {
                         stream.Close();
                         txtWallpaperPath.Text = openFileDialog1.FileName;
                     }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message, "nSpaces:Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        #endregion
        #region color tab
        /// <summary>
        /// Only the button color is set here. Its BackColorChanged handler stores the ARGB value in
        /// the selected space. Cancel leaves both the button and the space unchanged. The dialog is
        /// shared with the label color button, so it opens on whichever color was last picked.
        /// </summary>
        private void btnColor_Click(object sender, EventArgs e)
        {
            DialogResult result = colorDialog1.ShowDialog(this);
            if (result == DialogResult.Cancel)
            {
                return;
            }
            btnColor.BackColor = this.colorDialog1.Color;
        }
        #endregion
        #region tag tab
        private void btnLabelColor_Click(object sender, EventArgs e)
        {
            DialogResult result = colorDialog1.ShowDialog(this);
            if (result == DialogResult.Cancel)
            {
                return;
            }
            btnLabelColor.BackColor = this.colorDialog1.Color;
        }
        #endregion
        
        #region apps tab
        /// <summary>
        /// Adds an app path to the list as checked. Adding it checked raises ItemCheck, which
        /// records the app and rebuilds the space's Apps list.
        /// </summary>
        private void btnApps_Click(object sender, EventArgs e)
        {
            openFileDialog1.InitialDirectory = "c:\\";
            openFileDialog1.Filter = "EXE Files (*.exe)|*.exe|ALL files (*.*)|*.*";
            // FilterIndex 2 preselects the all-files filter.
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    System.IO.Stream stream = openFileDialog1.OpenFile();
                    if (stream != null)
                    {
                        stream.Close();
                        clbApps.BeginUpdate();
                        clbApps.Items.Add(openFileDialog1.FileName, true);
                        clbApps.EndUpdate();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message, "nSpaces:Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
        #endregion
        #region HotKey tab
        //adjust hotkey's field status
        private void txtHotkey_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete or Backspace also clears the modifiers. Each unchecked box fires its
            // CheckStateChanged handler, which updates Modifiers on the selected space.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                chkAlt.Checked = chkCtrl.Checked = chkWin.Checked = chkShift.Checked = false;
            }
            // The read-only box still raises KeyUp. The released key replaces the current one, so
            // the last key let go becomes the hotkey.
            txtHotkey.Name = WindowUtilities.convertSpecialKeyCodeToEmpty(e.KeyCode);
            txtHotkey.Text = WindowUtilities.convertKeyCodeToString(e.KeyCode);
            // An empty Name parses as "0", which is Keys.None, so a key that converts to empty
            // clears the hotkey.
            _selectedSpace.HotKey.Hotkey = (Keys)Enum.Parse(typeof(Keys), txtHotkey.Name.Length == 0 ? "0" : txtHotkey.Name);
        }
        #endregion
        /// <summary>
        /// Reads the grid size from the settings, loads the spaces, and fills the per-space arrays
        /// for the first layout.
        /// </summary>
        private void initSpaces()
        {
            _setting.init();
            _rows = _setting.SwitcherRows;
            _columns = _setting.SwitcherCols;
            per_row_space_nums = _columns;
            per_row_space_nums = _rows;

            _spaces.init();
            initSpaceLayoutImagesAndNames();
        }
        /// <summary>
        /// Rebuilds the four parallel arrays from the current spaces in list order. The lock flag
        /// is true when the space has a non-empty password, for example "" gives false and "abc"
        /// gives true.
        /// </summary>
        private void initSpaceLayoutImagesAndNames()
        {
            _Images = new Image[_spaces.Count];
            _Names = new string[_spaces.Count];
            _Tags = new string[_spaces.Count];
            _lockValues = new bool[_spaces.Count];
            int index = 0;
            foreach (Space sp in _spaces)
            {
                _Images[index] = sp.getImage();
                _Names[index] = sp.name;
                _Tags[index] = sp.tag.name;
                _lockValues[index] = (sp.password.Length > 0);
                index += 1;
            }
        }
        /// <summary>
        /// Localizes the captions, binds the combo boxes, sets the tab order and builds the first
        /// thumbnail layout. The panel geometry is captured before adjustThumbnailPanelSize first
        /// moves or resizes the panel.
        /// </summary>
        private void SpaceSettingForm_Load(object sender, EventArgs e)
        {
            Font = SystemFonts.DialogFont;
            Icon = Resources.logo;
            AcceptButton = btnSave;
            CancelButton = btnCancel;
            Text = MyResourceManager.getInstance("nSpaces").getString("SpaceSettingFormTitle", System.Threading.Thread.CurrentThread.CurrentUICulture);
            FormClosed += new FormClosedEventHandler(SpaceSettingsForm_FormClosed);
            //backup the size and location of the thumbnailpanel
            orgThumbnailPanelWidth = panel2.Width;
            orgThumbnailPanelHeight = panel2.Height;
            orgThumbnailPanelTop = panel2.Top;
            orgThumbnailPanelLeft = panel2.Left;
            //adjust label's visual text
            lblRows.Text = MyResourceManager.getInstance("nSpaces").getString("Rows", System.Threading.Thread.CurrentThread.CurrentUICulture);
            lblColumns.Text = MyResourceManager.getInstance("nSpaces").getString("Columns", System.Threading.Thread.CurrentThread.CurrentUICulture);
            
            tbApps.Text = MyResourceManager.getInstance("nSpaces").getString("Apps", System.Threading.Thread.CurrentThread.CurrentUICulture);
            tbLabel.Text = MyResourceManager.getInstance("nSpaces").getString("Label", System.Threading.Thread.CurrentThread.CurrentUICulture);
            btnLabelColor.Text = MyResourceManager.getInstance("nSpaces").getString("FontColor", System.Threading.Thread.CurrentThread.CurrentUICulture);
            tbWallpaper.Text = MyResourceManager.getInstance("nSpaces").getString("Wallpaper", System.Threading.Thread.CurrentThread.CurrentUICulture);
            tbColor.Text = MyResourceManager.getInstance("nSpaces").getString("Color", System.Threading.Thread.CurrentThread.CurrentUICulture);

            tbHotKey.Text = MyResourceManager.getInstance("nSpaces").getString("HotKey", System.Threading.Thread.CurrentThread.CurrentUICulture);
            tbPass.Text = MyResourceManager.getInstance("nSpaces").getString("Password", System.Threading.Thread.CurrentThread.CurrentUICulture);
            btnColor.Text = MyResourceManager.getInstance("nSpaces").getString("DesktopBackgroundColor", System.Threading.Thread.CurrentThread.CurrentUICulture);
            btnFile.Text = MyResourceManager.getInstance("nSpaces").getString("FileBrowser", System.Threading.Thread.CurrentThread.CurrentUICulture);
            btnApps.Text = MyResourceManager.getInstance("nSpaces").getString("FileBrowser", System.Threading.Thread.CurrentThread.CurrentUICulture);
            btnCancel.Text = MyResourceManager.getInstance("nSpaces").getString("CancelButton", System.Threading.Thread.CurrentThread.CurrentUICulture);
            btnSave.Text = MyResourceManager.getInstance("nSpaces").getString("SaveButton", System.Threading.Thread.CurrentThread.CurrentUICulture);
            lblTagOpacity.Text = MyResourceManager.getInstance("nSpaces").getString("Opacity", System.Threading.Thread.CurrentThread.CurrentUICulture) + "(0-255)";
            lblTagPostion.Text = MyResourceManager.getInstance("nSpaces").getString("Postion", System.Threading.Thread.CurrentThread.CurrentUICulture);
            panel1.BackColor = Color.FromArgb(60, 60, 60);
            panel2.BackColor = panel1.BackColor;
            panel2.Parent = panel1;
            chkAlt.CheckStateChanged += new EventHandler(chkAlt_CheckStateChanged);
            chkCtrl.CheckStateChanged += new EventHandler(chkCtrl_CheckStateChanged);
            chkShift.CheckStateChanged += new EventHandler(chkShift_CheckStateChanged);
            chkWin.CheckStateChanged += new EventHandler(chkWin_CheckStateChanged);
            cmbWallpaperStyle.BeginUpdate();
            cmbWallpaperStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            // With DictionaryEntry items, DisplayMember "Value" shows the text and ValueMember
            // "Key" makes SelectedValue the int. Index 1 preselects "Stretched".
            cmbWallpaperStyle.DataSource = _WallpaperStyleType;
            cmbWallpaperStyle.DisplayMember = "Value";
            cmbWallpaperStyle.ValueMember = "Key";
            cmbWallpaperStyle.SelectedIndex = 1;
            cmbWallpaperStyle.EndUpdate();
            cmbLabelPostion.BeginUpdate();
            cmbLabelPostion.DataSource = _LabelPostion;
            cmbLabelPostion.DisplayMember = "Value";
            cmbLabelPostion.ValueMember = "Key";
            // Index 1 preselects "TopLeft".
            cmbLabelPostion.SelectedIndex = 1;
            cmbLabelPostion.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbLabelPostion.EndUpdate();
            //set tab order
            btnAddRow.TabIndex = _spaces.Count + 1;
            // The row and column buttons start after the thumbnails in the tab order. The layout
            // below is built with a starting index of 1, and the buttons begin at the space count
            // plus 1.
            btnRemoveRow.TabIndex = btnAddRow.TabIndex + 1;
            btnAddColumn.TabIndex = btnRemoveRow.TabIndex + 1;
            btnRemoveColumn.TabIndex = btnAddColumn.TabIndex + 1;
            tabControl1.TabIndex = btnRemoveColumn.TabIndex + 1;
            //control in tabControl1
            txtLabel.TabIndex = tabControl1.TabIndex + 1;
            // txtLabel and txtWallpaperPath share an index, because they sit on different tab
            // pages.
            txtWallpaperPath.TabIndex = tabControl1.TabIndex + 1;
            btnFile.TabIndex = txtWallpaperPath.TabIndex + 1;
            cmbWallpaperStyle.TabIndex = btnFile.TabIndex + 1;
            txtPass.TabIndex = cmbWallpaperStyle.TabIndex + 1;
            txtPass.TextChanged += new EventHandler(txtPass_TextChanged);
            btnSave.TabIndex = txtPass.TabIndex + 1;
            btnCancel.TabIndex = btnSave.TabIndex + 1;
            // A dimension of 1 cannot shrink, so its remove button is hidden. The same rule is
            // applied again after every add or remove.
            btnRemoveRow.Visible = _rows != 1;
            btnRemoveColumn.Visible = _columns != 1;
            // The first layout uses the tab index 1 that the numbering above leaves room for.
            SpaceLayout _spaceLayout = initSpaceLayout(_rows, _columns, 1);
            adjustThumbnailPanelSize(_spaceLayout.Width, _spaceLayout.Height);
            // The tabs edit the selected space, so they wait until a thumbnail is picked.
            tabControl1.Enabled = false;
        }
        /// <summary>
        /// Like the other tab handlers, this writes to _selectedSpace. The tab control stays
        /// disabled until a thumbnail has set it.
        /// </summary>
        void txtPass_TextChanged(object sender, EventArgs e)
        {
            _selectedSpace.password = txtPass.Text;
        }
        #region event closed
        public delegate void ClosedHandler();
        public event ClosedHandler Closed;
        #endregion
        /// <summary>
        /// Raised for every close, whether from Save or Cancel. After Save it follows DataSaved,
        /// because Close is called only after that event has returned.
        /// </summary>
        private void SpaceSettingsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Closed != null)
            {
                Closed();
            }
        }
        /// <summary>
        /// The four checkbox handlers share one rule: Modifiers is always recomputed from all four
        /// boxes, not toggled by the one that changed.
        /// </summary>
        void chkWin_CheckStateChanged(object sender, EventArgs e)
        {
            _selectedSpace.HotKey.Modifiers = WindowUtilities.setModifiers(chkAlt, chkCtrl, chkShift, chkWin);
        }
        void chkShift_CheckStateChanged(object sender, EventArgs e)
        {
            _selectedSpace.HotKey.Modifiers = WindowUtilities.setModifiers(chkAlt, chkCtrl, chkShift, chkWin);
        }
        void chkCtrl_CheckStateChanged(object sender, EventArgs e)
        {
            _selectedSpace.HotKey.Modifiers = WindowUtilities.setModifiers(chkAlt, chkCtrl, chkShift, chkWin);
        }
        void chkAlt_CheckStateChanged(object sender, EventArgs e)
        {
            _selectedSpace.HotKey.Modifiers = WindowUtilities.setModifiers(chkAlt, chkCtrl, chkShift, chkWin);
        }
        /// <summary>
        /// Get a spaceLayout value
        /// Customize the spaceLyaout's picBox and fit to a container
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        /// <param name="tabIndex"></param>
        /// <returns></returns>
        private SpaceLayout initSpaceLayout(int rows, int columns, int tabIndex)
        {
            // Builds the layout from the parallel arrays, so they must be rebuilt before each call
            // or the thumbnails show the old set. Each thumbnail is wired to picBox_KeyUp,
            // picBox_Click and picBox_DragDrop.
            SpaceLayout layout = new SpaceLayout(rows, columns, _Names, _Tags,_Images, _lockValues);
            layout.ThumbnailWidth = 125;
            layout.ThumbnailHeight = 75;
            //set tableLayout
            WindowUtilities.setSpaceLayout(layout, panel2, new SpaceLayout.KeyUpEventHandler(picBox_KeyUp),
                new SpaceLayout.ClickEventHandler(picBox_Click), new SpaceLayout.DragDropEventHandler(picBox_DragDrop), 40, tabIndex, true);
            return layout;
        }

        /// <summary>
        /// Sizes the inner panel to the layout plus 10 pixels, and centers it horizontally when the
        /// layout fits in the outer panel. Example: the outer panel is 518 by 293 and the layout is
        /// 400 by 160. The inner panel becomes 410 by 170, and since 400 is less than 410 its left
        /// edge is 259 - 200 = 59. A 600-wide layout instead gets the original width plus 10, which
        /// is 493, and the original position, and the inner panel scrolls.
        /// </summary>
        private void adjustThumbnailPanelSize(int width, int height)
        {

            if (width > panel1.Width)
            {
                panel2.Width = orgThumbnailPanelWidth + 10;
            }
            else
            {
                panel2.Width = width + 10;
            }
            if (height > panel1.Height)
            {
                panel2.Height = orgThumbnailPanelHeight + 10;
            }
            else
            {
                panel2.Height = height + 10;
            }

            // This holds whenever the width fit above, because the panel width is then the layout
            // width plus 10.
            if (width < panel2.Width)
            {
                panel2.Location = new Point((panel1.Width / 2 - width / 2), panel2.Top);
            }
            else
            {
                panel2.Location = new Point(orgThumbnailPanelLeft, orgThumbnailPanelTop);
            }
        }
        /// <summary>
        /// Batch remove spaces from the most end;
        /// if isRow true,remove by nums ,unable decreace the column;
        /// if isRow false,remove as many nums space as columns if it contains row;
        /// </summary>
        /// <param name="nums"></param>
        /// <param name="isRow"></param>
        private void batchRemoveSpace(int nums, bool isRow)
        {
            // Removes spaces from the end of the list, which is in row-major order. The snapshot
            // array keeps the original positions stable while items are removed from _spaces.
            Space[] arraySpace = _spaces.ToArray<Space>();
            int lastIndex = _spaces.Count - 1;
            int _maxLoop = 0;
            // The row case removes nums spaces, one row's worth, from the very end. The column
            // case removes one space per row, stepping back by the old column count so that it
            // hits the last space of each row.
            if (!isRow)
            {
                _maxLoop = _rows;//remove last column means remove as many as rows
            }
            else
            {
                _maxLoop = nums; //nums is _columns;
            }
            for (int i = 0; i < _maxLoop; i++)
            {
                // Looks up the space at the current snapshot position, then moves the position
                // back before removing it.
                Space value = _spaces.Find(arraySpace[lastIndex]).Value;
                if (!isRow)
                {
                    // Example: 2 rows of 4 (8 spaces). lastIndex goes 7, then 3, so the 8th and
                    // 4th spaces go and 2 rows of 3 remain.
                    lastIndex -= nums; //jump to previous space node, ex: 12345678,space 4->index 3; remove 1 column is equals to removing 4->0,8->4
                }
                else
                {
                    // Example: 2 rows of 4. lastIndex goes 7, 6, 5, 4, so the whole second row
                    // goes.
                    lastIndex -= 1; //remove 1 row is eqauls to remove last same number column -> remove 4->3 8->7
                }
                _spaces.Remove(value);
            }
            //renumber the spaces
            int _index = 0;
            foreach (Space sp in _spaces)
            {
                // The first space keeps its index and name. Each later space takes its list
                // position as index and is renamed "Space " plus that index, so a removal leaves
                // the numbering continuous.
                if (_index > 0)
                {
                    sp.Index = _index;
                    sp.name = "Space " + sp.Index.ToString();
                }
                _index += 1;
            }
        }
        #region 修改窗口大小
        /// <summary>
        /// 增加一行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddRow_Click(object sender, EventArgs e)
        {
            // Adds one row's worth of spaces, one per column. Example: 2 rows of 3 gains 3 spaces,
            // giving 9 in 3 rows.
            _rows += 1;
            per_row_space_nums = _columns;
            //设置列数，为每一行的空间数;如果没有列，也就是一维数组时，直接一次性插入到最多数量
            if (_columns != 1)
            {
                per_col_space_nums = _columns;
            }
            else
            {
                per_col_space_nums = _spaces.Count;
            }
            SpaceUtilities.batchNewSpace(per_row_space_nums, _spaces);
            // The arrays, the layout and the panel size must be redone in this order after the
            // space count changes.
            initSpaceLayoutImagesAndNames();
            SpaceLayout _spaceLayout = initSpaceLayout(_rows, _columns, 0);
            adjustThumbnailPanelSize(_spaceLayout.Width, _spaceLayout.Height);
            btnRemoveColumn.Visible = btnRemoveRow.Visible = (_spaces.Count != 1);
            // The two lines below set each remove button from its own dimension and override the
            // combined value above.
            btnRemoveRow.Visible = _rows != 1;
            btnRemoveColumn.Visible = _columns != 1;
        }
        /// <summary>
        /// 减少一行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemoveRow_Click(object sender, EventArgs e)
        {
            // _rows can be decremented first because the row case of batchRemoveSpace depends only
            // on the column count passed in.
            _rows -= 1;
            per_row_space_nums = _columns;
            batchRemoveSpace(per_row_space_nums, true);
            initSpaceLayoutImagesAndNames();
            SpaceLayout _spaceLayout = initSpaceLayout(_rows, _columns, 0);
            adjustThumbnailPanelSize(_spaceLayout.Width, _spaceLayout.Height);
            btnRemoveColumn.Visible = btnRemoveRow.Visible = (_spaces.Count != 1);
            btnRemoveRow.Visible = _rows != 1;
            btnRemoveColumn.Visible = _columns != 1;
        }
        /// <summary>
        /// 增加一列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddColumn_Click(object sender, EventArgs e)
        {
            // Adds one space per row. Example: 2 rows of 3 gains 2 spaces, giving 8 in 2 rows of
            // 4.
            _columns += 1;
            per_col_space_nums = _rows;
            //设置行数，如果总行数不为1，则为总行数,否则让每一行添加总列数即可
            if (_rows != 1)
            {
                per_row_space_nums = _rows;
            }
            else
            {
                per_row_space_nums = _spaces.Count;
            }
            SpaceUtilities.batchNewSpace(per_col_space_nums, _spaces);
            initSpaceLayoutImagesAndNames();
            SpaceLayout _spaceLayout = initSpaceLayout(_rows, _columns, 0);
            adjustThumbnailPanelSize(_spaceLayout.Width, _spaceLayout.Height);
            btnRemoveColumn.Visible = btnRemoveRow.Visible = (_spaces.Count != 1);
            btnRemoveRow.Visible = _rows != 1;
            btnRemoveColumn.Visible = _columns != 1;
        }
        /// <summary>
        /// 减少一列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemoveColumn_Click(object sender, EventArgs e)
        {
            // Runs before _columns is decremented, because the removal steps back by the old
            // column count. It loops over the current _rows.
            batchRemoveSpace(_columns, false);
            _columns -= 1;
            per_col_space_nums = _rows;
            initSpaceLayoutImagesAndNames();
            SpaceLayout _spaceLayout = initSpaceLayout(_rows, _columns, 0);
            adjustThumbnailPanelSize(_spaceLayout.Width, _spaceLayout.Height);
            btnRemoveColumn.Visible = btnRemoveRow.Visible = (_spaces.Count != 1);
            btnRemoveRow.Visible = _rows != 1;
            btnRemoveColumn.Visible = _columns != 1;
        }
        #endregion

        #region event dataSaved
        public delegate void DataSavedHandler();
        /// <summary>
        /// 调用这个Event，需要主窗口注册该event
        /// 该event用来通知主窗口，工作区子空间和快捷键有更改动作,并更新主窗口的工作区
        /// </summary>
        public event DataSavedHandler DataSaved;
        #endregion
        /// <summary>
        /// Deletes every space in the clone and then adds every current space. Spaces dropped by
        /// the remove buttons exist only in the clone, so they are deleted as well. The grid size
        /// is saved afterwards, so the settings match the spaces just written.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            foreach (Space s in _primarySpaces)
            {
                s.delete();
            }
            foreach (Space sp in _spaces)
            {
                sp.add();
            }
            _setting.SwitcherRows = _rows;
            _setting.SwitcherCols = _columns;
            _setting.save();
            // Listeners run before Close, so they see the saved settings while the form is still
            // open.
            if (DataSaved != null)
            {
                DataSaved();
            }
            Close();
        }

        /// <summary>
        /// Nothing is written to the settings. The references are dropped and the form closes,
        /// which still raises Closed.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            _setting = null;
            _selectedSpace = null;
            _LaunchAppCol = null;
            _removedSpaces = null;
            _spaces = null;
            _Images = null;
            _Names = null;
            Close();
        }
        /// <summary>
        /// The label, wallpaper, color and position handlers below write the control's value
        /// straight into the selected space. Nothing is staged, so the values are kept in memory
        /// until Save stores them.
        /// </summary>
        private void txtLabel_TextChanged(object sender, EventArgs e)
        {
            _selectedSpace.tag.name = ((TextBox)sender).Text;
        }

        private void txtWallpaperPath_TextChanged(object sender, EventArgs e)
        {
            _selectedSpace.wallpaper = ((TextBox)sender).Text;
        }

        /// <summary>
        /// Fires only when the color actually changes, so picking the same color stores nothing
        /// new.
        /// </summary>
        private void btnColor_BackColorChanged(object sender, EventArgs e)
        {
            _selectedSpace.color = ((Button)sender).BackColor.ToArgb();
        }

        private void btnLabelColor_BackColorChanged(object sender, EventArgs e)
        {
            _selectedSpace.tag.color = ((Button)sender).BackColor.ToArgb();
        }

        private void cmbLabelPostion_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;
            DictionaryEntry de = (DictionaryEntry)cmb.SelectedItem;
            // DictionaryEntry.Key is a boxed int from the enum cast in the constructor.
            _selectedSpace.tag.postion = (int)de.Key;
        }

        /// <summary>
        /// SelectedItem is one of the DictionaryEntry pairs from the constructor, so its Key is the
        /// int style value.
        /// </summary>
        private void cmbWallpaperStyle_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;
            DictionaryEntry de = (DictionaryEntry)cmb.SelectedItem;
            _selectedSpace.WallpaperStyle = (int)de.Key;
        }

        /// <summary>
        /// Keeps the checked-app dictionary and the space's Apps list in step with the list's check
        /// boxes.
        /// </summary>
        private void clbApps_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the check state changes, so NewValue is the state being
            // applied and the item at e.Index is already in the list.
            CheckState state = e.NewValue;
            MyApplication _app;
            switch (state)
            {
                case CheckState.Checked:
                    _app = new MyApplication();
                    _app.path = clbApps.Items[e.Index].ToString();
                    _app.name = _app.path;
                    // Dictionary.Add throws if this index is already present.
                    _LaunchAppCol.Add(e.Index, _app);
                    break;
                case CheckState.Unchecked:
                    _LaunchAppCol.Remove(e.Index);
                    break;
            }
            //save checked item into spaces
            MyApplications apps = new MyApplications();
            foreach (KeyValuePair<int, MyApplication> kv in _LaunchAppCol)
            {
                apps.Add(kv.Value);
            }
            _selectedSpace.apps = apps;
        }

        /// <summary>
        /// Any change to the opacity box, including the one made when a thumbnail is selected,
        /// writes back into the selected space's tag.
        /// </summary>
        private void numOpacity_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown opacity = (NumericUpDown)sender;
            // numOpacity is bounded 0–255 with no decimals.
            _selectedSpace.tag.opacity = (int)opacity.Value;
        }
        #endregion
    }
}
