/*
 * Edits a store-check document on a small screen that shows one of two views: a header view and a
 * details view. The header view holds the firm, the customer and the notes, bound through
 * _headerSource to the controller's DocHeader. The details view holds the product grid with its
 * group, free-text and show-all filters. New or Edit calls Open, which sets the GPS state and asks
 * PodborController to open the document; OpenForm then binds the header and shows the form
 * modally, and the cleanup runs once ShowDialog returns. The controller is created in Init and
 * raises events that the form handles to update the caption, the customer and the selected group.
 * OK saves through the controller, and Cancel asks for confirmation unless the document is
 * read-only.
 */
using System;
using System.Collections.Generic;
using NorviTor.Classes;
using Common.DB;
using Common.Controllers;
using System.Windows.Forms;
using System.Drawing;
using Common.Classes;
using Common;
using Common.GPS;

namespace NorviTor.Forms
{
    public class EditStorCheckForm : BaseForm
    {
        private ContextMenu _mnClient;
        private MenuItem _miCustomerInfo;
        private System.Windows.Forms.BindingSource _headerSource;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel _pnDetails;
        private NorviTor.Controls.DocDetails _docDetails;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.TextBox _edProdGroup;
        private System.Windows.Forms.Panel _pnSale;
        private System.Windows.Forms.TextBox _edNotesS;
        private System.Windows.Forms.TextBox _edCustomerS;
        private System.Windows.Forms.Button _btnCustomerSearchS;
        private System.Windows.Forms.Button _btnFirmaInfoS;
        private System.Windows.Forms.ComboBox _edFirmaS;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox _edFreeText;
        private System.Windows.Forms.CheckBox _edToggleKeyboard;
        private System.Windows.Forms.CheckBox _edShowAllProd;
        private System.Windows.Forms.Button _btnClearFreeText;
        private Button _btnGoods2;
        private Panel _menuPanel;
        public Button _btnMenu;
        public Button _btnBack;
        /// <summary>
        /// Maps menu captions to handlers. Init fills it and Menu_Click hands it to
        /// GlobalCommands.ShowContextMenu; adding the same caption twice would throw
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, EventHandler> _commands;
        private Panel _pnSaleCont;
        private Button _btnClearProdGroup;
        /// <summary>
        /// Built in Init from _edProdGroup's font: the regular style for a chosen group name, the
        /// italic style for the placeholder text.
        /// </summary>
        private Font _groupSelectedFont;
        private Font _groupEmptyFont;

        private readonly OKCancelMainMenu _menuItems;
        /// <summary>
        /// True while the header panel is in front. ProcessKey and SwitchTabs branch on it, and it
        /// starts true to match the view ShowHeaderTab sets.
        /// </summary>
        private bool _headerShowed = true;
        /// <summary>
        /// Null for a new document and set by Edit. OKClicked picks its GPS write arguments by
        /// whether this is null.
        /// </summary>
        private DocDto _docDto;
        /// <summary>
        /// Created in Init, so every handler that calls it needs Init to have run first.
        /// </summary>
        private PodborController _controller;

