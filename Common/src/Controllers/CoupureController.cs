/*
 * Shows a list of CoupureDto documents, filtered by the selected date, and reports their money
 * total. Loading fills the date list and a full unfiltered internal list from the database helper,
 * then copies the filtered subset into ListSource, which the view binds to. Changing the current
 * date, calling Refresh, or a coupure data-model notification re-runs the filter without rereading
 * the database; notifications first patch the internal list in place. The button and grid handlers
 * do nothing while EventsEnabled is false, and they route open, create, delete and print to the
 * session.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Common.Controls;
using Common.DB;
using System.Windows.Forms;
using Common.Classes;

namespace Common.Controllers
{
    public class CoupureController : BaseController
    {
        #region sources
        /// <summary>
        /// Holds every document read from the database. ListSource only ever receives a filtered
        /// copy, so changes from notifications are applied here first.
        /// </summary>
        readonly BindingSource _internalList;

        public BindingSource ListSource { get; private set; }
        public BindingSource DatesSource { get; private set; }
        #endregion

        #region constructors

        public CoupureController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            DatesSource = new BindingSource();
            _internalList = new BindingSource();

            // A Type as DataSource gives an empty typed BindingList, which is why the casts of
            // List to BindingList<CoupureDto> elsewhere succeed.
            ListSource.DataSource = typeof(CoupureDto);
            DatesSource.DataSource = typeof(DatesDto);
            // Selecting another date re-filters ListSource from memory.
            DatesSource.CurrentItemChanged += new EventHandler(DatesSource_CurrentItemChanged);

            _internalList.DataSource = typeof(CoupureDto);
        }
        #endregion

        protected override void InternalResetData()
        {
            base.InternalResetData();
            _internalList.Clear();
            ListSource.Clear();
            DatesSource.Clear();
        }

        /// <summary>
        /// A delete notification carries the Guid id in Dto; any other change carries the
        /// CoupureDto itself.
        /// </summary>
        protected override void InternalDataModelChanged(object sender, DataEventArgs e)
        {
            base.InternalDataModelChanged(sender, e);
            if (e.Entity == UpdatableDataEntity.Coupure)
            {
                var list = _internalList.List as BindingList<CoupureDto>;
                //возможно, надо удалить документ
                if (e.IsDeleted && e.Dto is Guid)
                {
                    var id = (Guid)e.Dto;
                    var itemToRemove = list.SingleOrDefault(i => i.Id == id);
                    if (itemToRemove != null)
                    {
                        list.Remove(itemToRemove);
                    }
                }
                else
                {
                    //возможно, надо добавить документ
                    var dto = e.Dto as CoupureDto;
                    if (dto != null)
                    {
                        var itemFound = list.SingleOrDefault(i => i.Id == dto.Id);
                        // Only unknown ids are added; for an already listed document the existing
                        // object stays in place.
                        if (itemFound == null)
                        {
                            _internalList.Add(dto);
                            var dates = DatesSource.List as BindingList<DatesDto>;
                            // Dates are compared by day through DocDate.Date, so the time of day
                            // is ignored. An unseen day reloads the date list from the database so
                            // that day becomes selectable.
                            var found = dates.FirstOrDefault(i => i.Date == dto.DocDate.Date);
                            if (found == null)
                            {
                                RefreshDatesSource();
                            }
                        }
                    }
                }
                // Re-filters after every coupure notification, including a delete whose id was not
                // listed.
                RefreshListSource(false);
            }
        }

        protected override void InternalLoadData()
        {
            base.InternalLoadData();
            // Dates are filled before the list so the date filter reads a current date entry.
            RefreshDatesSource();
            RefreshListSource(true);
        }

        /// <summary>
        /// With refreshFromDb true, everything is reread into _internalList; with false, only the
        /// held list is re-filtered.
        /// </summary>
        private void RefreshListSource(bool refreshFromDb)
        {
            if (refreshFromDb)
            {
                using (new WaitCursor())
                {
                    _appSession.DbHelper.FillCoupures(_internalList);
                }
            }
            var coupures = _internalList.List as BindingList<CoupureDto>;

            IEnumerable<CoupureDto> list = coupures;

            var date = DatesSource.Current as DatesDto;
            var filter = _view.GetFilter();

            // Filtering needs a current date entry of type ByDate and a non-null filter from the
            // view. Any other date type or a null filter shows every document; the filter's
            // contents are not read here.
            if (date!= null && filter != null && date.DateType == DatesType.ByDate)
            {
                list = list.Where(d => d.DocDate.Date == date.Date);
            }
            ListSource.LoadFromList(list);
            CalcTotals();
        }

        private void RefreshDatesSource()
        {
            _appSession.DbHelper.FillCoupureDates(DatesSource);
        }

        /// <summary>
        /// Sums Total times Course per shown document, counting a missing Total as 0 and a missing
        /// Course as 1. For example, Total 100 with Course 2.5 plus Total 40 with no Course gives
        /// 290.00. Any exception is swallowed, and then no total is published.
        /// </summary>
        private void CalcTotals()
        {
            try
            {
                var list = ListSource.List as BindingList<CoupureDto>;
                string result = string.Format("Итого: {0:0.00}", list.Sum(i => (i.Total.HasValue ? i.Total.Value : 0)* (i.Course.HasValue ? i.Course.Value : 1) ));
                DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = result });
            }
            catch
            {

            }
        }

        private void DatesSource_CurrentItemChanged(object sender, EventArgs e)
        {
            RefreshListSource(false);
        }

        private CoupureDto GetCurrent()
        {
            return ListSource.Current as CoupureDto;
        }

        private void OpenCurrent()
        {
            // GetCurrent is null when nothing is selected; the value is passed on as it is.
            _appSession.GlobalCommands.ShowEditCoupureForm(GetCurrent());
        }

        private void DeleteCurrent()
        {
            // Deletion needs both the delete permission and a valid database. ReadOnly documents
            // are refused with a message, and others need a Yes answer. The list is not changed
            // here; it changes only when a coupure notification arrives.
            if (_appSession.AdminHelper.CheckAccess(AdminHelper.CoupureDelete) && _appSession.IsDatabaseValid)
            {
                var current = GetCurrent();
                if (current != null)
                {
                    if (current.ReadOnly)
                    {
                        MessageBox.Show("Нельзя удалять проведенный документ.", "NorviTor");
                    }
                    else
                    {
                        //удалить реально?
                        if (MessageBox.Show("Удалить?", "NorviTor", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            _appSession.DbHelper.DeleteCoupure(current.Id);
                        }
                    }
                }
            }
        }
        #region event handlers

        public void List_DoubleClick(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;
            // The sender is cast to DataGrid, so any other control reaches AllowDoubleClick as
            // null.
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
            _appSession.GlobalCommands.CreateNewCoupure();
        }

        public override void Refresh()
        {
            base.Refresh();
            // base.Refresh runs even while events are disabled; only the re-filter is skipped.
            if (!EventsEnabled) return;
            RefreshListSource(false);
        }

        public void Print_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;
            PrintCurrent(false);
        }

        public void PrintPreview_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;
            PrintCurrent(true);
        }

        private void PrintCurrent(bool preview)
        {
            var current = GetCurrent();
            if (current != null)
            {
                if (_appSession.AdminHelper.CheckAccess("CoupureReport"))
                {
                    _appSession.Print("CoupureReport", new Dictionary<string, object> { { "@doc_id", current.Id } }, preview ? Print.ReportDestination.Browser : Print.ReportDestination.Printer);
                }
            }
        }
        #endregion

    }
}
