/*
 * Modal customer picker. Init registers the grid and binds it to SearchCustomerController's list,
 * and Open resets the name, refreshes and returns the selected customer on OK. Typing restarts a
 * 200 ms timer, and its tick calls the controller's Refresh. The controller's totals event sets
 * the footer text.
 */
using System;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;

namespace NorviTor.Forms
{
    /// <summary>
    /// Modal customer picker over SearchCustomerController: the list narrows while a name is
    /// typed (Latin letters find Cyrillic names), the footer shows the debt total of the list.
    /// </summary>
    public class SearchCustomerForm : BaseForm
    {
        private readonly OKCancelMainMenu _menuItems;
        /// <summary>
        /// Taken from the ControllerManager in Init, so members that use it can only run after
        /// Init.
        /// </summary>
        private SearchCustomerController _controller;

        public SearchCustomerForm()
        {
            InitializeComponent();

            _menuItems = new OKCancelMainMenu();
            _mainMenu.MenuItems.Add(_menuItems.OK);
            _mainMenu.MenuItems.Add(_menuItems.Cancel);

            _menuItems.OK.Click += new EventHandler(OKButton_Click);
            _menuItems.Cancel.Click += new EventHandler(CancelButton_Click);

            _edName.TextChanged += new EventHandler(_edName_TextChanged);
            _btnClear.Click += new EventHandler(_btnClear_Click);
            _searchTimer.Tick += new EventHandler(_searchTimer_Tick);
            _grList.DoubleClick += new EventHandler(_grList_DoubleClick);
        }

        protected override void Init()
        {
            base.Init();

            // The grid is registered under the CustomerDto type name and this form's Name, with
            // the customer grid's columns and decoration.
            _appSession.DataGridHelper.Register(_grList, typeof(CustomerDto).Name, GridDefinitions.SearchCustomerGrid(),
                Name, GridDecorations.SearchCustomerDecoration());

            _controller = _appSession.ControllerManager.GetController<SearchCustomerController>();
            // Subscribed before Init, so the totals of the first load are shown.
            _controller.OnTotalCalculated += new EventHandler<TotalsCalculatedEventArgs>(Controller_OnTotalCalculated);
            _controller.Init(this);
            _grList.DataSource = _controller.ListSource;

            // The Info button is handled by the controller itself and not by this form.
            _btnInfo.Click += new EventHandler(_controller.ShowCustomerInfo_Click);

            _appSession.SubscribeToInputPanel(_edName);
        }

        /// <summary>
        /// Returns the chosen customer, or null when the picker is cancelled.
        /// </summary>
        public CustomerDto Open()
        {
            // Each search starts from the whole list.
            _edName.Text = string.Empty;
            // Stopping the timer drops a tick still pending from the last search, which would
            // otherwise refresh a second time.
            _searchTimer.Enabled = false;
            _controller.Refresh();

            if (ShowDialog() == DialogResult.OK)
            {
                // The customer is read after the dialog closes. OKClicked has already made sure
                // one is selected.
                return _controller.GetCurrent();
            }
            return null;
        }

        public override ViewFilterInfo GetFilter()
        {
            // Controls may only be read on the UI thread.
            if (InvokeRequired)
                return null;
            return new ViewFilterInfo { CustomerName = _edName.Text };
        }

        protected override void OKClicked()
        {
            // With nothing selected, the message shows and the picker stays open.
            if (_controller.GetCurrent() == null)
            {
                MessageBox.Show("Клиент не выбран.", "NorviTor", MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
            else
                base.OKClicked();
        }

        protected override bool ProcessKey(Keys key)
        {
            switch (key)
            {
                case Keys.Up:
                case Keys.Down:
                    // The list follows Up/Down while the focus stays in the name box.
                    if (!_grList.Focused)
                    {
                        // The key is posted to the grid's handle as a WM_KEYDOWN, so the grid
                        // moves its current row as if it had the focus.
                        WndApiHelper.SendMessage(_grList.Handle, WndMessages.WM_KEYDOWN, new IntPtr((int)key), IntPtr.Zero);
                        return true;
                    }
                    // When the grid has the focus, it handles the arrows itself.
                    return false;
                default:
                    return false;
            }
        }

        protected override DataGrid GetActiveGrid()
        {
            return _grList;
        }

        private void Controller_OnTotalCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            _lbInfo.Text = e.CalcResult;
        }

        private void _edName_TextChanged(object sender, EventArgs e)
        {
            // Turning the timer off and on restarts its interval, so the list is filtered once
            // typing pauses.
            _searchTimer.Enabled = false;
            // With the 200 ms interval, typing "Ива" with keys under 200 ms apart gives a single
            // Refresh, 200 ms after the last key.
            _searchTimer.Enabled = true;
        }

        private void _searchTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so one pause in typing gives exactly one Refresh.
            _searchTimer.Enabled = false;
            _controller.Refresh();
        }

