/*
 * Acts as a base list view with a header holding date and text filter boxes, a grid, a
 * quick-command strip and an info bar, which subclasses extend through the virtual Init,
 * ShowFilter, FilterByDate and GetActiveGrid. Init(AppSession) must be called before the help
 * button, ShowMenu, ShowGridProps or the filter dialog are used, because they read the session it
 * stores. When no text filter is set, the text box shows a placeholder message in italic, and
 * GetFilter and ShowFilter turn that placeholder into an empty string. Up/down scroller clicks
 * reach the grid as WM_KEYDOWN messages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Common.Classes;
using Common.Controllers;
using Common;

namespace NorviTor.Controls
{
    public partial class BaseUserControl : UserControl, IView
    {
        #region Members

        //Флаг хранящий результат инициализации
        private bool _initialized = false;
        /// <summary>
        /// Null until Init(AppSession) runs and never reassigned afterwards.
        /// </summary>
        protected AppSession _appSession;

        //Информация о ТекстФиьтре
        protected string _emptyTextFilterMessage = "Поиск по клиенту";
        /// <summary>
        /// Both fonts copy the name and size of _edText's designer font, and only the style
        /// differs: regular marks a set text filter, italic marks an empty one.
        /// </summary>
        protected readonly Font _filterSelected;
        protected readonly Font _filterEmpty;

        //Список возможных комманд
        protected readonly Dictionary<string, EventHandler> _commands;

        //Заголовок данного контрола
        private string _caption;
        public string EntityName = String.Empty;
        //Базовый контроллер для данного представления
        private BaseController _controller;
        private bool _allowSetTextFilter;
        private bool _allowClearTextFilter;
        private bool _supportTextFilter;
        #endregion

        #region Constructors

        public BaseUserControl()
        {
            InitializeComponent();

            _commands = new Dictionary<string, EventHandler>();
            _grList.Dock = DockStyle.Fill;
            _edText.Text = _emptyTextFilterMessage;
            // These fonts read _edText.Font, so they must be created after InitializeComponent has
            // built the text box.
            _filterSelected = new Font(_edText.Font.Name, _edText.Font.Size, FontStyle.Regular);
            _filterEmpty = new Font(_edText.Font.Name, _edText.Font.Size, FontStyle.Italic);
            AllowSetTextFilter = true;
            AllowClearTextFilter = true;
            SupportTextFilter = true;
            _upDown.OnButtonClicked += new EventHandler<UpDownButtonClickedArgs>(_upDown_OnButtonClicked);
            _btnHelp.Click += new EventHandler(_btnHelp_Click);
        }

        #endregion

        #region Event Handlers

        protected void _btnHelp_Click(object sender, EventArgs e)
        {
            BrowserLauncher.ShowHelp(GetType().Name, _appSession);
        }

        #endregion

        #region Accessors
        public BaseController Controller { get => _controller; protected set => _controller = value; }
        public string Caption { get => _caption; protected set => _caption = value; }
        public TextBox DateFilter
        {
            get { return _edDates; }
        }
        public TextBox TextFilter
        {
            get { return _edText; }
        }
        public DataGrid List
        {
            get { return _grList; }
        }
        public bool AllowSetTextFilter { get => _allowSetTextFilter; protected set => _allowSetTextFilter = value; }
        public bool AllowClearTextFilter { get => _allowClearTextFilter; protected set => _allowClearTextFilter = value; }
        public bool SupportTextFilter { get => _supportTextFilter; protected set => _supportTextFilter = value; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Called from a non-UI thread, BeginInvoke queues the method and returns before it runs;
        /// on the UI thread the method runs at once.
        /// </summary>
        public void ThreadSafeExecute(NoParamsDelegate method)
        {
            if (InvokeRequired)
                BeginInvoke(method);
            else
                method();
        }

        public void Init(AppSession appSession)
        {
            // Only the first call does anything; later calls keep the first session and do not run
            // the subclass Init again.
            if (!_initialized)
            {
                _initialized = true;
                _appSession = appSession;
                // The scroller's visibility is set before the virtual Init, so subclass code sees
                // the configured state.
                _upDown.Visible = _appSession.AppSettings.ShowUpDown;
                Init();
            }
        }

        protected virtual void Init()
        { }

        public virtual ViewFilterInfo GetFilter()
        {
            // When called off the UI thread this returns null instead of reading the text box, so
            // callers must handle null.
            if (InvokeRequired)
                return null;
            return new ViewFilterInfo { CustomerName = _edText.Text == _emptyTextFilterMessage ? String.Empty : _edText.Text};
        }

        protected void ShowGridProps_Click(object sender, EventArgs e)
        {
            _appSession.GlobalCommands.ShowGridProps(GetActiveGrid());
        }

        protected virtual DataGrid GetActiveGrid()
        {
            return _grList;
        }


        protected void Controller_OnTotalCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            _lbInfo.Text = e.CalcResult;
        }

        protected virtual ViewFilterInfo ShowFilter(FilterCriteria filterCriteria)
        {
            return null;
        }

        protected ViewFilterInfo ShowFilter(BaseController controller, BindingSource datesSource, FilterCriteria filterCriteria)
        {
            // Controller events are switched off while the global filter dialog is open and
            // switched back on after it returns.
            controller.DisableEvents();
            ViewFilterInfo fi = _appSession.GlobalCommands.ShowFilter(datesSource, _edText.Text == _emptyTextFilterMessage ? String.Empty : _edText.Text, filterCriteria);
            controller.EnableEvents();
            return fi;
        }

        /// <summary>
        /// Показать панель комманд
        /// </summary>
        public virtual void ShowMenu()
        {
            _appSession.GlobalCommands.ShowContextMenu(_commands);
        }

        /// <summary>
        /// A null or empty value resets the box to the placeholder; otherwise the text switches to
        /// the regular font and Tag stores the object behind the displayed value.
        /// </summary>
        public void SetTextFilterValue(string value, object objValue)
        {
            if (String.IsNullOrEmpty(value))
                ClearTextFilter();
            else
            {
                _edText.Font = _filterSelected;
                _edText.Text = value;
                _edText.Tag = objValue;
            }
        }

        public virtual ViewFilterInfo FilterByDate()
        {
            return null;
        }

        protected ViewFilterInfo FilterByDate( BindingSource datesSource)
        {
            // Passes ByDate to the virtual ShowFilter overload, which returns null unless a
            // subclass overrides it.
            return ShowFilter(FilterCriteria.ByDate);
        }

        public ViewFilterInfo FilterByText()
        {
            return ShowFilter(FilterCriteria.ByText);
        }

        public virtual void ClearDateFilter()
        {
            // Only the font is reset here; the date text and Tag are left as they are.
            _edDates.Font = _filterEmpty;
        }

        public virtual void ClearTextFilter()
        {
            _edText.Font = _filterEmpty;
            _edText.Text = _emptyTextFilterMessage;
            _edText.Tag = null;
        }

        #endregion

        private void _upDown_OnButtonClicked(object sender, UpDownButtonClickedArgs e)
        {
            // The scroller's key code becomes wParam, so the grid handles the click as if that key
            // had been pressed.
            IntPtr wParam = new IntPtr((int)e.KeyData);
            WndApiHelper.SendMessage(_grList.Handle, WndMessages.WM_KEYDOWN, wParam, IntPtr.Zero);
        }
    }
}
