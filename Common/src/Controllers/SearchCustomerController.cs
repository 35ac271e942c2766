/*
 * Lists customers whose names match a search text and reports the sum of their Debet.
 * InternalLoadData reads every customer into an internal list. Each refresh copies the matching
 * subset into ListSource, which the view binds to, so Refresh filters from memory only.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Common.DB;
using Common.Classes;
using Common.Controls;

namespace Common.Controllers
{
    public class SearchCustomerController : BaseController
    {
        #region sourse
        /// <summary>
        /// Unfiltered customers from the last database read; ListSource holds only the matching
        /// subset.
        /// </summary>
        readonly BindingSource _internalList;

        public BindingSource ListSource { get; private set; }
        #endregion

        #region constructors

        public SearchCustomerController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            _internalList = new BindingSource();
            ListSource.DataSource = typeof(CustomerDto);
            _internalList.DataSource = typeof(CustomerDto);
        }
        #endregion

        protected override void InternalResetData()
        {
            base.InternalResetData();
            ListSource.Clear();
            _internalList.Clear();
        }

        protected override void InternalLoadData()
        {
            base.InternalLoadData();
            RefreshListSource(true);
        }

        private void RefreshListSource(bool refreshFromDb)
        {
            if (refreshFromDb)
            {
                using (new WaitCursor())
                {
                    _appSession.DbHelper.FillCustomers(_internalList);
                }
            }
            var customers = _internalList.List as BindingList<CustomerDto>;
            IEnumerable<CustomerDto> list = customers;
            var filter = _view.GetFilter();
            // A null filter or an empty name shows every customer.
            if (filter != null && !string.IsNullOrEmpty(filter.CustomerName))
            {
                var search = filter.CustomerName.ToLower();
                // The lower-cased text and its four conversions by _translitConverter are all
                // tried, so a name written in either alphabet can match.
                var searchAlternates = new[]{search,
                                        _translitConverter.CyrToTranslit(search),
                                        _translitConverter.TranslitToCyr(search),
                                        _translitConverter.DecodeCyr(search),
                                        _translitConverter.DecodeLatin(search)
                                       };
                // A name is kept when its lower-cased form contains any one alternate. Each Name
                // must be non-null for this test.
                list = list.Where(d => searchAlternates.Any(x => d.Name.ToLower().Contains(x)));
            }
            ListSource.LoadFromList(list);
            CalcTotals();
        }

        public void ShowCustomerInfo_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;
            ShowCustomerInfo();
        }

        private void ShowCustomerInfo()
        {
            var customer =GetCurrent();
            if (customer != null)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(customer);
            }
        }

        /// <summary>
        /// Adds the Debet of the shown customers, counting missing values as 0. For example, 10.5,
        /// null and 4 give 14.50. Exceptions are ignored, and then no total is raised.
        /// </summary>
        private void CalcTotals()
        {
            var list = ListSource.List as BindingList<CustomerDto>;
            try
            {
                string result = string.Format("Итого: {0:0.00}", list.Sum(i => i.Debet.HasValue ?
                    i.Debet.Value :0));
                DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = result });
            }
            catch (Exception)
            {

            }
        }

        public CustomerDto GetCurrent()
        {
            return ListSource.Current as CustomerDto;
        }

        /// <summary>
        /// There is no EventsEnabled check, so this re-filters after base.Refresh every time.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            RefreshListSource(false);
        }

        

    }
}