        private void _btnClear_Click(object sender, EventArgs e)
        {
            // Clearing the text raises TextChanged, which restarts the timer and so shows the
            // whole list again.
            _edName.Text = string.Empty;
        }

        private void _grList_DoubleClick(object sender, EventArgs e)
        {
            // A double-click goes through the same selection check as the OK key.
            OKClicked();
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.Panel _pnSearch;
        private System.Windows.Forms.TextBox _edName;
        private System.Windows.Forms.Button _btnClear;
        private System.Windows.Forms.Button _btnInfo;
        private System.Windows.Forms.DataGrid _grList;
        private System.Windows.Forms.Panel _pnInfo;
        private System.Windows.Forms.Label _lbInfo;
        private System.Windows.Forms.Timer _searchTimer;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._pnSearch = new System.Windows.Forms.Panel();
            this._edName = new System.Windows.Forms.TextBox();
            this._btnClear = new System.Windows.Forms.Button();
            this._btnInfo = new System.Windows.Forms.Button();
            this._grList = new System.Windows.Forms.DataGrid();
            this._pnInfo = new System.Windows.Forms.Panel();
            this._lbInfo = new System.Windows.Forms.Label();
            this._searchTimer = new System.Windows.Forms.Timer();
            this.panel1.SuspendLayout();
            this._pnSearch.SuspendLayout();
            this._pnInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
            this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._lbCaption.Size = new System.Drawing.Size(240, 17);
            this._lbCaption.Text = "BaseForm";
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(240, 17);
            // 
            // _pnInputPanelSite
            // 
            this._pnInputPanelSite.Location = new System.Drawing.Point(0, 268);
            this._pnInputPanelSite.Size = new System.Drawing.Size(240, 0);
            // 
            // _pnSearch
            // 
            this._pnSearch.Controls.Add(this._btnInfo);
            this._pnSearch.Controls.Add(this._btnClear);
            this._pnSearch.Controls.Add(this._edName);
            this._pnSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnSearch.Location = new System.Drawing.Point(0, 17);
            this._pnSearch.Name = "_pnSearch";
            this._pnSearch.Size = new System.Drawing.Size(240, 25);
            // 
            // _edName
            // 
            this._edName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this._edName.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edName.Location = new System.Drawing.Point(3, 1);
            this._edName.Name = "_edName";
            this._edName.Size = new System.Drawing.Size(170, 23);
            this._edName.TabIndex = 0;
            // 
            // _btnClear
            // 
            this._btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnClear.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._btnClear.Location = new System.Drawing.Point(174, 1);
            this._btnClear.Name = "_btnClear";
            this._btnClear.Size = new System.Drawing.Size(17, 23);
            this._btnClear.TabIndex = 1;
            this._btnClear.Text = "X";
            // 
            // _btnInfo
            // 
            this._btnInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnInfo.Location = new System.Drawing.Point(194, 1);
            this._btnInfo.Name = "_btnInfo";
            this._btnInfo.Size = new System.Drawing.Size(43, 23);
            this._btnInfo.TabIndex = 2;
            this._btnInfo.Text = "Инфо";
            // 
            // _grList
            // 
            this._grList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this._grList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._grList.Location = new System.Drawing.Point(0, 42);
            this._grList.Name = "_grList";
            this._grList.RowHeadersVisible = false;
            this._grList.Size = new System.Drawing.Size(240, 206);
            this._grList.TabIndex = 3;
            // 
            // _pnInfo
            // 
            this._pnInfo.Controls.Add(this._lbInfo);
            this._pnInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnInfo.Location = new System.Drawing.Point(0, 248);
            this._pnInfo.Name = "_pnInfo";
            this._pnInfo.Size = new System.Drawing.Size(240, 20);
            // 
            // _lbInfo
            // 
            this._lbInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._lbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lbInfo.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this._lbInfo.Location = new System.Drawing.Point(0, 0);
            this._lbInfo.Name = "_lbInfo";
            this._lbInfo.Size = new System.Drawing.Size(240, 20);
            // 
            // _searchTimer
            // 
            this._searchTimer.Interval = 200;
            // 
            // SearchCustomerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this._grList);
            this.Controls.Add(this._pnInfo);
            this.Controls.Add(this._pnSearch);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "SearchCustomerForm";
            this.Text = "Выберите клиента";
            this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this._pnSearch, 0);
            this.Controls.SetChildIndex(this._pnInfo, 0);
            this.Controls.SetChildIndex(this._grList, 0);
            this.panel1.ResumeLayout(false);
            this._pnSearch.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
