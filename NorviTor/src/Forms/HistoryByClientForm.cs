/*
 * Shows one customer's sales history as a modal dialog with two tabs: a full list in _grList and a
 * grouped list in _grListGrouped, each fed by its own controller from the session. Init registers
 * both grids with the grid helper and subscribes both controllers' totals to one info label. It
 * then initialises the controllers and binds each grid to its list source. The grouped grid is
 * registered under the form name plus its grid name, so the two registrations use different keys.
 * ShowHistory then loads both lists for a customer id and opens the dialog, so Init must have run
 * first.
 */
using System.Windows.Forms;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;
using NorviTor.Controls;

namespace NorviTor.Forms
{
  public class HistoryByClientForm : BaseForm
  {
    private Label _lbCustName;
    private DataGrid _grList;
    protected Label _lbInfo;
    private UpDownScroller _upDown;
    /// <summary>
    /// Adds grid-properties and close items to the main menu, and Close is handled by
    /// OKButton_Click.
    /// </summary>
    private readonly GridPropsCloseMainMenu _menuItems;
    private HistoryByCustomerController _historyByClientController;
    private HistoryByCustomerGroupedController _historyByCustomerGroupedController;
    private TabControl tcMain;
    private TabPage tpPage;
    private TabPage tabPage2;
    private DataGrid _grListGrouped;
    private System.ComponentModel.IContainer components = null;

    public HistoryByClientForm()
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
    /// The pressed key is sent as the WM_KEYDOWN wParam, with a zero lParam, straight to the handle
    /// of the grid that GetActiveGrid returns.
    /// </summary>
    private void _upDown_OnButtonClicked(object sender, UpDownButtonClickedArgs e)
    {
      // The buttons move the row of the visible tab's grid, as the arrow keys do.
      Common.Classes.WndApiHelper.SendMessage(GetActiveGrid().Handle, Common.Classes.WndMessages.WM_KEYDOWN, new System.IntPtr((int)e.KeyData), System.IntPtr.Zero);
    }

    protected override void Init()
    {
      base.Init();

      _appSession.DataGridHelper.Register(_grList, typeof(HistoryByCustomerDto).Name, 
          GridDefinitions.HistoryByCustomerGrid(), Name, GridDecorations.ActiveRowDecorator());
      _historyByClientController = _appSession.ControllerManager.GetController<HistoryByCustomerController>();
      _historyByClientController.OnTotalCalculated += Controller_OnTotalCalculated; // считаем итог
      _historyByClientController.Init(this);
      _grList.DataSource = _historyByClientController.ListSource;
      _upDown.Visible = _appSession.AppSettings.ShowUpDown;
      
      // Сгруппорованный
      _appSession.DataGridHelper.Register(_grListGrouped, typeof(HistoryByCustomerGroupedDto).Name, 
          GridDefinitions.HistoryByCustomerGroupedGrid(), Name + _grListGrouped.Name, GridDecorations.ActiveRowDecorator());
      _historyByCustomerGroupedController = _appSession.ControllerManager.GetController<HistoryByCustomerGroupedController>();
      // Both controllers write to the same _lbInfo, so it shows whichever total was raised last,
      // no matter which tab is visible.
      _historyByCustomerGroupedController.OnTotalCalculated += Controller_OnTotalCalculated; // считаем итог
      _historyByCustomerGroupedController.Init(this);
      _grListGrouped.DataSource = _historyByCustomerGroupedController.ListSource;
    }

    protected override DataGrid GetActiveGrid()
    {
      // Index 0 is the "Все" tab and 1 is "Сгруппировать", and any other index, such as -1 with no
      // tab selected, falls back to _grList.
      switch (tcMain.SelectedIndex)
      {
        case 0:
          return _grList;
        case 1:
          return _grListGrouped;
      }
      return _grList;
    }

    private void Controller_OnTotalCalculated(object sender, Common.Classes.TotalsCalculatedEventArgs e)
    {
      _lbInfo.Text = e.CalcResult;
    }

