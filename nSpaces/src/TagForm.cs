/*
 * Shows a tag's name as a borderless, taskbar-less layered window whose pixels carry their own
 * alpha. The constructor draws the text once into an offscreen bitmap of the size the caller
 * gives. On Load, the form is sized, moved to the given point, and the bitmap is pushed to the
 * window through UpdateLayeredWindow with the tag's opacity. CreateParams adds the layered style
 * that this call depends on.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

using nSpaces.Utilities;

namespace nSpaces
{
    public partial class TagForm : Form
    {
        private Font _default_font;
        private int _x;
        private int _y;
        private Color _text_color;
        private string _text;
        private int _text_opacity;
        private int _w;
        private int _h;
        private Bitmap _bitmap;
        private string _image_file_path;

        public TagForm()
        {
            InitializeComponent();
        }

        public TagForm(Tag tag, Font defaultFont, int x, int y, SizeF fSize)
            : this()
        {
            _text = tag.name;
            _text_color = Color.FromArgb(tag.color);
            _text_opacity = tag.opacity;
            _default_font = defaultFont;
            _x = x;
            _y = y;
            // The size is truncated to whole pixels, so 80.7 × 15.2 becomes 80 × 15, and text
            // beyond that area is clipped.
            _w = (int)fSize.Width;
            _h = (int)fSize.Height;
            _image_file_path = FileUtilities.getLocalDataPath() + "\\" + _text + ".png";

            using (Bitmap bmp = new Bitmap(_w, _h))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // The tag colour's alpha is forced to 255 so the glyphs are opaque in the
                    // bitmap and any fading comes only from the window opacity.
                    SolidBrush brush = new SolidBrush(Color.FromArgb(255, _text_color));
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    // Clearing to transparent leaves every pixel the text does not cover fully
                    // clear, so only the glyphs show on screen.
                    g.Clear(Color.Transparent);
                    g.DrawString(_text, _default_font, brush, new PointF(0f, 0f));
                    brush.Dispose();
                }
                // The copy is kept because bmp is disposed when this using block ends.
                _bitmap = new Bitmap(bmp);
            }
        }

        private void TagForm_Load(object sender, EventArgs e)
        {
            this.Width = _w;
            this.Height = _h;
            SetDesktopLocation(_x, _y);
            // Only the lowest byte of the opacity int is used on a little-endian machine: 200
            // stays 200, while 300 (0x12C) becomes 44.
            byte[] bytes = BitConverter.GetBytes(_text_opacity);
            SetBitmap(_bitmap, bytes[0]);
        }

        private void SetBitmap(Bitmap bitmap, byte opacity)
        {
            // Per-pixel blending needs an alpha channel, so any other format is refused before any
            // GDI handle is taken.
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
            {
                throw new ApplicationException("The bitmap must be 32ppp with alpha-channel.");
            }

            IntPtr screenDc = WinAPIUtilities.GetDC(WinAPIUtilities.GetDesktopWindow());
            IntPtr memDc = WinAPIUtilities.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;

            try
            {
                // The HBITMAP is a new GDI object owned here and deleted in the finally block.
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                oldBitmap = WinAPIUtilities.SelectObject(memDc, hBitmap);

                WinAPIUtilities.Size size = new WinAPIUtilities.Size(bitmap.Width, bitmap.Height);
                WinAPIUtilities.Point pointSource = new WinAPIUtilities.Point(0, 0);
                WinAPIUtilities.Point topPos = new WinAPIUtilities.Point(this.Left, this.Top);
                // BlendOp 0 is source-over and AlphaFormat 1 is AC_SRC_ALPHA, so each pixel's own
                // alpha is used, scaled by SourceConstantAlpha. The final 2 passed to
                // UpdateLayeredWindow is ULW_ALPHA, which selects this blend.
                WinAPIUtilities.BLENDFUNCTION blend = new WinAPIUtilities.BLENDFUNCTION();
                blend.BlendOp = 0;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = opacity;
                blend.AlphaFormat = 1;

                WinAPIUtilities.UpdateLayeredWindow(this.Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, 2);
            }
            finally
            {
                WinAPIUtilities.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero)
                {
                    // The old bitmap is selected back first, because a bitmap still selected into
                    // a DC must not be deleted.
                    WinAPIUtilities.SelectObject(memDc, oldBitmap);
                    WinAPIUtilities.DeleteObject(hBitmap);
                }
                WinAPIUtilities.DeleteDC(memDc);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 0x00080000 is WS_EX_LAYERED; UpdateLayeredWindow only works on a window with
                // this style.
                cp.ExStyle |= 0x00080000;
                return cp;
            }
        }
    }
}
