/*
 * Gathers native declarations for system colours, wallpaper, device contexts, layered windows, the
 * foreground window, hotkeys and the WmCpyDta message library. The structs and the flag enum
 * mirror the native layouts those calls expect. The class has a private constructor, so it is used
 * only through its static members. No CharSet is given, so string arguments marshal as ANSI.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace nSpaces.Utilities
{
    /// <summary>
    /// Declarations of the native calls made from user32.dll, gdi32.dll and WmCpyDta.dll.
    /// </summary>
    public class WinAPIUtilities
    {
        /// <summary>
        /// Sequential layout keeps cx and cy in native order so the struct can be passed by ref to
        /// UpdateLayeredWindow.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx;
            public int cy;

            public Size(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        /// <summary>
        /// Sequential layout keeps x before y, as UpdateLayeredWindow expects for its destination
        /// and source points.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;

            public Point(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Pack = 1 keeps the struct at exactly four bytes in declared order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        /// <summary>
        /// Flags for GetDCEx, combined with a bitwise OR.
        /// </summary>
        [Flags]
        public enum DCX
        {
            DCX_WINDOW = 0x00000001,
            DCX_CACHE = 0x00000002,
            DCX_LOCKWINDOWUPDATE = 0x00000400
        }

        private WinAPIUtilities()
        {
        }

        #region user32.dll
        [DllImport("user32.dll")]
        public static extern bool SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        [DllImport("user32.dll")]
        public static extern bool SetSysColors(int cElements, int[] lpaElements, int[] lpaRgbValues);

        [DllImport("user32.dll")]
        public static extern int GetSysColor(int nIndex);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

        /// <summary>
        /// Releases a device context taken with GetDC or GetDCEx.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Returns false when the combination cannot be registered, and id comes back in the wParam
        /// of WM_HOTKEY to the given window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        #endregion

        #region gdi32.dll
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        /// <summary>
        /// Returns the object previously selected into the device context.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Frees a context made by CreateCompatibleDC.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);
        #endregion

        #region WmCpyDta.dll
        /// <summary>
        /// Gives the capacity to use for the tag buffer passed to WmCpyDta_GetMessage_sTagData.
        /// </summary>
        [DllImport("WmCpyDta.dll")]
        public static extern int WmCpyDta_MaxTagLen();

        [DllImport("WmCpyDta.dll")]
        public static extern int WmCpyDta_MaxDataLen();

        [DllImport("WmCpyDta.dll")]
        public static extern void WmCpyDta_SetEncrypt(char mode);

        [DllImport("WmCpyDta.dll")]
        public static extern void WmCpyDta_SetMessageId(int id);

        [DllImport("WmCpyDta.dll")]
        public static extern int WmCpyDta_BaseDefaultMsgId();

        /// <summary>
        /// Window handles are passed as int, the way the services pass them.
        /// </summary>
        [DllImport("WmCpyDta.dll")]
        public static extern int WmCpyDta_SendMessage_sTagData(int hReceiver, int hSender, string lpTag, string lpData);

        /// <summary>
        /// Fills the given StringBuilders, which must already have the capacity from the two size
        /// calls, and returns whether a message was decoded.
        /// </summary>
        [DllImport("WmCpyDta.dll")]
        public static extern bool WmCpyDta_GetMessage_sTagData(int hReceiver, int hSender, int lParam, StringBuilder lpTag, StringBuilder lpData);
        #endregion
    }
}
