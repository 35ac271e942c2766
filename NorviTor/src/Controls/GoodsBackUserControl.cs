/*
 * A list view for goods returns. It adds Add, Open and Delete buttons to the base control's
 * quick-command panel and restyles the inherited fields and grid. Init registers the grid layout
 * and gets a GoodsBackController from the session. It then binds the grid and date field to that
 * controller's sources and routes button, double-click and command-menu actions to it. Date
 * filtering and the filter dialog reuse the base logic, fed with the controller's dates source.
 */
using System.Drawing;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Controls
{
    public class GoodsBackUserControl : BaseUserControl
    {
        private System.Windows.Forms.Button _btnAdd;
        private System.Windows.Forms.Button _btnEdit;
        private System.Windows.Forms.Button _btnDel;
        private GoodsBackController _controller;

        /// <summary>
        /// Releases the designer container only on explicit disposal, then lets the base control
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates only the three buttons; the panels, grid and text fields already exist in the
        /// base class. Their layout is suspended so all changes apply in one pass.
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
            // 
            // _edDates
            // 
            this._edDates.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            // 
            // _lbInfo
            // 
            this._lbInfo.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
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
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(3, 1);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(72, 20);
            this._btnAdd.TabIndex = 35;
            this._btnAdd.Text = "Добавить";
            // 
            // _btnEdit
            // 
            this._btnEdit.Location = new System.Drawing.Point(84, 1);
            this._btnEdit.Name = "_btnEdit";
            this._btnEdit.Size = new System.Drawing.Size(72, 20);
            this._btnEdit.TabIndex = 34;
            this._btnEdit.Text = "Открыть";
            // 
            // _btnDel
            // 
            this._btnDel.Location = new System.Drawing.Point(165, 1);
            this._btnDel.Name = "_btnDel";
            this._btnDel.Size = new System.Drawing.Size(72, 20);
            this._btnDel.TabIndex = 33;
            this._btnDel.Text = "Удалить";
            // 
            // GoodsBackUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "GoodsBackUserControl";
            this._pnHeader.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this._pnQuickCmds.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets only the caption and entity name; controller wiring waits until Init, which uses
        /// _appSession.
        /// </summary>
        public GoodsBackUserControl()
        {
            InitializeComponent();
            Caption = "Возврат";
            EntityName = AdminHelper.GoodsBackList;
        }

        protected override void Init()
        {
            base.Init();
			// Column layout and decorations are keyed by the DocDto type name and this control's
			// Name, and are set up before the controller supplies the data source.
			_appSession.DataGridHelper.Register(_grList, typeof(DocDto).Name, GridDefinitions.GoodsBackGrid(), Name, GridDecorations.GoodsBackDecoration());
            // Stored both in the base Controller and in a typed field, so the GoodsBack-specific
            // handlers and sources can be reached without casts.
            Controller = _controller = _appSession.ControllerManager.GetController<GoodsBackController>();
            // Runs before ListSource and DatesSource are read below.
            _controller.Init(this);

            _grList.DataSource = _controller.ListSource;
            _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);

            _grList.DoubleClick += _controller.List_DoubleClick;
 
            _btnAdd.Click += _controller.Add_Click;
            _btnEdit.Click += _controller.Edit_Click;
            _btnDel.Click += _controller.Delete_Click;

            _commands.Add("Открыть дебеторку", _controller.ShowDebet_Click);
            _commands.Add("Информация", _controller.ShowCustomerInfo_Click);
            _commands.Add("Показ. возврат", _controller.PrintPreview_Click);
            _commands.Add("Печ. возврат", _controller.Print_Click);
            // The column editor is handled by the control, not the controller.
            _commands.Add("Изм. колонки", ShowGridProps_Click);
        }

        public override void ClearDateFilter()
        {
            base.ClearDateFilter();
            // Moving to the first entry also refreshes _edDates, whose Text is bound to the dates
            // source's Description.
            _controller.DatesSource.MoveFirst();
        }

        /// <summary>
        /// Both overrides pass the controller's dates source, so the shared base logic filters by
        /// this view's own date list.
        /// </summary>
        public override ViewFilterInfo FilterByDate()
        {
            return FilterByDate(_controller.DatesSource);
        }

        protected override ViewFilterInfo ShowFilter(FilterCriteria filterCriteria)
        {
            return ShowFilter(_controller, _controller.DatesSource, filterCriteria);
        }

    }
}
