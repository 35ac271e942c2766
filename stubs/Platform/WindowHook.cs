// Stands in for the WindowHook library (native window subclassing on Windows CE). Mono cannot
// subclass a native window, so Hook listens to the control's KeyPress: each typed character goes
// through WndProc as WM_CHAR, and a character that WndProc does not pass on to the base is dropped.
using System;
using System.Windows.Forms;

namespace WindowHook
{
    public class Hook
    {
        private const uint WM_CHAR = 0x0102;
        private bool _passed;

        protected void Attach(Control control)
        {
            control.KeyPress += Control_KeyPress;
        }

        private void Control_KeyPress(object sender, KeyPressEventArgs e)
        {
            _passed = false;
            WndProc(((Control)sender).Handle, WM_CHAR, (IntPtr)e.KeyChar, IntPtr.Zero);
            if (!_passed)
                e.Handled = true;
        }

        /// <summary>Calling the base passes the message on to the control.</summary>
        protected virtual int WndProc(IntPtr hWnd, uint msg, IntPtr wparam, IntPtr lparam)
        {
            _passed = true;
            return 0;
        }
    }
}
