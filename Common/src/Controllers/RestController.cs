/*
 * Shows products with their stock and the total stock of the selected product. On load it reads
 * every product from the database into a hidden list, then filters that list by the view's group
 * and free-text filter into ListSource. Each change of the current product restarts a 150 ms
 * one-shot timer; when it fires, the stock rows for that product are loaded into RestSource and
 * summed, and the total is reported through the totals event. Refresh re-filters the cached list
 * without a database query, and the print and sale-history handlers act on the current selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.Controls;
using Common.DB;
using Common.Print;

namespace Common.Controllers
{
    public class RestController : BaseController
    {
        /// <summary>
        /// Holds the full unfiltered product set read from the database; ListSource only shows a
        /// filtered copy, so a filter change does not need a new query.
        /// </summary>
        private readonly BindingSource _internalList;
        private readonly System.Windows.Forms.Timer _timer;

        public BindingSource ListSource { get; private set; }
        public BindingSource RestSource { get; private set; }

        public RestController(AppSession appSession) : base(appSession)
        {
            ListSource = new BindingSource();
            RestSource = new BindingSource();

            _internalList = new BindingSource();

            ListSource.DataSource = typeof(ProdRestDto);
            ListSource.CurrentItemChanged += new EventHandler(ListSource_CurrentItemChanged);

            RestSource.DataSource = typeof(RestDto);

            _internalList.DataSource = typeof(ProdRestDto);
            // The timer acts as a debounce: RefreshRestSource restarts it on every call, and the
            // tick turns it off, so stock rows load once after selection stops changing for 150
            // ms.
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = 150;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        protected override void InternalResetData()
        {
            base.InternalResetData();

            _internalList.Clear();

            ListSource.Clear();
            RestSource.Clear();
        }

        protected override void InternalLoadData()
        {
            base.InternalLoadData();

            RefreshListSource(true);
        }

        /// <summary>
        /// Only InternalLoadData passes true; Refresh passes false, so the filter is applied again
        /// to the cached products.
        /// </summary>
        private void RefreshListSource(bool refreshFromDb)
        {
            if (refreshFromDb)
            {
                using (new WaitCursor())
                {
                    _appSession.DbHelper.FillProd(_internalList);
                }
            }
            
            var items = _internalList.List as BindingList<ProdRestDto>;
            IEnumerable<ProdRestDto> filteredItems = items;

            var filter = _view.GetFilter();

            // The two filters combine: a product must match the group, when one is set, and the
            // text, when it is not empty.
            if (filter != null)
            {
                if (filter.ProductGroup != null)
                    filteredItems = filteredItems.Where(d => d.GroupId == filter.ProductGroup.Id);

                if (!string.IsNullOrEmpty(filter.FreeText))
                {
                    string src = filter.FreeText.ToLower();
                    // The search uses the lowered text plus four converted forms of it, and a
                    // product matches when its lowered name or code contains any of these five
                    // strings.
                    var search = new[] { src, _translitConverter.CyrToTranslit(src), _translitConverter.TranslitToCyr(src), _translitConverter.DecodeCyr(src), _translitConverter.DecodeLatin(src) };
                    filteredItems = filteredItems.Where(d => search.Any(s => d.ProdName.ToLower().Contains(s) || d.ProdCode.ToLower().Contains(s)));
                }
            }

            // Reloading ListSource can change the current product, and RestSource is then
            // refreshed through the debounce timer as well.
            ListSource.LoadFromList(filteredItems, false);

            RefreshRestSource();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // Turning the timer off first makes each tick run only once per restart.
            _timer.Enabled = false;

            var prod = ListSource.Current as ProdRestDto;

            if (prod != null)
            {
                _appSession.DbHelper.FillRestByProd(RestSource, prod.ProdId);
            }
            else
            {
                // With no current product, for example after a filter leaves the list empty, stock
                // rows are cleared and the total becomes 0.
                RestSource.Clear();
            }

            CalcTotals();
        }

        private void RefreshRestSource()
        {
            // Turning Enabled off and back on restarts the interval from zero, so rapid calls push
            // the load back each time.
            _timer.Enabled = false;
            _timer.Enabled = true;
        }

        private void CalcTotals()
        {
            // Any error while summing or raising the event is swallowed, so a failed total never
            // breaks the tick.
            try
            {
                decimal totalCount = CalcTotals(RestSource);

                string calcResult = string.Format("Всего остаток: {0:0.000}", totalCount);

                DoOnTotalCalculated(new TotalsCalculatedEventArgs()
                                        {
                                            CalcResult = calcResult
                                        });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns 0 when the source is null or its list is not a BindingList of RestDto; a null
        /// RestCount adds 0. For counts 2.5, null and 1 the result is 3.5, shown as 3.500.
        /// </summary>
        internal static decimal CalcTotals(BindingSource source)
        {
            if (source != null)
            {
                var list = source.List as BindingList<RestDto>;

                if (list != null)
                {
                    return list.Sum(i => i.RestCount.HasValue ? i.RestCount.Value : 0);
                }
            }

            return 0;
        }

        public override void Refresh()
        {
            base.Refresh();

            // base.Refresh runs even while events are off; only the re-filter is skipped.
            if (!EventsEnabled) return;

            RefreshListSource(false);
        }

        void ListSource_CurrentItemChanged(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            RefreshRestSource();
        }

        public void ShowSaleHistory_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            ShowSaleHistory();
        }

        private void ShowSaleHistory()
        {
            var current = ListSource.Current as ProdRestDto;

            if (current != null)
            {
                _appSession.GlobalCommands.ShowSaleHistory(current.ProdName, current.ProdId, string.Empty, 0);
            }
        }

        public void Print_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            Print(false);
        }

        public void PrintPreview_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            Print(true);
        }

        private void Print(bool preview)
        {
            // The report prints only when the user has the RestReport right; preview sends it to
            // the browser, otherwise to the printer.
            if (_appSession.AdminHelper.CheckAccess("RestReport"))
            {
                _appSession.Print("RestReport", null, preview ? ReportDestination.Browser : ReportDestination.Printer);
            }
        }
    }
}
