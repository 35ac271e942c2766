using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Controls
{
  /// <summary>
  /// Visit route: the customers of the chosen route day. The buttons, double-click and commands
  /// all delegate to RouteController; double-click runs the route action chosen in the settings.
  /// </summary>
  public class RouteUserControl : BaseUserControl
  {
    private Button _btnRequest;
    private Button _btnSale;
    private Button _btnInfo;
    private RouteController _controller;
    private System.ComponentModel.IContainer components = null;

    public RouteUserControl()
    {
      InitializeComponent();
      Caption = "Маршрут";
      EntityName = AdminHelper.RouteList;
    }

    protected override void Init()
    {
      base.Init();

      _appSession.DataGridHelper.Register(_grList, typeof(RouteDto).Name, GridDefinitions.RouteGrid(), Name,
                                                   GridDecorations.RouteDecoration());
      // The base class Controller and the typed _controller point to the same instance.
      Controller = _controller = _appSession.ControllerManager.GetController<RouteController>();
      _controller.OnTotalCalculated += Controller_OnTotalCalculated; // считаем итог
      _controller.Init(this);
      _grList.DataSource = _controller.ListSource;
      // _edDates shows the route day chosen in DatesSource and follows it when the position moves.
      _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);

      _grList.DoubleClick += _controller.List_DoubleClick;

      _btnRequest.Click += _controller.CreateNewRequest_Click;
      _btnSale.Click += _controller.CreateNewSale_Click;
      _btnInfo.Click += _controller.ShowCustomerInfo_Click;

      _commands.Add("Заказ +", _controller.CreateNewRequest_Click);
      _commands.Add("Продажа +", _controller.CreateNewSale_Click);
      _commands.Add("Заказ по последнему +", _controller.CreateNewRequestByLast_Click);
      _commands.Add("Продажа по последнему +", _controller.CreateNewSaleByLast_Click);
      _commands.Add("Открыть дебеторку", _controller.ShowDebet_Click);
      _commands.Add("Информация", _controller.ShowCustomerInfo_Click);
      _commands.Add("История продаж", _controller.ShowSaleHistoryByCustomer_Click);
      _commands.Add("Показ. протокол дня", _controller.PrintPreviewDayWorkProtocol_Click);
      _commands.Add("Печ. протокол дня", _controller.PrintDayWorkProtocol_Click);
      _commands.Add("Изм. колонки", ShowGridProps_Click);
    }

    public override void ClearDateFilter()
    {
      base.ClearDateFilter();
      // Moving to the first entry ("Все") also updates _edDates through its binding.
      _controller.DatesSource.MoveFirst();
    }

    public override ViewFilterInfo FilterByDate()
    {
      return FilterByDate(_controller.DatesSource);
    }

    protected override ViewFilterInfo ShowFilter(FilterCriteria filterCriteria)
    {
      return ShowFilter(_controller, _controller.DatesSource, filterCriteria);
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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this._btnRequest = new System.Windows.Forms.Button();
      this._btnSale = new System.Windows.Forms.Button();
      this._btnInfo = new System.Windows.Forms.Button();
      this._pnHeader.SuspendLayout();
      this._pnInfo.SuspendLayout();
      this._pnQuickCmds.SuspendLayout();
      this.SuspendLayout();
      // 
      // _edText
      // 
      this._edText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
      // 
      // _edDates
      // 
      this._edDates.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
      // 
      // _lbInfo
      // 
      this._lbInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
      this._lbInfo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
      // 
      // _pnQuickCmds
      // 
      this._pnQuickCmds.Controls.Add(this._btnRequest);
      this._pnQuickCmds.Controls.Add(this._btnSale);
      this._pnQuickCmds.Controls.Add(this._btnInfo);
      // 
      // _grList
      // 
      this._grList.Dock = System.Windows.Forms.DockStyle.None;
      this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      // 
      // _btnRequest
      // 
      this._btnRequest.Location = new System.Drawing.Point(3, 1);
      this._btnRequest.Name = "_btnRequest";
      this._btnRequest.Size = new System.Drawing.Size(72, 20);
      this._btnRequest.TabIndex = 35;
      this._btnRequest.Text = "Заказ";
      // 
      // _btnSale
      // 
      this._btnSale.Location = new System.Drawing.Point(84, 1);
      this._btnSale.Name = "_btnSale";
      this._btnSale.Size = new System.Drawing.Size(72, 20);
      this._btnSale.TabIndex = 34;
      this._btnSale.Text = "Продажа";
      // 
      // _btnInfo
      // 
      this._btnInfo.Location = new System.Drawing.Point(165, 1);
      this._btnInfo.Name = "_btnInfo";
      this._btnInfo.Size = new System.Drawing.Size(72, 20);
      this._btnInfo.TabIndex = 33;
      this._btnInfo.Text = "Инфо";
      // 
      // RouteUserControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Name = "RouteUserControl";
      this._pnHeader.ResumeLayout(false);
      this._pnInfo.ResumeLayout(false);
      this._pnQuickCmds.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
