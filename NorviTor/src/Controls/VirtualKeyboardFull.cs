using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorviTor.Classes;

namespace NorviTor.Controls
{
    public class VirtualKeyboardFull : UserControl
    {
        public VirtualKeyboardFull()
        {
            InitializeComponent();
            // The inner keyboard is created only after InitializeComponent has set up this
            // control, and it is given this control along with the Full layout type.
            _keyboard = new VirtualKeyboard(this, VirtualKeyboardType.Full);

            _keyboard.OnButtonClicked += _keyboard_OnButtonClicked;
        }

        private void _keyboard_OnButtonClicked(object sender, ButtonClickedArgs e)
        {
            // Re-raises the same arguments with this control as the sender, so subscribers see the
            // user control rather than the inner keyboard.
            OnButtonClicked(this, e);
        }

        private readonly VirtualKeyboard _keyboard;
        public VirtualKeyboard Keyboard => _keyboard;

        /// <summary>
        /// The empty default delegate lets the event be raised with no null check when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler<ButtonClickedArgs> OnButtonClicked = delegate { };

        #region Designer Code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 240 by 180 size is given at 96 DPI and is scaled by the DPI auto-scale mode.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // VirtualKeyboardFull
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            this.Name = "VirtualKeyboardFull";
            this.Size = new Size(240, 180);
            ResumeLayout(false);
        }

        private IContainer components = null;
        #endregion
    }
}
