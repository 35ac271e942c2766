/*
 * Sets up a list screen captioned "Купюрник" on top of BaseUserControl. The constructor only
 * adjusts the screen: it builds the layout, turns off the base text filter and anchors the date
 * field. Init does the rest. It registers the grid, gets a CoupureController from the session and
 * binds the grid and the date field to that controller's sources. It also sends the buttons and
 * the command menu to controller handlers. The date-filter overrides pass the controller's
 * DatesSource to the base helpers, so they rely on Init having set _controller first.
 */
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Controls
{
    public class CoupureUserControl : BaseUserControl
    {
        #region Конструктор

        public CoupureUserControl()
            : base()
        {
            InitializeComponent();

            Caption = "Купюрник";

            // The free-text box and its clear button are hidden in InitializeComponent, so the
            // base text filter is switched off to match.
            SupportTextFilter = false;
            AllowSetTextFilter = false;
            AllowClearTextFilter = false;

            EntityName = AdminHelper.CoupureList;

            // The date field stretches with the control's width, and the clear button stays on the
            // right edge.
            _edDates.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            _btnClearDates.Anchor = AnchorStyles.Right | AnchorStyles.Top;
        }

        #endregion

        #region Свойства

        #endregion

        #region Методы

        #region Инициализация представления

        protected override void Init()
        {
            base.Init();
            // With only one grid here, the control name alone is enough as the key.
            _appSession.DataGridHelper.Register(_grList, typeof(CoupureDto).Name,
                GridDefinitions.CoupureGrid(), this.Name, GridDecorations.CoupureDecoration());

            // Both fields hold the same instance. The base class works through Controller, and
            // this class uses the typed _controller for members the base type lacks.
            Controller = _controller = _appSession.ControllerManager.GetController<CoupureController>();

            // The handler is attached before Init, so it is already in place while the controller
            // initialises.
            _controller.OnTotalCalculated += Controller_OnTotalCalculated;
            _controller.Init(this);

            // Rows come from the controller's ListSource, so the grid changes whenever the
            // controller replaces or refreshes that source.
            _grList.DataSource = _controller.ListSource;

            // The date field always shows the Description of the current item in DatesSource.
            _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);

            // Double-click and the Add, Open and Delete buttons go straight to the controller.
            _grList.DoubleClick += _controller.List_DoubleClick;
            _btnAdd.Click += _controller.Add_Click;
            _btnEdit.Click += _controller.Edit_Click;
            _btnDel.Click += _controller.Delete_Click;

            _commands.Add("Печ. купюрник", _controller.Print_Click);
            _commands.Add("Показ. купюрник", _controller.PrintPreview_Click);
            // Column setup is the one command handled by the base view rather than the controller.
            _commands.Add("Изм. колонки", ShowGridProps_Click);
        }

        #endregion

        #region Реакция на события представления

        #endregion

        #region Реакция на события контроллера

        #endregion

        #region Реакция на события WindowManager

        //сбросить условия фильтрации
        public override void ClearDateFilter()
        {
            // After the base reset, the first date is made current, so the bound date field shows
            // that entry.
            base.ClearDateFilter();
            _controller.DatesSource.MoveFirst();
        }

        public override ViewFilterInfo FilterByDate()
        {
            // Date filtering for this screen works through the controller's list of dates.
            return FilterByDate(_controller.DatesSource);
        }

        protected override ViewFilterInfo ShowFilter(FilterCriteria filterCriteria)
        {
            // Passes both the controller and its date list, so the base dialog can apply the
            // chosen criteria to this screen's data.
            return ShowFilter(_controller, _controller.DatesSource, filterCriteria);
        }

        #endregion

        #endregion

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
        /// Changes the controls inherited from the base: it sets their fonts, hides the text box
        /// and places the date clear button. It also adds the three action buttons to the
        /// quick-command panel. Layout is suspended while the changes are made and resumed at the
        /// end.
        /// </summary>
        private void InitializeComponent()
        {
            this._btnAdd = new System.Windows.Forms.Button();
            this._btnEdit = new System.Windows.Forms.Button();
            this._btnDel = new System.Windows.Forms.Button();
            this._pnHeader.SuspendLayout();
            this._pnInfo.SuspendLayout();
            this._pnQuickCmds.SuspendLayout();
            this.SuspendLayout();
            // 
            // _edText
            // 
            this._edText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this._edText.Location = new System.Drawing.Point(225, 1);
            this._edText.Size = new System.Drawing.Size(12, 23);
            this._edText.Visible = false;
            // 
            // _edDates
            // 
            this._edDates.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this._edDates.Size = new System.Drawing.Size(217, 23);
            // 
            // _lbInfo
            // 
            this._lbInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._lbInfo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            // 
            // _pnQuickCmds
            // 
            this._pnQuickCmds.Controls.Add(this._btnAdd);
            this._pnQuickCmds.Controls.Add(this._btnEdit);
            this._pnQuickCmds.Controls.Add(this._btnDel);
            // 
            // _grList
            // 
            this._grList.Dock = System.Windows.Forms.DockStyle.None;
            this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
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
            this._btnClearDates.Location = new System.Drawing.Point(221, 1);
            // 
            // _btnClearText
            // 
            this._btnClearText.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._btnClearText.Location = new System.Drawing.Point(178, -1);
            this._btnClearText.Visible = false;
            // 
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(3, 1);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(72, 20);
            this._btnAdd.TabIndex = 38;
            this._btnAdd.Text = "Добавить";
            // 
            // _btnEdit
            // 
            this._btnEdit.Location = new System.Drawing.Point(84, 1);
            this._btnEdit.Name = "_btnEdit";
            this._btnEdit.Size = new System.Drawing.Size(72, 20);
            this._btnEdit.TabIndex = 37;
            this._btnEdit.Text = "Открыть";
            // 
            // _btnDel
            // 
            this._btnDel.Location = new System.Drawing.Point(165, 1);
            this._btnDel.Name = "_btnDel";
            this._btnDel.Size = new System.Drawing.Size(72, 20);
            this._btnDel.TabIndex = 36;
            this._btnDel.Text = "Удалить";
            // 
            // CoupureUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "CoupureUserControl";
            this._pnHeader.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this._pnQuickCmds.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Controls

        private System.Windows.Forms.Button _btnAdd;
        private System.Windows.Forms.Button _btnEdit;
        private System.Windows.Forms.Button _btnDel;

        /// <summary>
        /// Stays null until Init runs, so any member that uses it needs Init to have run first.
        /// </summary>
        private CoupureController _controller;

        #region Components

        // Required designer variable.
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #endregion
    }
}
