/*
 * Shows live GPS fixes while modal and can store the current fix as a customer's point. Open fills
 * the customer labels, switches the GPS manager to user mode and subscribes to fix changes, and it
 * restores the manager in a finally block once the dialog closes. Each fix arrives through the
 * change event and is marshalled onto the form through ThreadSafeExecute into _position, and the
 * labels are redrawn. OK copies the latest fix, marks it with the customer point type and the
 * customer's id, and saves it through DbHelper.
 */
using System;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;
using Common.GPS;
using NorviTor.Classes;

namespace NorviTor.Forms
{
    /// <summary>
    /// Keeps the GPS receiver on while open, shows the current position and the customer's stored
    /// point, and on OK records the current position as the customer's point in svc_gps.
    /// </summary>
    public class GpsForm : BaseForm
    {
        /// <summary>
        /// svc_gps.type of a customer's point, after the document codes 1x-5x.
        /// </summary>
        private const short CUSTOMER_POINT = 60;

        private readonly OKCancelMainMenu _menuItems;
        private CustomerDto _customer;
        /// <summary>
        /// Latest fix, or null until the first fix after Open. OK refuses to save a point while it
        /// is null.
        /// </summary>
        private GpsDto? _position;

        private Panel _pnBase;
        private Label label1;
        private Label _lbCustomer;
        private Label label2;
        private Label _lbCustPoint;
        private Label label3;
        private Label _lbPosition;
        private Label label4;
        private Label _lbSatellites;
        private Label label5;
        private Label _lbTime;
        private System.ComponentModel.IContainer components = null;

        public GpsForm()
        {
            InitializeComponent();

            _menuItems = new OKCancelMainMenu();
            _mainMenu.MenuItems.Add(_menuItems.OK);
            _mainMenu.MenuItems.Add(_menuItems.Cancel);

            _menuItems.OK.Click += OKButton_Click;
            _menuItems.Cancel.Click += CancelButton_Click;
        }

        /// <summary>
        /// Modal. The customer may be null: the position is then only shown.
        /// </summary>
        public void Open(CustomerDto customer)
        {
            _customer = customer;
            _position = null;
            _lbCustomer.Text = customer != null ? customer.Name : string.Empty;
            // The stored point is shown as Y then X, which matches the label's latitude /
            // longitude order.
            _lbCustPoint.Text = customer != null && customer.X.HasValue && customer.Y.HasValue
                ? string.Format("{0:0.000000} / {1:0.000000}", customer.Y, customer.X)
                : "не задана";
            ShowPosition();

            GpsManager gpsManager = _appSession.GpsManager;
            gpsManager.GPSState = GPSState.StartedByUser;
            gpsManager.GpsInfoChanged += GpsManager_GpsInfoChanged;
            try
            {
                ShowDialog();
            }
            finally
            {
                // The unsubscribe and the state reset run even if the dialog throws. Without them,
                // later fixes would keep updating this closed form and the receiver would stay in
                // user mode.
                gpsManager.GpsInfoChanged -= GpsManager_GpsInfoChanged;
                gpsManager.GPSState = GPSState.Execution;
            }
        }

        /// <summary>
        /// Raised on the GPS thread.
        /// </summary>
        private void GpsManager_GpsInfoChanged(object sender, GpsStateEventArgs e)
        {
            // The fix is taken into a local before the delegate, so the delegate works with this
            // event's position.
            GpsDto position = e.GpsDto;
            ThreadSafeExecute(delegate
            {
                _position = position;
                ShowPosition();
            });
        }

        private void ShowPosition()
        {
            if (_position.HasValue)
            {
                GpsDto position = _position.Value;
                _lbPosition.Text = string.Format("{0:0.000000} / {1:0.000000}", position.Latitude, position.Longitude);
                _lbSatellites.Text = string.Format("{0}", position.Satellites);
                _lbTime.Text = string.Format("{0:HH:mm:ss}", position.PointDate);
            }
            else
            {
                // Shown both at open and until the first fix arrives.
                _lbPosition.Text = "поиск спутников...";
                _lbSatellites.Text = string.Empty;
                _lbTime.Text = string.Empty;
            }
        }

        protected override void OKClicked()
        {
            // Without a customer, OK only closes the form.
            if (_customer != null)
            {
                if (!_position.HasValue)
                {
                    MessageBox.Show("Координаты ещё не определены.", "GPS");
                    // The form stays open, so the user can wait for a fix and press OK again.
                    return;
                }
                // A new id, so the fix's own row (written later as a track point) does not
                // overwrite this one.
                GpsDto point = _position.Value;
                // GpsDto is a value type, so these changes alter only this copy and leave
                // _position unchanged.
                point.Id = Guid.NewGuid();
                point.Type = CUSTOMER_POINT;
                point.TypeId = _customer.Id;
                _appSession.DbHelper.SetGps(point);
            }
            base.OKClicked();
        }

        #region Infrastructure

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._pnBase = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this._lbCustomer = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._lbCustPoint = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._lbPosition = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._lbSatellites = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._lbTime = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this._pnBase.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(55, 145, 211);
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
            this._pnBase.Controls.Add(this._lbTime);
            this._pnBase.Controls.Add(this.label5);
            this._pnBase.Controls.Add(this._lbSatellites);
            this._pnBase.Controls.Add(this.label4);
            this._pnBase.Controls.Add(this._lbPosition);
            this._pnBase.Controls.Add(this.label3);
            this._pnBase.Controls.Add(this._lbCustPoint);
            this._pnBase.Controls.Add(this.label2);
            this._pnBase.Controls.Add(this._lbCustomer);
            this._pnBase.Controls.Add(this.label1);
            this._pnBase.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnBase.Location = new System.Drawing.Point(0, 17);
            this._pnBase.Name = "_pnBase";
            this._pnBase.Size = new System.Drawing.Size(240, 251);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(4, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(232, 16);
            this.label1.Text = "Клиент:";
            // 
            // _lbCustomer
            // 
            this._lbCustomer.Location = new System.Drawing.Point(4, 22);
            this._lbCustomer.Name = "_lbCustomer";
            this._lbCustomer.Size = new System.Drawing.Size(232, 32);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(4, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(232, 16);
            this.label2.Text = "Точка клиента (шир. / долг.):";
            // 
            // _lbCustPoint
            // 
            this._lbCustPoint.Location = new System.Drawing.Point(4, 74);
            this._lbCustPoint.Name = "_lbCustPoint";
            this._lbCustPoint.Size = new System.Drawing.Size(232, 16);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(4, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(232, 16);
            this.label3.Text = "Текущая позиция (шир. / долг.):";
            // 
            // _lbPosition
            // 
            this._lbPosition.Location = new System.Drawing.Point(4, 114);
            this._lbPosition.Name = "_lbPosition";
            this._lbPosition.Size = new System.Drawing.Size(232, 16);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(4, 138);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 16);
            this.label4.Text = "Спутники:";
            // 
            // _lbSatellites
            // 
            this._lbSatellites.Location = new System.Drawing.Point(78, 138);
            this._lbSatellites.Name = "_lbSatellites";
            this._lbSatellites.Size = new System.Drawing.Size(158, 16);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(4, 158);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(70, 16);
            this.label5.Text = "Время:";
            // 
            // _lbTime
            // 
            this._lbTime.Location = new System.Drawing.Point(78, 158);
            this._lbTime.Name = "_lbTime";
            this._lbTime.Size = new System.Drawing.Size(158, 16);
            // 
            // GpsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this._pnBase);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "GpsForm";
            this.Text = "GPS";
            this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this._pnBase, 0);
            this.panel1.ResumeLayout(false);
            this._pnBase.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
