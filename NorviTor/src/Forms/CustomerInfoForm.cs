using System;
using System.Windows.Forms;
using NorviTor.Classes;
using Common.Classes;
using Common.DB;

namespace NorviTor.Forms
{
    /// <summary>
    /// Form that shows one customer's details read-only and can start GPS positioning for that
    /// customer.
    /// </summary>
    public class CustomerInfoForm : BaseForm
    {
        private CloseMainMenu _menuItems;

        private CustomerDto _customer;
        public CustomerInfoForm()
        {
            InitializeComponent();
            _menuItems = new CloseMainMenu();
            _mainMenu.MenuItems.Add(_menuItems.Close);
            _menuItems.Close.Click += OKButton_Click;
            _btnGPS.Click += BtnGPSClick;
        }

        /// <summary>
        /// The GPS form opens only when the "GPSCUSTPOINT" access check passes; otherwise the click
        /// does nothing. It receives the customer passed to Open, which may be null.
        /// </summary>
        private void BtnGPSClick(object sender, EventArgs e)
        {
            if (_appSession.AdminHelper.CheckAccess(AdminHelper.GpsCustPoint))
                _appSession.GlobalCommands.ShowGpsForm(_customer);
        }

        public void Open(CustomerDto customer)
        {
            _customer = customer;
            // A null customer leaves the text box as it was, but the dialog is still shown.
            if (customer != null)
                _customerInfo.Text = customer.ToString();
            // Modal: Open returns only after the form is closed.
            ShowDialog();
        }

        private System.Windows.Forms.Panel _pnBase;
        private System.Windows.Forms.TextBox _customerInfo;
        private System.Windows.Forms.Button _btnGPS;

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._pnBase = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this._customerInfo = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this._btnGPS = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this._pnBase.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(55,145,211);
            this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._lbCaption.Size = new System.Drawing.Size(240, 17);
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(240, 17);
            // 
            // _pnInputPanelSite
            // 
            this._pnInputPanelSite.Location = new System.Drawing.Point(0, 268);
            this._pnInputPanelSite.Size = new System.Drawing.Size(240, 0);
            // 
            // _pnBase
            // 
            this._pnBase.AutoScroll = true;            
            this._pnBase.Controls.Add(this.panel3);
            this._pnBase.Controls.Add(this.panel2);
            this._pnBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnBase.Location = new System.Drawing.Point(0, 17);
            this._pnBase.Name = "_pnBase";
            this._pnBase.Size = new System.Drawing.Size(240, 251);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this._customerInfo);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(240, 226);
            // 
            // _customerInfo
            // 
            this._customerInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this._customerInfo.Location = new System.Drawing.Point(0, 0);
            this._customerInfo.Multiline = true;
            this._customerInfo.Name = "_customerInfo";
            this._customerInfo.ReadOnly = true;
            this._customerInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._customerInfo.Size = new System.Drawing.Size(240, 226);
            this._customerInfo.TabIndex = 7;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._btnGPS);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 226);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 25);
            // 
            // _btnGPS
            // 
            this._btnGPS.Dock = System.Windows.Forms.DockStyle.Fill;
            this._btnGPS.Location = new System.Drawing.Point(0, 0);
            this._btnGPS.Name = "_btnGPS";
            this._btnGPS.Size = new System.Drawing.Size(240, 25);
            this._btnGPS.TabIndex = 0;
            this._btnGPS.Text = "Запустить GPS";
            // 
            // CustomerInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this._pnBase);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "CustomerInfoForm";
            this.Text = "Клиент";
            this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this._pnBase, 0);
            this.panel1.ResumeLayout(false);
            this._pnBase.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
