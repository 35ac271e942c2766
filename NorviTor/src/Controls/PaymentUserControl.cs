/*
 * Shows payments in a grid whose data, dates and actions come from a PaymentController taken from
 * the session. Init registers the grid layout, gets the controller, subscribes to its totals
 * event, calls its Init with this control, then binds the grid and date box and routes buttons and
 * quick commands to controller handlers. The date-filter overrides pass the controller's
 * DatesSource to base helpers, so Init must run first.
 */
using System;
using Common.Controllers;
using NorviTor.Classes;
using Common.DB;
using Common.Classes;

namespace NorviTor.Controls
{
    /// <summary>
    /// Оплаты
    /// </summary>
    public partial class PaymentUserControl : BaseUserControl
    {
        private Common.Controllers.PaymentController _controller;

        public PaymentUserControl()
        {
            InitializeComponent();
            Caption = "Оплаты";
			EntityName = AdminHelper.PaymentList;
        }

        protected override void Init()
        {
            base.Init();

            _appSession.DataGridHelper.Register(_grList, typeof(PaymentDto).Name, GridDefinitions.PaymentGrid(), Name, GridDecorations.PaymentDecoration());
            // Both the base Controller property and the typed field refer to the same instance.
            Controller = 
            _controller = _appSession.ControllerManager.GetController<PaymentController>();
            _controller.OnTotalCalculated += new EventHandler<TotalsCalculatedEventArgs>(Controller_OnTotalCalculated);
            _controller.Init(this);

            _grList.DataSource = _controller.ListSource;

            // The date box shows the Description of the current DatesSource item, with formatting
            // enabled.
            _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);

            _grList.DoubleClick += new EventHandler(_controller.List_DoubleClick);
            _btnAdd.Click += new EventHandler(_controller.Add_Click);
            _btnEdit.Click += new EventHandler(_controller.Edit_Click);
            _btnDel.Click += new EventHandler(_controller.Delete_Click);

            _commands.Add("Открыть дебеторку", new EventHandler(_controller.ShowDebet_Click));
			_commands.Add("Информация", new EventHandler(_controller.ShowCustomerInfo_Click));
			_commands.Add("Изм. колонки", new EventHandler(ShowGridProps_Click));
        }

        public override void ClearDateFilter()
        {
            base.ClearDateFilter();
            // Moving to the first date entry also refreshes _edDates through the binding made in
            // Init.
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
    }
}
