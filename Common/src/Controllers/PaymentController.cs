/*
 * Keeps every payment loaded from the database in a private binding source and publishes a
 * filtered copy in ListSource, narrowed by the selected entry of DatesSource and by the
 * customer-name filter the view returns. Payment change notifications add or remove entries in
 * that cache without a database reload; a new payment on an unlisted day reloads the dates. Each
 * rebuild of ListSource recomputes a total and raises it as an event. The grid and button handlers
 * check EventsEnabled and then pass the current payment to global commands for opening, creating,
 * deleting and showing customer data.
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
    public class PaymentController : BaseController
    {
        public BindingSource ListSource { get; private set; }

        public BindingSource DatesSource { get; private set; }

        /// <summary>
        /// Holds all loaded payments, unfiltered; membership changes go here first, and
        /// RefreshListSource(false) then copies the filtered result into ListSource.
        /// </summary>
        readonly BindingSource _internalList;

        #region Constructors

        public PaymentController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            DatesSource = new BindingSource();

            _internalList = new BindingSource();

            // Typed data sources give the grids their columns before any rows exist; the later
            // casts of List to BindingList<PaymentDto> and BindingList<DatesDto> assume these
            // lists.
            ListSource.DataSource = typeof(PaymentDto);
            DatesSource.DataSource = typeof(DatesDto);

            // A new date selection re-filters the cached payments and does not query the database.
            DatesSource.CurrentItemChanged += DatesSource_CurrentItemChanged;

            _internalList.DataSource = typeof(PaymentDto);
        }

        #endregion

        protected override void InternalResetData()
        {
            base.InternalResetData();


            _internalList.Clear();
            ListSource.Clear();
            DatesSource.Clear();
        }

        protected override void InternalDataModelChanged(object sender, DataEventArgs e)
        {
            base.InternalDataModelChanged(sender, e);

            if (e.Entity == UpdatableDataEntity.Payment)
            {
                var list = _internalList.List as BindingList<PaymentDto>;

                // A deletion carries only the Guid of the removed payment; an id not in the cache
                // is ignored.
                if (e.IsDeleted && e.Dto is Guid)
                {
                    var id = (Guid)e.Dto;

                    var dto = list.SingleOrDefault(i => i.Id == id);

                    if (dto != null)
                    {
                        list.Remove(dto);
                    }
                }
                else
                {
                    var dto = e.Dto as PaymentDto;

                    // Only an unknown Id is added, so an update to a payment already cached only
                    // re-filters; SingleOrDefault throws if two cached payments share an Id.
                    if (dto != null && list.SingleOrDefault(i => i.Id == dto.Id) == null)
                    {
                        _internalList.Add(dto);

                        var dates = DatesSource.List as BindingList<DatesDto>;
                        // Compares date parts only; when the payment's day has no dates entry, the
                        // dates list is reloaded so that day becomes selectable.
                        var dt = dates.FirstOrDefault(i => i.Date == dto.DocDate.Date);

                        if (dt == null)
                        {
                            RefreshDatesSource();
                        }
                    }
                }

                // Runs for every payment event, so the visible list and the total follow the
                // cache.
                RefreshListSource(false);
            }
        }

        protected override void InternalLoadData()
        {
            base.InternalLoadData();

            // Dates are filled before payments so the date filter sees a selected date.
            RefreshDatesSource();
            RefreshListSource(true);
        }

        #region External methods

        /// <summary>
        /// Removes every cached payment whose OrderId equals baseDocId, walking backwards so
        /// RemoveAt does not skip items: with matches at indices 1 and 2, index 2 goes first, then
        /// 1.
        /// </summary>
        public void RemoveRelatedPayments(Guid baseDocId)
        {
            var list = _internalList.List as BindingList<PaymentDto>;

            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].OrderId.HasValue && list[i].OrderId.Value == baseDocId)
                {
                    list.RemoveAt(i);
                }
            }

            RefreshListSource(false);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// With refreshFromDb true the cache is refilled from the database under a wait cursor;
        /// with false only the filters are applied again.
        /// </summary>
        private void RefreshListSource(bool refreshFromDb)
        {
            if (refreshFromDb)
            {
                using (new WaitCursor())
                {
                    _appSession.DbHelper.FillPayments(_internalList);
                }
            }

            var list = _internalList.List as BindingList<PaymentDto>;

            var filteredList = list.Select(i => i);

            var date = DatesSource.Current as DatesDto;

            var info = _view.GetFilter();

            // The date filter applies only when the selected entry is of type ByDate and the view
            // returns a filter; any other date type shows all days.
            if (date != null && info != null && date.DateType == DatesType.ByDate)
            {
                filteredList = filteredList.Where(d => d.DocDate.Date == date.Date);   
            }

            if (info != null && !string.IsNullOrEmpty(info.CustomerName))
            {
                var lower = info.CustomerName.ToLower();

                // The lowercased text is searched in five forms, as typed and through the four
                // conversions of _translitConverter; a payment matches when its lowercased
                // customer name contains any of them.
                var search = new[] { lower, _translitConverter.CyrToTranslit(lower), _translitConverter.TranslitToCyr(lower), _translitConverter.DecodeCyr(lower),_translitConverter.DecodeLatin(lower) };

                filteredList = filteredList.Where(d => search.Any(s => d.CustomerName.ToLower().Contains(s)));
            }

            // The deferred query is evaluated here, against the cache as it is now.
            ListSource.LoadFromList(filteredList);
     
            CalcTotals();
        }

        private void RefreshDatesSource()
        {
            _appSession.DbHelper.FillPaymentDates(DatesSource);
        }

        private void CalcTotals()
        {
            // "#" is what the event reports if the sum throws; the exception is written to the
            // log.
            var result = "#";

            try
            {
                var list = ListSource.List as BindingList<PaymentDto>;

                // Foreign amounts are weighted by Course, and a missing Course counts as 1: Summa
                // 100 with Course 2.5 plus Summa 40 without gives "Итого: 290.00".
                result = string.Format("Итого: {0:0.00}", list.Sum(i => i.Summa * (i.Course.HasValue ? i.Course.Value : 1)));
            }
            catch (Exception ex)
            {
                _appSession.DbHelper.WriteLog(ex.ToString());
            }

            DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = result });
        }

        private void DatesSource_CurrentItemChanged(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            RefreshListSource(false);
        }

        private PaymentDto GetCurrent()
        {
            return ListSource.Current as PaymentDto;
        }

        private void OpenCurrent()
        {
            _appSession.GlobalCommands.ShowEditPaymentForm(GetCurrent());
        }

        private void DeleteCurrent()
        {
            // Without PaymentDelete access or a valid database, nothing happens and no message is
            // shown.
            if (!_appSession.AdminHelper.CheckAccess(AdminHelper.PaymentDelete)) return;
            if (!_appSession.IsDatabaseValid) return;

            var dto = GetCurrent();

            if (dto != null)
            {
                // A ReadOnly payment cannot be deleted; the user is told and nothing is removed.
                if (dto.ReadOnly)
                {
                    MessageBox.Show("Нельзя удалять проведенный документ.", "NorviTor");
                }
                else
                {
                    if (MessageBox.Show("Удалить?", "NorviTor", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        _appSession.DbHelper.DeletePayment(dto);
                        // The GPS record is written right after the database delete, keyed by the
                        // payment's customer id.
                        _appSession.GpsManager.WriteInfoRightNow(GpsInfoType.PaymentDeleted, dto.CustomerId);
                    }
                }
            } 
        }
        
        #endregion

        #region Controls events handlers

        public void List_DoubleClick(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;
            if (!AllowDoubleClick(sender as DataGrid)) return;

            OpenCurrent();
        }

        public void Delete_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            DeleteCurrent();
        }

        public void Edit_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            OpenCurrent();
        }

        public void Add_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            _appSession.GlobalCommands.CreateNewPayment();
        }

        public override void Refresh()
        {
            // The base refresh runs even while events are disabled; only the re-filter is skipped.
            base.Refresh();
            
            if (!EventsEnabled) return;

            RefreshListSource(false);
        }

        public void ShowDebet_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            var dto = GetCurrent();

            if (dto != null)
            {
                // The debt view is opened by customer name, while customer info below needs a
                // CustomerId and does nothing without one.
                _appSession.GlobalCommands.ShowDebet(dto.CustomerName);
            }
        }
        
        public void ShowCustomerInfo_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;

            ShowCustomerInfo();
        }

        private void ShowCustomerInfo()
        {
            var dto = GetCurrent();

            if (dto != null && dto.CustomerId.HasValue)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(dto.CustomerId.Value);
            }
        }

        #endregion
    }
}
