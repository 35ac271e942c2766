/*
 * Decides whether the current user may perform an operation by looking the operation's upper-cased
 * name up in a deny dictionary that the database helper fills. The dictionary is filled lazily on
 * the first access check. It is refilled whenever the session's event aggregator raises its
 * data-model reload event, so later checks see the new rules without a restart. A name present as
 * a key means denied and an absent name means allowed, while the same dictionary's integer values
 * also drive the price-editing flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Common.Classes
{
    public class AdminHelper
    {
        // доступ закрыт
        public const string AccessDenied = "Выполнение этой операции запрещено.";

        // константы
        public const string CoupureList = "COUPURELIST";
        public const string CoupureEdit = "COUPUREEDIT";
        public const string CoupureAdd = "COUPUREADD";
        public const string CoupureDelete = "COUPUREDELETE";

        public const string PaymentList = "PAYMENTLIST";
        public const string PaymentEdit = "PAYMENTEDIT";
        public const string PaymentAdd = "PAYMENTADD";
        public const string PaymentDelete = "PAYMENTDELETE";

        public const string RouteList = "ROUTELIST";

        public const string RequestList = "REQUESTLIST";
        public const string RequestEdit = "REQUESTEDIT";
        public const string RequestAdd = "REQUESTADD";
        public const string RequestDelete = "REQUESTDELETE";

        public const string SaleList = "SALELIST";
        public const string SaleEdit = "SALEEDIT";
        public const string SaleAdd = "SALEADD";
        public const string SaleDelete = "SALEDELETE";
        public const string SaleHistory = "SALEHISTORY";

        public const string CustomerInfo = "CUSTOMERINFO";
        public const string DebetList = "DEBETLIST";
        public const string FirmsList = "FIRMSLIST";
        public const string Podbor = "PODBOR";
        public const string SearchCustomer = "SEARCHCUSTOMER";
        public const string SearchProdGroup = "SEARCHPRODGROUP";
        public const string Settings = "SETTINGS";

        public const string RestList = "RESTLIST";

        public const string GpsCustPoint = "GPSCUSTPOINT";

        public const string StorCheckList = "STORCHECKLIST";
        public const string StorCheckEdit = "STORCHECKEDIT";
        public const string StorCheckAdd = "STORCHECKADD";
        public const string StorCheckDelete = "STORCHECKDELETE";

        public const string GoodsBackList = "GOODSBACKLIST";
        public const string GoodsBackEdit = "GOODSBACKEDIT";
        public const string GoodsBackAdd = "GOODSBACKADD";
        public const string GoodsBackDelete = "GOODSBACKDELETE";

        public const string DopInfoForm = "DOPINFOFORM";
        public const string PriceEditing = "PRICE_EDIT";
        public const string CanSaleNotSpec = "ALLOW_SALE_NOTSPEC";

        /// <summary>
        /// Keys are the names of denied operations; this one instance lives as long as the object
        /// and is filled in place by the database helper.
        /// </summary>
        private readonly Dictionary<string, int> _denyList;
        private readonly AppSession _appSession;
        /// <summary>
        /// Set once the first check has loaded the list; the reload event refreshes the list
        /// regardless of this flag.
        /// </summary>
        private bool _alreadyLoaded = false;

        public AdminHelper(AppSession appSession)
        {
            _denyList = new Dictionary<string, int>();
            _appSession = appSession;
            _appSession.EventAggregator.OnDataModelReloadData += OnDataModelReloadData;
        }

        /// <summary>
        /// Проверяет доступ
        /// </summary>
        /// <param name="entityName">Имя константы</param>
        /// <returns>Доступ есть или нет</returns>
        public bool CheckAccess(string entityName)
        {
            // This overload always shows the access-denied message box when the answer is no.
            return CheckAccess(entityName, true);
        }

        /// <summary>
        /// Проверяет доступ
        /// </summary>
        /// <param name="entityName">Имя константы</param>
        /// <param name="showMessage">Проверяет, нужно ли отображать сообщение об отсутствии разрешения</param>
        /// <returns>Доступ есть или нет</returns>
        public bool CheckAccess(string entityName, bool showMessage)
        {
            // первый раз загружаем список
            if (!_alreadyLoaded)
            {
                RefreshDenyList();
                _alreadyLoaded = true;
            }

            // проверяем его
            if (_denyList.Keys.Contains(entityName.ToUpper()))
            {
                // With showMessage false the caller only gets the result and must tell the user
                // itself.
                if (showMessage)
                {
                    MessageBox.Show(AccessDenied, "NorviTor");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the value stored under PRICE_EDIT and is true only when it is exactly 1; a missing
        /// key leaves allowed at 0 and gives false. It does not load the list itself, so before the
        /// first CheckAccess or reload event it reads an empty dictionary and returns false.
        /// </summary>
        public bool IsPriceEditingAllowed
        {
            get
            {
                int allowed = 0;
                _denyList.TryGetValue(AdminHelper.PriceEditing, out allowed);
                return allowed == 1;
            }
        }

        private void OnDataModelReloadData(object sender, EventArgs e)
        {
            RefreshDenyList();
        }

        private void RefreshDenyList()
        {
            _appSession.DbHelper.FillDenyList(_denyList);
        }
    }
}
