/*
 * Shows one product's sales history, stock and extra details in a single modal window that is
 * refilled on each ShowHistory call. Init registers column layouts for the three grids, fetches
 * the history controller and routes its two total events to the labels under the sales and stock
 * grids. ShowHistory adjusts the tab set for the customer, has the controller refresh its sources,
 * binds them, blocks in ShowDialog and then unbinds them. The up/down scroller sends key presses
 * to whichever grid GetActiveGrid picks from the selected tab.
 */
using System.Drawing;
using System.Windows.Forms;
using Common;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Forms
{
    /// <summary>
    /// Shows one product's sales to a customer, its stock and extra details on three tabs. The same
    /// instance is reused, so each call to ShowHistory re-creates the tab set it needs.
    /// </summary>
    public class SaleHistoryForm : BaseForm
    {
        protected Panel _pnInfo;
        protected Label _lbInfo;
        private DataGrid _grList;

        public SaleHistoryForm()
        {
            InitializeComponent();
            _menuItems = new GridPropsCloseMainMenu();
            _mainMenu.MenuItems.Add(_menuItems.GridProps);
            _mainMenu.MenuItems.Add(_menuItems.Close);
            _menuItems.GridProps.Click += ShowGridProps_Click;
            _menuItems.Close.Click += OKButton_Click;
            _upDown.OnButtonClicked += _upDown_OnButtonClicked;
        }

        /// <summary>
        /// The pressed key is sent as the WM_KEYDOWN wParam with a zero lParam, so the grid moves
        /// its row as it would for that key. For example, with the stock tab selected, the message
        /// goes to _grRest.
        /// </summary>
        private void _upDown_OnButtonClicked(object sender, NorviTor.Controls.UpDownButtonClickedArgs e)
        {
            // The buttons move the row of the visible tab's grid, as the arrow keys do.
            WndApiHelper.SendMessage(GetActiveGrid().Handle, WndMessages.WM_KEYDOWN, new System.IntPtr((int)e.KeyData), System.IntPtr.Zero);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private NorviTor.Controls.UpDownScroller _upDown;
        private TabControl tcMain;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Panel panel2;
        private Label _lbCustName;
        private DataGrid _grRest;
        private Label _lbProdName;
        private Label _lbListInfo;
        private Label _lbRestInfo;
        private TabPage tabPage3;
        private DataGrid _grAddInfo;
        private readonly GridPropsCloseMainMenu _menuItems;
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this._pnInfo = new System.Windows.Forms.Panel();
            this._lbInfo = new System.Windows.Forms.Label();
            this._grList = new System.Windows.Forms.DataGrid();
            this._upDown = new NorviTor.Controls.UpDownScroller();
            this.tcMain = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this._lbListInfo = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this._lbCustName = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this._grRest = new System.Windows.Forms.DataGrid();
            this._lbRestInfo = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this._grAddInfo = new System.Windows.Forms.DataGrid();
            this._lbProdName = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this._pnInfo.SuspendLayout();
            this.tcMain.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            //
            // _lbCaption
            //
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(55, 145, 211);
            this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._lbCaption.Size = new System.Drawing.Size(240, 17);
            this._lbCaption.Text = "BaseForm";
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
            // _pnInfo
            //
            this._pnInfo.Controls.Add(this._lbInfo);
            this._pnInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnInfo.Location = new System.Drawing.Point(0, 248);
            this._pnInfo.Name = "_pnInfo";
            this._pnInfo.Size = new System.Drawing.Size(240, 20);
            this._pnInfo.Visible = false;
            //
            // _lbInfo
            //
            this._lbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lbInfo.Location = new System.Drawing.Point(0, 0);
            this._lbInfo.Name = "_lbInfo";
            this._lbInfo.Size = new System.Drawing.Size(240, 20);
            //
            // _grList
            //
            this._grList.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this._grList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._grList.Location = new System.Drawing.Point(0, 15);
            this._grList.Name = "_grList";
            this._grList.RowHeadersVisible = false;
            this._grList.Size = new System.Drawing.Size(240, 158);
            this._grList.TabIndex = 8;
            //
            // _upDown
            //
            this._upDown.Location = new System.Drawing.Point(0, 82);
            this._upDown.Name = "_upDown";
            this._upDown.Size = new System.Drawing.Size(26, 84);
            //
            // tcMain
            //
            this.tcMain.Controls.Add(this.tabPage1);
            this.tcMain.Controls.Add(this.tabPage2);
            this.tcMain.Controls.Add(this.tabPage3);
            this.tcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcMain.Location = new System.Drawing.Point(0, 32);
            this.tcMain.Name = "tcMain";
            this.tcMain.SelectedIndex = 0;
            this.tcMain.Size = new System.Drawing.Size(240, 216);
            this.tcMain.TabIndex = 11;
            //
            // tabPage1
            //
            this.tabPage1.Controls.Add(this._grList);
            this.tabPage1.Controls.Add(this._lbListInfo);
            this.tabPage1.Controls.Add(this.panel2);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 193);
            this.tabPage1.Text = "Продажи";
            //
            // _lbListInfo
            //
            this._lbListInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._lbListInfo.Location = new System.Drawing.Point(0, 173);
            this._lbListInfo.Name = "_lbListInfo";
            this._lbListInfo.Size = new System.Drawing.Size(240, 20);
            //
            // panel2
            //
            this.panel2.Controls.Add(this._lbCustName);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 15);
            //
            // _lbCustName
            //
            this._lbCustName.Dock = System.Windows.Forms.DockStyle.Top;
            this._lbCustName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this._lbCustName.Location = new System.Drawing.Point(0, 0);
            this._lbCustName.Name = "_lbCustName";
            this._lbCustName.Size = new System.Drawing.Size(240, 15);
            this._lbCustName.Text = "_lbCustName";
            //
            // tabPage2
            //
            this.tabPage2.Controls.Add(this._grRest);
            this.tabPage2.Controls.Add(this._lbRestInfo);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(240, 193);
            this.tabPage2.Text = "Остатки";
            //
            // _grRest
            //
            this._grRest.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this._grRest.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grRest.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._grRest.Location = new System.Drawing.Point(0, 0);
            this._grRest.Name = "_grRest";
            this._grRest.RowHeadersVisible = false;
            this._grRest.Size = new System.Drawing.Size(240, 173);
            this._grRest.TabIndex = 9;
            //
            // _lbRestInfo
            //
            this._lbRestInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._lbRestInfo.Location = new System.Drawing.Point(0, 173);
            this._lbRestInfo.Name = "_lbRestInfo";
            this._lbRestInfo.Size = new System.Drawing.Size(240, 20);
            //
            // tabPage3
            //
            this.tabPage3.Controls.Add(this._grAddInfo);
            this.tabPage3.Location = new System.Drawing.Point(0, 0);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(240, 193);
            this.tabPage3.Text = "Доп. инфо.";
            //
            // _grAddInfo
            //
            this._grAddInfo.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this._grAddInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grAddInfo.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._grAddInfo.Location = new System.Drawing.Point(0, 0);
            this._grAddInfo.Name = "_grAddInfo";
            this._grAddInfo.RowHeadersVisible = false;
            this._grAddInfo.Size = new System.Drawing.Size(240, 193);
            this._grAddInfo.TabIndex = 9;
            //
            // _lbProdName
            //
            this._lbProdName.Dock = System.Windows.Forms.DockStyle.Top;
            this._lbProdName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this._lbProdName.Location = new System.Drawing.Point(0, 17);
            this._lbProdName.Name = "_lbProdName";
            this._lbProdName.Size = new System.Drawing.Size(240, 15);
            this._lbProdName.Text = "_lbProdName";
            //
            // SaleHistoryForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this._lbProdName);
            this.Controls.Add(this._upDown);
            this.Controls.Add(this._pnInfo);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "SaleHistoryForm";
            this.Text = "Информация о товаре";
            this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this._pnInfo, 0);
            this.Controls.SetChildIndex(this._upDown, 0);
            this.Controls.SetChildIndex(this._lbProdName, 0);
            this.Controls.SetChildIndex(this.tcMain, 0);
            this.panel1.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this.tcMain.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Init()
        {
            base.Init();
            // Each grid's layout is kept under its own key: the form name for the sales list, the
            // form name plus the grid name for the other two. Sharing a key would mix their column
            // settings.
            _appSession.DataGridHelper.Register(_grList, typeof(SaleHistoryDto).Name, GridDefinitions.SaleHistoryGrid(), Name, GridDecorations.ActiveRowDecorator());
            _appSession.DataGridHelper.Register(_grRest, typeof(RestDto).Name, GridDefinitions.RestFormGrid(), Name + _grRest.Name, GridDecorations.ActiveRowDecorator());
            _appSession.DataGridHelper.Register(_grAddInfo, "add_info", GridDefinitions.ProdInfoGrid(), Name + _grAddInfo.Name, GridDecorations.ActiveRowDecorator());
            // ShowHistory and the total handlers depend on this field, so Init must run before the
            // first ShowHistory call.
            _controller = _appSession.ControllerManager.GetController<SaleHistoryController>();
            // Handlers are attached before the controller's Init, so any totals that Init raises
            // still reach the labels.
            _controller.OnTotalCalculated += Controller_OnTotalCalculated;
            _controller.OnRestTotalCalculated += _controller_OnRestTotalCalculated;
            _controller.Init(this);
            _upDown.Visible = _appSession.AppSettings.ShowUpDown;
        }

        protected override DataGrid GetActiveGrid()
        {
            // Picks the grid by tab position, counted as if the sales tab were there (with no
            // customer it is removed), and falls back to the sales list for any other index.
            switch (tcMain.SelectedIndex + (tcMain.TabPages.Contains(tabPage1) ? 0 : 1))
            {
                // Example: with no customer the tabs are stock and extra info. Selecting index 0
                // gives 0 + 1 = 1, so the stock grid is returned, not the sales list.
                case 0:
                    return _grList;
                case 1:
                    return _grRest;
                case 2:
                    return _grAddInfo;
            }
            return _grList;
        }

        private void Controller_OnTotalCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            // The controller's computed text replaces whatever the label showed before.
            _lbListInfo.Text = e.CalcResult;
        }

        private void _controller_OnRestTotalCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            _lbRestInfo.Text = e.CalcResult;
        }

        /// <summary>
        /// The names are shown as given. The ids are kept and also passed to the controller to
        /// select the rows that the three sources hold.
        /// </summary>
        public void ShowHistory(string prodName, int prodId, string custName, int custId)
        {
            _prodId = prodId;
            _custId = custId;
            // A customer id of 0 means no customer, so the sales tab is removed. The count checks
            // stop a repeated call from removing a second tab or inserting the page twice.
            if (custId == 0)
            {
                if (tcMain.TabPages.Count == 3)
                {
                    // While all three pages are present, index 0 is the sales page.
                    tcMain.TabPages.RemoveAt(0);
                }
            }
            else
            {
                if (tcMain.TabPages.Count == 2)
                {
                    // Inserting at 0 puts the pages back in the designer order: sales, stock,
                    // extra info.
                    tcMain.TabPages.Insert(0, tabPage1);
                }
            }
            _lbProdName.Text = prodName;
            _lbCustName.Text = custName;
            // The sources are refreshed before binding, so the grids open on this product's and
            // customer's data.
            _controller.RefreshListSourceRestByProd(prodId, custId);
            _grList.DataSource = _controller.ListSource;
            _grRest.DataSource = _controller.RestSource;
            _grAddInfo.DataSource = _controller.AddInfoSource;
            // ShowDialog blocks until the form closes. Then the sources are unbound, so the grids
            // hold no controller data between calls.
            ShowDialog();
            _grList.DataSource = null;
            _grRest.DataSource = null;
            _grAddInfo.DataSource = null;
        }

        private SaleHistoryController _controller;
        /// <summary>
        /// These hold the ids from the latest ShowHistory call.
        /// </summary>
        private int _custId;
        private int _prodId;
    }
}