        /// <summary>
        /// Disposes the designer container that owns _headerSource before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// panel1, _lbCaption and _pnInputPanelSite are not declared here, so they come from
        /// BaseForm; the layout only adjusts them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._headerSource = new System.Windows.Forms.BindingSource(this.components);
            this._mnClient = new System.Windows.Forms.ContextMenu();
            this._miCustomerInfo = new System.Windows.Forms.MenuItem();
            this._pnDetails = new System.Windows.Forms.Panel();
            this._docDetails = new NorviTor.Controls.DocDetails();
            this.panel3 = new System.Windows.Forms.Panel();
            this._btnClearFreeText = new System.Windows.Forms.Button();
            this._edFreeText = new System.Windows.Forms.TextBox();
            this._edToggleKeyboard = new System.Windows.Forms.CheckBox();
            this._edShowAllProd = new System.Windows.Forms.CheckBox();
            this._edProdGroup = new System.Windows.Forms.TextBox();
            this._pnSale = new System.Windows.Forms.Panel();
            this._pnSaleCont = new System.Windows.Forms.Panel();
            this._edCustomerS = new System.Windows.Forms.TextBox();
            this._edFirmaS = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this._edNotesS = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this._btnCustomerSearchS = new System.Windows.Forms.Button();
            this._btnFirmaInfoS = new System.Windows.Forms.Button();
            this._btnGoods2 = new System.Windows.Forms.Button();
            this._menuPanel = new System.Windows.Forms.Panel();
            this._btnMenu = new System.Windows.Forms.Button();
            this._btnBack = new System.Windows.Forms.Button();
            this._btnClearProdGroup = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._headerSource)).BeginInit();
            this._pnDetails.SuspendLayout();
            this.panel3.SuspendLayout();
            this._pnSale.SuspendLayout();
            this._pnSaleCont.SuspendLayout();
            this._menuPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(55, 145, 211);
            this._lbCaption.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this._lbCaption.Size = new System.Drawing.Size(149, 20);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._menuPanel);
            this.panel1.Size = new System.Drawing.Size(240, 20);
            this.panel1.Controls.SetChildIndex(this._menuPanel, 0);
            this.panel1.Controls.SetChildIndex(this._lbCaption, 0);
            // 
            // _pnInputPanelSite
            // 
            this._pnInputPanelSite.Location = new System.Drawing.Point(0, 320);
            this._pnInputPanelSite.Size = new System.Drawing.Size(240, 0);
            // 
            // _headerSource
            // 
            this._headerSource.DataSource = typeof(Common.DB.DocDto);
            // 
            // _mnClient
            // 
            this._mnClient.MenuItems.Add(this._miCustomerInfo);
            // 
            // _miCustomerInfo
            // 
            this._miCustomerInfo.Text = "Информация...";
            // 
            // _pnDetails
            // 
            this._pnDetails.Controls.Add(this._docDetails);
            this._pnDetails.Controls.Add(this.panel3);
            this._pnDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnDetails.Location = new System.Drawing.Point(0, 20);
            this._pnDetails.Name = "_pnDetails";
            this._pnDetails.Size = new System.Drawing.Size(240, 300);
            // 
            // _docDetails
            // 
            this._docDetails.BackColor = System.Drawing.Color.White;
            this._docDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this._docDetails.Location = new System.Drawing.Point(0, 43);
            this._docDetails.Name = "_docDetails";
            this._docDetails.ProdListMenu = null;
            this._docDetails.ReadOnly = true;
            this._docDetails.Size = new System.Drawing.Size(240, 257);
            this._docDetails.TabIndex = 4;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this._btnClearProdGroup);
            this.panel3.Controls.Add(this._btnClearFreeText);
            this.panel3.Controls.Add(this._edFreeText);
            this.panel3.Controls.Add(this._edToggleKeyboard);
            this.panel3.Controls.Add(this._edShowAllProd);
            this.panel3.Controls.Add(this._edProdGroup);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(240, 43);
            // 
            // _btnClearFreeText
            // 
            this._btnClearFreeText.Location = new System.Drawing.Point(221, 1);
            this._btnClearFreeText.Name = "_btnClearFreeText";
            this._btnClearFreeText.Size = new System.Drawing.Size(17, 23);
            this._btnClearFreeText.TabIndex = 37;
            this._btnClearFreeText.Text = "X";
            // 
            // _edFreeText
            // 
            this._edFreeText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edFreeText.Location = new System.Drawing.Point(129, 1);
            this._edFreeText.Name = "_edFreeText";
            this._edFreeText.Size = new System.Drawing.Size(91, 23);
            this._edFreeText.TabIndex = 35;
            // 
            // _edToggleKeyboard
            // 
            this._edToggleKeyboard.Checked = true;
            this._edToggleKeyboard.CheckState = System.Windows.Forms.CheckState.Checked;
            this._edToggleKeyboard.Location = new System.Drawing.Point(3, 24);
            this._edToggleKeyboard.Name = "_edToggleKeyboard";
            this._edToggleKeyboard.Size = new System.Drawing.Size(48, 18);
            this._edToggleKeyboard.TabIndex = 34;
            this._edToggleKeyboard.Text = "Клв";
            // 
            // _edShowAllProd
            // 
            this._edShowAllProd.Location = new System.Drawing.Point(71, 24);
            this._edShowAllProd.Name = "_edShowAllProd";
            this._edShowAllProd.Size = new System.Drawing.Size(49, 18);
            this._edShowAllProd.TabIndex = 32;
            this._edShowAllProd.Text = "Все";
            // 
            // _edProdGroup
            // 
            this._edProdGroup.BackColor = System.Drawing.SystemColors.Info;
            this._edProdGroup.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this._edProdGroup.Location = new System.Drawing.Point(3, 1);
            this._edProdGroup.Name = "_edProdGroup";
            this._edProdGroup.ReadOnly = true;
            this._edProdGroup.Size = new System.Drawing.Size(107, 23);
            this._edProdGroup.TabIndex = 26;
            this._edProdGroup.Text = "Поиск по группе";
            // 
            // _pnSale
            // 
            this._pnSale.AutoScroll = true;
            this._pnSale.Controls.Add(this._pnSaleCont);
            this._pnSale.Controls.Add(this._btnGoods2);
            this._pnSale.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnSale.Location = new System.Drawing.Point(0, 0);
            this._pnSale.Name = "_pnSale";
            this._pnSale.Size = new System.Drawing.Size(240, 320);
            // 
            // _pnSaleCont
            // 
            this._pnSaleCont.Controls.Add(this._edCustomerS);
            this._pnSaleCont.Controls.Add(this._edFirmaS);
            this._pnSaleCont.Controls.Add(this.label12);
            this._pnSaleCont.Controls.Add(this._edNotesS);
            this._pnSaleCont.Controls.Add(this.label11);
            this._pnSaleCont.Controls.Add(this.label7);
            this._pnSaleCont.Controls.Add(this._btnCustomerSearchS);
            this._pnSaleCont.Controls.Add(this._btnFirmaInfoS);
            this._pnSaleCont.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnSaleCont.Location = new System.Drawing.Point(0, 0);
            this._pnSaleCont.Name = "_pnSaleCont";
            this._pnSaleCont.Size = new System.Drawing.Size(240, 114);
            // 
            // _edCustomerS
            // 
            this._edCustomerS.BackColor = System.Drawing.SystemColors.Info;
            this._edCustomerS.ContextMenu = this._mnClient;
            this._edCustomerS.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "CustomerName", true));
            this._edCustomerS.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edCustomerS.Location = new System.Drawing.Point(4, 46);
            this._edCustomerS.Name = "_edCustomerS";
            this._edCustomerS.ReadOnly = true;
            this._edCustomerS.Size = new System.Drawing.Size(192, 23);
            this._edCustomerS.TabIndex = 2;
            // 
            // _edFirmaS
            // 
            this._edFirmaS.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "FirmaId", true));
            this._edFirmaS.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edFirmaS.Location = new System.Drawing.Point(60, 3);
            this._edFirmaS.Name = "_edFirmaS";
            this._edFirmaS.Size = new System.Drawing.Size(136, 27);
            this._edFirmaS.TabIndex = 0;
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label12.Location = new System.Drawing.Point(4, 3);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 20);
            this.label12.Text = "Фирма";
            // 
            // _edNotesS
            // 
            this._edNotesS.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "Notes", true));
            this._edNotesS.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edNotesS.Location = new System.Drawing.Point(4, 88);
            this._edNotesS.Name = "_edNotesS";
            this._edNotesS.Size = new System.Drawing.Size(234, 23);
            this._edNotesS.TabIndex = 7;
            this._edNotesS.TabStop = false;
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label11.Location = new System.Drawing.Point(4, 29);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(85, 20);
            this.label11.Text = "Клиент / ТТ";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(4, 71);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(98, 20);
            this.label7.Text = "Примечания";
            // 
            // _btnCustomerSearchS
            // 
            this._btnCustomerSearchS.Location = new System.Drawing.Point(198, 46);
            this._btnCustomerSearchS.Name = "_btnCustomerSearchS";
            this._btnCustomerSearchS.Size = new System.Drawing.Size(39, 23);
            this._btnCustomerSearchS.TabIndex = 3;
            this._btnCustomerSearchS.Text = "...";
            // 
            // _btnFirmaInfoS
            // 
            this._btnFirmaInfoS.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this._btnFirmaInfoS.Location = new System.Drawing.Point(198, 3);
            this._btnFirmaInfoS.Name = "_btnFirmaInfoS";
            this._btnFirmaInfoS.Size = new System.Drawing.Size(39, 23);
            this._btnFirmaInfoS.TabIndex = 1;
            this._btnFirmaInfoS.Text = "i";
            // 
            // _btnGoods2
            // 
            this._btnGoods2.Location = new System.Drawing.Point(3, 117);
            this._btnGoods2.Name = "_btnGoods2";
            this._btnGoods2.Size = new System.Drawing.Size(72, 20);
            this._btnGoods2.TabIndex = 17;
            this._btnGoods2.Text = "Товары >";
            // 
            // _menuPanel
            // 
            this._menuPanel.BackColor = System.Drawing.Color.FromArgb(55, 145, 211);
            this._menuPanel.Controls.Add(this._btnMenu);
            this._menuPanel.Controls.Add(this._btnBack);
            this._menuPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this._menuPanel.Location = new System.Drawing.Point(149, 0);
            this._menuPanel.Name = "_menuPanel";
            this._menuPanel.Size = new System.Drawing.Size(91, 20);
            // 
            // _btnMenu
            // 
            this._btnMenu.Location = new System.Drawing.Point(1, 1);
            this._btnMenu.Name = "_btnMenu";
            this._btnMenu.Size = new System.Drawing.Size(49, 18);
            this._btnMenu.TabIndex = 3;
            this._btnMenu.Text = "Меню";
            // 
            // _btnBack
            // 
            this._btnBack.Location = new System.Drawing.Point(53, 1);
            this._btnBack.Name = "_btnBack";
            this._btnBack.Size = new System.Drawing.Size(36, 18);
            this._btnBack.TabIndex = 2;
            this._btnBack.Text = "<";
            // 
            // _btnClearProdGroup
            // 
            this._btnClearProdGroup.Location = new System.Drawing.Point(111, 1);
            this._btnClearProdGroup.Name = "_btnClearProdGroup";
            this._btnClearProdGroup.Size = new System.Drawing.Size(17, 23);
            this._btnClearProdGroup.TabIndex = 38;
            this._btnClearProdGroup.Text = "X";
            // 
            // EditStorCheckForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this._pnDetails);
            this.Controls.Add(this._pnSale);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "EditStorCheckForm";
            this.Text = "Стор-чек";
            this.Controls.SetChildIndex(this._pnSale, 0);
            this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this._pnDetails, 0);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._headerSource)).EndInit();
            this._pnDetails.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this._pnSale.ResumeLayout(false);
            this._pnSaleCont.ResumeLayout(false);
            this._menuPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Wires only the handlers that do not touch the controller; handlers that need _controller
        /// are attached in Init after it is created. Both _btnBack and _btnGoods2 toggle between
        /// the views.
        /// </summary>
        public EditStorCheckForm()
        {
            InitializeComponent();
            _commands = new Dictionary<string, EventHandler>();

            _menuItems = new OKCancelMainMenu();
            _mainMenu.MenuItems.Add(_menuItems.OK);
            _mainMenu.MenuItems.Add(_menuItems.Cancel);

            _menuItems.OK.Click += OKButton_Click;
            _menuItems.Cancel.Click += CancelButton_Click;
            
            _btnBack.Click += SwitchTabs_Click;
            _btnGoods2.Click += SwitchTabs_Click;

            _btnMenu.Click += Menu_Click;
            _edToggleKeyboard.CheckStateChanged += new EventHandler(_edToggleKeyboard_CheckStateChanged);

            _edFreeText.TextChanged += _edFreeText_TextChanged;
            _btnClearFreeText.Click += _btnClearFreeText_Click;
            _btnClearProdGroup.Click += _btnClearProdGroup_Click;
        }

        /// <summary>
        /// Creates the controller, hooks its events before calling _controller.Init(this) so that
        /// any event raised there already reaches the form, and then binds the grid and the buttons
        /// to controller sources and handlers.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // The grid layout is registered before the controller's ListSource is bound to the
            // grid below.
            _appSession.DataGridHelper.Register(_docDetails.ProdList, typeof(ProdRestDto).Name, GridDefinitions.StorCheckPodborGrid(), string.Empty, GridDecorations.PodborDecoration());

            _appSession.SubscribeToInputPanel(_edNotesS);
            
            // Copying the name and size keeps both fonts the same dimensions as the box, so only
            // the style changes when a group is picked or cleared.
            _groupSelectedFont = new Font(_edProdGroup.Font.Name, _edProdGroup.Font.Size, FontStyle.Regular);
            _groupEmptyFont = new Font(_edProdGroup.Font.Name, _edProdGroup.Font.Size, FontStyle.Italic);

            _controller = new PodborController(_appSession);
            _controller.OnTotalCalculated += new System.EventHandler<TotalsCalculatedEventArgs>(Controller_OnTotalCalculated);
            _controller.OnCurrentPosCalculated += new System.EventHandler<TotalsCalculatedEventArgs>(Controller_OnCurrentPosCalculated);
            _controller.OnProdGroupSelected += new System.EventHandler<ProdGroupDataEventArgs>(Controller_OnProdGroupSelected);
            _controller.OnCustomerLoaded += new System.EventHandler<CustomerDataEventArgs>(Controller_OnCustomerLoaded);
            _controller.Init(this);

            _docDetails.ProdList.DataSource = _controller.ListSource;

            _docDetails.ProdUnitTypes.DataSource = _controller.UnitTypesSource;

            _controller.PodborHelper.RegCountTextBox(this._docDetails.ProdCount);

            this._docDetails.BtnAddCount.Click += new System.EventHandler(_controller.PodborHelper.AddCount_Click);
            this._docDetails.BtnSubCount.Click += new System.EventHandler(_controller.PodborHelper.SubCount_Click);
            this._docDetails.BtnDopInfo.Click += new System.EventHandler(_controller.ShowDopInfoForm_For_StorCheck);

            // Toggling show-all goes straight to the controller's refresh; Open suppresses this
            // while it sets the box.
            _edShowAllProd.CheckStateChanged += _controller.RefreshList_Click;

            _btnFirmaInfoS.Click += _controller.ShowFirmaInfo_Click;
            _btnCustomerSearchS.Click += _controller.SearchCustomer_Click;

            _miCustomerInfo.Click += _controller.ShowCustomerInfo_Click;

            // The designer binds SelectedValue to FirmaId, so ValueMember "Id" must match the firm
            // ids stored in the header.
            _edFirmaS.DataSource = _appSession.DbHelper.Firms;
            _edFirmaS.DisplayMember = "Name";
            _edFirmaS.ValueMember = "Id";

            _commands.Add("История продаж", _controller.ShowSaleHistory_Click);
            _commands.Add("Изм. колонки", ShowGridProps_Click);

            // Double-clicking a grid row opens the same sale history that the menu command opens.
            _docDetails.ProdList.DoubleClick += _controller.ShowSaleHistory_Click;
            _appSession.SubscribeToInputPanel(_edFreeText);
        }

        /// <summary>
        /// Clearing fires TextChanged, which refreshes the list; if the box is already empty,
        /// TextChanged does not fire and no refresh happens.
        /// </summary>
        void _btnClearFreeText_Click(object sender, EventArgs e)
        {
            this._edFreeText.Text = string.Empty;
        }

        /// <summary>
        /// Each edit of the free text, every keystroke included, triggers a full list refresh.
        /// </summary>
        void _edFreeText_TextChanged(object sender, EventArgs e)
        {
            this._controller.Refresh();
        }

        void _btnClearProdGroup_Click(object sender, EventArgs e)
        {
            ClearFilter();
        }

        /// <summary>
        /// OpenForm loads this box from ShowKeyboardInDoc and writes its state back after the
        /// dialog closes.
        /// </summary>
        private void _edToggleKeyboard_CheckStateChanged(object sender, EventArgs e)
        {
            _docDetails.KeyboardPanel.Visible = _edToggleKeyboard.Checked;
        }

        #region Form override
        /// <summary>
        /// The group box is read-only, so a left click on it is intercepted to open the group
        /// search. The hook lives only while the form is active and is removed in OnDeactivate.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            WndProcHooker.HookWndProc(this._edProdGroup, new WndProcHooker.WndProcCallback(SearchProdGroup_Click), WndMessages.WM_LBUTTONDOWN);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            WndProcHooker.UnhookWndProc(this._edProdGroup, WndMessages.WM_LBUTTONDOWN);
        }

        /// <summary>
        /// Runs the group search through ThreadSafeExecute; setting handled keeps the click from
        /// reaching the text box itself.
        /// </summary>
        private int SearchProdGroup_Click(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled)
        {
            ThreadSafeExecute(new NoParamsDelegate(this._controller.SearchProdGroup));
            handled = true;
            return 0;
        }

        /// <summary>
        /// Enter opens the group search only in the details view, but it is reported as handled in
        /// both views. Left and Right toggle the views, and Up and every other key return false as
        /// not handled.
        /// </summary>
        protected override bool ProcessKey(Keys key)
        {
            switch (key)
            {
                case Keys.Enter:
                    if (!_headerShowed)
                        _controller.SearchProdGroup();
                    break;

                case Keys.Left:
                case Keys.Right:
                    SwitchTabs();
                    break;

                case Keys.Up:
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null off the UI thread, because control values may only be read on the thread
        /// that owns them. ProductGroup is null when no group is chosen, because ClearFilter resets
        /// the Tag.
        /// </summary>
        public override ViewFilterInfo GetFilter()
        {
            if (this.InvokeRequired)
                return null;

            return new ViewFilterInfo
                                            {
                                                ShowAllProd = _edShowAllProd.Checked,
                                                ProductGroup = this._edProdGroup.Tag as ProductGroupDto,
                                                FreeText = this._edFreeText.Text
                                            };
        }

        /// <summary>
        /// Does nothing when no group is set, which avoids a needless refresh. Resetting the Tag to
        /// null is what makes GetFilter report no group before the list is refreshed.
        /// </summary>
        private void ClearFilter()
        {
            if (this._edProdGroup.Tag != null)
            {
                this._edProdGroup.Text = string.Empty;
                this._edProdGroup.Font = _groupEmptyFont;
                this._edProdGroup.Text = "Поиск по группе";
                this._edProdGroup.Tag = null;
                this._controller.Refresh();
            }
        }

        /// <summary>
        /// ShowHeaderTab disables the grid, so this returns null while the header view is in front.
        /// </summary>
        protected override DataGrid GetActiveGrid()
        {
            if (_docDetails.ProdList.Enabled)
            {
                return _docDetails.ProdList;
            }

            return null;
        }

        #endregion

        #region Controller events

        void Controller_OnTotalCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            _lbCaption.Text = e.CalcResult;
        }

        void Controller_OnCurrentPosCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            string[] posValues = e.CalcResult.Split('\n');

            if (posValues.Length == 2)
            {
            }
        }

        /// <summary>
        /// Shows the name at once, then commits the header edits and lets the controller reload the
        /// data that depends on the customer.
        /// </summary>
        void Controller_OnCustomerLoaded(object sender, CustomerDataEventArgs e)
        {
            this._edCustomerS.Text = e.Customer.Name;
            ReloadCustomerData();
        }

        /// <summary>
        /// The group object kept in Tag is what GetFilter later passes as ProductGroup.
        /// </summary>
        void Controller_OnProdGroupSelected(object sender, ProdGroupDataEventArgs e)
        {
            this._edProdGroup.Font = _groupSelectedFont;
            this._edProdGroup.Text = e.ProductGroup.Name;
            this._edProdGroup.Tag = e.ProductGroup;
        }
        #endregion

        /// <summary>
        /// EndEdit pushes pending bound edits, for example a changed firm, into DocHeader before
        /// the controller reloads.
        /// </summary>
        private void ReloadCustomerData()
        {
            this._headerSource.EndEdit();
            _controller.ReloadCustomerData();
        }

        #region Implementation of IView

        /// <summary>
        /// Clearing _docDto marks the session as a new document for OKClicked.
        /// </summary>
        public void New(int? customerId)
        {
            _docDto = null;
            Open(_docDto, customerId);
        }

        public void Edit(DocDto dto)
        {
            this._docDto = dto;
            Open(dto, null);
        }

        /// <summary>
        /// Show-all is set while controller events are disabled, so RefreshList_Click does not
        /// refresh before the document is opened; the finally block re-enables events even if
        /// setting the box throws.
        /// </summary>
        private void Open(DocDto dto, int? customerId)
        {
            _controller.DisableEvents();
            try
            {
                this._edShowAllProd.Checked = true;
            }
            finally
            {
                _controller.EnableEvents();
            }
            // GPS is started by the user for the time the document is open. Closing the form,
            // saved or not, switches it back to Execution.
            _appSession.GpsManager.GPSState = GPSState.StartedByUser;
            _controller.Open(DocType.StorCheck, dto, customerId);

            OpenForm();
        }

        /// <summary>
        /// The header view comes first, and DocHeader is added as the binding source's single item
        /// so the bound controls show it. Grid settings are loaded under the form's Name.
        /// </summary>
        private void OpenForm()
        {
            ShowHeaderTab();

            _headerSource.Add(_controller.DocHeader);
            SetReadOnlyState(_controller.DocHeader.ReadOnly);

            _appSession.DataGridHelper.LoadGridSettings(_docDetails.ProdList, Name);

            _edToggleKeyboard.Checked = _appSession.AppSettings.ShowKeyboardInDoc;

            // ShowDialog blocks until the form closes, so the lines after it run once per
            // document. They put GPS back to Execution, save the keyboard setting and clear the
            // state for the next New or Edit on this form instance.
            ShowDialog();
            _appSession.GpsManager.GPSState = GPSState.Execution;

            _appSession.AppSettings.ShowKeyboardInDoc = _edToggleKeyboard.Checked;

            ResetData();
        }

        /// <summary>
        /// Empties _headerSource so the next OpenForm adds exactly one header; without Clear, a
        /// second Add would leave the old header as the current item.
        /// </summary>
        private void ResetData()
        {
            this._edCustomerS.Text = string.Empty;
            _headerSource.Clear();
            _controller.ResetData();
        }

        /// <summary>
        /// Disabling _pnSaleCont locks the firm, customer and notes controls together.
        /// </summary>
        private void SetReadOnlyState(bool readOnly)
        {
            _pnSaleCont.Enabled = !readOnly;
            _docDetails.ReadOnly = readOnly;
            // OK follows the header panel, so a read-only document can only be closed with Cancel,
            // never saved.
            _menuItems.OK.Enabled = _pnSaleCont.Enabled;
        }

        #endregion

        #region Command processing
        /// <summary>
        /// A read-only document closes without saving. Otherwise pending edits are committed and
        /// the controller saves. Only on success are GPS info written and the form closed, with a
        /// new document and an edited one passing different arguments; a failed save leaves the
        /// form open.
        /// </summary>
        protected override void OKClicked()
        {
            if (_controller.DocHeader.ReadOnly)
            {
                base.OKClicked();
                return;
            }

            _headerSource.EndEdit();
            if (_controller.ChangesSaved())
            {
                if (this._docDto == null)
                {
                    _appSession.GpsManager.WriteInfoRightNow(40, -1);
                }
                else
                {
                    _appSession.GpsManager.WriteInfoRightNow(41, _docDto.CustomerId);
                }

                _appSession.GpsManager.GPSState = GPSState.Execution;
                base.OKClicked();
            }
        }

        /// <summary>
        /// A read-only document closes at once. Otherwise the user must confirm: answering No keeps
        /// the form open, and Yes discards the changes through the controller before closing.
        /// </summary>
        protected override void CancelClicked()
        {
            if (_controller.DocHeader.ReadOnly)
            {
                base.CancelClicked();
                return;
            }

            if (MessageBox.Show("Вы действительно хотите закрыть накладную?", "Отмена", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                return;
            }

            _controller.CancelChanges();

            base.CancelClicked();
        }

        #endregion

        /// <summary>
        /// Toggles on _headerShowed; going to the details view can be refused by validation, in
        /// which case the state stays unchanged.
        /// </summary>
        private void SwitchTabs()
        {
            if (_headerShowed)
            {
                ShowDetailsTab();
            }
            else
            {
                ShowHeaderTab();
            }
        }

        /// <summary>
        /// Hiding the menu panel and disabling the grid makes GetActiveGrid return null and leaves
        /// the menu commands unavailable in this view.
        /// </summary>
        private void ShowHeaderTab()
        {
            _headerShowed = true;
            _docDetails.UpDown.Visible = false;
            _menuPanel.Visible = false;
            _docDetails.ProdList.Enabled = false;
            _pnSale.BringToFront();
        }

        /// <summary>
        /// EndEdit comes first so ValidateData sees the committed header values. If validation
        /// fails, the header view stays in front and _headerShowed remains true.
        /// </summary>
        private void ShowDetailsTab()
        {
            _headerSource.EndEdit();
            if (_controller.ValidateData())
            {
                _headerShowed = false;
                if (_appSession.AppSettings.ShowUpDown)
                {
                    _docDetails.UpDown.Visible = true;
                }
                _menuPanel.Visible = true;
                _docDetails.ProdList.Enabled = true;
                _pnDetails.BringToFront();
            }
        }

        private void SwitchTabs_Click(object sender, EventArgs e)
        {
            SwitchTabs();
        }

        private void ShowFilter_Click(object sender, EventArgs e)
        {
            ProcessKey(Keys.Enter);
        }

        /// <summary>
        /// Shows the captions registered in _commands in Init as a context menu.
        /// </summary>
        private void Menu_Click(object sender, EventArgs e)
        {
            _appSession.GlobalCommands.ShowContextMenu(this._commands);
        }
    }
}
