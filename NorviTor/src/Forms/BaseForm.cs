using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;

namespace NorviTor.Forms
{
    /// <summary>
    /// Base of the program's forms: the soft-key menu, the caption bar and the input panel site
    /// are created here, before a subclass's InitializeComponent adds its own controls to them.
    /// All forms are modal and end with OK or Cancel.
    /// </summary>
    public class BaseForm : Form, IView
    {
        #region Members

        //Флаг хранящий результат инициализации
        private bool _initialized = false;
        private bool _processingKey = false;
        protected AppSession _appSession;

        #endregion

        #region Constructors

        public BaseForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the first call takes effect; forms are cached and Init is called before every use.
        /// </summary>
        public void Init(AppSession appSession)
        {
            if (!_initialized)
            {
                _initialized = true;
                _appSession = appSession;
                _appSession.OnInputPanelStateChanged += AppSession_OnInputPanelStateChanged;
                Init();
            }
        }

        /// <summary>
        /// Mono destroys a dialog's window when ShowDialog returns; .NET keeps it until the form is
        /// disposed. The program reuses its dialogs, and a destroyed window loses what the user
        /// chose (a tree's selected node) and makes a bound grid throw when its list changes
        /// ("CurrentCell cannot be set at this time"). The window is kept until disposal; a window
        /// made again (a changed style) still goes.
        /// </summary>
        protected override void DestroyHandle()
        {
            if (Disposing || IsDisposed || RecreatingHandle)
                base.DestroyHandle();
        }

        public void ThreadSafeExecute(NoParamsDelegate method)
        {
            // Off the UI thread the call is queued and returns at once, so the caller cannot rely
            // on the method having run.
            if (InvokeRequired)
                BeginInvoke(method);
            else
                method();
        }

        public virtual ViewFilterInfo GetFilter()
        {
            return null;
        }

        #endregion

        #region Protected Methods

        protected virtual void Init()
        { }

        /// <summary>
        /// Returns true when the key was used, so it goes no further.
        /// </summary>
        protected virtual bool ProcessKey(Keys key)
        {
            return false;
        }

        protected virtual DataGrid GetActiveGrid()
        {
            return null;
        }

        /// <summary>
        /// The forms keep the fonts of their designers; there is no font setting to apply.
        /// </summary>
        protected void SetFont()
        {
        }

        protected virtual void SetCaption()
        {
            _lbCaption.Text = Text;
        }

        protected virtual void OKClicked()
        {
            DialogResult = DialogResult.OK;
        }

        protected virtual void CancelClicked()
        {
            DialogResult = DialogResult.Cancel;
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            // The OK soft key takes no focus: the box being typed in hands its value to the bound
            // object here, as leaving it would (.NET's EndEdit pulls it, Mono's does not).
            Control active = ActiveControl;
            while (active is ContainerControl && ((ContainerControl)active).ActiveControl != null)
                active = ((ContainerControl)active).ActiveControl;
            if (active != null)
                WriteBindings(active);
            OKClicked();
        }

        /// <summary>
        /// The box hands what it shows to the bound object, as leaving it would; Mono's EndEdit
        /// does not pull it.
        /// </summary>
        protected static void WriteBindings(Control box)
        {
            foreach (Binding binding in box.DataBindings)
                binding.WriteValue();
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            CancelClicked();
        }

