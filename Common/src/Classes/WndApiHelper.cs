using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Common.Classes
{
    /// <summary>
    /// The window-message helpers the keyboards, up/down scrollers and filters call. There is no
    /// coredll here and user32 calls do nothing under Mono, so a message is handed to the
    /// control's own message handler: WM_CHAR types a character into a text box, WM_KEYDOWN
    /// moves the current row of a grid, list or tree.
    /// </summary>
    public static class WndApiHelper
    {
        static readonly MethodInfo _wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);

        public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            Message m = Message.Create(hWnd, (int)msg, wParam, lParam);
            // Navigation keys of a grid are handled before the message reaches its WndProc.
            if (msg == WndMessages.WM_KEYDOWN && control.PreProcessMessage(ref m))
                return m.Result;
            _wndProc.Invoke(control, new object[] { m });
            return m.Result;
        }

        /// <summary>
        /// The screen position of the mouse, X in the low and Y in the high 16 bits.
        /// </summary>
        public static int GetMessagePos()
        {
            Point p = Control.MousePosition;
            return (p.Y << 16) | (p.X & 0xFFFF);
        }

        // The screen grab: the desktop "DC" is only a token; BitBlt copies the screen into the
        // destination device context with Graphics.CopyFromScreen.
        static readonly IntPtr _desktop = new IntPtr(-1);

        public static IntPtr GetDesktopWindow()
        {
            return _desktop;
        }

        public static IntPtr GetDC(IntPtr hWnd)
        {
            return hWnd;
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            return 1;
        }

        public static bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop)
        {
            try
            {
                using (Graphics g = Graphics.FromHdc(hdcDest))
                {
                    g.CopyFromScreen(nXSrc, nYSrc, nXDest, nYDest, new Size(nWidth, nHeight));
                }
                return true;
            }
            catch
            {
                // No screen to copy from (no display): the image stays empty.
                return false;
            }
        }

        /// <summary>
        /// The device took the server's time; this machine's clock is never changed.
        /// </summary>
        public static void SetLocalTime(DateTime time)
        {
        }
    }

    /// <summary>
    /// Window message numbers.
    /// </summary>
    public static class WndMessages
    {
        public const uint WM_KEYDOWN = 0x100;
        public const uint WM_CHAR = 0x102;
        public const uint WM_LBUTTONDOWN = 0x201;
        public const uint WM_LBUTTONDBLCLK = 0x203;
    }
}
