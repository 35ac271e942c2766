// Stands in for Microsoft.WindowsCE.Forms (Compact Framework): the soft input panel and the
// notification balloon. There is no soft keyboard or balloon here: InputPanel only keeps its state,
// Notification shows nothing.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        private bool _enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>No panel is drawn, so it takes no room.</summary>
        public Rectangle Bounds
        {
            get { return Rectangle.Empty; }
        }
    }

    public class Notification
    {
        public string Caption { get; set; }
        public bool Critical { get; set; }
        public int InitialDuration { get; set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
    }
}
