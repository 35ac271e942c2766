/*
 * Drives the route screen: it reads all route rows from the database into a private binding
 * source, then builds the visible list by filtering that set by the selected route date and a
 * customer-name search. It reports the debt total of the rows shown. Changing the selected date or
 * calling Refresh refilters the cached rows without another query; only data loading goes to the
 * database. Menu and double-click handlers take the current row and pass its customer to the
 * session's global commands, which create documents or show debt, customer info or sale history;
 * the print handlers print the day's work protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.Controls;
using Common.Print;
using Common.DB;
using System.ComponentModel;

namespace Common.Controllers
{
    public class RouteController : BaseController
    {
        public BindingSource ListSource { get; private set; }
        public BindingSource DatesSource { get; private set; }

        /// <summary>
        /// Holds the last full database result; ListSource only receives the filtered rows taken
        /// from it, which lets a refilter skip the database.
        /// </summary>
        private readonly BindingSource _internalList;

        public RouteController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            DatesSource = new BindingSource();
            _internalList = new BindingSource();

            ListSource.DataSource = typeof(RouteDto);
            DatesSource.DataSource = typeof(DatesDto);
            DatesSource.CurrentItemChanged += DatesSource_CurrentItemChanged;
            _internalList.DataSource = typeof(RouteDto);
        }

        protected override void InternalResetData()
        {
            base.InternalResetData();

            _internalList.Clear();
            ListSource.Clear();
            DatesSource.Clear();
        }

        protected override void InternalLoadData()
        {
            base.InternalLoadData();

            // Dates are filled first because the list filter reads the current date entry.
            RefreshDatesSource();
            RefreshListSource(true);
        }

        private void RefreshListSource(bool refreshFromDb)
        {
            // True only when this call has just reloaded from the database; it enables the
            // empty-result fallback below.
            bool isOpenedFromServer = false;
            if (refreshFromDb)
            {
                using (new WaitCursor())
                {
                    _appSession.DbHelper.FillRoute(_internalList);
                    isOpenedFromServer = true;
                }
            }
            BindingList<RouteDto> blist = _internalList.List as BindingList<RouteDto>;
            IEnumerable<RouteDto> datas = blist;

            var date = DatesSource.Current as DatesDto;
            var filter = _view.GetFilter();
            // The date filter applies only when a date is selected, the view supplies a filter and
            // the entry's type is ByDate; any other date type shows the rows of every day.
            if (date != null && filter != null && date.DateType == DatesType.ByDate)
            {
                datas = datas.Where(d => d.PlanDate == date.RouteDay);
            }
            // After a fresh load, a selected date with no rows falls back to the full list and
            // moves the date selection to the first entry; on a plain refilter an empty result
            // stays empty.
            if (datas.Count() == 0 && isOpenedFromServer)
            {
                datas = _internalList.List as BindingList<RouteDto>;
                DatesSource.Position = 0;
            }

            if (filter != null && !string.IsNullOrEmpty(filter.CustomerName))
            {
                var search = filter.CustomerName.ToLower();
                // The lower-cased search text is tried as typed and in the four forms returned by
                // the converter's methods.
                var searches = new string[] { 
                    search, 
                    _translitConverter.CyrToTranslit(search), 
                    _translitConverter.TranslitToCyr(search), 
                    _translitConverter.DecodeCyr(search), 
                    _translitConverter.DecodeLatin(search)
                };
                // A row is kept when its lower-cased customer name contains any of those strings.
                datas = datas.Where(d => searches.Any(x => d.CustomerName.ToLower().Contains(x)));
            }

            ListSource.LoadFromList(datas);
            // Totals are recomputed after each load, so they cover only the rows now shown.
            CalcTotals();
        }

        private void RefreshDatesSource()
        {
            _appSession.DbHelper.FillRouteDates(DatesSource);
        }

        #region Event Handlers

        /// <summary>
        /// Does nothing while events are disabled or when the grid rejects the double-click;
        /// otherwise the action chosen in settings runs on the current row.
        /// </summary>
        public void List_DoubleClick(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            if (!AllowDoubleClick(sender as DataGrid))
                return;

            ExecuteRouteAction();
        }

        private void DatesSource_CurrentItemChanged(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            // Refilters the cached rows without a database query.
            RefreshListSource(false);
        }

        #endregion

        public override void Refresh()
        {
            base.Refresh();

            // The check comes after base.Refresh, so the base work still runs while events are
            // disabled; only the refilter is skipped.
            if (!EventsEnabled)
                return;

            // обновляем список данных
            RefreshListSource(false);
        }

        public void CreateNewSale_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            CreateSale();
        }

        /// <summary>
        /// Like every action on a row, this does nothing when no row is current.
        /// </summary>
        private void CreateSale()
        {
            var current = GetCurrent();
            if (current != null)
            {
                _appSession.GlobalCommands.CreateNewSale(current.CustomerId);
            }
        }

        public void CreateNewRequest_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            CreateRequest();
        }

        private void CreateRequest()
        {
            var current = GetCurrent();
            if (current != null)
            {
                _appSession.GlobalCommands.CreateNewRequest(current.CustomerId);
            }
        }

        public void ShowDebet_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            ShowDebet();
        }

        private void ShowDebet()
        {
            var current = GetCurrent();
            if (current != null)
            {
                _appSession.GlobalCommands.ShowDebet(current.CustomerName);
            }
        }

        public void ShowCustomerInfo_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            ShowCustomerInfo();
        }

        private void ShowCustomerInfo()
        {
            var current = GetCurrent();
            if (current != null)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(current.CustomerId);
            }
            
        }

        public void CreateNewRequestByLast_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            var current = GetCurrent();
            if (current != null)
            {
                _appSession.GlobalCommands.CreateNewDocByLast(current.CustomerId, DocType.Request);
            }
        }

        public void CreateNewSaleByLast_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            var current = GetCurrent();
            if (current != null)
            {
                _appSession.GlobalCommands.CreateNewDocByLast(current.CustomerId, DocType.Sale);
            }
        }

        /// <summary>
        /// Sums Debet over the rows now in ListSource, counting a missing value as 0: rows of
        /// 100.5, none and 20 give a text showing 120.50. Any exception is swallowed, and in that
        /// case no totals event is raised.
        /// </summary>
        private void CalcTotals()
        {
            try
            {
                var list = ListSource.List as BindingList<RouteDto>;

                var text = String.Format("Итого: {0:0.00}", list.Sum(i => (i.Debet.HasValue ? i.Debet.Value : 0)));
                DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = text });
            }
            catch
            {
            }
        }

        #region Печать маршрута

        public void PrintDayWorkProtocol_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            Print(false);
        }

        public void PrintPreviewDayWorkProtocol_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            Print(true);
        }

        private void Print(bool preview)
        {
            // AdminHelper upper-cases this name, so it is checked as WORKPROTOCOL; a denial shows
            // the message and nothing is printed.
            if (!_appSession.AdminHelper.CheckAccess("WorkProtocol"))
                return;

            // The report receives today's date with the time part set to midnight.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"@dt", DateTime.Now.Date}
            };
            _appSession.Print("WorkProtocol", parameters, preview ? ReportDestination.Browser : ReportDestination.Printer);
        }

        #endregion

        private DB.RouteDto GetCurrent()
        {
            return ListSource.Current as DB.RouteDto;
        }

        private void ExecuteRouteAction()
        {
            // RouteDefaultAction from settings picks the action; CreateRequest also covers any
            // value without its own case.
            switch (_appSession.AppSettings.RouteDefaultAction)
            {
                case RouteAction.CreateSale:
                    CreateSale();
                    break;
                case RouteAction.ShowDebet:
                    ShowDebet();
                    break;
                case RouteAction.ShowCustomerInfo:
                    ShowCustomerInfo();
                    break;
                case RouteAction.CreateRequest:
                default:
                    CreateRequest();
                    break;
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one does not check EventsEnabled.
        /// </summary>
        public void ShowSaleHistoryByCustomer_Click(object sender, EventArgs e)
        {
            var current = GetCurrent();
            if (current == null)
                return;
            _appSession.GlobalCommands.ShowSaleHistoryByCustomer(current.CustomerName, current.CustomerId);
        }
    }
}
