/*
 * Routes the program's commands (menu items, list actions, opening documents) to the forms that
 * carry them out. Most public methods follow one pattern: check a permission name with
 * AppSession.AdminHelper.CheckAccess, often also require AppSession.IsDatabaseValid, then fetch a
 * form from FormsManager, call Init(AppSession) on it, and call its action method. All list views
 * share one ListForm that is switched between windows, and requests and sales share
 * EditRequestForm. AppSession and FormsManager are assigned from outside after construction, and
 * must be set before any command that uses them runs. Constructing the handler shows the splash
 * form at once.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;
using NorviTor.Forms;

namespace NorviTor.Classes
{
    public class GlobalCommandsHandler : Common.Interfaces.IGlobalCommandsHandler
    {
        /// <summary>
        /// Created on the first ShowMainMenu call and reused after that; Init runs only at
        /// creation, so a later AppSession assignment does not reach this form.
        /// </summary>
        private MainMenuForm _mainMenuForm;
        /// <summary>
        /// Created on the first ShowContextMenu call and reused; unlike the other forms it never
        /// receives AppSession.
        /// </summary>
        private ContextMenuForm _contextMenu;

        #region Implementation of IGlobalCommandsHandler

        #region Property AppSession

        private Common.Classes.AppSession _appSession;
        public Common.Classes.AppSession AppSession
        {
            get { return _appSession; }
            set { _appSession = value; }
        }

        #endregion

        #region Property FormsManager

        private Common.Classes.FormsManager _formsManager;

        public Common.Classes.FormsManager FormsManager
        {
            get { return _formsManager; }
            set { _formsManager = value; }
        }

        #endregion

        #region Property SplashForm

        /// <summary>
        /// Assigned only in the constructor, because the property setter is private.
        /// </summary>
        private Form _splashForm;

        public Form SplashForm
        {
            get { return _splashForm; }
            private set { _splashForm = value; }
        }

        #endregion

        /// <summary>
        /// When the list form exists and has a window handle, the close is queued with BeginInvoke
        /// on that form's message loop, so it runs after the current handler returns. When
        /// TryGetForm gives no form or the handle isn't created yet, the session is closed
        /// directly.
        /// </summary>
        public void CloseApplication(object sender, EventArgs e)
        {
            // Exit is chosen in the main menu, a modal dialog. Under Mono a quit asked for inside
            // a dialog ends only the dialog's message loop, so the main window's loop closes the
            // program once the dialog is gone.
            var form = FormsManager.TryGetForm<ListForm>();
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke(new MethodInvoker(AppSession.CloseApplication));
            else
                AppSession.CloseApplication();
        }

        /// <summary>
        /// Initializes the shared list form before loading the log file into the database, then
        /// returns it. The log load runs on every call, not only the first.
        /// </summary>
        public Form GetMainForm()
        {
            BaseForm form = FormsManager.GetForm<ListForm>();
            form.Init(AppSession);
            AppSession.DbHelper.LoadLogsFromFileToDb();
            return form;
        }

        /// <summary>
        /// Показывает предыдущий список
        /// </summary>
        public void ShowPrevWindow(object sender, EventArgs e)
        {
            // Moves the shared list form back a step; no permission or database check is made
            // here.
            var form = FormsManager.GetForm<ListForm>();
            form.Init(AppSession);
            form.Back();
        }

        /// <summary>
        /// Shared by the list commands, which each check their own list permission first. Unlike
        /// the editor commands, showing a list does not require IsDatabaseValid.
        /// </summary>
        private void ShowWindow(Common.Classes.Windows window)
        {
            var form = FormsManager.GetForm<ListForm>();
            form.Init(AppSession);
            form.ShowWindow(window);
        }

        public void ShowRoute(object sender, EventArgs e)
        {
            // Each list command checks its own permission and switches the one ListForm to its
            // window; when access is refused nothing changes.
            if(AppSession.AdminHelper.CheckAccess(AdminHelper.RouteList))
            {
                ShowWindow(Common.Classes.Windows.Route);
            }
        }

        public void ShowRequest(object sender, EventArgs e)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.RequestList))
            {
                ShowWindow(Common.Classes.Windows.Request);
            }
        }

        public void ShowSale(object sender, EventArgs e)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.SaleList))
            {
                ShowWindow(Common.Classes.Windows.Sale);
            }
        }

        public void ShowPayments(object sender, EventArgs e)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.PaymentList))
            {
                ShowWindow(Common.Classes.Windows.Payment);
            }
        }

        public void ShowCoupure(object sender, EventArgs e)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.CoupureList))
            {
                ShowWindow(Common.Classes.Windows.Coupure);
            }
        }

        public void ShowRest(object sender, EventArgs e)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.RestList))
            {
                ShowWindow(Common.Classes.Windows.Rest);
            }
        }

        public void ShowDebet(object sender, EventArgs e)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.DebetList))
            {
                ShowWindow(Common.Classes.Windows.Debet);
            }
        }

        /// <summary>
        /// Sets the text filter to the customer name before switching windows, so the debt list
        /// opens already filtered by that name; the filter's second argument is passed as null.
        /// </summary>
        public void ShowDebet(string customerName)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.DebetList))
            {
                var form = FormsManager.GetForm<ListForm>();
                form.Init(AppSession);
                form.SetTextFilterValue(customerName, null);
                form.ShowWindow(Common.Classes.Windows.Debet);
            }
        }

        /// <summary>
        /// Looks only at documents already loaded in the request controller's list, then in the
        /// sale controller's list, and takes the first entry with a matching DebetId. Each list
        /// source must hold a BindingList&lt;DocDto&gt; for the search to run. If neither list has
        /// a match, a message box reports it and no form opens.
        /// </summary>
        public void ShowByDebetDoc(int debetId)
        {
            Common.Controllers.DocController controller = AppSession.ControllerManager.GetController<Common.Controllers.RequestController>();
            var list = controller.ListSource.List as System.ComponentModel.BindingList<DocDto>;
            var dto = list.FirstOrDefault(i => i.DebetId == debetId);
            if (dto == null)
            {
                controller = AppSession.ControllerManager.GetController<Common.Controllers.SaleController>();
                list = controller.ListSource.List as System.ComponentModel.BindingList<DocDto>;
                dto = list.FirstOrDefault(i => i.DebetId == debetId);    
            }
            if (dto != null)
            {
                // The edit permission comes from the found document's own type, not from the list
                // it was found in.
                var command = string.Empty;
                switch(dto.DocType)
                {
                    case Common.Classes.DocType.Request:
                        command = AdminHelper.RequestEdit;
                        break;
                    case Common.Classes.DocType.Sale:
                        command = AdminHelper.SaleEdit;
                        break;                        
                }
                // A refused permission or an invalid database ends the call silently; only the
                // "not found" branch shows a message.
                if (AppSession.AdminHelper.CheckAccess(command) && AppSession.IsDatabaseValid)
                {
                    var form = FormsManager.GetForm<EditRequestForm>();
                    form.Init(AppSession);
                    form.Edit(dto);                    
                }
            }
            else
            {
                MessageBox.Show("Накладная не найдена", "NorviTor");
            }
        }

        /// <summary>
        /// Создание новой заявки
        /// </summary>
        public void CreateNewRequest(object sender, EventArgs e)
        {
            CreateNewRequest();
        }

        /// <summary>
        /// Создание новой заявки
        /// </summary>
        public void CreateNewRequest()
        {
            CreateNewDoc(Common.Classes.DocType.Request, null);
        }

        /// <summary>
        /// Same as the parameterless overload, except that the customer id reaches
        /// EditRequestForm.New.
        /// </summary>
        public void CreateNewRequest(int customerId)
        {
            CreateNewDoc(Common.Classes.DocType.Request, customerId);
        }

        /// <summary>
        /// Opens a new document of the same type as the given one, filled from it by OpenCopy. A
        /// null document is ignored, and the Add permission follows the document's type.
        /// </summary>
        public void CreateNewDocByCurr(DocDto doc)
        {
            if (doc == null)
                return;
            var command = string.Empty;
            switch(doc.DocType)
            {
                case Common.Classes.DocType.Request:
                    command = AdminHelper.RequestAdd;
                    break;
                case Common.Classes.DocType.Sale:
                    command = AdminHelper.SaleAdd;
                    break;                        
            }
            if (AppSession.AdminHelper.CheckAccess(command) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditRequestForm>();
                form.Init(AppSession);
                form.OpenCopy(doc.DocType, doc);                    
            }

        }

        /// <summary>
        /// Copies the given customer's most recent document of the requested type. Without a
        /// customer id it returns silently. The search covers only documents in the controller's
        /// loaded list; if none matches, the user is asked whether to start an empty document for
        /// that customer instead.
        /// </summary>
        public void CreateNewDocByLast(int? custId, Common.Classes.DocType docType)
        {
            if(!custId.HasValue)
                return;
            var command = string.Empty;
            switch(docType)
            {
                case Common.Classes.DocType.Request:
                    command = AdminHelper.RequestAdd;
                    break;
                case Common.Classes.DocType.Sale:
                    command = AdminHelper.SaleAdd;
                    break;                        
            }
            if (AppSession.AdminHelper.CheckAccess(command) && AppSession.IsDatabaseValid)
            {
                Common.Controllers.DocController controller;
                // The default branch covers any type other than Request and Sale that passed the
                // access check; no controller exists for it, so nothing opens.
                switch(docType)
                {
                    case Common.Classes.DocType.Request:
                        controller = AppSession.ControllerManager.GetController<Common.Controllers.RequestController>();
                        break;
                    case Common.Classes.DocType.Sale:
                        controller = AppSession.ControllerManager.GetController<Common.Controllers.SaleController>();
                        break;
                    default:
                        return;
                }
                var list = controller.ListSource.List as System.ComponentModel.BindingList<DocDto>;
                // Sorting by DocDate descending before FirstOrDefault makes the first match the
                // newest one. Example: with two requests for the customer, the later one by
                // DocDate is copied. Equal dates keep list order, because OrderByDescending is a
                // stable sort.
                var dto = list.OrderByDescending(i=>i.DocDate).FirstOrDefault(i => i.CustomerId == custId.Value && i.DocType == docType);                    
                if (dto != null)
                {
                    var form = FormsManager.GetForm<EditRequestForm>();
                    form.Init(AppSession);
                    form.OpenCopy(dto.DocType, dto);                    
                }
                else
                {
                    if(DialogResult.Yes == MessageBox.Show("За последнее время по данному клиенту не было созданно документов, желаете создать новый?", "NorviTor", MessageBoxButtons.YesNo))
                    {
                        // CreateNewDoc repeats the permission and database checks before opening
                        // the editor.
                        CreateNewDoc(docType, custId);
                    }
                }
            }
        }

        /// <summary>
        /// Создание новой продажи
        /// </summary>
        public void CreateNewSale(object sender, EventArgs e)
        {
            CreateNewSale();
        }

        /// <summary>
        /// Создание новой продажи
        /// </summary>
        public void CreateNewSale()
        {
            CreateNewDoc(Common.Classes.DocType.Sale, null);
        }

        public void CreateNewSale(int customerId)
        {
            CreateNewDoc(Common.Classes.DocType.Sale, customerId);
        }

        /// <summary>
        /// Always opens the copy as a Sale and checks SaleAdd, whatever the given document's own
        /// type is.
        /// </summary>
        public void CreateNewSale(DocDto doc)
        {
            if (doc == null)
                return;
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.SaleAdd) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditRequestForm>();
                form.Init(AppSession);
                form.OpenCopy(Common.Classes.DocType.Sale, doc);
            }
        }

        /// <summary>
        /// Открытие заявки для редактирования
        /// </summary>
        public void ShowEditRequestForm(DocDto doc)
        {
            // The request and sale edit commands both go through EditDoc, which picks the
            // permission from doc.DocType rather than from which command was called.
            EditDoc(doc);
        }

        /// <summary>
        /// Открытие продажи для редактирования
        /// </summary>
        public void ShowEditSaleForm(DocDto doc)
        {
            EditDoc(doc);
        }

        /// <summary>
        /// Shared by the create commands for requests and sales; a null customerId passes no
        /// customer to EditRequestForm.New.
        /// </summary>
        private void CreateNewDoc(Common.Classes.DocType docType, int? customerId)
        {
            var command = string.Empty;
            switch(docType)
            {
                case Common.Classes.DocType.Request:
                    command = AdminHelper.RequestAdd;
                    break;
                case Common.Classes.DocType.Sale:
                    command = AdminHelper.SaleAdd;
                    break;                        
            }
            if (AppSession.AdminHelper.CheckAccess(command) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditRequestForm>();
                form.Init(AppSession);
                form.New(docType, customerId);
            }

        }

        /// <summary>
        /// A null document is ignored without a message.
        /// </summary>
        private void EditDoc(DocDto doc)
        {
            if (doc != null)
            {
                var command = string.Empty;
                switch(doc.DocType)
                {
                    case Common.Classes.DocType.Request:
                        command = AdminHelper.RequestEdit;
                        break;
                    case Common.Classes.DocType.Sale:
                        command = AdminHelper.SaleEdit;
                        break;                        
                }
                if (AppSession.AdminHelper.CheckAccess(command) && AppSession.IsDatabaseValid)
                {
                    var form = FormsManager.GetForm<EditRequestForm>();
                    form.Init(AppSession);
                    form.Edit(doc);
                }
            }
        }

        /// <summary>
        /// Создание нового платежа
        /// </summary>
        public void CreateNewPayment(object sender, EventArgs e)
        {
            CreateNewPayment();
        }

        /// <summary>
        /// Opens an empty payment, unlike the overloads below, which open one based on a debt or a
        /// document.
        /// </summary>
        public void CreateNewPayment()
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.PaymentAdd) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditPaymentForm>();
                form.Init(AppSession);
                form.New();
            }
        }

        /// <summary>
        /// OpenByBase receives the debt record as the payment's basis; a null record is ignored.
        /// </summary>
        public void CreateNewPayment(DebetDto dto)
        {
            if (dto == null)
                return;
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.PaymentAdd) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditPaymentForm>();
                form.Init(AppSession);
                form.OpenByBase(dto);
            }
        }

        /// <summary>
        /// Same as the debt overload, but the basis is a request or sale document.
        /// </summary>
        public void CreateNewPayment(DocDto dto)
        {
            if (dto == null)
                return;
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.PaymentAdd) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditPaymentForm>();
                form.Init(AppSession);
                form.OpenByBase(dto);
            }
        }

        /// <summary>
        /// The permission and database checks run before the null check, so a null payment does
        /// nothing even after access is granted.
        /// </summary>
        public void ShowEditPaymentForm(PaymentDto dto)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.PaymentEdit) && AppSession.IsDatabaseValid)
            {
                if (dto != null)
                {
                    var form = FormsManager.GetForm<EditPaymentForm>();
                    form.Init(AppSession);
                    form.Edit(dto);
                }
            }
        }

        public void CreateNewCoupure(object sender, EventArgs e)
        {
            CreateNewCoupure();
        }

        public void CreateNewCoupure()
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.CoupureAdd) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditCoupureForm>();
                form.Init(AppSession);
                form.New();
            }
        }

        /// <summary>
        /// Like the payment editor, the permission is checked before the null check on the coupure
        /// record.
        /// </summary>
        public void ShowEditCoupureForm(CoupureDto dto)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.CoupureEdit) && AppSession.IsDatabaseValid)
            {
                if (dto != null)
                {
                    var form = FormsManager.GetForm<EditCoupureForm>();
                    form.Init(AppSession);
                    form.Edit(dto);
                }
            }
        }

        /// <summary>
        /// Returns null when access is refused or the database is invalid; otherwise returns
        /// whatever the search form's Search gives.
        /// </summary>
        public ProductGroupDto ShowSearchProdGroup()
        {
            ProductGroupDto dtoRes = null;
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.SearchProdGroup) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<SearchProdGroupForm>();
                form.Init(AppSession);
                dtoRes = form.Search();
            }
            return dtoRes;
        }


        /// <summary>
        /// Loads the customer through DbHelper first; if no record comes back, nothing is shown.
        /// </summary>
        public void ShowCustomerInfo(int customerId)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.CustomerInfo) && AppSession.IsDatabaseValid)
            {
                var dto = AppSession.DbHelper.GetCustomer(customerId);
                if (dto != null)
                {
                    var form = FormsManager.GetForm<CustomerInfoForm>();
                    form.Init(AppSession);
                    form.Open(dto);
                }
            }
        }

        /// <summary>
        /// Same as the id overload, but uses the given record as is without reloading it from the
        /// database.
        /// </summary>
        public void ShowCustomerInfo(CustomerDto customer)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.CustomerInfo) && AppSession.IsDatabaseValid)
            {
                if (customer != null)
                {
                    var form = FormsManager.GetForm<CustomerInfoForm>();
                    form.Init(AppSession);
                    form.Open(customer);
                }
            }
        }

        /// <summary>
        /// Opens history for one product and customer pair; the customer-only variant below uses a
        /// different form.
        /// </summary>
        public void ShowSaleHistory(string prodName, int prodId, string custName, int custId)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.SaleHistory) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<SaleHistoryForm>();
                form.Init(AppSession);
                form.ShowHistory(prodName, prodId, custName, custId);
            }
        }

        public void ShowSaleHistoryByCustomer(string custName, int custId)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.SaleHistory) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<HistoryByClientForm>();
                form.Init(AppSession);
                form.ShowHistory(custName, custId);
            }
        }

        /// <summary>
        /// Returns null when access is refused or the database is invalid, otherwise the result of
        /// the search form's Open.
        /// </summary>
        public CustomerDto ShowSearchCustomer()
        {
            CustomerDto dtoRes = null;
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.SearchCustomer) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<SearchCustomerForm>();
                form.Init(AppSession);
                dtoRes = form.Open();
            }
            return dtoRes;
        }


        /// <summary>
        /// Needs no permission or database check; a null grid is ignored.
        /// </summary>
        public void ShowGridProps(DataGrid grid)
        {
            if (grid != null)
            {
                AppSession.DataGridHelper.OpenGridProperties(grid);
            }
        }

        /// <summary>
        /// Opens the column setup form with no permission check and returns the list that its Open
        /// produces.
        /// </summary>
        public System.Collections.Generic.List<Common.Classes.GridColumnData> ShowGridSettings(System.Windows.Forms.DataGrid grid, Common.Classes.GridColumnData[] columns)
        {
            var form = FormsManager.GetForm<SetupGridForm>();
            form.Init(AppSession);
            return form.Open(grid, columns);
        }


        /// <summary>
        /// Stops when connection settings are missing and the user doesn't supply them. The query
        /// form is created anew on each call and disposed once Open returns.
        /// </summary>
        public void ShowSyncProgress(object sender, EventArgs e)
        {
            if(!ConnectionPropertiesExist())
                return;
            using (SyncQueryForm frm = new SyncQueryForm())
            {
                frm.Open(AppSession);
            }
        }

        /// <summary>
        /// Both UserName and DefaultServerHost must be non-empty. If either is empty, the user is
        /// offered the settings form, and the values are read again afterwards. The result stays
        /// false if the user answers No, if the settings permission is refused, or if a field is
        /// still empty.
        /// </summary>
        private bool ConnectionPropertiesExist()
        {
            var res = !string.IsNullOrEmpty(AppSession.AppSettings.UserName) && !string.IsNullOrEmpty(AppSession.AppSettings.DefaultServerHost);
            if (!res)
            {
                if(MessageBox.Show("Синхронизация невозможна так как Вы не настроили параметры для соединения с сервером. Настроить сейчас?","NorviTor", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    ShowSettings();
                    res = !string.IsNullOrEmpty(AppSession.AppSettings.UserName) && !string.IsNullOrEmpty(AppSession.AppSettings.DefaultServerHost);
                }
            }
            return res;            
        }

        public void ShowSettings(object sender, EventArgs e)
        {
            ShowSettings();
        }

        /// <summary>
        /// Checks only the settings permission, not IsDatabaseValid, so settings can be opened
        /// while the database is invalid.
        /// </summary>
        public void ShowSettings()
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.Settings))
            {
                var form = FormsManager.GetForm<SettingsForm>();
                form.Init(AppSession);
                form.Open();
            }
        }

        /// <summary>
        /// Shown modally, so the call blocks until the menu closes; the form is kept for reuse
        /// rather than disposed.
        /// </summary>
        public void ShowMainMenu()
        {
            if (_mainMenuForm == null)
            {
                _mainMenuForm = new MainMenuForm();
                _mainMenuForm.Init(AppSession);
            }
            _mainMenuForm.ShowDialog();
        }

        /// <summary>
        /// The same form receives a new command dictionary on each call.
        /// </summary>
        public void ShowContextMenu(System.Collections.Generic.Dictionary<string, EventHandler> commands)
        {
            if (_contextMenu == null)
            {
                _contextMenu = new ContextMenuForm();                
            }
            _contextMenu.Open(commands);
        }

        /// <summary>
        /// No permission is checked; when the database is invalid, null is returned and no filter
        /// form opens.
        /// </summary>
        public Common.Classes.ViewFilterInfo ShowFilter(BindingSource dates, string prevCustomer, Common.Classes.FilterCriteria filterCriteria)
        {
            if (AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<FilterForm>();
                form.Init(AppSession);
                return form.Open(dates, prevCustomer, filterCriteria);
            }
            return null;
        }

        /// <summary>
        /// Checks only the GPS permission; the customer is passed on without a null check.
        /// </summary>
        public void ShowGpsForm(CustomerDto customer)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.GpsCustPoint))
            {
                var form = FormsManager.GetForm<GpsForm>();
                form.Init(AppSession);
                form.Open(customer);
            }
        }        

        /// <summary>
        /// Runs an automatic remote sync in a new progress form with the abort button disabled.
        /// When Open returns true, the form is closed and a sound from the Sounds folder under
        /// AppPath is played with argument 3. The using block disposes the form on either outcome.
        /// </summary>
        public void StartSynchronization()
        {
            using (var frm = new SyncProgressForm())
            {
                frm.BtnAbortSync.Enabled = false;
                if (frm.Open(AppSession, Common.Classes.SyncConnType.RemoteAuto))
                {
                    frm.Close();
                    var path = System.IO.Path.Combine(AppSession.AppPath, "Sounds", "CNAB4SE.WAV");
                    var snd = new Common.Classes.Sound(path);
                    snd.Play(3);                    
                }
            }
        }

        /// <summary>
        /// Shows the splash form and pumps pending messages with DoEvents so it paints before
        /// startup continues; AppSession and FormsManager are not yet set at this point.
        /// </summary>
        public GlobalCommandsHandler()
        {
            SplashForm = new SplashForm();
            SplashForm.Show();
            Application.DoEvents();
        }
        #endregion


        /// <summary>
        /// Same pattern as the other list commands, for the StorCheck window.
        /// </summary>
        public void ShowStorCheck(object sender, EventArgs e)
        {
            if(AppSession.AdminHelper.CheckAccess(AdminHelper.StorCheckList))
            {
                ShowWindow(Common.Classes.Windows.StorCheck);
            }
        }

        public void CreateNewStorCheck(object sender, EventArgs e)
        {
            // A null argument can't convert to int, so this call binds to the private int?
            // overload, not the public int one.
            CreateNewStorCheck(null);
        }
        public void CreateNewStorCheck(int customerId)
        {
        }


        public void CreateNewStorCheck()
        {
            CreateNewStorCheck(null);
        }

        /// <summary>
        /// Shared by the public create commands; a null customerId passes no customer to
        /// EditStorCheckForm.New.
        /// </summary>
        private void CreateNewStorCheck(int? customerId)
        {
            if(AppSession.AdminHelper.CheckAccess(AdminHelper.StorCheckAdd) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditStorCheckForm>();
                form.Init(AppSession);
                form.New(customerId);
            }
        }

        /// <summary>
        /// Unlike the payment and coupure editors, the null check comes before the permission check
        /// here.
        /// </summary>
        public void ShowEditStorCheckForm(DocDto dto)
        {
            if(dto != null)
            {
                if(AppSession.AdminHelper.CheckAccess(AdminHelper.StorCheckEdit) && AppSession.IsDatabaseValid)
                {
                    var form = FormsManager.GetForm<EditStorCheckForm>();
                    form.Init(AppSession);
                    form.Edit(dto);
                }
            }
        }

        public void ShowGoodsBack(object sender, EventArgs e)
        {
            if(AppSession.AdminHelper.CheckAccess(AdminHelper.GoodsBackList))
            {
                ShowWindow(Common.Classes.Windows.GoodsBack);
            }
        }
        /// <summary>
        /// The null argument binds to the private int? overload, as in the StorCheck commands.
        /// </summary>
        public void CreateNewGoodsBack(object sender, EventArgs e)
        {
            CreateNewGoodsBack(null);
        }
        public void CreateNewGoodsBack(int customerId)
        {
        }
        public void CreateNewGoodsBack()
        {
            CreateNewGoodsBack(null);
        }
        /// <summary>
        /// Shared by the public create commands for goods returns; requires GoodsBackAdd and a
        /// valid database.
        /// </summary>
        private void CreateNewGoodsBack(int? customerId)
        {
            if(AppSession.AdminHelper.CheckAccess(AdminHelper.GoodsBackAdd) && AppSession.IsDatabaseValid)
            {
                var form = FormsManager.GetForm<EditGoodsBackForm>();
                form.Init(AppSession);
                form.New(customerId);
            }
        }

        /// <summary>
        /// Null-checks first, then requires GoodsBackEdit and a valid database before opening the
        /// editor.
        /// </summary>
        public void ShowEditGoodsBackForm(DocDto dto)
        {
            if(dto != null)
            {
                if(AppSession.AdminHelper.CheckAccess(AdminHelper.GoodsBackEdit) && AppSession.IsDatabaseValid)
                {
                    var form = FormsManager.GetForm<EditGoodsBackForm>();
                    form.Init(AppSession);
                    form.Edit(dto);
                }
            }
        }

        /// <summary>
        /// Passes the selection controller through to the form unchanged; a null product record is
        /// ignored.
        /// </summary>
        public void ShowDopInfoForm(ProdRestDto dto, bool showCountAndDate, Common.Controllers.PodborController podborController)
        {
            if (dto != null)
            {
                if (AppSession.AdminHelper.CheckAccess(AdminHelper.DopInfoForm) && AppSession.IsDatabaseValid)
                {
                    var form = FormsManager.GetForm<DopInfoForm>();
                    form.Init(AppSession);
                    form.Open(dto, showCountAndDate, podborController);
                }
            }
        }

        /// <summary>
        /// Finds the newest request of the stock check's customer in the loaded request list, as
        /// CreateNewDocByLast does. Unlike that method, the form opens even when no request
        /// matches, receiving null as the previous request. storCheckDto is read inside the lambda
        /// for each list item.
        /// </summary>
        public void CreateNewRequestByStorCheckAndLastRequest(DocDto storCheckDto)
        {
            if (AppSession.AdminHelper.CheckAccess(AdminHelper.RequestAdd) && AppSession.IsDatabaseValid)
            {
                var controller = AppSession.ControllerManager.GetController<Common.Controllers.RequestController>();
                var list = controller.ListSource.List as System.ComponentModel.BindingList<DocDto>;
                var dto = list.OrderByDescending(i=>i.DocDate).FirstOrDefault(i => i.CustomerId == storCheckDto.CustomerId && i.DocType == Common.Classes.DocType.Request);
                var form = FormsManager.GetForm<EditRequestForm>();
                form.Init(AppSession);
                form.NewRequestByStorCheck(storCheckDto, dto);                    
                
            }
        }
    }
}
