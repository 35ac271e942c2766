/*
 * Lists sale documents in a grid. The constructor sets the caption and entity name. Init registers
 * the grid layout, gets a SaleController from the session and hands this control to it, then binds
 * the grid and the date text box to the controller's sources and routes buttons and command
 * entries to controller handlers. Filter and date methods pass the controller's date source to
 * base-class helpers, so Init must run before them.
 */
using System.Windows.Forms;
using Common;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;
using NorviTor.Controls;

namespace NorviTor.Controls
{
    public class SaleUserControl : BaseUserControl
    {
        public SaleUserControl()
        {
            InitializeComponent();
            Caption = "Продажи";
            EntityName = AdminHelper.SaleList;
        }

        protected override void Init()
        {
            base.Init();
            // The grid is registered under the DocDto type name and this control's Name, with the
            // sale column definitions and decorations.
            _appSession.DataGridHelper.Register(_grList, typeof(DocDto).Name, GridDefinitions.SaleGrid(), Name, GridDecorations.SaleDecoration());
            // Sets the base Controller property and the typed _controller field in one step.
            Controller = _controller = _appSession.ControllerManager.GetController<SaleController>();
            // Subscribing before _controller.Init means a total raised during initialization still
            // reaches the handler.
            _controller.OnTotalCalculated += Controller_OnTotalCalculated;
            _controller.Init(this);
            _grList.DataSource = _controller.ListSource;
            // Formatted binding: the text box shows the Description of the current item in
            // DatesSource.
            _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);
            _grList.DoubleClick += _controller.List_DoubleClick;
            _btnAdd.Click += _controller.Add_Click;
            _btnEdit.Click += _controller.Edit_Click;
            _btnDel.Click += _controller.Delete_Click;
            _commands.Add("Продажа по данному +", _controller.CreateNewDocByCurr_Click);
            _commands.Add("Продажа по последнему +", _controller.CreateNewDocByLast_Click);
            _commands.Add("Оплатить +", _controller.CreatePayment_Click);
            _commands.Add("Открыть дебеторку", _controller.ShowDebet_Click);
            _commands.Add("Информация", _controller.ShowCustomerInfo_Click);
            _commands.Add("Показ. продажу", _controller.PrintPreview_Click);
            _commands.Add("Печ. продажу", _controller.Print_Click);
            _commands.Add("Изм. колонки", ShowGridProps_Click);
        }

        protected override Common.Classes.ViewFilterInfo ShowFilter(Common.Classes.FilterCriteria filterCriteria)
        {
            return ShowFilter(_controller, _controller.DatesSource, filterCriteria);
        }

        public override Common.Classes.ViewFilterInfo FilterByDate()
        {
            return FilterByDate(_controller.DatesSource);
        }

        public override void ClearDateFilter()
        {
            base.ClearDateFilter();
            // Moving DatesSource to its first item updates _edDates through the binding set up in
            // Init.
            _controller.DatesSource.MoveFirst();
        }

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        private SaleController _controller;

        private Button _btnAdd;
        private Button _btnEdit;
        private Button _btnDel;
        private System.ComponentModel.IContainer components = null;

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
            this._lbInfo.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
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
            // SaleUserControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "SaleUserControl";
            this._pnHeader.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this._pnQuickCmds.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
