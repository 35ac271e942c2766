/*
 * Backs a list screen for one kind of document (request, sale, stock check or goods return). It
 * loads the documents and their dates from the database and keeps the full set in _internalList.
 * It exposes a filtered view in ListSource and the date list in DatesSource for binding. Each
 * subclass fixes the kind by setting _docType, and every kind-dependent step switches on that
 * field. RefreshListSource copies the cache into ListSource through the date and customer-name
 * filters, then recomputes the total. Change notifications patch the cache in place instead of
 * reloading it, and the UI handlers act on ListSource's current item only while EventsEnabled is
 * set.
 */
namespace Common.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Classes;
    using Controls;
    using DB;
    using Print;

    public class DocController : BaseController
	{
		/// <summary>
		/// Chooses the entity, access rights, forms and reports in every switch below. Subclasses
		/// assign it after this base constructor has finished, so it must not be relied on during
		/// construction.
		/// </summary>
		protected DocType _docType;

		/// <summary>
		/// Holds all loaded documents without filtering. ListSource only ever receives a filtered
		/// copy, so inserts and deletes are applied here first and then filtered again.
		/// </summary>
		private readonly BindingSource _internalList;

        public BindingSource ListSource { get; private set; }
        public BindingSource DatesSource { get; private set; }

        public DocController (AppSession appSession) : base(appSession)
        {
            ListSource = new BindingSource();
            DatesSource = new BindingSource();

            _internalList = new BindingSource();
            // Typing the sources before any data arrives makes BindingSource create a BindingList
            // of that type. The "as BindingList<...>" casts further down depend on this.
            ListSource.DataSource = typeof(DocDto);
            DatesSource.DataSource = typeof (DatesDto);

            // Changing the selected date filters the cached list again without going back to the
            // database.
            DatesSource.CurrentItemChanged += DatesSource_CurrentItemChanged;
            _internalList.DataSource = typeof (DocDto);
        }

        protected override void InternalResetData()
        {
            base.InternalResetData();

            _internalList.Clear();
            ListSource.Clear();
            DatesSource.Clear();
        }

        /// <summary>
        /// Applies a single insert or delete notification for this controller's document kind to
        /// the cache, then filters again. Notifications for any other entity are ignored.
        /// </summary>
        protected override void InternalDataModelChanged (object sender, DataEventArgs e)
        {
            base.InternalDataModelChanged(sender, e);

            // Stays None when _docType matches none of the four cases.
            UpdatableDataEntity entity = UpdatableDataEntity.None;

            switch (_docType)
            {
                case DocType.Request: entity = UpdatableDataEntity.Request; break;
                case DocType.Sale : entity = UpdatableDataEntity.Sale; break;
                case DocType.StorCheck : entity = UpdatableDataEntity.StorCheck; break;
                case DocType.GoodsBack : entity = UpdatableDataEntity.GoodsBack; break;
            }

			if (e.Entity == entity)
			{
			    var list = _internalList.List as BindingList<DocDto>;

                // A delete notification carries only the document Id as a Guid. SingleOrDefault
                // throws if two cached items share that Id.
                if (e.IsDeleted && e.Dto is Guid)
                {
                    DocDto itemToRemove = list.SingleOrDefault(i => i.Id == (Guid)e.Dto);
                    if (itemToRemove != null) list.Remove(itemToRemove);
                }
                else
                {
                    var dto = e.Dto as DocDto;
                    if (dto != null)
                    {
                        // A document whose Id is already cached is not added again, and the
                        // existing object is kept as it is.
                        if (list.SingleOrDefault(i => i.Id == dto.Id) == null)
                        {
	                        _internalList.Add(dto);

                            var dates = DatesSource.List as BindingList<DatesDto>;
                            // The dates are reloaded from the database only when the new document
                            // falls on a day not yet listed, for example the first document
                            // entered on a new day.
                            DatesDto date = dates.FirstOrDefault(i => i.Date == dto.DocDate.Date);
                            if (date == null)
                            {
                                RefreshDatesSource();
                            }
                        }
                    }
                }

                // Runs after both insert and delete so the visible list and its total follow the
                // change, using cached data only.
                RefreshListSource(false);
            }
		}

        protected override void InternalLoadData()
        {
            base.InternalLoadData();
            // The dates are filled before the list, so the date filter sees the current date entry
            // when the list is built.
            RefreshDatesSource();
            RefreshListSource(true);
        }

        /// <summary>
        /// Rebuilds ListSource from _internalList. When refreshFromDb is true, the cache is first
        /// refilled from the database under a wait cursor.
        /// </summary>
        private void RefreshListSource (bool refreshFromDb)
        {
            if (refreshFromDb)
            {
                using (new WaitCursor())
                {
                    _appSession.DbHelper.FillDocs(_docType, _internalList);
                }
            }

            var list = _internalList.List as BindingList<DocDto>;
            IEnumerable<DocDto> filteredList = list;

            DatesDto date = DatesSource.Current as DatesDto;
            var filter = _view.GetFilter();

            // The date filter applies only when a view filter exists and the current date entry is
            // of type ByDate. Any other date type leaves every date in the list.
            if (date != null && filter != null && date.DateType == DatesType.ByDate)
            {
                filteredList = filteredList.Where(d => d.DocDate.Date == date.Date);
            }

            if (filter != null && !String.IsNullOrEmpty(filter.CustomerName))
            {
                string lower = filter.CustomerName.ToLower();
                // Tries the typed text in five forms: lowercased as entered, plus four conversions
                // by _translitConverter between Cyrillic and Latin spellings.
                string[] search = {
                                      lower,
                                      _translitConverter.CyrToTranslit (lower),
                                      _translitConverter.TranslitToCyr (lower),
                                      _translitConverter.DecodeCyr (lower),
                                      _translitConverter.DecodeLatin (lower)
                                  };

                // A document matches when its lowercased customer name contains any of the five
                // forms.
                filteredList = filteredList.Where(d => search.Any (s => d.CustomerName.ToLower().Contains(s)));
            }

            ListSource.LoadFromList(filteredList);
            CalcTotals();
		}

        private void RefreshDatesSource()
        {
            _appSession.DbHelper.FillDocDates(_docType, DatesSource);
        }

        /// <summary>
        /// Sums Total over the visible, filtered documents only, counting null as 0. For example,
        /// totals 10.5, null and 4 give 14.5, shown with two decimals. Any exception is swallowed,
        /// and then no event is raised.
        /// </summary>
        private void CalcTotals()
        {
            try
            {
                var list = ListSource.List as BindingList<DocDto>;
                string calcResult = String.Format("Итого: {0:0.00}", list.Sum(i => i.Total.HasValue ? i.Total.Value : 0));
                DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = calcResult });
            }
            catch { }
        }

		private void DatesSource_CurrentItemChanged(object sender, EventArgs e)

		{
            // Skipped while events are disabled, so bulk changes to DatesSource do not trigger a
            // filter pass for each item.
            if (!EventsEnabled) return;
            RefreshListSource(false);
		}

        public DocDto GetCurrent()
        {
            return ListSource.Current as DocDto;
        }

        /// <summary>
        /// Opens the edit form that matches this controller's kind; it does nothing when there is
        /// no current item.
        /// </summary>
        private void OpenCurrent()
        {
            DocDto current = GetCurrent();

            if (current != null)
            {
                switch (_docType)
                {
                    case DocType.Request: _appSession.GlobalCommands.ShowEditRequestForm(current); break;
                    case DocType.Sale : _appSession.GlobalCommands.ShowEditSaleForm(current); break;
                    case DocType.StorCheck : _appSession.GlobalCommands.ShowEditStorCheckForm(current); break;
                    case DocType.GoodsBack : _appSession.GlobalCommands.ShowEditGoodsBackForm(current); break;
                }
            }
        }

        /// <summary>
        /// Deletion requires the kind-specific delete right and a valid database. A ReadOnly
        /// document is refused with a message, and the user must confirm before anything is
        /// deleted.
        /// </summary>
        private void DeleteCurrent()
        {
            string right = string.Empty;

            switch (_docType)
            {
                case DocType.Request: right = AdminHelper.RequestDelete; break;
                case DocType.Sale: right = AdminHelper.SaleDelete; break;
                case DocType.StorCheck: right = AdminHelper.StorCheckDelete; break;
                case DocType.GoodsBack: right = AdminHelper.GoodsBackDelete; break;
            }

            if (_appSession.AdminHelper.CheckAccess(right) && _appSession.IsDatabaseValid)
            {
                DocDto current = GetCurrent();

                if (current != null)
                {
                    if (current.ReadOnly)
                    {
                        MessageBox.Show("Нельзя удалять проведенный документ.", "NorviTor");
                        return;
                    }

                    if (MessageBox.Show("Удалить?", "NorviTor", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        _appSession.DbHelper.DeleteDoc(current);
                        // The logged type follows the deleted document's own DocType and stays 0
                        // if none of the cases match. It is written together with the document's
                        // customer Id.
                        short type = 0;

                        switch (current.DocType)
                        {
                            case DocType.Request: type = (short)GpsData.Type.GpsRightRequestDelete;  break;
                            case DocType.Sale: type = (short)GpsData.Type.GpsRightSaleDelete; break;
                            case DocType.StorCheck: type = (short)GpsData.Type.GpsRightStorCheckDelete; break;
                            case DocType.GoodsBack: type = (short)GpsData.Type.GpsRightGoodsBackDelete; break;
                        }

                        _appSession.GpsManager.WriteInfoRightNow(type, current.CustomerId);

                    }
                }
            }
        }

        public void List_DoubleClick(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            // The sender is cast to DataGrid, so a sender of any other type reaches
            // AllowDoubleClick as null.
            if (!AllowDoubleClick(sender as DataGrid)) return;

            OpenCurrent();
        }

        public void Delete_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            DeleteCurrent();
        }

        public void Edit_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            OpenCurrent();
        }

        public void Add_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            switch (_docType)
            {
                case DocType.Request: _appSession.GlobalCommands.CreateNewRequest(); break;
                case DocType.Sale: _appSession.GlobalCommands.CreateNewSale(); break;
                case DocType.StorCheck: _appSession.GlobalCommands.CreateNewStorCheck(); break;
                case DocType.GoodsBack: _appSession.GlobalCommands.CreateNewGoodsBack(); break;
            }
        }

        /// <summary>
        /// base.Refresh runs even while events are disabled; only the filter pass is skipped.
        /// Nothing is reloaded from the database here.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            if (!EventsEnabled) return;
            RefreshListSource(false);
        }

        public void CreateNewSale_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            // GetCurrent is passed on unchecked and may be null when no row is selected.
            _appSession.GlobalCommands.CreateNewSale(GetCurrent());
        }

        public void CreateNewDocByCurr_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            _appSession.GlobalCommands.CreateNewDocByCurr(GetCurrent());
        }

        /// <summary>
        /// Starts a new document from the customer and kind of the current document. Nothing
        /// happens without a current item.
        /// </summary>
        public void CreateNewDocByLast_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            DocDto doc = GetCurrent();

            if (doc != null)
			{
                _appSession.GlobalCommands.CreateNewDocByLast(doc.CustomerId, doc.DocType);
			}
        }

        public void CreatePayment_Click (
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            _appSession.GlobalCommands.CreateNewPayment(GetCurrent());
        }

        public void ShowDebet_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            DocDto doc = GetCurrent();

            if (doc != null)
            {
                _appSession.GlobalCommands.ShowDebet(doc.CustomerName);
            }
        }

        public void Print_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            PrintCurrent(false);
        }

        public void PrintPreview_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            PrintCurrent(true);
        }

        private void PrintCurrent(bool preview)
        {
            DocDto current = GetCurrent();
            if (current == null) return;

            var args = new Dictionary<string, object> { { "@doc_id", current.Id } };
            ReportDestination dest = preview ? ReportDestination.Browser : ReportDestination.Printer;

            switch (_docType)
            {
                case DocType.Request:
                    if (_appSession.AdminHelper.CheckAccess("OrderReport")) _appSession.Print("OrderReport", args, dest);
                    break;
                case DocType.Sale:
                    if (_appSession.AdminHelper.CheckAccess("SaleReport")) _appSession.Print("SaleReport", args, dest);
                    break;
                case DocType.GoodsBack:
                    if (_appSession.AdminHelper.CheckAccess("GoodsBackReport")) _appSession.Print("GoodsBackReport", args, dest);
                    break;
                case DocType.StorCheck:
                    if (_appSession.AdminHelper.CheckAccess("StorCheckReport")) _appSession.Print("StorCheckReport", args, dest);
                    break;
            }
        }

        public void ShowCustomerInfo_Click(
            object sender,
            EventArgs e)
        {
            if (!EventsEnabled) return;
            ShowCustomerInfo();
        }

        private void ShowCustomerInfo()
        {
            DocDto current = GetCurrent();

            if (current != null)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(current.CustomerId);
            }
        }
    }

    /// <summary>
    /// Fixes the controller to goods-return documents; the three classes below do the same for
    /// stock checks, sales and requests.
    /// </summary>
    public class GoodsBackController : DocController
    {
        public GoodsBackController(AppSession appSession) : base(appSession)
        {
            _docType = DocType.GoodsBack;
        }
    }

    public class StorCheckController : DocController
    {
        public StorCheckController(AppSession appSession) : base(appSession)
        {
            _docType = DocType.StorCheck;
        }
    }

    public class SaleController : DocController
    {
        public SaleController(AppSession appSession) : base(appSession)
        {
            _docType = DocType.Sale;
        }
    }

    public class RequestController : DocController
    {
        public RequestController(AppSession appSession) : base(appSession)
        {
            _docType = DocType.Request;
        }
    }
}
