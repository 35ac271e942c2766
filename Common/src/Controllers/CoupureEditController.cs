/*
 * Edits one coupure document. Open either loads an existing header and its detail rows into
 * ListSource or creates a new one through DbHelper, and keeps a clone of the loaded header for
 * CancelChanges. CalcTotals sums the rows into the header total, and ChangesSaved writes the
 * header and rows back.
 */
using System;
using Common.Classes;
using Common.DB;
using System.Linq;
using System.Windows.Forms;

namespace Common.Controllers
{
    public class CoupureEditController : BaseController
    {
        public event EventHandler<CustomerDataEventArgs> OnCustomerLoaded = (i, e) => { };

        /// <summary>
        /// Clone of the header taken in Open. It is null for a new document, so CancelChanges then
        /// does nothing.
        /// </summary>
        private CoupureDto _originalDoc;

        public BindingSource ListSource { get; private set; }

        public CoupureDto DocHeader { get; private set; }

        public CoupureEditController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            ListSource.DataSource = typeof(CoupureDetailDto);
        }

        protected override void InternalResetData()
        {
            base.InternalResetData();
            ListSource.Clear();
            DocHeader = null;
        }

        public void Open(CoupureDto doc)
        {
            _originalDoc = null;
            if (doc != null)
            {
                DocHeader = doc;
                _originalDoc = doc.Clone() as CoupureDto;
                _appSession.DbHelper.FillCoupureDetails(doc.Id, ListSource);
            }
            else
            {
                DocHeader = _appSession.DbHelper.NewCoupure(ListSource);
            }
        }

        /// <summary>
        /// Restores only these five header fields from the clone; the rows in ListSource keep their
        /// edits.
        /// </summary>
        public void CancelChanges()
        {
            if (_originalDoc != null)
            {
                DocHeader.CurrencyId = _originalDoc.CurrencyId;
                DocHeader.CurrencyName = _originalDoc.CurrencyName;
                DocHeader.Course = _originalDoc.Course;
                DocHeader.DocDate = _originalDoc.DocDate;
                DocHeader.Total = _originalDoc.Total;
            }
        }

        public bool ChangesSaved()
        {
            // Nothing has been opened yet, so nothing is saved and the call reports failure.
            if (DocHeader == null) return false;

            return _appSession.DbHelper.SetCoupure(DocHeader, ListSource);
        }

        public decimal CalcTotals()
        {
            if (DocHeader == null) return 0;

            decimal result = 0;
            try
            {
                // The cast yields null when the list is not a BindingList of detail rows; the
                // header total is then left as it was and 0 is returned.
                var data = ListSource.List as System.ComponentModel.BindingList<CoupureDetailDto>;
                if (data != null)
                {
                    // Each row contributes nominal times count, so rows of 100 x 3 and 50 x 2 give
                    // 400.
                    DocHeader.Total = data.Sum(i => i.Nominal * i.Count);

                    result = DocHeader.Total ?? 0;
                    DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = string.Format("Итого: {0:0.00}", result) });
                }
            }
            catch
            {
            }
            // Any exception is swallowed, so the caller gets 0 or whatever total was reached
            // before the failure.
            return result;
        }
    }
}
