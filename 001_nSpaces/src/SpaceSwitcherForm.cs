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
        private WallpaperUtilities.WallpaperStyle s;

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
                s = value;
            }
            get {
                return s;
            }
        }
    }

    /// <summary>
    /// Keeps the arrays as passed rather than copying them, so changes the caller makes to them
    /// show through.
    /// </summary>
    public class SpaceLayout
    {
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
}
