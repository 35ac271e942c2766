/*
 * Builds a full-screen navigation menu in which each colored row either opens a list or starts a
 * new document through the session's GlobalCommands. After construction, Init must be called with
 * an AppSession. Init wires the click handlers once and hides the rows that the session's access
 * rights deny. When the form loads, InitLayout compares the button panel with its container to
 * decide whether the scrollbar is needed and what its range is. From then on, the scrollbar value
 * sets the panel's vertical offset. Every button and menu-item handler closes this form before its
 * command runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Common.Classes;

namespace NorviTor.Forms
{
    /// <summary>
    /// Main menu of the agent app. Each section is a docked row panel inside a scrollable
    /// container, and sync, settings and exit sit on a panel docked at the bottom.
    /// </summary>
    public class MainMenuForm : Form
    {
        private Button _btnSettings;
        private Button _btnSync;
        private Button _btnExit;
        private Panel _pnTop;
        /// <summary>
        /// Fills the space above the bottom panel and hosts the scrollbar docked on its right, so
        /// it clips whatever part of _pnButtons is shifted outside it.
        /// </summary>
        private Panel _pnContainer;
        /// <summary>
        /// Not docked, so its Top can be moved freely. Its rows dock Top in reverse of the order
        /// they were added, so Route ends up first and Rests last. A row hidden by Init leaves no
        /// gap, because docking skips invisible controls.
        /// </summary>
        private Panel _pnButtons;
        private Button _btnRest;
        private Button _btnCoupureNew;
        private Button _btnPaymentNew;
        private Button _btnSaleNew;
        private Button _btnRequestNew;
        private Button _btnRequest;
        private Button _btnPayment;
        private Button _btnRoute;
        private Button _btnCoupure;
        private Button _btnSale;
        private Button _btnDebet;
        /// <summary>
        /// Its Value is the number of pixels the button panel is shifted up.
        /// </summary>
        private VScrollBar _vScrollBar;
        private MainMenu mainMenu1;
        private MenuItem _miBack;
        private MenuItem _miCancel;
        private Button _btnStorCheck;
        private Button _btnStorCheckNew;
        private Button _btnGoodsBackNew;
        private Button _btnGoodsBack;
        private Panel _pnRoute;
        private Panel _pnOrders;
        private Panel _pnGoodsBack;
        private Panel _pnStorCheck;
        private Panel _pnCoupure;
        private Panel _pnDebet;
        private Panel _pnPayments;
        private Panel _pnSales;
        private Panel _pnRests;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set by the first Init call so later calls skip InitButtonEvents.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Owned by the form and released only on the disposing path of Dispose.
        /// </summary>
        private readonly Pen _bgPen;

        public MainMenuForm()
        {
            InitializeComponent();
            _bgPen = new Pen(Color.LightGray, 1);
        }

        /// <summary>
        /// On the finalizer path (disposing false), neither the components container nor the pen is
        /// touched; only the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _bgPen.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The designer sizes add up as follows: a 294 px client minus the 38 px bottom panel
        /// leaves a 256 px container. Eight 28 px rows plus the 26 px Rests row reach 250 px inside
        /// a 252 px button panel.
        /// </summary>
        private void InitializeComponent()
        {
            this._btnSettings = new System.Windows.Forms.Button();
            this._btnSync = new System.Windows.Forms.Button();
            this._btnExit = new System.Windows.Forms.Button();
            this._pnTop = new System.Windows.Forms.Panel();
            this._pnContainer = new System.Windows.Forms.Panel();
            this._pnButtons = new System.Windows.Forms.Panel();
            this._pnRests = new System.Windows.Forms.Panel();
            this._btnRest = new System.Windows.Forms.Button();
            this._pnGoodsBack = new System.Windows.Forms.Panel();
            this._btnGoodsBack = new System.Windows.Forms.Button();
            this._btnGoodsBackNew = new System.Windows.Forms.Button();
            this._pnStorCheck = new System.Windows.Forms.Panel();
            this._btnStorCheck = new System.Windows.Forms.Button();
            this._btnStorCheckNew = new System.Windows.Forms.Button();
            this._pnCoupure = new System.Windows.Forms.Panel();
            this._btnCoupure = new System.Windows.Forms.Button();
            this._btnCoupureNew = new System.Windows.Forms.Button();
            this._pnDebet = new System.Windows.Forms.Panel();
            this._btnDebet = new System.Windows.Forms.Button();
            this._pnPayments = new System.Windows.Forms.Panel();
            this._btnPayment = new System.Windows.Forms.Button();
            this._btnPaymentNew = new System.Windows.Forms.Button();
            this._pnSales = new System.Windows.Forms.Panel();
            this._btnSale = new System.Windows.Forms.Button();
            this._btnSaleNew = new System.Windows.Forms.Button();
            this._pnOrders = new System.Windows.Forms.Panel();
            this._btnRequestNew = new System.Windows.Forms.Button();
            this._btnRequest = new System.Windows.Forms.Button();
            this._pnRoute = new System.Windows.Forms.Panel();
            this._btnRoute = new System.Windows.Forms.Button();
            this._vScrollBar = new System.Windows.Forms.VScrollBar();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this._miBack = new System.Windows.Forms.MenuItem();
            this._miCancel = new System.Windows.Forms.MenuItem();
            this._pnTop.SuspendLayout();
            this._pnContainer.SuspendLayout();
            this._pnButtons.SuspendLayout();
            this._pnRests.SuspendLayout();
            this._pnGoodsBack.SuspendLayout();
            this._pnStorCheck.SuspendLayout();
            this._pnCoupure.SuspendLayout();
            this._pnDebet.SuspendLayout();
            this._pnPayments.SuspendLayout();
            this._pnSales.SuspendLayout();
            this._pnOrders.SuspendLayout();
            this._pnRoute.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnSettings
            // 
            this._btnSettings.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this._btnSettings.Location = new System.Drawing.Point(164, 5);
            this._btnSettings.Name = "_btnSettings";
            this._btnSettings.Size = new System.Drawing.Size(70, 30);
            this._btnSettings.TabIndex = 9;
            this._btnSettings.TabStop = false;
            this._btnSettings.Text = "Настройки";
            // 
            // _btnSync
            // 
            this._btnSync.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this._btnSync.Location = new System.Drawing.Point(58, 5);
            this._btnSync.Name = "_btnSync";
            this._btnSync.Size = new System.Drawing.Size(100, 30);
            this._btnSync.TabIndex = 8;
            this._btnSync.TabStop = false;
            this._btnSync.Text = "Синхронизация";
            // 
            // _btnExit
            // 
            this._btnExit.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this._btnExit.Location = new System.Drawing.Point(5, 5);
            this._btnExit.Name = "_btnExit";
            this._btnExit.Size = new System.Drawing.Size(47, 30);
            this._btnExit.TabIndex = 10;
            this._btnExit.TabStop = false;
            this._btnExit.Text = "Выйти";
            // 
            // _pnTop
            // 
            this._pnTop.Controls.Add(this._btnSync);
            this._pnTop.Controls.Add(this._btnSettings);
            this._pnTop.Controls.Add(this._btnExit);
            this._pnTop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnTop.Location = new System.Drawing.Point(0, 256);
            this._pnTop.Name = "_pnTop";
            this._pnTop.Size = new System.Drawing.Size(240, 38);
            // 
            // _pnContainer
            // 
            this._pnContainer.Controls.Add(this._pnButtons);
            this._pnContainer.Controls.Add(this._vScrollBar);
            this._pnContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnContainer.Location = new System.Drawing.Point(0, 0);
            this._pnContainer.Name = "_pnContainer";
            this._pnContainer.Size = new System.Drawing.Size(240, 256);
            // 
            // _pnButtons
            // 
            this._pnButtons.Controls.Add(this._pnRests);
            this._pnButtons.Controls.Add(this._pnGoodsBack);
            this._pnButtons.Controls.Add(this._pnStorCheck);
            this._pnButtons.Controls.Add(this._pnCoupure);
            this._pnButtons.Controls.Add(this._pnDebet);
            this._pnButtons.Controls.Add(this._pnPayments);
            this._pnButtons.Controls.Add(this._pnSales);
            this._pnButtons.Controls.Add(this._pnOrders);
            this._pnButtons.Controls.Add(this._pnRoute);
            this._pnButtons.Location = new System.Drawing.Point(0, 0);
            this._pnButtons.Name = "_pnButtons";
            this._pnButtons.Size = new System.Drawing.Size(215, 252);
            // 
            // _pnRests
            // 
            this._pnRests.Controls.Add(this._btnRest);
            this._pnRests.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnRests.Location = new System.Drawing.Point(0, 224);
            this._pnRests.Name = "_pnRests";
            this._pnRests.Size = new System.Drawing.Size(215, 26);
            // 
            // _btnRest
            // 
            this._btnRest.BackColor = System.Drawing.Color.White;
            this._btnRest.Location = new System.Drawing.Point(17, 2);
            this._btnRest.Name = "_btnRest";
            this._btnRest.Size = new System.Drawing.Size(100, 24);
            this._btnRest.TabIndex = 2;
            this._btnRest.TabStop = false;
            this._btnRest.Text = "Остатки";
            // 
            // _pnGoodsBack
            // 
            this._pnGoodsBack.Controls.Add(this._btnGoodsBack);
            this._pnGoodsBack.Controls.Add(this._btnGoodsBackNew);
            this._pnGoodsBack.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnGoodsBack.Location = new System.Drawing.Point(0, 196);
            this._pnGoodsBack.Name = "_pnGoodsBack";
            this._pnGoodsBack.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnGoodsBack
            // 
            this._btnGoodsBack.BackColor = System.Drawing.Color.FromArgb(128, 192, 255);
            this._btnGoodsBack.Location = new System.Drawing.Point(17, 2);
            this._btnGoodsBack.Name = "_btnGoodsBack";
            this._btnGoodsBack.Size = new System.Drawing.Size(100, 24);
            this._btnGoodsBack.TabIndex = 10;
            this._btnGoodsBack.TabStop = false;
            this._btnGoodsBack.Text = "Возврат";
            // 
            // _btnGoodsBackNew
            // 
            this._btnGoodsBackNew.BackColor = System.Drawing.Color.FromArgb(128, 192, 255);
            this._btnGoodsBackNew.Location = new System.Drawing.Point(127, 3);
            this._btnGoodsBackNew.Name = "_btnGoodsBackNew";
            this._btnGoodsBackNew.Size = new System.Drawing.Size(73, 24);
            this._btnGoodsBackNew.TabIndex = 11;
            this._btnGoodsBackNew.TabStop = false;
            this._btnGoodsBackNew.Text = "новый";
            // 
            // _pnStorCheck
            // 
            this._pnStorCheck.Controls.Add(this._btnStorCheck);
            this._pnStorCheck.Controls.Add(this._btnStorCheckNew);
            this._pnStorCheck.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnStorCheck.Location = new System.Drawing.Point(0, 168);
            this._pnStorCheck.Name = "_pnStorCheck";
            this._pnStorCheck.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnStorCheck
            // 
            this._btnStorCheck.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this._btnStorCheck.Location = new System.Drawing.Point(17, 2);
            this._btnStorCheck.Name = "_btnStorCheck";
            this._btnStorCheck.Size = new System.Drawing.Size(100, 24);
            this._btnStorCheck.TabIndex = 8;
            this._btnStorCheck.TabStop = false;
            this._btnStorCheck.Text = "Стор-чек";
            // 
            // _btnStorCheckNew
            // 
            this._btnStorCheckNew.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            this._btnStorCheckNew.Location = new System.Drawing.Point(127, 3);
            this._btnStorCheckNew.Name = "_btnStorCheckNew";
            this._btnStorCheckNew.Size = new System.Drawing.Size(73, 24);
            this._btnStorCheckNew.TabIndex = 9;
            this._btnStorCheckNew.TabStop = false;
            this._btnStorCheckNew.Text = "новый";
            // 
            // _pnCoupure
            // 
            this._pnCoupure.Controls.Add(this._btnCoupure);
            this._pnCoupure.Controls.Add(this._btnCoupureNew);
            this._pnCoupure.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnCoupure.Location = new System.Drawing.Point(0, 140);
            this._pnCoupure.Name = "_pnCoupure";
            this._pnCoupure.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnCoupure
            // 
            this._btnCoupure.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            this._btnCoupure.Location = new System.Drawing.Point(17, 2);
            this._btnCoupure.Name = "_btnCoupure";
            this._btnCoupure.Size = new System.Drawing.Size(100, 24);
            this._btnCoupure.TabIndex = 7;
            this._btnCoupure.TabStop = false;
            this._btnCoupure.Text = "Купюрник";
            // 
            // _btnCoupureNew
            // 
            this._btnCoupureNew.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            this._btnCoupureNew.Location = new System.Drawing.Point(127, 3);
            this._btnCoupureNew.Name = "_btnCoupureNew";
            this._btnCoupureNew.Size = new System.Drawing.Size(73, 24);
            this._btnCoupureNew.TabIndex = 4;
            this._btnCoupureNew.TabStop = false;
            this._btnCoupureNew.Text = "новый";
            // 
            // _pnDebet
            // 
            this._pnDebet.Controls.Add(this._btnDebet);
            this._pnDebet.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnDebet.Location = new System.Drawing.Point(0, 112);
            this._pnDebet.Name = "_pnDebet";
            this._pnDebet.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnDebet
            // 
            this._btnDebet.BackColor = System.Drawing.Color.FromArgb(192, 224, 255);
            this._btnDebet.Location = new System.Drawing.Point(17, 2);
            this._btnDebet.Name = "_btnDebet";
            this._btnDebet.Size = new System.Drawing.Size(100, 24);
            this._btnDebet.TabIndex = 5;
            this._btnDebet.TabStop = false;
            this._btnDebet.Text = "Дебеторка";
            // 
            // _pnPayments
            // 
            this._pnPayments.Controls.Add(this._btnPayment);
            this._pnPayments.Controls.Add(this._btnPaymentNew);
            this._pnPayments.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnPayments.Location = new System.Drawing.Point(0, 84);
            this._pnPayments.Name = "_pnPayments";
            this._pnPayments.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnPayment
            // 
            this._btnPayment.BackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this._btnPayment.Location = new System.Drawing.Point(17, 2);
            this._btnPayment.Name = "_btnPayment";
            this._btnPayment.Size = new System.Drawing.Size(100, 24);
            this._btnPayment.TabIndex = 6;
            this._btnPayment.TabStop = false;
            this._btnPayment.Text = "Оплаты";
            // 
            // _btnPaymentNew
            // 
            this._btnPaymentNew.BackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            this._btnPaymentNew.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this._btnPaymentNew.Location = new System.Drawing.Point(127, 3);
            this._btnPaymentNew.Name = "_btnPaymentNew";
            this._btnPaymentNew.Size = new System.Drawing.Size(73, 24);
            this._btnPaymentNew.TabIndex = 4;
            this._btnPaymentNew.TabStop = false;
            this._btnPaymentNew.Text = "новый";
            // 
            // _pnSales
            // 
            this._pnSales.Controls.Add(this._btnSale);
            this._pnSales.Controls.Add(this._btnSaleNew);
            this._pnSales.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnSales.Location = new System.Drawing.Point(0, 56);
            this._pnSales.Name = "_pnSales";
            this._pnSales.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnSale
            // 
            this._btnSale.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this._btnSale.Location = new System.Drawing.Point(17, 2);
            this._btnSale.Name = "_btnSale";
            this._btnSale.Size = new System.Drawing.Size(100, 24);
            this._btnSale.TabIndex = 3;
            this._btnSale.TabStop = false;
            this._btnSale.Text = "Продажи";
            // 
            // _btnSaleNew
            // 
            this._btnSaleNew.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this._btnSaleNew.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this._btnSaleNew.Location = new System.Drawing.Point(127, 3);
            this._btnSaleNew.Name = "_btnSaleNew";
            this._btnSaleNew.Size = new System.Drawing.Size(73, 24);
            this._btnSaleNew.TabIndex = 4;
            this._btnSaleNew.TabStop = false;
            this._btnSaleNew.Text = "новый";
            // 
            // _pnOrders
            // 
            this._pnOrders.Controls.Add(this._btnRequestNew);
            this._pnOrders.Controls.Add(this._btnRequest);
            this._pnOrders.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnOrders.Location = new System.Drawing.Point(0, 28);
            this._pnOrders.Name = "_pnOrders";
            this._pnOrders.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnRequestNew
            // 
            this._btnRequestNew.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this._btnRequestNew.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this._btnRequestNew.Location = new System.Drawing.Point(127, 2);
            this._btnRequestNew.Name = "_btnRequestNew";
            this._btnRequestNew.Size = new System.Drawing.Size(73, 24);
            this._btnRequestNew.TabIndex = 4;
            this._btnRequestNew.TabStop = false;
            this._btnRequestNew.Text = "новый";
            // 
            // _btnRequest
            // 
            this._btnRequest.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            this._btnRequest.Location = new System.Drawing.Point(17, 2);
            this._btnRequest.Name = "_btnRequest";
            this._btnRequest.Size = new System.Drawing.Size(100, 24);
            this._btnRequest.TabIndex = 4;
            this._btnRequest.TabStop = false;
            this._btnRequest.Text = "Заказы";
            // 
            // _pnRoute
            // 
            this._pnRoute.Controls.Add(this._btnRoute);
            this._pnRoute.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnRoute.Location = new System.Drawing.Point(0, 0);
            this._pnRoute.Name = "_pnRoute";
            this._pnRoute.Size = new System.Drawing.Size(215, 28);
            // 
            // _btnRoute
            // 
            this._btnRoute.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
            this._btnRoute.Location = new System.Drawing.Point(17, 2);
            this._btnRoute.Name = "_btnRoute";
            this._btnRoute.Size = new System.Drawing.Size(100, 24);
            this._btnRoute.TabIndex = 1;
            this._btnRoute.TabStop = false;
            this._btnRoute.Text = "Маршрут";
            // 
            // _vScrollBar
            // 
            this._vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this._vScrollBar.Location = new System.Drawing.Point(215, 0);
            this._vScrollBar.Name = "_vScrollBar";
            this._vScrollBar.Size = new System.Drawing.Size(25, 256);
            this._vScrollBar.TabIndex = 16;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this._miBack);
            this.mainMenu1.MenuItems.Add(this._miCancel);
            // 
            // _miBack
            // 
            this._miBack.Text = "Назад";
            // 
            // _miCancel
            // 
            this._miCancel.Text = "Отменить";
            // 
            // MainMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this._pnContainer);
            this.Controls.Add(this._pnTop);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "MainMenuForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MainMenuForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this._pnTop.ResumeLayout(false);
            this._pnContainer.ResumeLayout(false);
            this._pnButtons.ResumeLayout(false);
            this._pnRests.ResumeLayout(false);
            this._pnGoodsBack.ResumeLayout(false);
            this._pnStorCheck.ResumeLayout(false);
            this._pnCoupure.ResumeLayout(false);
            this._pnDebet.ResumeLayout(false);
            this._pnPayments.ResumeLayout(false);
            this._pnSales.ResumeLayout(false);
            this._pnOrders.ResumeLayout(false);
            this._pnRoute.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Form Events

        /// <summary>
        /// base.OnLoad runs first, so Load subscribers run before the scroll layout and caption
        /// fitting.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Layout runs on load, after InitializeComponent has set all panel sizes.
            InitLayout();
            BaseForm.FitCaptions(this);
        }

        #endregion Form Events

        #region Public Methods

        /// <summary>
        /// Wires the menu to the session's commands and hides the sections the session's admin
        /// rights deny.
        /// </summary>
        public void Init(AppSession appSession)
        {
            // Handlers are attached only on the first call. A second subscription would close the
            // form twice and run every command twice per click.
            if (!_initialized)
            {
                _initialized = true;
                InitButtonEvents(appSession);
            }

            // The visibility check runs on every call. The route panel is not registered, so it is
            // never hidden by access rights.
            var panels = RegisterWindowPanels();

            // Настраиваем доступность панелей (если админка запрещает, то панель делаем невидимой)
            foreach (var panel in panels)
                if (!appSession.AdminHelper.CheckAccess(panel.Key, false))
                    ((Panel)panel.Value).Visible = false;
        }

        /// <summary>
        /// Keys are the access codes passed to CheckAccess. A key added twice would make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<String, Object> RegisterWindowPanels()
        {
            // Values are typed as Object, so Init casts each one back to Panel; a value that is
            // not a Panel would throw InvalidCastException there.
            var panels = new Dictionary<String, Object>();

            panels.Add(AdminHelper.RequestList, _pnOrders);
            panels.Add(AdminHelper.SaleList, _pnSales);
            panels.Add(AdminHelper.PaymentList, _pnPayments);
            panels.Add(AdminHelper.DebetList, _pnDebet);
            panels.Add(AdminHelper.CoupureList, _pnCoupure);
            panels.Add(AdminHelper.StorCheckList, _pnStorCheck);
            panels.Add(AdminHelper.GoodsBackList, _pnGoodsBack);
            panels.Add(AdminHelper.RestList, _pnRests);

            // A new dictionary is built on every call. Init only ever sets Visible to false, so a
            // row hidden by one session stays hidden if Init later runs with wider rights.
            return panels;
        }

        #endregion Public Methods

        #region Init Events

        /// <summary>
        /// Needs appSession.GlobalCommands to be set, because its methods are bound as handlers
        /// here.
        /// </summary>
        private void InitButtonEvents(AppSession appSession)
        {
            // Delegates run in the order they are added, so each button closes this menu first and
            // then runs its global command.
            _miCancel.Click += new EventHandler(_btnClose_Click);

            // The scrollbar has no Click pair; it only moves the button panel.
            _vScrollBar.ValueChanged += new EventHandler(_vScrollBar_ValueChanged);

            // The exit, sync and settings buttons are in the bottom panel, so they stay reachable
            // however far the rows are scrolled.
            _btnExit.Click += new EventHandler(_btnClose_Click);
            _btnExit.Click += new EventHandler(appSession.GlobalCommands.CloseApplication);
            _btnSync.Click += new EventHandler(_btnClose_Click);
            _btnSync.Click += new EventHandler(appSession.GlobalCommands.ShowSyncProgress);
            _btnSettings.Click += new EventHandler(_btnClose_Click);
            _btnSettings.Click += new EventHandler(appSession.GlobalCommands.ShowSettings);

            // List buttons: each opens its section's list after the menu closes.
            _btnSale.Click += new EventHandler(_btnClose_Click);
            _btnSale.Click += new EventHandler(appSession.GlobalCommands.ShowSale);
            _btnRoute.Click += new EventHandler(_btnClose_Click);
            _btnRoute.Click += new EventHandler(appSession.GlobalCommands.ShowRoute);
            _btnRequest.Click += new EventHandler(_btnClose_Click);
            _btnRequest.Click += new EventHandler(appSession.GlobalCommands.ShowRequest);
            _btnPayment.Click += new EventHandler(_btnClose_Click);
            _btnPayment.Click += new EventHandler(appSession.GlobalCommands.ShowPayments);
            _btnDebet.Click += new EventHandler(_btnClose_Click);
            _btnDebet.Click += new EventHandler(appSession.GlobalCommands.ShowDebet);
            _btnCoupure.Click += new EventHandler(_btnClose_Click);
            _btnCoupure.Click += new EventHandler(appSession.GlobalCommands.ShowCoupure);
            _btnStorCheck.Click += new EventHandler(_btnClose_Click);
            _btnStorCheck.Click += new EventHandler(appSession.GlobalCommands.ShowStorCheck);
            _btnGoodsBack.Click += new EventHandler(_btnClose_Click);
            _btnGoodsBack.Click += new EventHandler(appSession.GlobalCommands.ShowGoodsBack);
            _btnRest.Click += new EventHandler(_btnClose_Click);
            _btnRest.Click += new EventHandler(appSession.GlobalCommands.ShowRest);

            // Only six sections get a new-document button; Route, Debet and Rests have none.
            _btnRequestNew.Click += new EventHandler(_btnClose_Click);
            _btnRequestNew.Click += new EventHandler(appSession.GlobalCommands.CreateNewRequest);
            _btnSaleNew.Click += new EventHandler(_btnClose_Click);
            _btnSaleNew.Click += new EventHandler(appSession.GlobalCommands.CreateNewSale);
            _btnPaymentNew.Click += new EventHandler(_btnClose_Click);
            _btnPaymentNew.Click += new EventHandler(appSession.GlobalCommands.CreateNewPayment);
            _btnCoupureNew.Click += new EventHandler(_btnClose_Click);
            _btnCoupureNew.Click += new EventHandler(appSession.GlobalCommands.CreateNewCoupure);
            _btnStorCheckNew.Click += new EventHandler(_btnClose_Click);
            _btnStorCheckNew.Click += new EventHandler(appSession.GlobalCommands.CreateNewStorCheck);
            _btnGoodsBackNew.Click += new EventHandler(_btnClose_Click);
            _btnGoodsBackNew.Click += new EventHandler(appSession.GlobalCommands.CreateNewGoodsBack);

            // Back closes the menu and then returns to the previous window, while Cancel only
            // closes.
            _miBack.Click += new EventHandler(_btnClose_Click);
            _miBack.Click += new EventHandler(appSession.GlobalCommands.ShowPrevWindow);
        }

        #endregion InitEvents

        #region Private Methods

        private void InitLayout()
        {
            // если панели с кнопками больше формы, то делаем пролистывание вверх/вниз
            this._pnButtons.SendToBack();
            // The button panel is sent to the back first so the scrollbar stays drawn over it. The
            // height difference is measured at load, after layout has settled.
            var overflow = this._pnButtons.Height - this._pnContainer.Height;
            if (overflow > 0)
            { // Если есть выход за границу формы, то отображаем скролбар, чтобы можно было пролистывать кнопки
                // The range covers the overflow plus a 20 px margin. For example, a 252 px button
                // panel in a 200 px container overflows by 52, so Maximum is 72. With the designer
                // sizes (252 inside 256) the difference is -4, and the scrollbar stays hidden.
                this._vScrollBar.Maximum = overflow + 20;
                // With the default LargeChange of 10, the highest reachable Value is Maximum minus
                // 9. For Maximum 72 that is 63, which lifts the panel 11 px past its 52 px
                // overflow.
                this._vScrollBar.Visible = true;
            }
            else
            { // иначе не отображаем
                // A hidden scrollbar still keeps its Value, which is why the reset below runs in
                // both branches.
                this._vScrollBar.Visible = false;
            }
            // This resets the scroll position so the panel starts at the top whenever the form
            // loads.
            this._vScrollBar.Value = 0;
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Shared close handler, attached before each navigation command.
        /// </summary>
        private void _btnClose_Click(object sender, EventArgs e)
        {
            // Closing does not stop the click; the command handler added after this one in the
            // same Click list still runs.
            Close();
        }

        /// <summary>
        /// Also fires when InitLayout sets Value to 0 from a nonzero value, which puts the panel
        /// back at the top.
        /// </summary>
        private void _vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // Scrolling moves the button panel up by the scrollbar value; Top goes negative, and
            // the container clips the rows that leave its top edge.
            _pnButtons.Top = -_vScrollBar.Value;
        }

        #endregion Event Handlers
    }
}
