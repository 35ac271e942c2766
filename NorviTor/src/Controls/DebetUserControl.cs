using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Controls
{
  /// <summary>
  /// Customers' debts by document date. The buttons, double-click and commands all delegate to
  /// DebetController; double-click pays the current debt.
  /// </summary>
  public class DebetUserControl : BaseUserControl
  {
    private Button _btnPay;
    private Button _btnDoc;
    private Button _btnInfo;
    private DebetController _controller;
    private System.ComponentModel.IContainer components = null;

    public DebetUserControl()
    {
      InitializeComponent();
      Caption = "Дебеторка";
      EntityName = AdminHelper.DebetList;
    }

    protected override void Init()
    {
      base.Init();

      _appSession.DataGridHelper.Register(_grList, typeof(DebetDto).Name, GridDefinitions.DebetGrid(), Name,
                                                   GridDecorations.DebetDecoration());
      // The base class Controller and the typed _controller point to the same instance. The
      // controller raises no totals, so the footer stays empty.
      Controller = _controller = _appSession.ControllerManager.GetController<DebetController>();
      _controller.Init(this);
      _grList.DataSource = _controller.ListSource;
      // _edDates shows the date chosen in DatesSource and follows it when the position moves.
      _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);

      _grList.DoubleClick += _controller.List_DoubleClick;

      _btnPay.Click += _controller.CreatePayment_Click;
      _btnDoc.Click += _controller.ShowByDebetDoc_Click;
      _btnInfo.Click += _controller.ShowCustomerInfo_Click;

      _commands.Add("Оплатить +", _controller.CreatePayment_Click);
      _commands.Add("Заказ по последнему +", _controller.CreateNewRequestByLast_Click);
      _commands.Add("Продажа по последнему +", _controller.CreateNewSaleByLast_Click);
      _commands.Add("Открыть накладную", _controller.ShowByDebetDoc_Click);
      _commands.Add("Информация", _controller.ShowCustomerInfo_Click);
      _commands.Add("Изм. колонки", ShowGridProps_Click);
    }

    /// <summary>
    /// With the setting "Фильтр по номеру в дебеторке" on, the text typed in the header filters
    /// the debts by document number instead of by customer.
    /// </summary>
    public override ViewFilterInfo GetFilter()
    {
      ViewFilterInfo fi = base.GetFilter();
      if (fi != null && _appSession.AppSettings.FilterByNumberInDebet)
      {
        fi.Number = fi.CustomerName;
        fi.CustomerName = string.Empty;
      }
      return fi;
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
      this._btnPay = new System.Windows.Forms.Button();
      this._btnDoc = new System.Windows.Forms.Button();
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
      this._pnQuickCmds.Controls.Add(this._btnPay);
      this._pnQuickCmds.Controls.Add(this._btnDoc);
      this._pnQuickCmds.Controls.Add(this._btnInfo);
      // 
      // _grList
      // 
      this._grList.Dock = System.Windows.Forms.DockStyle.None;
      this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      // 
      // _btnPay
      // 
      this._btnPay.Location = new System.Drawing.Point(3, 1);
      this._btnPay.Name = "_btnPay";
      this._btnPay.Size = new System.Drawing.Size(72, 20);
      this._btnPay.TabIndex = 35;
      this._btnPay.Text = "Оплатить";
      // 
      // _btnDoc
      // 
      this._btnDoc.Location = new System.Drawing.Point(84, 1);
      this._btnDoc.Name = "_btnDoc";
      this._btnDoc.Size = new System.Drawing.Size(72, 20);
      this._btnDoc.TabIndex = 34;
      this._btnDoc.Text = "Накладная";
      // 
      // _btnInfo
      // 
      this._btnInfo.Location = new System.Drawing.Point(165, 1);
      this._btnInfo.Name = "_btnInfo";
      this._btnInfo.Size = new System.Drawing.Size(72, 20);
      this._btnInfo.TabIndex = 33;
      this._btnInfo.Text = "Инфо";
      // 
      // DebetUserControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Name = "DebetUserControl";
      this._pnHeader.ResumeLayout(false);
      this._pnInfo.ResumeLayout(false);
      this._pnQuickCmds.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
