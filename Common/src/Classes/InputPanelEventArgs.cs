/*
 * Event data that reports whether an input panel is visible and how tall it is.
 */
using System;

namespace Common.Classes
{
    public class InputPanelEventArgs : EventArgs
    {
        public bool Visible { get; set; }
        public int Height { get; set; }
    }
}
