/*
 * Shows the order list (caption "Заказы") in a grid and hands its behaviour to a RequestController
 * taken from the session's controller manager. Init registers the grid layout and sets up the
 * controller. It binds the grid to the controller's list source and the dates box to its date
 * source. It also connects the Add, Open and Delete buttons, grid double-click and the quick
 * commands to controller handlers. The date-filter overrides pass the controller's DatesSource to
 * base-class helpers, so Init must run before they are used.
 */
using System.Windows.Forms;
using Common;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Controls
{
  public class RequestUserControl : BaseUserControl
  {
    private Button _btnAdd;
    private Button _btnEdit;
    private Button _btnDel;
    private RequestController _controller;
    private System.ComponentModel.IContainer components = null;

    public RequestUserControl()
    {
      InitializeComponent();
      Caption = "Заказы";
      EntityName = AdminHelper.RequestList;
    }

    protected override void Init()
    {
      base.Init();

      _appSession.DataGridHelper.Register(_grList, typeof(DocDto).Name, GridDefinitions.RequestGrid(), Name,
                                                   GridDecorations.RequestDecoration());
      // The one controller instance is kept both in the base Controller property and in
      // _controller, which the filter overrides below use.
      Controller = _controller = _appSession.ControllerManager.GetController<RequestController>();
      // Subscribing before Init(this) means any total the controller raises while initialising
      // already reaches the handler.
      _controller.OnTotalCalculated += Controller_OnTotalCalculated; // считаем итог
      _controller.Init(this);
      _grList.DataSource = _controller.ListSource;
      // The dates box shows the Description member of DatesSource's current item, with formatting
      // enabled by the true argument.
      _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);

      _grList.DoubleClick += _controller.List_DoubleClick;

      _btnAdd.Click += _controller.Add_Click;
      _btnEdit.Click += _controller.Edit_Click;
      _btnDel.Click += _controller.Delete_Click;

      // Each quick command pairs a caption with a handler, and all of them go to the controller
      // except "Изм. колонки", which the control handles itself.
      _commands.Add("Заказ по данному +", _controller.CreateNewDocByCurr_Click);
      _commands.Add("Заказ по последнему +", _controller.CreateNewDocByLast_Click);
      _commands.Add("Продажа +", _controller.CreateNewSale_Click);
      _commands.Add("Оплатить +", _controller.CreatePayment_Click);
      _commands.Add("Открыть дебеторку", _controller.ShowDebet_Click);
      _commands.Add("Информация", _controller.ShowCustomerInfo_Click);
      _commands.Add("Показ. заказ", _controller.PrintPreview_Click);
      _commands.Add("Печ. заказ", _controller.Print_Click);
      _commands.Add("Изм. колонки", ShowGridProps_Click);
    }

    public override void ClearDateFilter()
    {
      base.ClearDateFilter();
      // After the base clears the filter, the date source returns to its first entry.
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
      this._btnAdd = new System.Windows.Forms.Button();
      this._btnEdit = new System.Windows.Forms.Button();
      this._btnDel = new System.Windows.Forms.Button();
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
      this._pnQuickCmds.Controls.Add(this._btnAdd);
      this._pnQuickCmds.Controls.Add(this._btnEdit);
      this._pnQuickCmds.Controls.Add(this._btnDel);
      // 
      // _grList
      // 
      this._grList.Dock = System.Windows.Forms.DockStyle.None;
      this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      // 
      // _btnAdd
      // 
      this._btnAdd.Location = new System.Drawing.Point(3, 1);
      this._btnAdd.Name = "_btnAdd";
      this._btnAdd.Size = new System.Drawing.Size(72, 20);
      this._btnAdd.TabIndex = 35;
      this._btnAdd.Text = "Добавить";
      // 
      // _btnEdit
      // 
      this._btnEdit.Location = new System.Drawing.Point(84, 1);
      this._btnEdit.Name = "_btnEdit";
      this._btnEdit.Size = new System.Drawing.Size(72, 20);
      this._btnEdit.TabIndex = 34;
      this._btnEdit.Text = "Открыть";
      // 
      // _btnDel
      // 
      this._btnDel.Location = new System.Drawing.Point(165, 1);
      this._btnDel.Name = "_btnDel";
      this._btnDel.Size = new System.Drawing.Size(72, 20);
      this._btnDel.TabIndex = 33;
      this._btnDel.Text = "Удалить";
      // 
      // RequestUserControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Name = "RequestUserControl";
      this._pnHeader.ResumeLayout(false);
      this._pnInfo.ResumeLayout(false);
      this._pnQuickCmds.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