        protected void ShowGridProps_Click(object sender, EventArgs e)
        {
            _appSession.GlobalCommands.ShowGridProps(GetActiveGrid());
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// A form with KeyPreview sees every key before the focused control, as on the handheld:
        /// here a grid or text box would use the arrows first. A key a form sends on to one of its
        /// controls from ProcessKey is left to that control.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (KeyPreview && !_processingKey)
            {
                _processingKey = true;
                try
                {
                    if (ProcessKey(keyData & Keys.KeyCode))
                        return true;
                }
                finally
                {
                    _processingKey = false;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The forms set their window hooks (taps, double-clicks) on activation. Without a window
        /// manager, as under Xvfb, a shown form is never activated, so it is activated here.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (ActiveForm != this)
                OnActivated(EventArgs.Empty);
        }

        protected override void OnLoad(EventArgs e)
        {
            FitCaptions(this);
            base.OnLoad(e);
        }

        private static readonly Graphics Measuring = Graphics.FromImage(new Bitmap(1, 1));

        /// <summary>
        /// Mono draws no line of a button's or label's caption that is taller than the room inside
        /// it, and wraps a caption that is too wide onto such a line (the handheld's draws it
        /// clipped): a caption that does not fit gets the largest smaller size of its font that
        /// does, at set-up and whenever it changes.
        /// </summary>
        public static void FitCaptions(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button || c is Label)
                {
                    FitCaption(c, EventArgs.Empty);
                    c.TextChanged += FitCaption;
                }
                FitCaptions(c);
            }
        }

        private static void FitCaption(object sender, EventArgs e)
        {
            Control c = (Control)sender;
            // A button's text keeps 4 pixels from each side, but has at least the font's height.
            int margin = c is Button ? 8 : 0;
            Size room = c.ClientSize - c.Padding.Size - new Size(margin, margin);
            if (room.Width <= 0)
                return;
            for (Font font = c.Font; font.Size > 6; font = new Font(font.FontFamily, font.Size - 0.25f, font.Style))
            {
                // A word wider than the room comes out wider here; Mono breaks it onto a new line.
                SizeF text = Measuring.MeasureString(c.Text.Length > 0 ? c.Text : "0", font, room.Width);
                if (text.Width <= room.Width && text.Height <= Math.Max(room.Height, margin > 0 ? font.Height : 0))
                {
                    if (font != c.Font)
                        c.Font = font;
                    return;
                }
            }
        }

        /// <summary>
        /// Without a window manager a reused dialog shown again would stay behind its owner; it
        /// is raised once its window is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                BeginInvoke((MethodInvoker)BringToFront);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The caption bar stands in for the title bar, so it follows the form's Text; the
            // base Form may set Text before the caption bar exists.
            if (_lbCaption != null)
                SetCaption();
        }

        /// <summary>
        /// The site under the form's controls takes the height of the on-screen keyboard, so the
        /// keyboard never covers the field being typed into.
        /// </summary>
        private void AppSession_OnInputPanelStateChanged(object sender, InputPanelEventArgs e)
        {
            _pnInputPanelSite.Height = e.Visible ? e.Height : 0;
        }

        #endregion

        #region Designer

        private void InitializeComponent()
        {
            this._mainMenu = new System.Windows.Forms.MainMenu();
            this.panel1 = new System.Windows.Forms.Panel();
            this._lbCaption = new System.Windows.Forms.Label();
            this._pnInputPanelSite = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._lbCaption);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 17);
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
            this._lbCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._lbCaption.ForeColor = System.Drawing.Color.White;
            this._lbCaption.Location = new System.Drawing.Point(0, 0);
            this._lbCaption.Name = "_lbCaption";
            this._lbCaption.Size = new System.Drawing.Size(240, 17);
            this._lbCaption.Text = "BaseForm";
            // 
            // _pnInputPanelSite
            // 
            this._pnInputPanelSite.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnInputPanelSite.Location = new System.Drawing.Point(0, 268);
            this._pnInputPanelSite.Name = "_pnInputPanelSite";
            this._pnInputPanelSite.Size = new System.Drawing.Size(240, 0);
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this._pnInputPanelSite);
            this.Controls.Add(this.panel1);
            this.Menu = this._mainMenu;
            this.Name = "BaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "BaseForm";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected System.Windows.Forms.MainMenu _mainMenu;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.Label _lbCaption;
        protected System.Windows.Forms.Panel _pnInputPanelSite;

        #endregion
    }
}
