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
    /// <summary>
    /// Product pick of a request, sale, store check or goods back: the document header, its
    /// products with stock and prices, the count and unit of the current product, and saving.
    /// The ProdRestDto objects belong to DbHelper's product cache; the lines of the open document
    /// are the cached products that carry a DocDetailId, and those are what SetDoc saves.
    /// </summary>
    public class PodborController : BaseController
    {
        private DocType _docType;
        private DocDto _originalDoc;
        private CustomerDto _customer;
        private readonly BindingList<ProdRestDto> _allProducts = new BindingList<ProdRestDto>();

        /// <summary>
        /// Set while the count box and the unit list follow the current row, so their change
        /// events are not taken as user input.
        /// </summary>
        private bool _syncing;

        public event EventHandler<TotalsCalculatedEventArgs> OnCurrentPosCalculated = delegate { };
        public event EventHandler<ProdGroupDataEventArgs> OnProdGroupSelected = delegate { };
        public event EventHandler<CustomerDataEventArgs> OnCustomerLoaded = delegate { };

        public BindingSource ListSource { get; private set; }
        public BindingSource UnitTypesSource { get; private set; }
        public PodborHelper PodborHelper { get; private set; }
        public DocDto DocHeader { get; private set; }

        /// <summary>
        /// One unit the current product can be counted in: the base unit or a pack of Quantity
        /// base units. The unit combo shows ToString().
        /// </summary>
        public sealed class UnitTypeItem
        {
            public short? Id { get; set; }
            public string Name { get; set; }
            public int Quantity { get; set; }
            public decimal? Weight { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public PodborController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            ListSource.DataSource = typeof(ProdRestDto);
            ListSource.CurrentChanged += ListSource_CurrentChanged;

            UnitTypesSource = new BindingSource();
            UnitTypesSource.DataSource = typeof(UnitTypeItem);
            UnitTypesSource.CurrentChanged += UnitTypesSource_CurrentChanged;

            PodborHelper = new PodborHelper(appSession);
            PodborHelper.CountChanged += PodborHelper_CountChanged;
        }

        /// <summary>
        /// Only requests and sales carry prices; store checks and goods back count products only.
        /// </summary>
        private bool IsPriced
        {
            get { return _docType == DocType.Request || _docType == DocType.Sale; }
        }

        private PriceType DocPriceType
        {
            get
            {
                return DocHeader.PriceType.HasValue && DocHeader.PriceType.Value != PriceType.Unknown
                    ? DocHeader.PriceType.Value
                    : _appSession.DefaultPriceType;
            }
        }

        protected override void InternalResetData()
        {
            base.InternalResetData();

            DocHeader = null;
            _originalDoc = null;
            _customer = null;
            _allProducts.Clear();
            _syncing = true;
            try
            {
                ListSource.Clear();
                UnitTypesSource.Clear();
            }
            finally
            {
                _syncing = false;
            }
            _appSession.DbHelper.ClearDetails();
        }

        #region Open

        /// <summary>
        /// Opens an existing document (dto) or a new one of docType, for customerId when given.
        /// </summary>
        public void Open(DocType docType, DocDto dto, int? customerId)
        {
            CustomerDto customer = null;
            using (new WaitCursor())
            {
                _docType = docType;
                DocHeader = dto ?? _appSession.DbHelper.NewDoc(docType);
                // The list holds the edited object itself, so Cancel restores it from this copy.
                _originalDoc = dto != null ? (DocDto)dto.Clone() : null;

                // Lines go onto the cached products before the stock is read: a sale lists only
                // products in stock or already on the document.
                if (dto != null)
                {
                    _appSession.DbHelper.FillDocDetails(dto.Id, false);
                }
                else
                {
                    _appSession.DbHelper.ClearRest();
                    if (customerId.HasValue)
                    {
                        customer = _appSession.DbHelper.GetCustomer(customerId.Value);
                        SetCustomer(customer);
                    }
                }
                _customer = _appSession.DbHelper.GetCustomer(DocHeader.CustomerId);

                LoadProducts(true);
            }
            // Not raised for an edited document: the form's handler reprices the lines.
            if (customer != null)
            {
                OnCustomerLoaded(this, new CustomerDataEventArgs() { Customer = customer });
            }
        }

        /// <summary>
        /// A new document of docType with the header and lines of copiedDoc, at today's prices.
        /// </summary>
        public void OpenCopy(DocType docType, DocDto copiedDoc)
        {
            if (copiedDoc == null)
            {
                Open(docType, null, null);
                return;
            }

            using (new WaitCursor())
            {
                _docType = docType;
                _originalDoc = null;
                DocHeader = _appSession.DbHelper.NewDoc(docType);
                DocHeader.ParentId = copiedDoc.Id;
                DocHeader.CustomerId = copiedDoc.CustomerId;
                DocHeader.CustomerName = copiedDoc.CustomerName;
                DocHeader.CustomerAddress = copiedDoc.CustomerAddress;
                DocHeader.FirmaId = copiedDoc.FirmaId;
                DocHeader.PayType = copiedDoc.PayType;
                DocHeader.TaxType = copiedDoc.TaxType;
                DocHeader.DeliveryTypeId = copiedDoc.DeliveryTypeId;
                DocHeader.Discount = copiedDoc.Discount;
                if (copiedDoc.PriceType.HasValue && copiedDoc.PriceType.Value != PriceType.Unknown)
                {
                    DocHeader.PriceType = copiedDoc.PriceType;
                    DocHeader.PriceId = copiedDoc.PriceId;
                }
                if (copiedDoc.DocType == docType)
                {
                    DocHeader.StorageId = copiedDoc.StorageId;
                }
                _customer = _appSession.DbHelper.GetCustomer(DocHeader.CustomerId);

                // Fresh line ids, so saving writes new lines instead of moving the source's.
                _appSession.DbHelper.FillDocDetails(copiedDoc.Id, true);
                LoadProducts(false);
            }
        }

        /// <summary>
        /// Fills the hidden columns "Текущ.ост." from the store check (Parent2Id) and
        /// "Пред.заказ"/"Пред.отгр." from the last request (ParentId). Called after Open, once the
        /// form has set those ids.
        /// </summary>
        public void LoadRequestAndStorCheckDetails()
        {
            if (DocHeader == null || (!DocHeader.ParentId.HasValue && !DocHeader.Parent2Id.HasValue))
                return;

            _appSession.DbHelper.FillDocDetailsWithStorCheckAndLastRequestData(DocHeader.ParentId, DocHeader.Parent2Id);
            ListSource.ResetBindings(false);
        }

        /// <summary>
        /// After a change of customer, pay type or price category: the prices of every product,
        /// the document's lines included, follow the new values.
        /// </summary>
        public void ReloadCustomerData()
        {
            if (DocHeader == null)
                return;

            using (new WaitCursor())
            {
                if (_customer == null || _customer.Id != DocHeader.CustomerId)
                {
                    _customer = _appSession.DbHelper.GetCustomer(DocHeader.CustomerId);
                }
                if (IsPriced)
                {
                    FillPrices(false);
                }
                Refresh();
                CalcTotals();
            }
        }

        /// <summary>
        /// After the sale's storage has changed: stock of the new storage, the lines keep their
        /// prices.
        /// </summary>
        public void ReloadProdRests()
        {
            if (DocHeader == null)
                return;

            using (new WaitCursor())
            {
                LoadProducts(true);
            }
        }

        private void LoadProducts(bool keepLinePrices)
        {
            _appSession.DbHelper.FillProdRestPodbor(_docType, DocHeader.StorageId, _allProducts);
            if (IsPriced)
            {
                FillPrices(keepLinePrices);
            }
            else
            {
                // Prices left on the cached products by an earlier request do not belong here.
                foreach (var p in _allProducts.Where(i => !i.DocDetailId.HasValue))
                {
                    p.DocPrice = null;
                }
            }
            Refresh();
            CalcTotals();
        }

        /// <summary>
        /// List prices of the document's price type: by customer (the customer's price id), by
        /// category (the document's category) or by count range (per line, from its count).
        /// FillPricePodbor overwrites every DocPrice, so the lines' own prices are put back when
        /// keepLinePrices is set.
        /// </summary>
        private void FillPrices(bool keepLinePrices)
        {
            var priceType = DocPriceType;
            var lines = _allProducts.Where(i => i.DocDetailId.HasValue)
                .Select(i => new { Prod = i, i.DocPrice, i.DocPriceId }).ToList();
            string priceId = priceType == PriceType.ByCategory
                ? DocHeader.PriceId
                : (_customer != null ? _customer.PriceId : null);

            _appSession.DbHelper.FillPricePodbor(priceId, DocHeader.PayType, priceType, _allProducts);

            foreach (var line in lines)
            {
                if (keepLinePrices)
                {
                    line.Prod.DocPrice = line.DocPrice;
                    line.Prod.DocPriceId = line.DocPriceId;
                }
                else if (priceType == PriceType.ByCountRange)
                {
                    PriceByCount(line.Prod);
                }
                else
                {
                    line.Prod.DocPriceId = line.Prod.DocPrice.HasValue ? line.Prod.PriceId : null;
                }
            }
        }

        private void PriceByCount(ProdRestDto prod)
        {
            decimal? price;
            int? priceId;
            _appSession.DbHelper.GetPriceByCount((prod.DocCount ?? 0) * (prod.DocQuantity ?? 1), prod.ProdId, DocHeader.PayType, out price, out priceId);
            prod.DocPrice = price;
            prod.DocPriceId = priceId;
        }

        #endregion

        #region List and current product

        public override void Refresh()
        {
            base.Refresh();

            if (!EventsEnabled || DocHeader == null)
                return;

            // Null when asked off the UI thread.
            var filter = _view.GetFilter();
            if (filter == null)
                return;

            IEnumerable<ProdRestDto> items = _allProducts;

            if (!filter.ShowAllProd)
            {
                items = items.Where(i => i.DocDetailId.HasValue);
            }

            if (filter.ProductGroup != null)
            {
                // A group picked higher in the tree shows the products of its subgroups too.
                var groups = GroupWithSubgroups(filter.ProductGroup.Id);
                items = items.Where(i => i.GroupId.HasValue && groups.Contains(i.GroupId.Value));
            }

            if (!string.IsNullOrEmpty(filter.FreeText))
            {
                // The same spellings as the stock list: as typed, transliterated both ways and
                // through both keyboard-layout decoders.
                string src = filter.FreeText.ToLower();
                var search = new[] { src, _translitConverter.CyrToTranslit(src), _translitConverter.TranslitToCyr(src), _translitConverter.DecodeCyr(src), _translitConverter.DecodeLatin(src) };
                items = items.Where(i => search.Any(s => (i.ProdName ?? string.Empty).ToLower().Contains(s) || (i.ProdCode ?? string.Empty).ToLower().Contains(s)));
            }

            // Only products of the specification, unless the user may sell others and has
            // switched the filter off. Lines already on the document always stay.
            if (IsPriced && (filter.ShowBySpec || !_appSession.AdminHelper.CheckAccess(AdminHelper.CanSaleNotSpec, false)))
            {
                items = items.Where(i => (i.Specification ?? 0) > 0 || i.DocDetailId.HasValue);
            }

            _syncing = true;
            try
            {
                ListSource.LoadFromList(items.ToList(), true);
            }
            finally
            {
                _syncing = false;
            }
            SyncCurrent();
        }

        private HashSet<int> GroupWithSubgroups(int groupId)
        {
            var groups = _appSession.DbHelper.GetProdGroups().ToList();
            var ids = new HashSet<int> { groupId };
            bool added = true;
            while (added)
            {
                added = false;
                foreach (var g in groups)
                {
                    if (g.ParentId.HasValue && ids.Contains(g.ParentId.Value) && ids.Add(g.Id))
                        added = true;
                }
            }
            return ids;
        }

        private void ListSource_CurrentChanged(object sender, EventArgs e)
        {
            if (_syncing)
                return;

            SyncCurrent();
        }

        /// <summary>
        /// The count box and the unit list show the current product.
        /// </summary>
        private void SyncCurrent()
        {
            var cur = ListSource.Current as ProdRestDto;
            _syncing = true;
            try
            {
                decimal count = cur != null ? cur.DocCount ?? 0 : 0;
                // Left alone when equal, so a half-typed "1." is not rewritten.
                if (PodborHelper.Count != count)
                {
                    PodborHelper.Count = count;
                }

                UnitTypesSource.Clear();
                if (cur != null)
                {
                    var units = GetUnits(cur);
                    foreach (var unit in units)
                    {
                        UnitTypesSource.Add(unit);
                    }
                    int idx = units.FindIndex(u => u.Id == cur.DocUnitType);
                    UnitTypesSource.Position = idx >= 0 ? idx : 0;
                }
            }
            finally
            {
                _syncing = false;
            }
            CalcCurrentPos(cur);
        }

        private List<UnitTypeItem> GetUnits(ProdRestDto prod)
        {
            var units = new List<UnitTypeItem> { NewUnit(prod.UnitTypeId, 1, prod.Weight) };
            if (prod.UnitTypeId1.HasValue) units.Add(NewUnit(prod.UnitTypeId1, prod.Quantity1, prod.Weight1));
            if (prod.UnitTypeId2.HasValue) units.Add(NewUnit(prod.UnitTypeId2, prod.Quantity2, prod.Weight2));
            if (prod.UnitTypeId3.HasValue) units.Add(NewUnit(prod.UnitTypeId3, prod.Quantity3, prod.Weight3));
            if (prod.UnitTypeId4.HasValue) units.Add(NewUnit(prod.UnitTypeId4, prod.Quantity4, prod.Weight4));
            return units;
        }

        private UnitTypeItem NewUnit(short? id, int? quantity, decimal? weight)
        {
            return new UnitTypeItem
            {
                Id = id,
                Name = _appSession.DbHelper.GetUnitTypeName(id),
                Quantity = quantity ?? 1,
                Weight = weight
            };
        }

        private static void SetUnit(ProdRestDto prod, UnitTypeItem unit)
        {
            prod.DocUnitType = unit != null ? unit.Id : null;
            prod.DocUnitTypeName = unit != null ? unit.Name : string.Empty;
            // Never null: the document totals multiply by it.
            prod.DocQuantity = unit != null ? unit.Quantity : 1;
            prod.DocWeight = unit != null ? unit.Weight : null;
        }

        private void PodborHelper_CountChanged(object sender, EventArgs e)
        {
            if (_syncing || DocHeader == null || DocHeader.ReadOnly)
                return;

            var cur = ListSource.Current as ProdRestDto;
            if (cur == null)
                return;

            decimal count = PodborHelper.Count;
            if (!cur.DocDetailId.HasValue)
            {
                if (count == 0)
                    return;

                // MAX_DOC_ITEMS_COUNT; 0 or missing means no limit.
                int? max = _appSession.MaxDocPos;
                if (max.HasValue && max.Value > 0 && _allProducts.Count(i => i.DocDetailId.HasValue && (i.DocCount ?? 0) != 0) >= max.Value)
                {
                    MessageBox.Show(string.Format("В документе может быть не более {0} позиций.", max.Value), "NorviTor");
                    PodborHelper.Count = 0;
                    return;
                }

                cur.DocDetailId = Guid.NewGuid();
                SetUnit(cur, UnitTypesSource.Current as UnitTypeItem);
                cur.DocPriceId = IsPriced ? cur.PriceId : null;
            }

            // A count of 0 keeps the line id, so saving deletes the stored line.
            cur.DocCount = count;
            if (IsPriced && DocPriceType == PriceType.ByCountRange)
            {
                PriceByCount(cur);
            }
            ListSource.ResetCurrentItem();
            CalcTotals();
            CalcCurrentPos(cur);
        }

        private void UnitTypesSource_CurrentChanged(object sender, EventArgs e)
        {
            if (_syncing || DocHeader == null || DocHeader.ReadOnly)
                return;

            // A unit picked before the count is taken when the count is entered.
            var cur = ListSource.Current as ProdRestDto;
            if (cur == null || !cur.DocDetailId.HasValue)
                return;

            SetUnit(cur, UnitTypesSource.Current as UnitTypeItem);
            if (IsPriced && DocPriceType == PriceType.ByCountRange)
            {
                PriceByCount(cur);
            }
            ListSource.ResetCurrentItem();
            CalcTotals();
            CalcCurrentPos(cur);
        }

        /// <summary>
        /// Two lines: the product, then count x price = sum.
        /// </summary>
        private void CalcCurrentPos(ProdRestDto cur)
        {
            if (cur == null)
                return;

            decimal count = cur.DocCount ?? 0;
            decimal price = cur.DocPrice ?? 0;
            OnCurrentPosCalculated(this, new TotalsCalculatedEventArgs()
            {
                CalcResult = string.Format("{0}\n{1:0.###} x {2:0.00} = {3:0.00}", cur.ProdName, count, price, count * price * (cur.DocQuantity ?? 1))
            });
        }

        /// <summary>
        /// Requests and sales: the sum of price x count x pack quantity less the discount, as the
        /// document list computes it; it is kept in DocHeader.Total, which the list shows. Store
        /// checks and goods back: the number of positions.
        /// </summary>
        public void CalcTotals()
        {
            if (DocHeader == null)
                return;

            var lines = _allProducts.Where(i => i.DocDetailId.HasValue && (i.DocCount ?? 0) != 0).ToList();
            string result;
            if (IsPriced)
            {
                decimal sum = lines.Sum(i => (i.DocPrice ?? 0) * (i.DocCount ?? 0) * (i.DocQuantity ?? 1));
                decimal discount = DocHeader.Discount ?? 0;
                DocHeader.Total = sum - sum * discount / 100;
                result = string.Format("Итого: {0:0.00}", DocHeader.Total);
            }
            else
            {
                result = string.Format("Позиций: {0}", lines.Count);
            }
            DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = result });
        }

        #endregion

        #region Save and cancel

        /// <summary>
        /// Shows the first failure and returns false.
        /// </summary>
        public bool ValidateData()
        {
            if (DocHeader == null)
                return false;

            string err = string.Empty;
            short discount = DocHeader.Discount ?? 0;

            if (DocHeader.CustomerId == 0)
            {
                err = "Выберите клиента.";
            }
            else if (_docType == DocType.Sale && !DocHeader.StorageId.HasValue)
            {
                err = "Выберите склад.";
            }
            else if (IsPriced && DocPriceType == PriceType.ByCategory && string.IsNullOrEmpty(DocHeader.PriceId))
            {
                err = "Выберите ценовую категорию.";
            }
            else if (discount < 0 || discount > 100)
            {
                err = "Скидка должна быть от 0 до 100.";
            }

            if (!string.IsNullOrEmpty(err))
            {
                MessageBox.Show(err, "NorviTor");
                return false;
            }
            return true;
        }

        public bool ChangesSaved()
        {
            if (DocHeader == null || !ValidateData())
                return false;

            if (!_allProducts.Any(i => i.DocDetailId.HasValue && (i.DocCount ?? 0) != 0))
            {
                MessageBox.Show("В документе нет товаров.", "NorviTor");
                return false;
            }

            CalcTotals();
            return _appSession.DbHelper.SetDoc(DocHeader);
        }

        /// <summary>
        /// Puts every header field of the edited list object back; the stored lines were never
        /// touched.
        /// </summary>
        public void CancelChanges()
        {
            if (DocHeader != null && _originalDoc != null)
            {
                foreach (var property in typeof(DocDto).GetProperties().Where(p => p.CanWrite))
                {
                    property.SetValue(DocHeader, property.GetValue(_originalDoc, null), null);
                }
            }
            _appSession.DbHelper.ClearDetails();
        }

        #endregion

        #region Customer, group, hints

        private void SetCustomer(CustomerDto customer)
        {
            if (customer == null)
                return;

            _customer = customer;
            DocHeader.CustomerId = customer.Id;
            DocHeader.CustomerName = customer.Name;
            DocHeader.CustomerAddress = customer.Address1;
            DocHeader.Discount = customer.Discount;
        }

        public void SearchCustomer_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled || DocHeader == null)
                return;

            var customer = _appSession.GlobalCommands.ShowSearchCustomer();
            if (customer != null)
            {
                SetCustomer(customer);
                // The form shows the customer and calls ReloadCustomerData back.
                OnCustomerLoaded(this, new CustomerDataEventArgs() { Customer = customer });
            }
        }

        /// <summary>
        /// The group is handed to the form first: its filter reads the group from the form.
        /// </summary>
        public void SearchProdGroup()
        {
            var group = _appSession.GlobalCommands.ShowSearchProdGroup();
            if (group != null)
            {
                OnProdGroupSelected(this, new ProdGroupDataEventArgs() { ProductGroup = group });
                Refresh();
            }
        }

        /// <summary>
        /// The hint texts of conf DOC_NOTES (forDocument) or DOC_ITEM_NOTES, one item each.
        /// </summary>
        public void FillMenuItems(Menu.MenuItemCollection items, bool forDocument)
        {
            _appSession.DbHelper.FillComments(items, forDocument);
        }

        /// <summary>
        /// The chosen hint replaces the text, and reaches the bound object even when the box never
        /// validates.
        /// </summary>
        public void FillTextBox(object sender, TextBox target)
        {
            var item = sender as MenuItem;
            if (item == null || target == null)
                return;

            target.Text = item.Text;
            var binding = target.DataBindings["Text"];
            if (binding != null)
            {
                binding.WriteValue();
            }
        }

        #endregion

        #region Commands

        public void RefreshList_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            Refresh();
        }

        public void ShowFirmaInfo_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            // Firms are customers of type Firma in the same cache.
            if (DocHeader != null && DocHeader.FirmaId.HasValue)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(DocHeader.FirmaId.Value);
            }
        }

        public void ShowCustomerInfo_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            if (DocHeader != null && DocHeader.CustomerId != 0)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(DocHeader.CustomerId);
            }
        }

        public void ShowSaleHistory_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled)
                return;

            var grid = sender as DataGrid;
            if (grid != null && !AllowDoubleClick(grid))
                return;

            var cur = ListSource.Current as ProdRestDto;
            if (cur != null && DocHeader != null)
            {
                _appSession.GlobalCommands.ShowSaleHistory(cur.ProdName, cur.ProdId, DocHeader.CustomerName, DocHeader.CustomerId);
            }
        }

        public void ShowDopInfoForm_Notes_Click(object sender, EventArgs e)
        {
            ShowDopInfoForm(false);
        }

        public void ShowDopInfoForm_For_StorCheck(object sender, EventArgs e)
        {
            ShowDopInfoForm(true);
        }

        public void ShowDopInfoForm_All_Click(object sender, EventArgs e)
        {
            ShowDopInfoForm(true);
        }

        private void ShowDopInfoForm(bool showCountAndDate)
        {
            if (!EventsEnabled || DocHeader == null || DocHeader.ReadOnly)
                return;

            var cur = ListSource.Current as ProdRestDto;
            if (cur != null)
            {
                _appSession.GlobalCommands.ShowDopInfoForm(cur, showCountAndDate, this);
                ListSource.ResetCurrentItem();
            }
        }

        #endregion
    }
}
