/*
 * Backs a debts view: debt rows are read from the database into a private BindingSource, filtered
 * in memory by selected date, customer name and document number, and republished through
 * ListSource for binding. A second BindingSource of dates triggers re-filtering whenever its
 * current item changes. Initial loading fills the dates first and then queries the list; later
 * refreshes reuse the cached rows without a query. Click handlers take the current row and pass
 * its ids to the session's global commands, and every handler returns early while EventsEnabled is
 * false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.Controls;
using Common.DB;

namespace Common.Controllers
{
    public class DebetController : BaseController
    {
        public BindingSource ListSource { get; private set; }
        public BindingSource DatesSource { get; private set; }

        /// <summary>
        /// Holds the full set of rows last read from the database; ListSource only receives a
        /// filtered copy, so re-filtering never needs a query.
        /// </summary>
        private readonly BindingSource _internalList;

        public DebetController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            DatesSource = new BindingSource();

            _internalList = new BindingSource();

            ListSource.DataSource = typeof(DebetDto);
            DatesSource.DataSource = typeof(DatesDto);

            // Subscribing here makes a change of selected date re-run the filters on the cached
            // rows.
            DatesSource.CurrentItemChanged += DatesSource_CurrentItemChanged;

            _internalList.DataSource = typeof(DebetDto);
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
            // Dates are filled before the list so that the date filter in RefreshListSource can
            // read the current date.
            RefreshDatesSource();
            RefreshListSource(true);
        }

        public void RefreshListSource(bool refreshFromDb)
        {
            if (refreshFromDb)
                using (new WaitCursor())
                    _appSession.DbHelper.FillDebets(_internalList);

            var list = _internalList.List as BindingList<DebetDto>;
            IEnumerable<DebetDto> resultList = list;

            var date = DatesSource.Current as DatesDto;
            var viewFilter = _view.GetFilter();

            // The date filter applies only when a view filter also exists and the selected date is
            // of type ByDate; any other date type leaves rows of all dates in.
            if (date != null && viewFilter != null && date.DateType == DatesType.ByDate)
            {
                resultList = resultList.Where(d => d.DocDate.Date == date.Date);
            }

            if (viewFilter != null && !string.IsNullOrEmpty(viewFilter.CustomerName))
            {
                string viewCustomer = viewFilter.CustomerName.ToLower();
                // A row matches if its lowercase customer name contains any of five strings: the
                // lowercase input and four converted forms of it from the translit converter.
                string[] search = new[] { viewCustomer, _translitConverter.CyrToTranslit(viewCustomer), _translitConverter.TranslitToCyr(viewCustomer), _translitConverter.DecodeCyr(viewCustomer), _translitConverter.DecodeLatin(viewCustomer) };
                resultList = resultList.Where(d => search.Any(s => d.CustomerName.ToLower().Contains(s)));
            }

            // Numbers shorter than three characters are ignored, e.g. "12" leaves the list
            // unfiltered while "123" filters it.
            if (viewFilter != null && !string.IsNullOrEmpty(viewFilter.Number) && viewFilter.Number.Length > 2)
            {
                string viewNumber = viewFilter.Number.ToLower();
                string[] numberSearch = new[] { viewNumber, _translitConverter.CyrToTranslit(viewNumber), _translitConverter.TranslitToCyr(viewNumber), _translitConverter.DecodeCyr(viewNumber), _translitConverter.DecodeLatin(viewNumber) };
                resultList = resultList.Where(d => numberSearch.Any(s => d.Number.ToLower().Contains(s)));
            }

            // The Where clauses are lazy and run only when LoadFromList enumerates them; the
            // result replaces what ListSource showed.
            ListSource.LoadFromList(resultList);
        }

        private void RefreshDatesSource()
        {
            _appSession.DbHelper.FillDebetDates(DatesSource);
        }

        public override void Refresh()
        {
            base.Refresh();
            // A refresh re-applies the filters to the cached rows and does not go back to the
            // database.
            if (!EventsEnabled)
                return;
            RefreshListSource(false);
        }

        private void DatesSource_CurrentItemChanged(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;
            RefreshListSource(false);
        }

        private DebetDto GetCurrent()
        {
            return ListSource.Current as DebetDto;
        }

        public void CreatePayment_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;
            // The current row is passed even when it is null, whereas the other commands below act
            // only when a row is selected.
            _appSession.GlobalCommands.CreateNewPayment(GetCurrent());
        }

        public void CreateNewRequestByLast_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;
            var debet = GetCurrent();
            if (debet != null)
            {
                _appSession.GlobalCommands.CreateNewDocByLast(debet.CustomerId, DocType.Request);
            }
        }

        public void CreateNewSaleByLast_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;
            var debet = GetCurrent();
            if (debet != null)
            {
                _appSession.GlobalCommands.CreateNewDocByLast(debet.CustomerId, DocType.Sale);
            }
        }

        public void ShowByDebetDoc_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;
            var debet = GetCurrent();
            if (debet != null)
            {
                _appSession.GlobalCommands.ShowByDebetDoc(debet.Id);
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
            var debet = GetCurrent();
            if (debet != null)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(debet.CustomerId);
            }
        }

        public void List_DoubleClick(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;
            // The grid that raised the event decides, through AllowDoubleClick, whether the double
            // click creates a payment.
            if (!AllowDoubleClick(sender as DataGrid))
                return;
            _appSession.GlobalCommands.CreateNewPayment(GetCurrent());
        }

    }
}
