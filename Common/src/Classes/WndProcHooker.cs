using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Classes
{
    /// <summary>
    /// Calls a callback when a control gets a left-button press (WM_LBUTTONDOWN) or a double-click
    /// (WM_LBUTTONDBLCLK). Native window subclassing does not work under Mono, so this is built on
    /// the control's MouseDown and DoubleClick events; "handled" cannot stop the control's own
    /// handling. One callback per control and message: hooking again replaces it.
    /// </summary>
    public static class WndProcHooker
    {
        public delegate int WndProcCallback(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled);

        static readonly Dictionary<KeyValuePair<Control, uint>, Delegate> _hooks = new Dictionary<KeyValuePair<Control, uint>, Delegate>();

        public static void HookWndProc(Control ctl, WndProcCallback callback, uint msg)
        {
            UnhookWndProc(ctl, msg);
            Delegate handler;
            if (msg == WndMessages.WM_LBUTTONDOWN)
            {
                MouseEventHandler h = delegate(object sender, MouseEventArgs e)
                {
                    if (e.Button == MouseButtons.Left)
                        Call(ctl, callback, msg, e.Location);
                };
                ctl.MouseDown += h;
                handler = h;
            }
            else if (msg == WndMessages.WM_LBUTTONDBLCLK)
            {
                EventHandler h = delegate(object sender, EventArgs e)
                {
                    Call(ctl, callback, msg, ctl.PointToClient(Control.MousePosition));
                };
                ctl.DoubleClick += h;
                handler = h;
            }
            else
            {
                throw new NotSupportedException(string.Format("Message 0x{0:X} cannot be hooked.", msg));
            }
            _hooks[new KeyValuePair<Control, uint>(ctl, msg)] = handler;
        }

        public static void UnhookWndProc(Control ctl, uint msg)
        {
            var key = new KeyValuePair<Control, uint>(ctl, msg);
            Delegate handler;
            if (!_hooks.TryGetValue(key, out handler))
                return;
            _hooks.Remove(key);
            if (msg == WndMessages.WM_LBUTTONDOWN)
                ctl.MouseDown -= (MouseEventHandler)handler;
            else
                ctl.DoubleClick -= (EventHandler)handler;
        }

        static void Call(Control ctl, WndProcCallback callback, uint msg, Point p)
        {
            bool handled = false;
            // wParam MK_LBUTTON, lParam the client point as on a real message.
            callback(ctl.Handle, msg, 1, (p.Y << 16) | (p.X & 0xFFFF), ref handled);
        }
    }
}
