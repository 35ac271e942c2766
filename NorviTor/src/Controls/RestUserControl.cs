/*
 * A Windows Forms control that shows two grids, a list grid and a rest grid, both bound to data
 * sources of a RestController taken from the session in Init. Each edit of the text box restarts a
 * 200 ms timer, and each tick stops the timer and calls the controller's Refresh, so a burst of
 * typing causes only one refresh. The chosen product group is kept in the Tag of _edDates, and
 * GetFilter returns it together with the typed text.
 */
using System;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Controls
{
    public partial class RestUserControl: BaseUserControl
    {
        #region Конструктор

        /// <summary>
        /// The base class's text-filter support is switched off, and the text box, its clear button
        /// and the search timer are wired to this class's own handlers instead.
        /// </summary>
        public RestUserControl()
            : base()
        {
            InitializeComponent();

            Caption = "Остатки";

            // ClearDateFilter writes this text back into _edDates as its placeholder. It matches
            // the text the designer code sets initially.
            _emptyTextFilterMessage = "Поиск по группе";
            SupportTextFilter = false;
            AllowSetTextFilter = false;
            AllowClearTextFilter = false;

            EntityName = AdminHelper.RestList;

            _edText.TextChanged += _edText_TextChanged;
            _btnClearText.Click += _btnClearText_Click;
            _searchTimer.Tick += _searchTimer_Tick;
        }

        #endregion

        #region Свойства

        #endregion

        #region Методы

        #region Инициализация представления

        protected override void Init()
        {
            base.Init();
            // Each grid is registered under a key made of this control's name plus the grid's
            // name.
            _appSession.DataGridHelper.Register(_grList, typeof(ProdRestDto).Name,
                GridDefinitions.ProdRestFormGrid(), this.Name + _grList.Name, GridDecorations.ActiveRowDecorator());
            _appSession.DataGridHelper.Register(_grRest, typeof(RestDto).Name,
                GridDefinitions.RestFormGrid(), this.Name + _grRest.Name, GridDecorations.ActiveRowDecorator());

            // The base Controller property and the typed _controller field hold the same instance.
            Controller = _controller = _appSession.ControllerManager.GetController<RestController>();

            _controller.OnTotalCalculated += Controller_OnTotalCalculated;
            _controller.Init(this);

            _grList.DataSource = _controller.ListSource;
            _grRest.DataSource = _controller.RestSource;

            _commands.Add("Информация о товаре...", _controller.ShowSaleHistory_Click);
            _commands.Add("Показ. остатки", _controller.PrintPreview_Click);
            _commands.Add("Печ. остатки", _controller.Print_Click);
            _commands.Add("Изм. колонки", ShowGridProps_Click);

            // Double-clicking a list row runs the same handler as the first command.
            _grList.DoubleClick += _controller.ShowSaleHistory_Click;

            _appSession.SubscribeToInputPanel(_edText);
        }

        #endregion

        #region Реакция на события представления

        #endregion

        #region Реакция на события компонентов представления

        private void _edText_TextChanged(object sender, EventArgs e)
        {
            // Turning the timer off and on restarts its interval. With keys typed 150 ms apart, no
            // tick fires until typing pauses for 200 ms.
            _searchTimer.Enabled = false;
            _searchTimer.Enabled = true;
        }

        private void _btnClearText_Click(object sender, EventArgs e)
        {
            // Setting the text raises TextChanged, so clearing also schedules a refresh through
            // the timer.
            _edText.Text = string.Empty;
        }

        private void _searchTimer_Tick(object sender, EventArgs e)
        {
            // One refresh per pause in typing: the timer is stopped until the text changes again.
            _searchTimer.Enabled = false;
            _controller.Refresh();
        }

        #endregion

        #region Реакция на события контроллера

        #endregion

        #region Реакция на события WindowManager

        public override ViewFilterInfo GetFilter()
        {
            // On a non-UI thread this returns null instead of reading the controls.
            if (InvokeRequired)
                return null;
                
            return new ViewFilterInfo()
            {
                ProductGroup = _edDates.Tag as ProductGroupDto,
                FreeText = _edText.Text
            };
        }

        public override ViewFilterInfo FilterByDate()
        {
            // The date-filter command opens product-group selection here.
            return ShowFilter(FilterCriteria.ByDate);
        }

        protected override ViewFilterInfo ShowFilter(FilterCriteria filterCriteria)
        {
            // Controller events stay off while the dialog is open. If the dialog returns null, the
            // previous group is kept, but Refresh still runs.
            _controller.DisableEvents();
            var productGroupDto = _appSession.GlobalCommands.ShowSearchProdGroup();
            if (productGroupDto != null)
            {
                _edDates.Font = _filterSelected;
                _edDates.Text = productGroupDto.Name;
                _edDates.Tag = productGroupDto;
            }
                
            _controller.EnableEvents();
            _controller.Refresh();
            return null;
        }

        //сбросить условия фильтрации
        public override void ClearDateFilter()
        {
            // No Refresh is called here.
            _edDates.Font = _filterEmpty;
            _edDates.Text = _emptyTextFilterMessage;
            _edDates.Tag = null;
        }

        #endregion

        #endregion


        protected override DataGrid GetActiveGrid()
        {
            // The rest grid counts as active only while it has focus.
            return _grRest.Focused ? _grRest : _grList;
        }

        #region Контролы
        #region Контролы в коде
        #endregion
        #region Контролы в дизайнере
        #endregion
        #endregion

        #region Отображение контролов

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the rest grid, docked at the bottom, and the search timer with its 200 ms
        /// interval, and hides _pnQuickCmds. Each SetChildIndex(…, 0) call moves a control to the
        /// front, so the last one called ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            this._grRest = new System.Windows.Forms.DataGrid();
            this._searchTimer = new System.Windows.Forms.Timer();
            this._pnHeader.SuspendLayout();
            this._pnInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // _edText
            // 
            this._edText.BackColor = System.Drawing.SystemColors.Window;
            this._edText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this._edText.ReadOnly = false;
            this._edText.Text = "";
            // 
            // _edDates
            // 
            this._edDates.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this._edDates.Text = "Поиск по группе";
            // 
            // _lbInfo
            // 
            this._lbInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._lbInfo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            // 
            // _pnQuickCmds
            // 
            this._pnQuickCmds.Visible = false;
            // 
            // _grList
            // 
            this._grList.Dock = System.Windows.Forms.DockStyle.None;
            this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._grList.Size = new System.Drawing.Size(240, 80);
            // 
            // _btnNext
            // 
            this._btnNext.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            // 
            // _btnPrev
            // 
            this._btnPrev.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            // 
            // _btnHelp
            // 
            this._btnHelp.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            // 
            // _btnClearDates
            // 
            this._btnClearDates.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            // 
            // _btnClearText
            // 
            this._btnClearText.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            // 
            // _grRest
            // 
            this._grRest.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this._grRest.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._grRest.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._grRest.Location = new System.Drawing.Point(0, 105);
            this._grRest.Name = "_grRest";
            this._grRest.RowHeadersVisible = false;
            this._grRest.Size = new System.Drawing.Size(240, 67);
            this._grRest.TabIndex = 25;
            // 
            // _searchTimer
            // 
            this._searchTimer.Interval = 200;
            // 
            // RestUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._grRest);
            this.Name = "RestUserControl";
            this.Controls.SetChildIndex(this._pnHeader, 0);
            this.Controls.SetChildIndex(this._pnInfo, 0);
            this.Controls.SetChildIndex(this._pnQuickCmds, 0);
            this.Controls.SetChildIndex(this._grRest, 0);
            this.Controls.SetChildIndex(this._grList, 0);
            this.Controls.SetChildIndex(this._upDown, 0);
            this._pnHeader.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGrid _grRest;
        private RestController _controller;
        private System.Windows.Forms.Timer _searchTimer;

        #region Components

        // Required designer variable.
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
