/*
 * Central application session: Init builds the shared services, wires their events, opens the
 * database and registers the controllers, and CloseApplication later shuts GPS and SMS handling
 * down and exits. Per-user configuration values are read from DbHelper on first access and cached
 * until a data reload or reset event clears them. The on-screen input panel is raised and lowered
 * as registered controls gain and lose focus. The constructors only store the two injected
 * helpers, so every other service stays null until Init has run.
 */
using System.Reflection;
using Microsoft.WindowsCE.Forms;
using Common.Controllers;
using Common.DB;
using Common.Print;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using System.IO;
using Common.Interfaces;
using Common.GPS;

namespace Common.Classes 
{
    public class AppSession
    {
        #region Private Properties
        InputPanel _inputPanel;
        /// <summary>
        /// Controls registered for automatic input-panel handling. The list is created in Init, so
        /// the subscribe, unsubscribe and focus methods depend on Init having run.
        /// </summary>
        List<object> _inputPanelRequire;
        /// <summary>
        /// Set by CloseApplication. Once it is true, the input-panel handlers and public
        /// input-panel methods return without touching the panel.
        /// </summary>
        bool _disposed;

        /// <summary>
        /// Cache fields for the user settings below. null, PriceType.Unknown and 0 mean "not loaded
        /// yet", so a stored value equal to its sentinel is read again from the database on every
        /// access.
        /// </summary>
        string _userName = null;
        int? _defaultFirmId = null;
        int? _maxDocPos = null;
        int? _restStorageId = null;
        PriceType _defaultPriceType = PriceType.Unknown;
        int _defaultStorageId = 0;

        #endregion
        #region Public Properties

