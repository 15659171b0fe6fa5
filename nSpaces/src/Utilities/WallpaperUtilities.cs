/*
 * Changes the desktop wallpaper and background color by writing values under the current user's
 * Control Panel registry keys and then asking Windows to apply them. A wallpaper change first
 * records the source path as ConvertedWallpaper and writes the style flags. It then saves a BMP
 * copy of the image to a fixed file in the local data folder, points Wallpaper at that copy and
 * applies it. The threaded entry points run a change or a removal on a new above-normal-priority
 * thread. Every registry access opens the key, reads or writes, then closes it, in that order.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Drawing2D;
using Microsoft.Win32;
using nSpaces.Utilities;


namespace nSpaces.Utilities
{
    public class WallpaperUtilities
    {
        /// <summary>
        /// These ints are also what setWallpaperStyle writes as registry text, so the enum's
        /// numbers and the registry meanings are tied together.
        /// </summary>
        public enum WallpaperStyle{
            Tiled = 1, 
            Centered = 0, 
            Stretched = 2
        }

        /// <summary>
        /// Index of the desktop background in the Windows system color table, passed to
        /// SetSysColors and GetSysColor.
        /// </summary>
        private const int COLOR_DESKTOP = 1;
        /// <summary>
        /// The one tag window shown by drawTextOnDesktop; it stays null until the first call.
        /// </summary>
        private static TagForm _tf;
        /// <summary>
        /// Held while a wallpaper change writes the BMP copy, whose file name is fixed.
        /// </summary>
        private static readonly object _wallpaperLock = new object();

        #region Private methods
        /// <summary>
        /// ConvertedWallpaper keeps the source image path, while setRegistryKeyForWallpaper stores
        /// the path that is actually applied.
        /// </summary>
        private static void setRegistryKeyForConvertedWallpaper(string path) {
            RegistryUtilities.openSubKeyUnderCurrentUserRoot("Control Panel\\Desktop", true);
            RegistryUtilities.setValue("ConvertedWallpaper", path);
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
        }

        private static void setRegistryKeyForWallpaper(string path) {
            RegistryUtilities.openSubKeyUnderCurrentUserRoot("Control Panel\\Desktop", true);
            RegistryUtilities.setValue("Wallpaper", path);
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
        }

        /// <summary>
        /// Letterboxes the image into a bitmap with the screen's aspect ratio. For a 1920x1080
        /// screen and an 800x600 image, the bitmap is 1066x600 and the image is drawn about 133
        /// pixels from the left.
        /// </summary>
        private static void convertSourceFileToBmp(String sourceFilePath, String tempBmpFilePath, Color backColor) { 
            Image img = Image.FromFile(sourceFilePath);
            float screenH = Screen.PrimaryScreen.Bounds.Height,
                  screenW = Screen.PrimaryScreen.Bounds.Width,
                  imgH = img.Height,
                  imgW = img.Width,
                  h = -1,
                  w = -1;
                      
            // Keeps the image's width if the width ratio is the smaller one, otherwise its height.
            // The other side stays -1 until the next two lines derive it from the screen's aspect
            // ratio.
            if ((screenH / imgH) >= (screenW / imgW)) w = imgW; else h = imgH;
            if ( h == -1 ) h = (screenH / screenW) * w;
            if ( w == -1 ) w = (screenW / screenH) * h;
            Bitmap formattedBmp = new Bitmap((int)w, (int)h);
            Graphics g = Graphics.FromImage(formattedBmp);
            SolidBrush brush = new SolidBrush(backColor);

            g.FillRectangle(brush, 0, 0, formattedBmp.Width, formattedBmp.Height);
            // Draws the image at its own size, centered, so the fill color shows in the bands on
            // either side.
            g.DrawImage(img, (Math.Abs(w - img.Width) / 2), (Math.Abs(h - img.Height) / 2), img.Width, img.Height);

            formattedBmp.Save(tempBmpFilePath, System.Drawing.Imaging.ImageFormat.Bmp);
            brush.Dispose();
            g.Dispose();
            formattedBmp.Dispose();
            img.Dispose();
        }

        /// <summary>
        /// Re-encodes the image as BMP without resizing it. The using block disposes the image,
        /// which releases the file handle that Image.FromFile holds on the source file.
        /// </summary>
        private static void convertSourceFileToBmp(String sourceFilePath, String tempBmpFilePath)
        {
            using (Image img = Image.FromFile(sourceFilePath))
            {
                img.Save(tempBmpFilePath, System.Drawing.Imaging.ImageFormat.Bmp);
            }
        }
        #endregion
        
        #region Public methods    
        /// <summary>
        /// Returns as soon as the thread starts. The caller gets no signal when the change has
        /// finished.
        /// </summary>
        public static void changeWallpaperInThread(WallpaperInfo info)
        {
            Thread t = new Thread(new ParameterizedThreadStart(changeWallpaper));
            t.Priority = ThreadPriority.AboveNormal;
            t.Start(info);
        }

        public static void removeWallpaperInThread(WallpaperInfo info)
        {
            Thread t = new Thread(new ParameterizedThreadStart(removeWallpaper));
            t.Priority = ThreadPriority.AboveNormal;
            t.Start(info);
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the thread was started with a WallpaperInfo.
        /// Changes run one at a time; a picture that is gone leaves the wallpaper as it was.
        /// </summary>
        private static void changeWallpaper(object info) {
            WallpaperInfo winfo = (WallpaperInfo)info;
            // Serializes whole changes, including the registry writes, and not only the BMP write.
            lock (_wallpaperLock)
            {
                try
                {
                    // When the file is missing, the exception comes from the BMP conversion. By
                    // then the ConvertedWallpaper and style values have already been written.
                    changeWallpaper(winfo.path, winfo.style);
                }
                catch (System.IO.FileNotFoundException)
                {
                }
            }
        }

        public static void changeWallpaper(String path, WallpaperStyle s)
        {
            setRegistryKeyForConvertedWallpaper(path);
            // The style is written before the apply call so that the refresh uses the new style.
            setWallpaperStyle(s);
            // Every change overwrites the same file, so the BMP copy for one space replaces the
            // copy for the last.
            String tempWallpaperPath = FileUtilities.getLocalDataPath() + @"\tmpwallpaper.bmp";
            convertSourceFileToBmp(path, tempWallpaperPath);
            setRegistryKeyForWallpaper(tempWallpaperPath);
            WinAPIUtilities.SystemParametersInfo(20, 0, tempWallpaperPath, 3);
        }

        /// <summary>
        /// Applies winfo.path directly: it sets both registry values to it, makes no BMP copy and
        /// leaves the style unchanged. It takes object so it can serve as a
        /// ParameterizedThreadStart.
        /// </summary>
        public static void removeWallpaper(object info)
        {
            WallpaperInfo winfo = (WallpaperInfo)info;
            setRegistryKeyForConvertedWallpaper(winfo.path);
            setRegistryKeyForWallpaper(winfo.path);
            WinAPIUtilities.SystemParametersInfo(20, 0, winfo.path, 3);
        }

        /// <summary>
        /// Writes a pair of values: Centered writes WallpaperStyle "1" and TileWallpaper "0",
        /// Stretched writes "2" and "0", and Tiled writes "0" and "1".
        /// </summary>
        public static void setWallpaperStyle(WallpaperStyle s)
        {
            RegistryUtilities.openSubKeyUnderCurrentUserRoot("Control Panel\\Desktop", true);
            switch (s)
            {
                case WallpaperStyle.Centered:
                    RegistryUtilities.setValue("WallpaperStyle", ((int)WallpaperStyle.Tiled).ToString());
                    RegistryUtilities.setValue("TileWallpaper", ((int)WallpaperStyle.Centered).ToString());
                    break;
                case WallpaperStyle.Stretched:
                    RegistryUtilities.setValue("WallpaperStyle", ((int)WallpaperStyle.Stretched).ToString());
                    RegistryUtilities.setValue("TileWallpaper", ((int)WallpaperStyle.Centered).ToString());
                    break;
                case WallpaperStyle.Tiled:
                    RegistryUtilities.setValue("WallpaperStyle", ((int)WallpaperStyle.Centered).ToString());
                    RegistryUtilities.setValue("TileWallpaper", ((int)WallpaperStyle.Tiled).ToString());
                    break;
            }
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
        }

        /// <summary>
        /// After changeWallpaper this returns the path of the BMP copy; getConvertedWallpaper
        /// returns the source path.
        /// </summary>
        public static String getCurrentWallpaper() {
            RegistryUtilities.openSubKeyUnderCurrentUserRoot("Control Panel\\Desktop", false);
            String path = RegistryUtilities.getValue("Wallpaper");
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
            return path;
        }

        public static String getConvertedWallpaper() {
            RegistryUtilities.openSubKeyUnderCurrentUserRoot("Control Panel\\Desktop", false);
            String path = RegistryUtilities.getValue("ConvertedWallpaper");
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
            return path;
        }

        /// <summary>
        /// Returns the stored WallpaperStyle number, not the enum passed in; for example, after
        /// Centered it returns 1. int.Parse throws if the stored text is not an integer.
        /// </summary>
        public static int getCurrentWallpaperStyle() {
            RegistryUtilities.openSubKeyUnderCurrentUserRoot("Control Panel\\Desktop", false);
            String style = RegistryUtilities.getValue("WallpaperStyle");
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
            return int.Parse(style);
        }

        /// <summary>
        /// SetSysColors changes the color in the running session. The registry value stores it as
        /// space-separated text, such as "60 60 60".
        /// </summary>
        public static void applyDesktopColor(Color c)
        {
            int[] s = new int[] {COLOR_DESKTOP}, 
                  r = new int[] {ColorTranslator.ToWin32(c)};
            WinAPIUtilities.SetSysColors(1, s, r);
            RegistryUtilities.openSubKeyUnderCurrentUserRoot(@"Control Panel\Colors", true);
            RegistryUtilities.setValue("Background", string.Format("{0} {1} {2}", c.R, c.G, c.B));
            RegistryUtilities.closeSubKeyUnderCurrentUserRoot();
        }

        /// <summary>
        /// The result is a Win32 color value with red in the low byte; ColorTranslator.FromWin32
        /// turns it back into a Color.
        /// </summary>
        public static int getCurrentDesktopColor()
        {
            return WinAPIUtilities.GetSysColor(COLOR_DESKTOP);
        }

        /// <summary>
        /// Fills the tag's outline text straight onto the desktop window's device context.
        /// tag.opacity becomes the alpha and must be 0 to 255, or Color.FromArgb throws.
        /// </summary>
        public static void drawTextOnDesktopWithWinAPI(Tag tag, Font defaultFont, int x, int y)
        {
           IntPtr desktopDC = WinAPIUtilities.GetDCEx(WinAPIUtilities.GetDesktopWindow(), 
                        IntPtr.Zero, (int)(WinAPIUtilities.DCX.DCX_WINDOW | 
                        WinAPIUtilities.DCX.DCX_CACHE | 
                        WinAPIUtilities.DCX.DCX_LOCKWINDOWUPDATE));
            using (Graphics g = Graphics.FromHdc(desktopDC))
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    gp.AddString(tag.name, // text to draw
                        defaultFont.FontFamily, // font family
                        (int)defaultFont.Style, // font style (bold, italic, etc.)
                        defaultFont.Size, // em size
                        new PointF (x, y), // location where to draw text
                        StringFormat.GenericDefault);
                    SolidBrush brush = new SolidBrush(Color.FromArgb(tag.opacity, Color.FromArgb(tag.color)));
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.FillPath(brush, gp);
                    brush.Dispose();
                }
                WinAPIUtilities.ReleaseDC(WinAPIUtilities.GetDesktopWindow(), desktopDC);
            }
        }

        /// <summary>
        /// Closes the previous tag window before showing a new one, so at most one exists through
        /// this method.
        /// </summary>
        public static void drawTextOnDesktop(Tag tag, Font defaultFont, int x, int y, SizeF fSize)
        {
            if (_tf != null) { 
                _tf.Close();
                _tf = null;
            }
            _tf = new TagForm(tag, defaultFont, x, y, fSize);
            _tf.Show();
        }
        #endregion
    }
}
