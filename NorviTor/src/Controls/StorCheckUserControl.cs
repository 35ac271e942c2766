using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.DB;
using Common.Classes;
using NorviTor.Classes;
using Common.Controllers;
using Common.Properties;

namespace NorviTor.Controls
{
    /// <summary>
    /// Lists store-check documents (DocDto) with add, open and delete buttons and menu commands,
    /// all handled by StorCheckController.
    /// </summary>
    public class StorCheckUserControl : BaseUserControl
    {
        private Button _btnAdd;
        private Button _btnEdit;
        private Button _btnDel;

        private StorCheckController _controller;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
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
            this._lbInfo.BackColor = System.Drawing.Color.FromArgb(255,255,255);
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
            this._grList.Dock = DockStyle.None;
            this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            //
            // btnAdd
            //
            this._btnAdd.Location = new System.Drawing.Point(3, 1);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(72, 20);
            this._btnAdd.TabIndex = 35;
            this._btnAdd.Text = "Добавить";
            //
            // btnEdit
            //
            this._btnEdit.Location = new System.Drawing.Point(84, 1);
            this._btnEdit.Name = "_btnEdit";
            this._btnEdit.Size = new System.Drawing.Size(72, 20);
            this._btnEdit.TabIndex = 34;
            this._btnEdit.Text = "Открыть";
            //
            // btnDel
            //
            this._btnDel.Location = new System.Drawing.Point(165, 1);
            this._btnDel.Name = "_btnDel";
            this._btnDel.Size = new System.Drawing.Size(72, 20);
            this._btnDel.TabIndex = 33;
            this._btnDel.Text = "Удалить";
            //
            // StorCheckUserControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "StorCheckUserControl";
            this._pnHeader.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this._pnQuickCmds.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        public StorCheckUserControl()
            : base()
        {
            InitializeComponent();
            this.Caption = "Cтор-чек";
            this.EntityName = AdminHelper.StorCheckList;
        }

        /// <summary>
        /// The controller is fetched and initialised with this control before its ListSource and
        /// DatesSource are read for binding.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // The grid is registered under the DocDto type name and this control's Name. Name was
            // already set in InitializeComponent, so the key is "StorCheckUserControl".
            _appSession.DataGridHelper.Register(_grList, typeof(DocDto).Name, GridDefinitions.StorCheckGrid(), this.Name, GridDecorations.StorCheckDecoration());

            // Sets both the base Controller and the typed field used below, so both refer to the
            // same instance.
            this.Controller = _controller = _appSession.ControllerManager.GetController<StorCheckController>();
            _controller.Init(this);

            _grList.DataSource = _controller.ListSource;
            
            // Shows the Description of the current DatesSource item in the dates box.
            _edDates.DataBindings.Add("Text", _controller.DatesSource, "Description", true);

            _grList.DoubleClick += new EventHandler(_controller.List_DoubleClick);
            _btnAdd.Click += new EventHandler(_controller.Add_Click);
            _btnEdit.Click += new EventHandler(_controller.Edit_Click);
            _btnDel.Click += new EventHandler(_controller.Delete_Click);

            // Does nothing when no document is current.
            _commands.Add("Заказ по данному +", (object sender, EventArgs e) =>
            {
                DocDto d = _controller.GetCurrent();
                if (d != null)
                {
                    _appSession.GlobalCommands.CreateNewRequestByStorCheckAndLastRequest(d);
                }
            });

            _commands.Add("Открыть дебеторку", _controller.ShowDebet_Click);
            _commands.Add("Информация", _controller.ShowCustomerInfo_Click);
            _commands.Add("Показ. стор-чек", _controller.PrintPreview_Click);
            _commands.Add("Печ. стор-чек", _controller.Print_Click);
            _commands.Add("Изм. колонки", ShowGridProps_Click);
        }


        /// <summary>
        /// Besides the base reset, the date selection goes back to the first DatesSource entry.
        /// </summary>
        public override void ClearDateFilter()
        {
            base.ClearDateFilter();
            _controller.DatesSource.MoveFirst();
        }

        public override ViewFilterInfo FilterByDate()
        {
            return FilterByDate(_controller.DatesSource);
        }

        protected override ViewFilterInfo ShowFilter(FilterCriteria filterCriteria)
        {
            return ShowFilter(_controller, _controller.DatesSource, filterCriteria);
        }

        private void _btnEdit_Click(object sender, EventArgs e)
        {
            DocDto d = _controller.GetCurrent();
            if (d != null)
            {
                _appSession.GlobalCommands.CreateNewRequestByStorCheckAndLastRequest(d);
            }
        }
    }
}
