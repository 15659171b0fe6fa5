/*
 * Collects each space's name, tag name, optional background image and lock flag into a
 * SpaceLayout, which WindowUtilities.setSpaceLayout turns into controls on this form, wired to the
 * key, click and drop handlers here. A click, or Enter on a control, matches the sending Button's
 * Name against the space names, asks PasswordForm for confirmation, and only then closes the form
 * and shows that space's desktop. Any close raises the form's own Closed event. WallpaperInfo
 * pairs a picture path with a WallpaperStyle for the wallpaper helpers that run on their own
 * threads.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using nSpaces.Constants;
using nSpaces.Utilities;

namespace nSpaces
{
    #region Type declarations
    /// <summary>
    /// Serializable covers the two private fields. The public parameterless constructor and the
    /// read-write properties also suit XmlSerializer.
    /// </summary>
    [Serializable()]
    public class WallpaperInfo
    {
        private String filePath;
        /// <summary>
        /// Defaults to 0, which is WallpaperStyle.Centered.
        /// </summary>
        private WallpaperUtilities.WallpaperStyle wallpaperStyle;

        public WallpaperInfo()
        { 
            
        }

        /// <summary>
        /// Lets list controls show the path; it returns null until path is set.
        /// </summary>
        public override string ToString()
        {
            return filePath;
        }

        public String path {
            set {
                filePath = value;
            }
            get {
                return filePath;
            }
        }

        public WallpaperUtilities.WallpaperStyle style {
            set {
                wallpaperStyle = value;
            }
            get {
                return wallpaperStyle;
            }
        }
    }

    /// <summary>
    /// Keeps the arrays as passed rather than copying them, so changes the caller makes to them
    /// show through.
    /// </summary>
    public class SpaceLayout
    {
        /// <summary>
        /// The four arrays are parallel: index i in each describes the same space. initSpaceLayout
        /// sizes them all to the space count.
        /// </summary>
        private String[] names;
        private Image[] images;
        private String[] tags;
        private bool[] lockValues;
        /// <summary>
        /// The only constructor always replaces the rows and cols defaults. The thumbnail offsets
        /// start at 10 and the sizes at 0 until set.
        /// </summary>
        private int rows = 2,
                    cols = 2,
                    thumbnailWidth,
                    thumbnailHeight,
                    _thumbnailTop = 10,
                    _thumbnailLeft = 10,
                    width,
                    height;

        /// <summary>
        /// These signatures match EventHandler, DragEventHandler and KeyEventHandler, so the form's
        /// handlers such as box_Click fit them.
        /// </summary>
        public delegate void ClickEventHandler(object sender, EventArgs e);
        public delegate void DragDropEventHandler(object sender, DragEventArgs e);
        public delegate void KeyUpEventHandler(object sender, KeyEventArgs e);

        public SpaceLayout(int rows, int cols, String[] names, String[] tags, Image[] images, bool[] lockValues)
        {
            this.rows = rows;
            this.cols = cols;
            this.names = names;
            this.images = images;
            this.tags = tags;
            this.lockValues = lockValues;
        }

        /// <summary>
        /// Rows and Cols are fixed at construction. The array properties return the stored arrays,
        /// whose elements stay writable.
        /// </summary>
        public int Rows
        {
            get
            {
                return rows;
            }
        }

        public int Cols
        {
            get
            {
                return cols;
            }
        }

        public int ThumbnailWidth
        {
            get
            {
                return thumbnailWidth;
            }
            set
            {
                thumbnailWidth = value;
            }
        }

        public int ThumbnailHeight
        {
            get
            {
                return thumbnailHeight;
            }
            set
            {
                thumbnailHeight = value;
            }
        }

        public int ThumbnailTop
        {
            get
            {
                return _thumbnailTop;
            }
            set
            {
                _thumbnailTop = value;
            }      
        }

        public int ThumbnailLeft
        {
            get
            {
                return _thumbnailLeft;
            }
            set
            {
                _thumbnailLeft = value;
            } 
        }

        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public String[] Names
        {
            get
            {
                return names;
            }
        }

        public Image[] Images
        {
            get
            {
                return images;
            }
        }

        public String[] Tags
        {
            get
            {
                return tags;
            }
        }

        public bool[] LockValues
        {
            get
            {
                return lockValues;
            }
        }
    }
    #endregion

    /// <summary>
    /// Thumbnails of all spaces in the switcher's rows and columns; a click, or Enter, switches to
    /// a space, asking its password first; Escape closes.
    /// </summary>
    public class SpaceSwitcherForm : Form
    {
        public delegate void ClosedHandler();
        /// <summary>
        /// new hides Form.Closed, so code holding a SpaceSwitcherForm reference subscribes to this
        /// parameterless event, which is raised from FormClosed.
        /// </summary>
        public new event ClosedHandler Closed;

        private Spaces _spaces;
        private BS_Hotkey_Hook_Service.Setting _setting;

        /// <summary>
        /// The layout is built last because it compares the layout's size with the ClientSize set
        /// just before it.
        /// </summary>
        public SpaceSwitcherForm(Spaces spaces, BS_Hotkey_Hook_Service.Setting setting)
        {
            _spaces = spaces;
            _setting = setting;
            this.Text = SpaceSwitcherFormConstants.FORM_TITLE;
            this.Icon = nSpaces.Properties.Resources.logo;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            // AutoScroll adds scroll bars when the controls reach past the client area.
            this.AutoScroll = true;
            // KeyPreview lets the form's KeyUp see each key before the focused thumbnail does, so
            // Escape closes the form from anywhere.
            this.KeyPreview = true;
            this.BackColor = Color.FromArgb(SpaceSwitcherFormConstants.FORM_BACKCOLOR_R,
                SpaceSwitcherFormConstants.FORM_BACKCOLOR_G, SpaceSwitcherFormConstants.FORM_BACKCOLOR_B);
            this.ClientSize = new Size(SpaceSwitcherFormConstants.FORM_WIDTH, SpaceSwitcherFormConstants.FORM_HEIGHT);
            this.KeyUp += new KeyEventHandler(SpaceSwitcherForm_KeyUp);
            this.FormClosed += new FormClosedEventHandler(SpaceSwitcherForm_FormClosed);
            initSpaceLayout();
        }

        private void initSpaceLayout()
        {
            // index is kept by hand because foreach gives none. The arrays hold exactly Count
            // entries, so the enumeration must yield that many spaces.
            int count = _spaces.Count, index = 0;
            String[] names = new String[count], tags = new String[count];
            Image[] images = new Image[count];
            bool[] isLocked = new bool[count];
            foreach (Space sp in _spaces)
            {
                names[index] = sp.name;
                tags[index] = sp.tag.name;
                // With background images turned off in the settings, every image slot stays null.
                images[index] = _setting.isBackgroundImageShowed ? sp.getImage() : null;
                // A non-empty password marks the space as locked. A null password would throw
                // NullReferenceException here.
                isLocked[index] = sp.password.Length > 0;
                index += 1;
            }
            // The grid shape comes from the user's settings rather than from the form's constants.
            SpaceLayout layout = new SpaceLayout(_setting.SwitcherRows, _setting.SwitcherCols, names, tags, images, isLocked);
            layout.ThumbnailWidth = SpaceSwitcherFormConstants.SPACE_THUMBNAIL_WIDTH;
            layout.ThumbnailHeight = SpaceSwitcherFormConstants.SPACE_THUMBNAIL_HEIGHT;
            // The size check below reads layout.Width and layout.Height, which stay 0 unless they
            // are set on the layout during this call.
            WindowUtilities.setSpaceLayout(layout, this, new SpaceLayout.KeyUpEventHandler(box_KeyUp),
                new SpaceLayout.ClickEventHandler(box_Click), new SpaceLayout.DragDropEventHandler(box_DragDrop), 10, 0, false);
            // The form only grows. For example, a 800x300 layout against the 550x350 client area
            // gives 800x350.
            if (layout.Width > this.ClientSize.Width || layout.Height > this.ClientSize.Height)
            {
                this.ClientSize = new Size(Math.Max(layout.Width, this.ClientSize.Width), Math.Max(layout.Height, this.ClientSize.Height));
            }
            // The highlight is found by space name, the same key box_Click matches against the
            // button names.
            Space current = SpaceUtilities.getCurrentSpace(_spaces);
            if (current != null)
            {
                WindowUtilities.highlightSpaceLayout(current.name, Color.YellowGreen);
            }
        }

        /// <summary>
        /// This receives every key release on the form because KeyPreview is set.
        /// </summary>
        void SpaceSwitcherForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Enter reuses the click path, so a keyboard choice also goes through the password check.
        /// </summary>
        void box_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                box_Click(sender, e);
            }
        }

        void box_Click(object sender, EventArgs e)
        {
            Space space = null;
            foreach (Space s in _spaces)
            {
                // The sender must be a Button. The match is exact and case-sensitive, and the loop
                // stops at the first hit, so spaces sharing a name all resolve to the first one.
                if (s.name.Equals(((Button)sender).Name))
                {
                    space = s;
                    break;
                }
            }
            // When confirmation fails, the form stays open so the user can pick again.
            if (!PasswordForm.isConfirmed(space))
            {
                return;
            }
            // The form closes, raising Closed, before the switch to the chosen desktop.
            this.Close();
            SpaceUtilities.showDesktop(space);
        }

        void box_DragDrop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// This runs on every close, whether by Escape, by choosing a space, or by the close box.
        /// </summary>
        void SpaceSwitcherForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Closed != null)
            {
                Closed();
            }
        }
    }
}