    public void ShowHistory(string custName, int custId)
    {
      _lbCustName.Text = custName;
      // Both lists are refreshed before ShowDialog, which blocks until the dialog closes.
      _historyByClientController.RefreshListSource(custId);
      _historyByCustomerGroupedController.RefreshListSource(custId);
      ShowDialog();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
      this._lbCustName = new System.Windows.Forms.Label();
      this._grList = new System.Windows.Forms.DataGrid();
      this._lbInfo = new System.Windows.Forms.Label();
      this._upDown = new NorviTor.Controls.UpDownScroller();
      this.tcMain = new System.Windows.Forms.TabControl();
      this.tpPage = new System.Windows.Forms.TabPage();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this._grListGrouped = new System.Windows.Forms.DataGrid();
      this.panel1.SuspendLayout();
      this.tcMain.SuspendLayout();
      this.tpPage.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.SuspendLayout();
      // 
      // _lbCaption
      // 
      this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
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
      // _lbCustName
      // 
      this._lbCustName.Dock = System.Windows.Forms.DockStyle.Top;
      this._lbCustName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
      this._lbCustName.Location = new System.Drawing.Point(0, 17);
      this._lbCustName.Name = "_lbCustName";
      this._lbCustName.Size = new System.Drawing.Size(240, 15);
      this._lbCustName.Text = "_lbCustName";
      // 
      // _grList
      // 
      this._grList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
      this._grList.Dock = System.Windows.Forms.DockStyle.Fill;
      this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      this._grList.Location = new System.Drawing.Point(0, 0);
      this._grList.Name = "_grList";
      this._grList.RowHeadersVisible = false;
      this._grList.Size = new System.Drawing.Size(240, 193);
      this._grList.TabIndex = 9;
      // 
      // _lbInfo
      // 
      this._lbInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
      this._lbInfo.Location = new System.Drawing.Point(0, 248);
      this._lbInfo.Name = "_lbInfo";
      this._lbInfo.Size = new System.Drawing.Size(240, 20);
      // 
      // _upDown
      // 
      this._upDown.Location = new System.Drawing.Point(1, 54);
      this._upDown.Name = "_upDown";
      this._upDown.Size = new System.Drawing.Size(26, 84);
      // 
      // tcMain
      // 
      this.tcMain.Controls.Add(this.tpPage);
      this.tcMain.Controls.Add(this.tabPage2);
      this.tcMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tcMain.Location = new System.Drawing.Point(0, 32);
      this.tcMain.Name = "tcMain";
      this.tcMain.SelectedIndex = 0;
      this.tcMain.Size = new System.Drawing.Size(240, 216);
      this.tcMain.TabIndex = 11;
      // 
      // tpPage
      // 
      this.tpPage.Controls.Add(this._grList);
      this.tpPage.Location = new System.Drawing.Point(0, 0);
      this.tpPage.Name = "tpPage";
      this.tpPage.Size = new System.Drawing.Size(240, 193);
      this.tpPage.Text = "Все";
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this._grListGrouped);
      this.tabPage2.Location = new System.Drawing.Point(0, 0);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.Size = new System.Drawing.Size(232, 190);
      this.tabPage2.Text = "Сгруппировать";
      // 
      // _grListGrouped
      // 
      this._grListGrouped.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
      this._grListGrouped.Dock = System.Windows.Forms.DockStyle.Fill;
      this._grListGrouped.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      this._grListGrouped.Location = new System.Drawing.Point(0, 0);
      this._grListGrouped.Name = "_grListGrouped";
      this._grListGrouped.RowHeadersVisible = false;
      this._grListGrouped.Size = new System.Drawing.Size(232, 190);
      this._grListGrouped.TabIndex = 10;
      // 
      // HistoryByClientForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(240, 268);
      this.ControlBox = false;
      this.Controls.Add(this.tcMain);
      this.Controls.Add(this._upDown);
      this.Controls.Add(this._lbInfo);
      this.Controls.Add(this._lbCustName);
      this.KeyPreview = true;
      this.MinimizeBox = false;
      this.Name = "HistoryByClientForm";
      this.Text = "История продаж";
      this.Controls.SetChildIndex(this.panel1, 0);
      this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
      this.Controls.SetChildIndex(this._lbCustName, 0);
      this.Controls.SetChildIndex(this._lbInfo, 0);
      this.Controls.SetChildIndex(this._upDown, 0);
      this.Controls.SetChildIndex(this.tcMain, 0);
      this.panel1.ResumeLayout(false);
      this.tcMain.ResumeLayout(false);
      this.tpPage.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
