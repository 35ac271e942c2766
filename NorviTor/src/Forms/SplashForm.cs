/*
 * Fixed borderless start screen: a centered white title and a "Загрузка..." line on the same blue
 * as the other forms' captions. It has no logic beyond building its two labels.
 */
using System.Windows.Forms;

namespace NorviTor.Forms
{
    /// <summary>
    /// Borderless "loading" screen shown by GlobalCommandsHandler while the session starts; the
    /// main list form closes and disposes it when it loads.
    /// </summary>
    public class SplashForm : Form
    {
        private Label _lbTitle;
        private Label _lbLoading;
        private System.ComponentModel.IContainer components = null;

        public SplashForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The manual start at 0,0 with no border places the form in the screen's top-left corner.
        /// </summary>
        private void InitializeComponent()
        {
            this._lbTitle = new System.Windows.Forms.Label();
            this._lbLoading = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _lbTitle
            // 
            this._lbTitle.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
            this._lbTitle.ForeColor = System.Drawing.Color.White;
            this._lbTitle.Location = new System.Drawing.Point(0, 100);
            this._lbTitle.Name = "_lbTitle";
            this._lbTitle.Size = new System.Drawing.Size(240, 30);
            this._lbTitle.Text = "NorviTor";
            this._lbTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // _lbLoading
            // 
            this._lbLoading.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this._lbLoading.ForeColor = System.Drawing.Color.White;
            this._lbLoading.Location = new System.Drawing.Point(0, 140);
            this._lbLoading.Name = "_lbLoading";
            this._lbLoading.Size = new System.Drawing.Size(240, 20);
            this._lbLoading.Text = "Загрузка...";
            this._lbLoading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SplashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this._lbLoading);
            this.Controls.Add(this._lbTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "SplashForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "NorviTor";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