        public string AppPath 
        {	
            get 
            { 
                // Directory of the running assembly. The database and report paths below are built
                // under it.
                return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
        public string DatabaseFilePath
        {
            get
            {
                // Reading this property has a side effect: the "db" folder is created if it does
                // not exist.
                string dbfsDir = System.IO.Path.Combine(AppPath, "db");
                if (!System.IO.Directory.Exists(dbfsDir))
                        System.IO.Directory.CreateDirectory(dbfsDir);
                // One database file per user. For user name X the result is
                // <AppPath>\db\X_ppctrade.sdf. AppSettings is created in Init, so this property
                // needs Init first.
                return Path.Combine(dbfsDir, string.Format("{0}_ppctrade.sdf", AppSettings.UserName));
            }
        }
        public string ReportPath
        {
            get
            {
                return Path.Combine(this.AppPath, "Reports", "Base");
            }
        }

        public string ConnectionString 
        {
            get { return string.Format("Data Source={0}", this.DatabaseFilePath); }
        }
        
        #endregion

        public AppSession(IGlobalCommandsHandler globalCommands, IDataGridHelper dataGridHelper)
        {
            this.GlobalCommands = globalCommands;
            this.DataGridHelper = dataGridHelper;
        }

        /// <summary>
        /// DataGridHelper stays null for sessions built through this overload.
        /// </summary>
        public AppSession(IGlobalCommandsHandler globalCommands):this(globalCommands, null)
        {

        }

        /// <summary>
        /// Called only from CloseApplication. GpsManager is null-checked because Init may not have
        /// reached its creation. SmsCmdController is disposed without a check.
        /// </summary>
        private void DeInit()
        {
            if (GpsManager != null)
            {
                GpsManager.Close();
            }
            
            SmsCmdController.Dispose();
        }

        public bool IsDatabaseValid
        {
            get
            {
                return this.DbHelper.IsDatabaseValid;
            }
        }

        public bool IsDatabaseReady
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Shows a wait cursor for the whole report run. The Printer receives the session, report
        /// file and parameters. Only the Browser and Printer destinations do anything; any other
        /// value builds the Printer and returns.
        /// </summary>
        public void Print(string reportFileName, Dictionary<string, object> prms, ReportDestination destination)
        {
            using (WaitCursor wait = new WaitCursor())
            {
                Printer pr = new Printer(this, reportFileName, prms);
                switch (destination)
                {
                    case ReportDestination.Browser:
                        pr.Preview();
                        break;
                    case ReportDestination.Printer:
                        pr.Print();
                        break;
                }
            }
        }

        public void Init()
        {
            // The focus list and input panel are set up before any service exists.
            _inputPanelRequire = new List<object>();

            _inputPanel = new InputPanel();
            _inputPanel.EnabledChanged += new EventHandler(_inputPanel_EnabledChanged);

            this.FormsManager = new FormsManager(this);
            this.AppSettings = new AppSettings();
            this.EventAggregator = new EventAggregator();
            this.ControllerManager = new ControllerManager();
            this.DbHelper = new DbHelper(this);
            this.SyncManager = new SyncManager(this);
            this.AdminHelper = new AdminHelper(this);
            // The logger is created before the unhandled-exception hook is attached, so the
            // handler always has a logger to call.
            this.ExceptionLogger = new ExceptionLogger(this);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            this.GpsManager = new GpsManager(this);
            // GPS is opened immediately rather than on first use.
            this.GpsManager.Open();

            this.ConfigManager = new ConfigManager(this);

            // Handlers on a multicast event run in the order they were added. DbHelper's sync
            // handler therefore runs before the session's own DataSyncComplete.
            this.EventAggregator.OnSyncComplete += new EventHandler(DbHelper.DataSyncComplete); // must be the first one
            this.EventAggregator.OnSyncComplete += new EventHandler(DataSyncComplete);
            this.EventAggregator.OnDataModelReloadData += new EventHandler(DataModelReloadData);
            // Reload and reset both go to the same handler, which only clears the cached user
            // settings.
            this.EventAggregator.OnDataModelResetData += new EventHandler(DataModelReloadData);
            this.EventAggregator.Listen(this.DbHelper);
            this.EventAggregator.Listen(this.SyncManager);
            this.EventAggregator.Listen(this);

            // This runs synchronously, so the controllers are created after DbHelper.Init returns.
            InitDb();

            this.InitControllers();
        }

        /// <summary>
        /// After a sync, and after DbHelper has handled it, the GPS ephemeris and configurations
        /// are checked.
        /// </summary>
        private void DataSyncComplete(object sender, EventArgs e)
        {
            this.GpsManager.CheckTheEphemeris();
            this.ConfigManager.CheckConfigurations();
        }

        /// <summary>
        /// Each controller receives this session. SmsCmdController is kept in its own property
        /// instead of ControllerManager, which is how DeInit can dispose it.
        /// </summary>
        private void InitControllers()
        {
            this.ControllerManager.Add(new RouteController(this));
            this.ControllerManager.Add(new CoupureController(this));
            this.ControllerManager.Add(new CoupureEditController(this));
            this.ControllerManager.Add(new DebetController(this));
            this.ControllerManager.Add(new RequestController(this));
            this.ControllerManager.Add(new SaleController(this));
            this.ControllerManager.Add(new StorCheckController(this));
            this.ControllerManager.Add(new GoodsBackController(this));
            this.ControllerManager.Add(new PodborController(this));
            this.ControllerManager.Add(new PaymentController(this));
            this.ControllerManager.Add(new PaymentEditController(this));
            this.ControllerManager.Add(new RestController(this));
            this.ControllerManager.Add(new SaleHistoryController(this));
            this.ControllerManager.Add(new HistoryByCustomerController(this));
            this.ControllerManager.Add(new HistoryByCustomerGroupedController(this));
            this.SmsCmdController = new SmsCmdController(this);
            
            this.ControllerManager.Add(new SearchCustomerController(this));
        }

        private void InitDb()
        {
            DbHelper.Init();
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The as cast yields null when the thrown object is not an Exception, and the logger
            // is then passed null.
            this.ExceptionLogger.LogException(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Resets every cache field to its sentinel, so the next property read fetches fresh values
        /// through DbHelper.
        /// </summary>
        private void DataModelReloadData(object sender, EventArgs e)
        {
            this._userName = null;
            this._defaultFirmId = null;
            this._defaultStorageId = 0;
            this._defaultPriceType = PriceType.Unknown;
            this._restStorageId = null;
            this._maxDocPos = null;
        }

        #region Cached USER settings

        public string FullUserName
        {
            get
            {
                // The cache counts as empty for both null and "". A user whose stored name is
                // empty is therefore queried on every access.
                if ((this.DbHelper != null) && (String.IsNullOrEmpty(this._userName)))
                {
                    this._userName = this.DbHelper.GetConfValue("USER", "NAME");
                }
                return this._userName;
            }
        }

        public PriceType DefaultPriceType
        {
            get
            {
                // PriceType.Unknown is the sentinel. If the stored text parses to Unknown, the
                // lookup repeats on every access.
                if ((this.DbHelper != null) && (this._defaultPriceType == PriceType.Unknown))
                {
                    string priceType = this.DbHelper.GetConfValue("USER", "PRICE_DEF");

                    try
                    {
                        // Parsing ignores case. A null or unrecognised value throws, and the catch
                        // below turns it into ByCustomer, which then stays cached until a reload.
                        this._defaultPriceType = (PriceType)Enum.Parse(typeof(PriceType), priceType, true);
                    }
                    catch
                    {
                        this._defaultPriceType = PriceType.ByCustomer;
                    }
                }
                return this._defaultPriceType;
            }
        }

        public int DefaultStorageId
        {
            get
            {
                if ((this.DbHelper != null) && (this._defaultStorageId == 0))
                {
                    string storageId = this.DbHelper.GetConfValue("USER", "DEP");
                    try
                    {
                        // Convert.ToInt32 returns 0 for a null string and throws on non-numeric
                        // text. Both cases leave 0, the "not loaded" sentinel, so the query runs
                        // again on the next read.
                        this._defaultStorageId = Convert.ToInt32(storageId);
                    }
                    catch
                    {
                        this._defaultStorageId = 0;
                    }
                }
                return this._defaultStorageId;
            }
        }

        public int? RestStorageId
        {
            get
            {
                if ((this.DbHelper != null) && (!this._restStorageId.HasValue))
                {
                    string restStorage = this.DbHelper.GetConfValue("USER", "REST_DEP_ID");
                    try
                    {
                        // A missing (null) config value converts to 0, not null, and is cached as
                        // 0. Only non-numeric or out-of-range text leaves null, which is
                        // re-queried on every access.
                        this._restStorageId = Convert.ToInt32(restStorage);
                    }
                    catch
                    {
                        this._restStorageId = null;
                    }
                }
                return this._restStorageId;
            }
        }

        public int? DefaultFirmId
        {
            get
            {
                if ((this.DbHelper != null) && (!this._defaultFirmId.HasValue))
                {
                    string firmId = this.DbHelper.GetConfValue("USER", "FIRM");
                    try
                    {
                        // Same conversion rules as RestStorageId: a null value caches 0, and text
                        // that fails to convert leaves null.
                        this._defaultFirmId = Convert.ToInt32(firmId);
                    }
                    catch
                    {
                        this._defaultFirmId = null;
                    }
                }
                return this._defaultFirmId;
            }
        }

        public int? MaxDocPos
        {
            get
            {
                if ((this.DbHelper != null) && (!this._maxDocPos.HasValue))
                {
                    string maxDocItems = this.DbHelper.GetConfValue("USER", "MAX_DOC_ITEMS_COUNT");
                    try
                    {
                        // Same conversion rules: a null value caches 0, and a failed conversion
                        // leaves null to be read again.
                        this._maxDocPos = Convert.ToInt32(maxDocItems);
                    }
                    catch
                    {
                        this._maxDocPos = null;
                    }
                }
                return this._maxDocPos;
            }
        }

        #endregion
        #region Services

        public Common.Interfaces.IGlobalCommandsHandler GlobalCommands { get; private set; }

        public ControllerManager ControllerManager { get; private set; }

        public EventAggregator EventAggregator { get; private set; }

        public DbHelper DbHelper { get; private set; }

        public Common.Interfaces.IDataGridHelper DataGridHelper { get; private set; }

        public SyncManager SyncManager { get; private set; }

        public AdminHelper AdminHelper { get; private set; }

        public AppSettings AppSettings { get; private set; }

        public FormsManager FormsManager { get; private set; }

        public ConfigManager ConfigManager { get; private set; }

        public GpsManager GpsManager { get; private set; }

        public SmsCmdController SmsCmdController { get; private set; }

        public ExceptionLogger ExceptionLogger { get; private set; }

        #region Public Members

        /// <summary>
        /// Services are shut down before _disposed is set. Application.Exit comes last, so focus
        /// events raised while forms close are ignored.
        /// </summary>
        public void CloseApplication()
        {
            DeInit();
            this._disposed = true;
            Application.Exit();
        }


        public event EventHandler<InputPanelEventArgs> OnInputPanelStateChanged;
        /// <summary>
        /// Passes the panel's new Enabled state and its current height to subscribers, for example
        /// so a form can resize around the keyboard.
        /// </summary>
        void _inputPanel_EnabledChanged(object sender, EventArgs e)
        {
            if (this._disposed)
                return;
            if (this.OnInputPanelStateChanged != null)
            {
                this.OnInputPanelStateChanged.Invoke(this, new InputPanelEventArgs() { Visible = _inputPanel.Enabled, Height = _inputPanel.Bounds.Height });
            }
        }


        /// <summary>
        /// Only controls added through SubscribeToInputPanel raise the panel. Focus on any other
        /// control leaves the panel as it is.
        /// </summary>
        void Control_GotFocus(object sender, EventArgs e)
        {
            if (this._disposed)
                return;
            if (_inputPanelRequire.Contains(sender))
            {
                _inputPanel.Enabled = true;
            }
        }

        /// <summary>
        /// Losing focus hides the panel, even when focus moves to another registered control; that
        /// control's GotFocus then shows it again.
        /// </summary>
        void Control_LostFocus(object sender, EventArgs e)
        {
            if (this._disposed)
                return;
            if (_inputPanelRequire.Contains(sender))
            {
                _inputPanel.Enabled = false;
            }
        }


        /// <summary>
        /// Subscribes to InputPanel events for the specified control
        /// </summary>
        /// <param name="control"></param>
        public void SubscribeToInputPanel(Control control)
        {
            if (this._disposed)
                return;
            // The Contains check keeps a control from being added twice, so its focus handlers are
            // attached only once.
            if (_inputPanelRequire.Contains(control) == false)
            {
                _inputPanelRequire.Add(control);

                control.GotFocus += new EventHandler(Control_GotFocus);
                control.LostFocus += new EventHandler(Control_LostFocus);
            }
        }

        /// <summary>
        /// Unsubscribes from InputPanel events for the specified control
        /// </summary>
        /// <param name="control"></param>
        public void UnsubscribeFromInputPanel(Control control)
        {
            if (this._disposed)
                return;
            if (_inputPanelRequire.Contains(control))
            {
                _inputPanelRequire.Remove(control);

                // A new delegate for the same instance method compares equal to the attached one,
                // so -= removes the original handler.
                control.GotFocus -= new EventHandler(Control_GotFocus);
                control.LostFocus -= new EventHandler(Control_LostFocus);
            }
        }

        /// <summary>
        /// Hides the panel whatever control has focus. It does not unregister any control.
        /// </summary>
        public void HideInputPanel()
        {
            if (this._disposed)
                return;
            _inputPanel.Enabled = false;
        }


        #endregion

        #endregion

       
    }
}
