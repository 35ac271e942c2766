/*
 * Edits one request or sale document: a header of customer, firm, payment, tax, price, storage,
 * discount and notes, plus a product list where quantities are picked. Three panels fill the same
 * client area: a request header, a sale header and the product details. SwitchTabs brings the
 * right one to the front. The header controls on both header panels bind through _headerSource to
 * the controller's DocHeader. Init must run first, because it obtains the PodborController and
 * wires the lists and events. Each open path then calls the controller and OpenForm, which shows
 * the form as a modal dialog and clears the header state when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Common;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using Common.GPS;

using NorviTor.Classes;
using NorviTor.Controls;

namespace NorviTor.Forms
{
    /// <summary>
    /// Форма создания/редактирования реализации или предварительного заказа
    /// </summary>
    public class EditRequestForm : BaseForm
    {
        /// <summary>
        /// Context menu shared by both customer boxes and the request notes box. Open replaces its
        /// items with the controller's list on every call and hooks each item to CommentItem_Click.
        /// </summary>
        private ContextMenu _mnClient;
        private MenuItem _miCustomerInfo;
        /// <summary>
        /// Binding source typed as DocDto. OpenForm adds the controller's header to it, and
        /// ResetData clears it after the dialog closes. Every bound header control on both panels
        /// reads and writes through it.
        /// </summary>
        private BindingSource _headerSource;
        /// <summary>
        /// Header panel for requests. ShowHeaderTab brings it to the front when _docType is
        /// Request.
        /// </summary>
        private Panel _pnRequest;
        private Panel _pnRequestCont;
        private ComboBox _edDeliveryTypeR;
        private DateTimePicker _dtDeliveryR;
        private ComboBox _edTaxTypeR;
        private ComboBox _edPayTypeR;
        private TextBox _edCustomerR;
        private Button _btnCustomerSearchR;
        private Button _btnFirmaInfoR;
        private ComboBox _edFirmaR;
        private Label label6;
        private Label label2;
        private Label label1;
        private TextBox _edNotesR;
        private Button _btnGoods2;
        /// <summary>
        /// Product-selection panel. ShowDetailsTab brings it to the front once the header
        /// validates.
        /// </summary>
        private Panel _pnDetails;
        private DocDetails _docDetails;
        private Panel panel3;
        private CheckBox _edShowAllProd;
        /// <summary>
        /// Read-only box showing the selected product group. Its Tag holds the selected
        /// ProductGroupDto, or null when no group is chosen.
        /// </summary>
        private TextBox _edProdGroup;
        /// <summary>
        /// Header panel for sales. ShowHeaderTab brings it to the front when _docType is Sale.
        /// </summary>
        private Panel _pnSale;
        private Panel _pnSaleCont;
        private ComboBox _edTaxTypeS;
        private ComboBox _edPayTypeS;
        private TextBox _edNotesS;
        private TextBox _edCustomerS;
        private Button _btnCustomerSearchS;
        private Button _btnFirmaInfoS;
        private ComboBox _edFirmaS;
        private Label label7;
        private Label label11;
        private Label label12;
        private ComboBox _edPriceCategorS;
        private Label label13;
        private ComboBox _edPriceCategorR;
        private Label label14;
        private Label label15;
        private NumericTextBox _edDiscS;
        private NumericTextBox _edDiscR;
        private Label label16;
        private Label label9;
        private Label label4;
        private ComboBox _edStorageS;
        private Label label3;
        private CheckBox _edShowNotSpec;
        private CheckBox _edToggleKeyboard;
        private TextBox _edFreeText;
        private Button _btnClearFreeText;
        private Panel _menuPanel;
        public Button _btnMenu;
        public Button _btnBack;
        private Button _btnGoods;
        private Button _btnClearProdGroup;
        /// <summary>
        /// Maps a menu caption to its handler. Init fills it, and Menu_Click passes the whole map
        /// to the global context menu.
        /// </summary>
        private readonly Dictionary<string, EventHandler> _commands;
        /// <summary>
        /// Regular-style copy of the group box font, created in Init, and used once a group is
        /// chosen.
        /// </summary>
        private Font _groupSelectedFont;
        /// <summary>
        /// Italic copy of the group box font, used with the placeholder text when no group is
        /// chosen.
        /// </summary>
        private Font _groupEmptyFont;
        /// <summary>
        /// Provides the OK and Cancel items that the constructor adds to the base form's main menu.
        /// </summary>
        readonly OKCancelMainMenu _menuItems; 

        #region Designer

        /// <summary>
        /// Owns components created by the designer, such as the binding source, so Dispose can
        /// release them together.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the designer container only on an explicit dispose, then lets the base form
        /// dispose the controls.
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
        /// Builds the layout for a 240-pixel-wide screen. Binds each header editor on both panels
        /// to the matching DocDto property through _headerSource, so the request and sale editors
        /// of one field share a value.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._headerSource = new System.Windows.Forms.BindingSource(this.components);
            this._mnClient = new System.Windows.Forms.ContextMenu();
            this._miCustomerInfo = new System.Windows.Forms.MenuItem();
            this._pnRequest = new System.Windows.Forms.Panel();
            this._pnRequestCont = new System.Windows.Forms.Panel();
            this._edFirmaR = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._edPriceCategorR = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._edDiscR = new NorviTor.Controls.NumericTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this._btnFirmaInfoR = new System.Windows.Forms.Button();
            this._edNotesR = new System.Windows.Forms.TextBox();
            this._btnCustomerSearchR = new System.Windows.Forms.Button();
            this._edDeliveryTypeR = new System.Windows.Forms.ComboBox();
            this._edCustomerR = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this._edPayTypeR = new System.Windows.Forms.ComboBox();
            this._dtDeliveryR = new System.Windows.Forms.DateTimePicker();
            this._edTaxTypeR = new System.Windows.Forms.ComboBox();
            this._btnGoods2 = new System.Windows.Forms.Button();
            this._pnDetails = new System.Windows.Forms.Panel();
            this._docDetails = new NorviTor.Controls.DocDetails();
            this.panel3 = new System.Windows.Forms.Panel();
            this._btnClearProdGroup = new System.Windows.Forms.Button();
            this._btnClearFreeText = new System.Windows.Forms.Button();
            this._edFreeText = new System.Windows.Forms.TextBox();
            this._edToggleKeyboard = new System.Windows.Forms.CheckBox();
            this._edShowNotSpec = new System.Windows.Forms.CheckBox();
            this._edProdGroup = new System.Windows.Forms.TextBox();
            this._edShowAllProd = new System.Windows.Forms.CheckBox();
            this._pnSale = new System.Windows.Forms.Panel();
            this._pnSaleCont = new System.Windows.Forms.Panel();
            this._edNotesS = new System.Windows.Forms.TextBox();
            this._edFirmaS = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this._edPriceCategorS = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this._edTaxTypeS = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this._edStorageS = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this._edPayTypeS = new System.Windows.Forms.ComboBox();
            this._btnFirmaInfoS = new System.Windows.Forms.Button();
            this._edDiscS = new NorviTor.Controls.NumericTextBox();
            this._btnCustomerSearchS = new System.Windows.Forms.Button();
            this._edCustomerS = new System.Windows.Forms.TextBox();
            this._btnGoods = new System.Windows.Forms.Button();
            this._menuPanel = new System.Windows.Forms.Panel();
            this._btnMenu = new System.Windows.Forms.Button();
            this._btnBack = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._headerSource)).BeginInit();
            this._pnRequest.SuspendLayout();
            this._pnRequestCont.SuspendLayout();
            this._pnDetails.SuspendLayout();
            this.panel3.SuspendLayout();
            this._pnSale.SuspendLayout();
            this._pnSaleCont.SuspendLayout();
            this._menuPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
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
            this._pnInputPanelSite.Location = new System.Drawing.Point(0, 268);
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
            // _pnRequest
            // 
            this._pnRequest.AutoScroll = true;
            this._pnRequest.Controls.Add(this._pnRequestCont);
            this._pnRequest.Controls.Add(this._btnGoods2);
            this._pnRequest.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnRequest.Location = new System.Drawing.Point(0, 0);
            this._pnRequest.Name = "_pnRequest";
            this._pnRequest.Size = new System.Drawing.Size(240, 268);
            // 
            // _pnRequestCont
            // 
            this._pnRequestCont.Controls.Add(this._edFirmaR);
            this._pnRequestCont.Controls.Add(this.label6);
            this._pnRequestCont.Controls.Add(this.label14);
            this._pnRequestCont.Controls.Add(this.label1);
            this._pnRequestCont.Controls.Add(this._edPriceCategorR);
            this._pnRequestCont.Controls.Add(this.label2);
            this._pnRequestCont.Controls.Add(this._edDiscR);
            this._pnRequestCont.Controls.Add(this.label4);
            this._pnRequestCont.Controls.Add(this.label16);
            this._pnRequestCont.Controls.Add(this._btnFirmaInfoR);
            this._pnRequestCont.Controls.Add(this._edNotesR);
            this._pnRequestCont.Controls.Add(this._btnCustomerSearchR);
            this._pnRequestCont.Controls.Add(this._edDeliveryTypeR);
            this._pnRequestCont.Controls.Add(this._edCustomerR);
            this._pnRequestCont.Controls.Add(this.label9);
            this._pnRequestCont.Controls.Add(this._edPayTypeR);
            this._pnRequestCont.Controls.Add(this._dtDeliveryR);
            this._pnRequestCont.Controls.Add(this._edTaxTypeR);
            this._pnRequestCont.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnRequestCont.Location = new System.Drawing.Point(0, 0);
            this._pnRequestCont.Name = "_pnRequestCont";
            this._pnRequestCont.Size = new System.Drawing.Size(240, 195);
            // 
            // _edFirmaR
            // 
            this._edFirmaR.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "FirmaId", true));
            this._edFirmaR.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edFirmaR.Location = new System.Drawing.Point(59, 3);
            this._edFirmaR.Name = "_edFirmaR";
            this._edFirmaR.Size = new System.Drawing.Size(136, 27);
            this._edFirmaR.TabIndex = 0;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(3, 172);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 16);
            this.label6.Text = "Примечания";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(2, 123);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(97, 20);
            this.label14.Text = "Категория цены";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 16);
            this.label1.Text = "Фирма";
            // 
            // _edPriceCategorR
            // 
            this._edPriceCategorR.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "PriceId", true));
            this._edPriceCategorR.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edPriceCategorR.Location = new System.Drawing.Point(100, 120);
            this._edPriceCategorR.Name = "_edPriceCategorR";
            this._edPriceCategorR.Size = new System.Drawing.Size(137, 27);
            this._edPriceCategorR.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(3, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 16);
            this.label2.Text = "Клиент";
            // 
            // _edDiscR
            // 
            this._edDiscR.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "Discount", true));
            this._edDiscR.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edDiscR.Location = new System.Drawing.Point(100, 146);
            this._edDiscR.Name = "_edDiscR";
            this._edDiscR.NumericValueType = NorviTor.Controls.NumericValueTypes.Int;
            this._edDiscR.Size = new System.Drawing.Size(73, 23);
            this._edDiscR.TabIndex = 9;
            this._edDiscR.TabStop = false;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label4.Location = new System.Drawing.Point(3, 51);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 16);
            this.label4.Text = "Доставка";
            // 
            // label16
            // 
            this.label16.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label16.Location = new System.Drawing.Point(3, 148);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(91, 20);
            this.label16.Text = "Скидка, %";
            // 
            // _btnFirmaInfoR
            // 
            this._btnFirmaInfoR.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this._btnFirmaInfoR.Location = new System.Drawing.Point(198, 3);
            this._btnFirmaInfoR.Name = "_btnFirmaInfoR";
            this._btnFirmaInfoR.Size = new System.Drawing.Size(39, 23);
            this._btnFirmaInfoR.TabIndex = 1;
            this._btnFirmaInfoR.Text = "i";
            // 
            // _edNotesR
            // 
            this._edNotesR.ContextMenu = this._mnClient;
            this._edNotesR.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "Notes", true));
            this._edNotesR.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edNotesR.Location = new System.Drawing.Point(100, 171);
            this._edNotesR.Name = "_edNotesR";
            this._edNotesR.Size = new System.Drawing.Size(137, 23);
            this._edNotesR.TabIndex = 10;
            this._edNotesR.TabStop = false;
            // 
            // _btnCustomerSearchR
            // 
            this._btnCustomerSearchR.Location = new System.Drawing.Point(198, 28);
            this._btnCustomerSearchR.Name = "_btnCustomerSearchR";
            this._btnCustomerSearchR.Size = new System.Drawing.Size(39, 23);
            this._btnCustomerSearchR.TabIndex = 3;
            this._btnCustomerSearchR.Text = "...";
            // 
            // _edDeliveryTypeR
            // 
            this._edDeliveryTypeR.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "DeliveryTypeId", true));
            this._edDeliveryTypeR.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edDeliveryTypeR.Location = new System.Drawing.Point(100, 68);
            this._edDeliveryTypeR.Name = "_edDeliveryTypeR";
            this._edDeliveryTypeR.Size = new System.Drawing.Size(137, 27);
            this._edDeliveryTypeR.TabIndex = 5;
            // 
            // _edCustomerR
            // 
            this._edCustomerR.BackColor = System.Drawing.SystemColors.Info;
            this._edCustomerR.ContextMenu = this._mnClient;
            this._edCustomerR.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "CustomerName", true));
            this._edCustomerR.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edCustomerR.Location = new System.Drawing.Point(59, 28);
            this._edCustomerR.Name = "_edCustomerR";
            this._edCustomerR.ReadOnly = true;
            this._edCustomerR.Size = new System.Drawing.Size(136, 23);
            this._edCustomerR.TabIndex = 2;
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label9.Location = new System.Drawing.Point(100, 51);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(91, 16);
            this.label9.Text = "Вид доставки";
            // 
            // _edPayTypeR
            // 
            this._edPayTypeR.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "PayType", true));
            this._edPayTypeR.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edPayTypeR.Location = new System.Drawing.Point(100, 94);
            this._edPayTypeR.Name = "_edPayTypeR";
            this._edPayTypeR.Size = new System.Drawing.Size(137, 27);
            this._edPayTypeR.TabIndex = 7;
            // 
            // _dtDeliveryR
            // 
            this._dtDeliveryR.DataBindings.Add(new System.Windows.Forms.Binding("Value", this._headerSource, "DeliveryDate", true));
            this._dtDeliveryR.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._dtDeliveryR.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._dtDeliveryR.Location = new System.Drawing.Point(3, 68);
            this._dtDeliveryR.Name = "_dtDeliveryR";
            this._dtDeliveryR.Size = new System.Drawing.Size(91, 24);
            this._dtDeliveryR.TabIndex = 4;
            // 
            // _edTaxTypeR
            // 
            this._edTaxTypeR.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "TaxType", true));
            this._edTaxTypeR.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edTaxTypeR.Location = new System.Drawing.Point(3, 94);
            this._edTaxTypeR.Name = "_edTaxTypeR";
            this._edTaxTypeR.Size = new System.Drawing.Size(91, 27);
            this._edTaxTypeR.TabIndex = 6;
            // 
            // _btnGoods2
            // 
            this._btnGoods2.Location = new System.Drawing.Point(3, 197);
            this._btnGoods2.Name = "_btnGoods2";
            this._btnGoods2.Size = new System.Drawing.Size(72, 20);
            this._btnGoods2.TabIndex = 16;
            this._btnGoods2.Text = "Товары >";
            // 
            // _pnDetails
            // 
            this._pnDetails.Controls.Add(this._docDetails);
            this._pnDetails.Controls.Add(this.panel3);
            this._pnDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnDetails.Location = new System.Drawing.Point(0, 0);
            this._pnDetails.Name = "_pnDetails";
            this._pnDetails.Size = new System.Drawing.Size(240, 268);
            // 
            // _docDetails
            // 
            this._docDetails.BackColor = System.Drawing.Color.White;
            this._docDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this._docDetails.Location = new System.Drawing.Point(0, 43);
            this._docDetails.Name = "_docDetails";
            this._docDetails.ProdListMenu = null;
            this._docDetails.ReadOnly = true;
            this._docDetails.Size = new System.Drawing.Size(240, 225);
            this._docDetails.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this._btnClearProdGroup);
            this.panel3.Controls.Add(this._btnClearFreeText);
            this.panel3.Controls.Add(this._edFreeText);
            this.panel3.Controls.Add(this._edToggleKeyboard);
            this.panel3.Controls.Add(this._edShowNotSpec);
            this.panel3.Controls.Add(this._edProdGroup);
            this.panel3.Controls.Add(this._edShowAllProd);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(240, 43);
            // 
            // _btnClearProdGroup
            // 
            this._btnClearProdGroup.Location = new System.Drawing.Point(111, 1);
            this._btnClearProdGroup.Name = "_btnClearProdGroup";
            this._btnClearProdGroup.Size = new System.Drawing.Size(17, 23);
            this._btnClearProdGroup.TabIndex = 38;
            this._btnClearProdGroup.Text = "X";
            // 
            // _btnClearFreeText
            // 
            this._btnClearFreeText.Location = new System.Drawing.Point(220, 1);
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
            this._edFreeText.Size = new System.Drawing.Size(90, 23);
            this._edFreeText.TabIndex = 31;
            // 
            // _edToggleKeyboard
            // 
            this._edToggleKeyboard.Checked = true;
            this._edToggleKeyboard.CheckState = System.Windows.Forms.CheckState.Checked;
            this._edToggleKeyboard.Location = new System.Drawing.Point(3, 24);
            this._edToggleKeyboard.Name = "_edToggleKeyboard";
            this._edToggleKeyboard.Size = new System.Drawing.Size(48, 18);
            this._edToggleKeyboard.TabIndex = 30;
            this._edToggleKeyboard.Text = "Клв";
            // 
            // _edShowNotSpec
            // 
            this._edShowNotSpec.Location = new System.Drawing.Point(125, 24);
            this._edShowNotSpec.Name = "_edShowNotSpec";
            this._edShowNotSpec.Size = new System.Drawing.Size(112, 18);
            this._edShowNotSpec.TabIndex = 29;
            this._edShowNotSpec.Text = "Спецификация";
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
            // _edShowAllProd
            // 
            this._edShowAllProd.Location = new System.Drawing.Point(70, 24);
            this._edShowAllProd.Name = "_edShowAllProd";
            this._edShowAllProd.Size = new System.Drawing.Size(49, 18);
            this._edShowAllProd.TabIndex = 28;
            this._edShowAllProd.Text = "Все";
            // 
            // _pnSale
            // 
            this._pnSale.AutoScroll = true;
            this._pnSale.Controls.Add(this._pnSaleCont);
            this._pnSale.Controls.Add(this._btnGoods);
            this._pnSale.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnSale.Location = new System.Drawing.Point(0, 20);
            this._pnSale.Name = "_pnSale";
            this._pnSale.Size = new System.Drawing.Size(240, 248);
            // 
            // _pnSaleCont
            // 
            this._pnSaleCont.Controls.Add(this._edNotesS);
            this._pnSaleCont.Controls.Add(this._edFirmaS);
            this._pnSaleCont.Controls.Add(this.label12);
            this._pnSaleCont.Controls.Add(this.label13);
            this._pnSaleCont.Controls.Add(this.label11);
            this._pnSaleCont.Controls.Add(this._edPriceCategorS);
            this._pnSaleCont.Controls.Add(this.label3);
            this._pnSaleCont.Controls.Add(this._edTaxTypeS);
            this._pnSaleCont.Controls.Add(this.label7);
            this._pnSaleCont.Controls.Add(this._edStorageS);
            this._pnSaleCont.Controls.Add(this.label15);
            this._pnSaleCont.Controls.Add(this._edPayTypeS);
            this._pnSaleCont.Controls.Add(this._btnFirmaInfoS);
            this._pnSaleCont.Controls.Add(this._edDiscS);
            this._pnSaleCont.Controls.Add(this._btnCustomerSearchS);
            this._pnSaleCont.Controls.Add(this._edCustomerS);
            this._pnSaleCont.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnSaleCont.Location = new System.Drawing.Point(0, 0);
            this._pnSaleCont.Name = "_pnSaleCont";
            this._pnSaleCont.Size = new System.Drawing.Size(240, 191);
            // 
            // _edNotesS
            // 
            this._edNotesS.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "Notes", true));
            this._edNotesS.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edNotesS.Location = new System.Drawing.Point(3, 168);
            this._edNotesS.Name = "_edNotesS";
            this._edNotesS.Size = new System.Drawing.Size(234, 23);
            this._edNotesS.TabIndex = 9;
            this._edNotesS.TabStop = false;
            // 
            // _edFirmaS
            // 
            this._edFirmaS.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "FirmaId", true));
            this._edFirmaS.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edFirmaS.Location = new System.Drawing.Point(59, 3);
            this._edFirmaS.Name = "_edFirmaS";
            this._edFirmaS.Size = new System.Drawing.Size(136, 27);
            this._edFirmaS.TabIndex = 0;
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label12.Location = new System.Drawing.Point(3, 3);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 20);
            this.label12.Text = "Фирма";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(2, 107);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(98, 20);
            this.label13.Text = "Категория цены";
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label11.Location = new System.Drawing.Point(3, 28);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(50, 20);
            this.label11.Text = "Клиент";
            // 
            // _edPriceCategorS
            // 
            this._edPriceCategorS.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "PriceId", true));
            this._edPriceCategorS.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edPriceCategorS.Location = new System.Drawing.Point(100, 104);
            this._edPriceCategorS.Name = "_edPriceCategorS";
            this._edPriceCategorS.Size = new System.Drawing.Size(137, 27);
            this._edPriceCategorS.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(3, 53);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 20);
            this.label3.Text = "Склад";
            // 
            // _edTaxTypeS
            // 
            this._edTaxTypeS.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "TaxType", true));
            this._edTaxTypeS.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edTaxTypeS.Location = new System.Drawing.Point(3, 79);
            this._edTaxTypeS.Name = "_edTaxTypeS";
            this._edTaxTypeS.Size = new System.Drawing.Size(91, 27);
            this._edTaxTypeS.TabIndex = 5;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(3, 152);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(98, 20);
            this.label7.Text = "Примечания";
            // 
            // _edStorageS
            // 
            this._edStorageS.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "StorageId", true));
            this._edStorageS.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edStorageS.Location = new System.Drawing.Point(59, 53);
            this._edStorageS.Name = "_edStorageS";
            this._edStorageS.Size = new System.Drawing.Size(178, 27);
            this._edStorageS.TabIndex = 4;
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label15.Location = new System.Drawing.Point(3, 132);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(91, 20);
            this.label15.Text = "Скидка, %";
            // 
            // _edPayTypeS
            // 
            this._edPayTypeS.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "PayType", true));
            this._edPayTypeS.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this._edPayTypeS.Location = new System.Drawing.Point(100, 79);
            this._edPayTypeS.Name = "_edPayTypeS";
            this._edPayTypeS.Size = new System.Drawing.Size(137, 27);
            this._edPayTypeS.TabIndex = 6;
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
            // _edDiscS
            // 
            this._edDiscS.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "Discount", true));
            this._edDiscS.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edDiscS.Location = new System.Drawing.Point(100, 131);
            this._edDiscS.Name = "_edDiscS";
            this._edDiscS.NumericValueType = NorviTor.Controls.NumericValueTypes.Int;
            this._edDiscS.Size = new System.Drawing.Size(73, 23);
            this._edDiscS.TabIndex = 8;
            this._edDiscS.TabStop = false;
            // 
            // _btnCustomerSearchS
            // 
            this._btnCustomerSearchS.Location = new System.Drawing.Point(198, 28);
            this._btnCustomerSearchS.Name = "_btnCustomerSearchS";
            this._btnCustomerSearchS.Size = new System.Drawing.Size(39, 23);
            this._btnCustomerSearchS.TabIndex = 3;
            this._btnCustomerSearchS.Text = "...";
            // 
            // _edCustomerS
            // 
            this._edCustomerS.BackColor = System.Drawing.SystemColors.Info;
            this._edCustomerS.ContextMenu = this._mnClient;
            this._edCustomerS.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "CustomerName", true));
            this._edCustomerS.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._edCustomerS.Location = new System.Drawing.Point(59, 28);
            this._edCustomerS.Name = "_edCustomerS";
            this._edCustomerS.ReadOnly = true;
            this._edCustomerS.Size = new System.Drawing.Size(136, 23);
            this._edCustomerS.TabIndex = 2;
            // 
            // _btnGoods
            // 
            this._btnGoods.Location = new System.Drawing.Point(3, 197);
            this._btnGoods.Name = "_btnGoods";
            this._btnGoods.Size = new System.Drawing.Size(72, 20);
            this._btnGoods.TabIndex = 15;
            this._btnGoods.Text = "Товары >";
            // 
            // _menuPanel
            // 
            this._menuPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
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
            // EditRequestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this._pnSale);
            this.Controls.Add(this._pnRequest);
            this.Controls.Add(this._pnDetails);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "EditRequestForm";
            this.Text = "Заказ";
            this.Controls.SetChildIndex(this._pnDetails, 0);
            this.Controls.SetChildIndex(this._pnRequest, 0);
            this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this._pnSale, 0);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._headerSource)).EndInit();
            this._pnRequest.ResumeLayout(false);
            this._pnRequestCont.ResumeLayout(false);
            this._pnDetails.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this._pnSale.ResumeLayout(false);
            this._pnSaleCont.ResumeLayout(false);
            this._menuPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Fields

        /// <summary>
        /// Chooses which header panel is shown, which combo handlers react to changes, and which
        /// location event code OK writes.
        /// </summary>
        private Common.Classes.DocType _docType;
        /// <summary>
        /// Null for every new document, including copies and requests created from a stock check.
        /// It holds the edited document only after Edit. OKClicked uses it to tell new documents
        /// from edited ones.
        /// </summary>
        private DocDto _docDto;
        /// <summary>
        /// Set in Init. Every open method, handler and key action uses it, so none of them may run
        /// before Init.
        /// </summary>
        private PodborController _controller;
        /// <summary>
        /// True while a header panel is in front. SwitchTabs and the Enter key branch on it.
        /// </summary>
        private bool _headerShowed = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        public EditRequestForm()
        {
            // Must come first, because every handler below attaches to a control that
            // InitializeComponent creates.
            InitializeComponent();
            _commands = new Dictionary<string, EventHandler>();
            _menuItems = new OKCancelMainMenu();
            // OK and Cancel go into the base form's main menu. Their clicks reach OKClicked and
            // CancelClicked through the base form's handlers.
            _mainMenu.MenuItems.Add(_menuItems.OK);
            _mainMenu.MenuItems.Add(_menuItems.Cancel);
            _menuItems.OK.Click += new EventHandler(OKButton_Click);
            _menuItems.Cancel.Click += new EventHandler(CancelButton_Click);
            _btnMenu.Click += new EventHandler(Menu_Click);
            // Back and both Goods buttons share one handler. Each click toggles the tab instead of
            // going to a fixed one.
            _btnBack.Click += new EventHandler(SwitchTabs_Click);
            _btnGoods.Click += new EventHandler(SwitchTabs_Click);
            _btnGoods2.Click += new EventHandler(SwitchTabs_Click);
            _edToggleKeyboard.CheckStateChanged += new EventHandler(_edToggleKeyboard_CheckStateChanged);
            _edFreeText.TextChanged += new EventHandler(_edFreeText_TextChanged);
            _btnClearFreeText.Click += new EventHandler(_btnClearFreeText_Click);
            _btnClearProdGroup.Click += new EventHandler(_btnClearProdGroup_Click);
        }

        #endregion

        #region BaseForm Methods

        /// <summary>
        /// Wires the form to the session and the PodborController. It registers the grid, takes the
        /// controller, binds the grids to its sources, and fills every lookup combo. The open
        /// methods depend on all of this being done.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // The grid is registered under the ProdRestDto type name with the column definitions
            // and decorations used for product selection.
            _appSession.DataGridHelper.Register(_docDetails.ProdList, 
                typeof(ProdRestDto).Name, 
                GridDefinitions.PodborGrid(), 
                string.Empty, 
                GridDecorations.PodborDecoration());

            // The notes and discount boxes of both panels, and the free-text box further down, are
            // tied to the device input panel.
            _appSession.SubscribeToInputPanel(_edNotesR);
            _appSession.SubscribeToInputPanel(_edDiscR);
            _appSession.SubscribeToInputPanel(_edNotesS);
            _appSession.SubscribeToInputPanel(_edDiscS);
            // Both fonts copy the designer font's name and size and differ only in style, so
            // switching between them does not resize the text.
            _groupSelectedFont = new Font(_edProdGroup.Font.Name, _edProdGroup.Font.Size, FontStyle.Regular);
            _groupEmptyFont = new Font(_edProdGroup.Font.Name, _edProdGroup.Font.Size, FontStyle.Italic);

            _controller = _appSession.ControllerManager.GetController<PodborController>();
            _controller.OnTotalCalculated += new EventHandler<TotalsCalculatedEventArgs>(Controller_OnTotalCalculated);
            _controller.OnCurrentPosCalculated += new EventHandler<TotalsCalculatedEventArgs>(Controller_OnCurrentPosCalculated);
            _controller.OnProdGroupSelected += new EventHandler<ProdGroupDataEventArgs>(Controller_OnProdGroupSelected);
            _controller.OnCustomerLoaded += new EventHandler<CustomerDataEventArgs>(Controller_OnCustomerLoaded);
            // All controller events are subscribed before Init, so nothing the controller raises
            // during Init is missed.
            _controller.Init(this);

            // Both grids bind to the controller's sources, which exist only after Init has run.
            _docDetails.ProdList.DataSource = _controller.ListSource;
            _docDetails.ProdUnitTypes.DataSource = _controller.UnitTypesSource;
            // Lets the controller's helper read and update the quantity box that the add and
            // subtract buttons below act on.
            _controller.PodborHelper.RegCountTextBox(_docDetails.ProdCount);

            _docDetails.BtnAddCount.Click += new EventHandler(_controller.PodborHelper.AddCount_Click);
            _docDetails.BtnSubCount.Click += new EventHandler(_controller.PodborHelper.SubCount_Click);
            _docDetails.BtnDopInfo.Click += new EventHandler(_controller.ShowDopInfoForm_Notes_Click);
            // Toggling "all products" asks the controller for a new list directly. Open and
            // OpenCopy suppress controller events while they set this checkbox.
            _edShowAllProd.CheckStateChanged += new EventHandler(_controller.RefreshList_Click);
            
            // The request and sale buttons call the same controller handlers, because both panels
            // edit the same header.
            _btnFirmaInfoR.Click += new EventHandler(_controller.ShowFirmaInfo_Click);
            _btnFirmaInfoS.Click += new EventHandler(_controller.ShowFirmaInfo_Click);
            _btnCustomerSearchR.Click += new EventHandler(_controller.SearchCustomer_Click);
            _btnCustomerSearchS.Click += new EventHandler(_controller.SearchCustomer_Click);
            _miCustomerInfo.Click += new EventHandler(_controller.ShowCustomerInfo_Click);

            // Each lookup pair gets the same list object. On one form WinForms then gives the pair
            // a single shared position, and the doc-type checks in the combo handlers keep one
            // change from reloading twice.
            _edFirmaR.DataSource = _appSession.DbHelper.Firms;
            _edFirmaR.DisplayMember = "Name";
            _edFirmaR.ValueMember = "Id";
            _edFirmaS.DataSource = _appSession.DbHelper.Firms;
            _edFirmaS.DisplayMember = "Name";
            _edFirmaS.ValueMember = "Id";

            _edPayTypeR.DataSource = _appSession.DbHelper.PayTypes;
            _edPayTypeR.DisplayMember = "Name";
            // The value members name properties of the lookup items. The SelectedValue bindings in
            // InitializeComponent carry those values into the header fields.
            _edPayTypeR.ValueMember = "PayType";
            _edPayTypeS.DataSource = _appSession.DbHelper.PayTypes;
            _edPayTypeS.DisplayMember = "Name";
            _edPayTypeS.ValueMember = "PayType";

            _edDeliveryTypeR.DataSource = _appSession.DbHelper.DeliveryTypes;
            _edDeliveryTypeR.DisplayMember = "Name";
            _edDeliveryTypeR.ValueMember = "Id";

            _edTaxTypeR.DataSource = _appSession.DbHelper.TaxTypes;
            _edTaxTypeR.DisplayMember = "Name";
            _edTaxTypeR.ValueMember = "TaxType";
            _edTaxTypeS.DataSource = _appSession.DbHelper.TaxTypes;
            _edTaxTypeS.DisplayMember = "Name";
            _edTaxTypeS.ValueMember = "TaxType";

            _edPriceCategorR.DataSource = _appSession.DbHelper.PriceCategories;
            _edPriceCategorR.DisplayMember = "Name";
            _edPriceCategorR.ValueMember = "Id";
            _edPriceCategorS.DataSource = _appSession.DbHelper.PriceCategories;
            _edPriceCategorS.DisplayMember = "Name";
            _edPriceCategorS.ValueMember = "Id";

            _edStorageS.DataSource = _appSession.DbHelper.Storages;
            _edStorageS.DisplayMember = "Name";
            _edStorageS.ValueMember = "Id";

            // Both discount boxes share the same handlers. An empty discount is replaced with "0"
            // when focus leaves.
            _edDiscR.LostFocus += new EventHandler(_edDiscR_LostFocus);
            _edDiscS.LostFocus += new EventHandler(_edDiscR_LostFocus);
            
            // Totals are recalculated once a discount value has been validated.
            _edDiscR.Validated += new EventHandler(_edDiscR_Validated);
            _edDiscS.Validated += new EventHandler(_edDiscR_Validated);

            // The captions shown in the menu opened by the Menu button. Sale history is also
            // reachable by double-clicking the grid.
            _commands.Add("История продаж", _controller.ShowSaleHistory_Click);
            _commands.Add("Изм. колонки", ShowGridProps_Click);
            
            _docDetails.ProdList.DoubleClick += new EventHandler(_controller.ShowSaleHistory_Click);

            // The saved preference is applied before the handler is attached, so restoring it does
            // not trigger a list refresh.
            _edShowNotSpec.Checked = _appSession.AppSettings.ShowNotSpec;
            // The specification checkbox is shown only to users who have the ALLOW_SALE_NOTSPEC
            // access right. Its checked state is still restored for everyone.
            _edShowNotSpec.Visible = _appSession.AdminHelper.CheckAccess(AdminHelper.CanSaleNotSpec, false);
            _edShowNotSpec.CheckStateChanged += new EventHandler(EdShowNotSpec_CheckStateChanged);

            _appSession.SubscribeToInputPanel(_edFreeText);
        }

        /// <summary>
        /// Clearing the text raises TextChanged, so the list refresh happens through
        /// _edFreeText_TextChanged.
        /// </summary>
        private void _btnClearFreeText_Click(object sender, EventArgs e)
        {
            _edFreeText.Text = String.Empty;
        }

        /// <summary>
        /// The list is refreshed on every text change. Each typed character therefore costs one
        /// refresh.
        /// </summary>
        private void _edFreeText_TextChanged(object sender, EventArgs e)
        {
            _controller.Refresh();
        }

        private void _btnClearProdGroup_Click(object sender, EventArgs e)
        {
            ClearFilter();
        }

        /// <summary>
        /// Shows or hides the on-screen keypad inside the details control. OpenForm sets the
        /// checkbox from settings and saves it back after the dialog closes.
        /// </summary>
        private void _edToggleKeyboard_CheckStateChanged(object sender, EventArgs e)
        {
            _docDetails.KeyboardPanel.Visible = _edToggleKeyboard.Checked;
        }

        private void EdShowNotSpec_CheckStateChanged(object sender, EventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
                return;

            // The choice is saved in the app settings, so the next document opens with the same
            // specification filter.
            _appSession.AppSettings.ShowNotSpec = checkBox.Checked;
            _controller.RefreshList_Click(sender, e);
        }

        /// <summary>
        /// Each item of the customer context menu fills the request notes box through the
        /// controller, whichever box the menu was opened from.
        /// </summary>
        private void CommentItem_Click(object sender, EventArgs e)
        {
            _controller.FillTextBox(sender, _edNotesR);
        }

        /// <summary>
        /// The recalculated totals come back through OnTotalCalculated and appear in the caption.
        /// </summary>
        private void _edDiscR_Validated(object sender, EventArgs e)
        {
            _controller.CalcTotals();
        }

        /// <summary>
        /// Assumes the sender is a NumericTextBox. Init attaches this handler only to the two
        /// discount boxes.
        /// </summary>
        private void _edDiscR_LostFocus(object sender, EventArgs e)
        {
            var discountBox = sender as NumericTextBox;
            if (String.IsNullOrEmpty(discountBox.Text))
            {
                discountBox.Text = "0";
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // A left click on the read-only group box opens the group search. The hook is removed
            // on deactivate so it is active only while this form is in front.
            WndProcHooker.HookWndProc(_edProdGroup, SearchProdGroup_Click, WndMessages.WM_LBUTTONDOWN);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            WndProcHooker.UnhookWndProc(_edProdGroup, WndMessages.WM_LBUTTONDOWN);
        }

        /// <summary>
        /// Hook callback for a left button press on the group box. Returning 0 together with
        /// handled = true consumes the message.
        /// </summary>
        private int SearchProdGroup_Click(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled)
        {
            // The window hook may run outside the UI thread, so the search is marshalled through
            // ThreadSafeExecute. Setting handled keeps the click from reaching the text box.
            ThreadSafeExecute(new NoParamsDelegate(_controller.SearchProdGroup));
            handled = true;
            return 0;
        }

        /// <summary>
        /// Returning true marks the key as handled. Returning false for every other key leaves it
        /// to normal processing.
        /// </summary>
        protected override bool ProcessKey(Keys key)
        {
            switch (key)
            {
                // Enter opens the group search only on the products tab. On the header tab the key
                // is still reported as handled.
                case Keys.Enter:
                    if (!_headerShowed)
                        _controller.SearchProdGroup();
                    break;
                // Left and Right both toggle between the header and products tabs.
                case Keys.Right:
                case Keys.Left:
                    SwitchTabs();
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The controller's list refresh can read the current filter through this method. Each call
        /// builds a new ViewFilterInfo from the live checkbox, group and text values.
        /// </summary>
        public override ViewFilterInfo GetFilter()
        {
            // Returns null when called off the UI thread, because the filter controls can only be
            // read on their own thread.
            if (InvokeRequired)
                return null;
            else
            {
                return new ViewFilterInfo
                {
                    ShowAllProd = _edShowAllProd.Checked,
                    ShowBySpec = _edShowNotSpec.Checked,
                    ProductGroup = _edProdGroup.Tag as ProductGroupDto,
                    FreeText = _edFreeText.Text
                };
            }
        }

        /// <summary>
        /// Called by the X button next to the group box. It restores the placeholder state that
        /// Controller_OnProdGroupSelected replaced.
        /// </summary>
        private void ClearFilter()
        {
            // Only clears when a group is actually selected, which avoids a needless list refresh.
            // Tag holds the selected ProductGroupDto, and null means no group is set.
            if (_edProdGroup.Tag != null)
            {
                // The placeholder text is shown in italics while no group is selected.
                _edProdGroup.Text = String.Empty;
                _edProdGroup.Font = _groupEmptyFont;
                _edProdGroup.Text = "Поиск по группе";
                _edProdGroup.Tag = null;

                _controller.Refresh();
            }
        }

        /// <summary>
        /// The product grid is enabled only on the details tab. The base form therefore gets null
        /// while a header panel is shown.
        /// </summary>
        protected override DataGrid GetActiveGrid()
        {
            if (_docDetails.ProdList.Enabled)
            {
                return _docDetails.ProdList;
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Controller Events

        /// <summary>
        /// The controller's totals text replaces the form caption, which leaves the caption showing
        /// totals rather than a title.
        /// </summary>
        private void Controller_OnTotalCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            _lbCaption.Text = e.CalcResult;
        }

        private void Controller_OnCurrentPosCalculated(object sender, TotalsCalculatedEventArgs e)
        {
            string[] posValues = e.CalcResult.Split(new char[] { '\n' });
            if (posValues.Length == 2)
            {
            }
        }

        /// <summary>
        /// Both customer boxes get the name, because either panel may be the visible one.
        /// </summary>
        void  Controller_OnCustomerLoaded(object sender, CustomerDataEventArgs e)
        {
            _edCustomerR.Text = e.Customer.Name;
            _edCustomerS.Text = e.Customer.Name;
            // A null discount shows as empty. The LostFocus handler later turns empty text into
            // "0".
            _edDiscR.Text = _controller.DocHeader.Discount.HasValue ? _controller.DocHeader.Discount.ToString() : String.Empty;
            _edDiscS.Text = _controller.DocHeader.Discount.HasValue ? _controller.DocHeader.Discount.ToString() : String.Empty;
            SyncPriceCategorEnabled();
            // The name and discount are written to the controls before the reload, so the reload
            // sees the newly loaded customer.
            ReloadCustomerData();
        }

        /// <summary>
        /// The price type comes from the controller's header. This runs on each customer load and
        /// when the form opens.
        /// </summary>
        private void SyncPriceCategorEnabled() 
        {
            // Price category is editable only when the header's price type is Category. A null
            // price type keeps both combos disabled.
            _edPriceCategorR.Enabled = _controller.DocHeader.PriceType == PriceType.ByCategory && _controller.DocHeader.PriceType.HasValue;
            _edPriceCategorS.Enabled = _controller.DocHeader.PriceType == PriceType.ByCategory && _controller.DocHeader.PriceType.HasValue;
        }
        
        /// <summary>
        /// Only the box changes here. The filter picks up the group the next time GetFilter is
        /// read.
        /// </summary>
        private void Controller_OnProdGroupSelected(object sender, ProdGroupDataEventArgs e)
        {
            // Tag keeps the selected group for GetFilter. The regular font marks it as a real
            // selection rather than the placeholder.
            _edProdGroup.Font = _groupSelectedFont;
            _edProdGroup.Text = e.ProductGroup.Name;
            _edProdGroup.Tag = e.ProductGroup;
        }

        /// <summary>
        /// Called without a control from Controller_OnCustomerLoaded, and with the changed combo
        /// from the pay-type and price-category handlers.
        /// </summary>
        private void ReloadCustomerData(Control changed = null)
        {
            // The changed box commits its value into the header before the controller reads it:
            // Mono's EndEdit does not pull it, and a combo box writes its choice only when left.
            if (changed != null)
                WriteBindings(changed);
            _headerSource.EndEdit();
            _controller.ReloadCustomerData();
        }

        /// <summary>
        /// Same commit order as ReloadCustomerData, but it reloads product stock and rebinds the
        /// header afterwards.
        /// </summary>
        private void ReloadProdRests(Control changed)
        {
            WriteBindings(changed);
            _headerSource.EndEdit();
            _controller.ReloadProdRests();
            // The controller may change header fields during the reload, and ResetBindings
            // pushes those changes back to the bound controls.
            _headerSource.ResetBindings(false);
        }

        #endregion

        #region Get data from parent

        /// <summary>
        /// Новый документ
        /// </summary>
        /// <param name="docType"></param>
        public void New(Common.Classes.DocType docType, int? customerId)
        {
            // Null _docDto marks the document as new, so OKClicked writes a new-document location
            // code.
            _docDto = null;

            Open(docType, _docDto, customerId);
        }

        /// <summary>
        /// Существующий документ
        /// </summary>
        /// <param name="dto"></param>
        public void Edit(DocDto dto)
        {
            _docDto = dto;
            
            Open(dto.DocType, dto, null);
        }

        /// <summary>
        /// Unlike Open, it does not rebuild the customer context menu or set the GPS state before
        /// handing the copy to the controller.
        /// </summary>
        public void OpenCopy(Common.Classes.DocType docType, DocDto copiedDoc)
        {
            _docDto = null;
            _docType = docType;
            // Events are suppressed while the checkbox is set, for the same reason as in Open. A
            // null copied document shows all products.
            _controller.DisableEvents();
            try
            {
                if (copiedDoc != null)
                    _edShowAllProd.Checked = copiedDoc.State == DocState.New;
                else
                    _edShowAllProd.Checked = true;
            }
            finally
            {
                _controller.EnableEvents();
            }
                
            // The controller builds the new header from the copied document. OpenForm then binds
            // and shows it.
            _controller.OpenCopy(docType, copiedDoc);
            
            OpenForm();
        }

        /// <summary>
        /// Always creates a Request. Both source documents are linked as parents after the
        /// controller opens the new header.
        /// </summary>
        public void NewRequestByStorCheck(DocDto storCheckDto, DocDto lastRequest) 
        {
            _docDto = null;
            _docType = Common.Classes.DocType.Request;
            
            _controller.DisableEvents();
            try
            {
                _edShowAllProd.Checked = true; 
            }
            finally
            {
                _controller.EnableEvents();
            }

            // The new request takes its customer from the stock check. If lastRequest is given it
            // becomes the first parent, and the stock check becomes the second.
            _controller.Open(_docType, null, storCheckDto.CustomerId);
            if (lastRequest != null)
            {
                _controller.DocHeader.ParentId = lastRequest.Id;
            }
            if (storCheckDto != null)
            {
                _controller.DocHeader.Parent2Id = storCheckDto.Id;
            }

            OpenForm();
        }

        /// <summary>
        /// Shared by New and Edit. The order matters: menu, document type, filter checkbox, GPS
        /// state, then the controller's Open, then the dialog.
        /// </summary>
        private void Open(Common.Classes.DocType docType, DocDto dto, int? customerId)
        {
            // The customer context menu is rebuilt on every Open. Old items are unhooked first so
            // CommentItem_Click is never attached twice to the same item.
            foreach (MenuItem item in _mnClient.MenuItems)
                item.Click -= new EventHandler(CommentItem_Click);
            _mnClient.MenuItems.Clear();
            // Fills the menu from the controller with the flag set to true, and then hooks every
            // item to CommentItem_Click.
            _controller.FillMenuItems(_mnClient.MenuItems, true);
            foreach (MenuItem item in _mnClient.MenuItems)
                item.Click += new EventHandler(CommentItem_Click);

            _docType = docType;
            // Events are suppressed while the "all products" checkbox is set. Otherwise its
            // CheckStateChanged would ask the controller to refresh a list for a document it has
            // not opened yet.
            _controller.DisableEvents();
            try
            {
                // A document in state New shows all products. Any other state shows the filtered
                // list.
                if (dto != null)
                    _edShowAllProd.Checked = dto.State == DocState.New;
                else
                    _edShowAllProd.Checked = true;
            }
            finally
            {
                _controller.EnableEvents();
            }
            // GPS is marked as started by the user while the document is open. OpenForm and
            // OKClicked set it back to Execution.
            _appSession.GpsManager.GPSState = GPSState.StartedByUser;

            _controller.Open(docType, dto, customerId);
            
            OpenForm();
        }

        /// <summary>
        /// Shared end of every open path. It binds the header, applies read-only state and grid
        /// settings, runs the modal dialog, and resets state afterwards.
        /// </summary>
        private void OpenForm()
        {
            // Relies on _docType, which every caller sets before calling OpenForm, to pick the
            // header panel.
            ShowHeaderTab();
            // The header must be in the binding source before SetReadOnlyState and the grid
            // settings, because the bound combos and text boxes read their values from it.
            _headerSource.Add(_controller.DocHeader);
            
            SetReadOnlyState(_controller.DocHeader.ReadOnly);
            // Grid settings are stored per document type and form name, for example
            // "Request_EditRequestForm".
            _appSession.DataGridHelper.LoadGridSettings(_docDetails.ProdList, string.Format("{0}_{1}", _docType, Name));

            // These handlers are attached only after the header has been added to the binding
            // source and the lists are filled. Binding the initial values therefore does not
            // trigger customer reloads.
            _edPayTypeR.SelectedValueChanged += new EventHandler(_PayTypeR_SelectedValueChanged);
            _edPayTypeS.SelectedValueChanged += new EventHandler(_PayTypeS_SelectedValueChanged);
            _edPriceCategorR.SelectedValueChanged += new EventHandler(_edPriceCategorR_SelectedValueChanged);
            _edPriceCategorS.SelectedValueChanged += new EventHandler(_edPriceCategorS_SelectedValueChanged);
            _edStorageS.SelectedValueChanged += new EventHandler(_edStorageS_SelectedValueChanged);
            try
            {
                // Setting Checked raises CheckStateChanged when the value differs, so the keypad
                // visibility follows the saved setting.
                _edToggleKeyboard.Checked = _appSession.AppSettings.ShowKeyboardInDoc;
                SyncPriceCategorEnabled();
                // Loads the details last, after bindings and handlers are in place.
                _controller.LoadRequestAndStorCheckDetails();

                // Blocks until the dialog closes. The combo handlers attached above are live only
                // while the dialog is open, and they are detached in finally so a later Open does
                // not stack a second copy. GPS goes back to Execution however the dialog closed.
                ShowDialog();
                _appSession.GpsManager.GPSState = GPSState.Execution;
                // The keyboard visibility chosen here is remembered for the next document. This
                // line is skipped if the dialog throws.
                _appSession.AppSettings.ShowKeyboardInDoc = _edToggleKeyboard.Checked;
            }
            finally
            {
                _edPayTypeR.SelectedValueChanged -= new EventHandler(_PayTypeR_SelectedValueChanged);
                _edPayTypeS.SelectedValueChanged -= new EventHandler(_PayTypeS_SelectedValueChanged);
                _edPriceCategorR.SelectedValueChanged -= new EventHandler(_edPriceCategorR_SelectedValueChanged);
                _edPriceCategorS.SelectedValueChanged -= new EventHandler(_edPriceCategorS_SelectedValueChanged);
                _edStorageS.SelectedValueChanged -= new EventHandler(_edStorageS_SelectedValueChanged);
            }

            // Runs after the dialog closes, on both OK and Cancel. It empties the binding source
            // so the next New or Edit starts from a single header item.
            ResetData();
        }

        /// <summary>
        /// The customer boxes are cleared by hand, then the binding source and the controller
        /// state, so the next open starts empty.
        /// </summary>
        private void ResetData()
        {
            _edCustomerR.Text = String.Empty;
            _edCustomerS.Text = String.Empty;
            _headerSource.Clear();
            _controller.ResetData();
        }

        #endregion

        #region Die with dignity

        /// <summary>
        /// Disabling the container panels locks every header editor on both panels at once.
        /// </summary>
        private void SetReadOnlyState(bool readOnly)
        {
            _pnRequestCont.Enabled = !readOnly;
            _pnSaleCont.Enabled = !readOnly;

            _docDetails.ReadOnly = readOnly;

            // OK is disabled for read-only documents, so only Cancel or Back can close them.
            _menuItems.OK.Enabled = _pnRequestCont.Enabled;
        }

        /// <summary>
        /// Runs when OK is chosen. Base OKClicked is reached only for read-only documents or after
        /// a successful save.
        /// </summary>
        protected override void OKClicked()
        {
            // A read-only document closes without saving or writing a location event.
            if (_controller.DocHeader.ReadOnly)
            {
                base.OKClicked();
                return;
            }

            // Pending edits in the bound controls must be pushed into the header before the
            // controller decides whether the save succeeded.
            _headerSource.EndEdit();
            // If saving fails, the form stays open and no location event is written.
            if (_controller.ChangesSaved())
            {
                // The location event code depends on whether the document is new or edited, and on
                // whether it is a request or a sale. A new document has no customer id here, so -1
                // is passed.
                if (_docDto == null)
                {
                    if (_docType == Common.Classes.DocType.Request)
                    {
                        _appSession.GpsManager.WriteInfoRightNow(10, -1);
                    }
                    else if (_docType == Common.Classes.DocType.Sale)
                    {
                        _appSession.GpsManager.WriteInfoRightNow(20, -1);
                    }
                }
                else
                {
                    if (_docType == Common.Classes.DocType.Request)
                    { 
                        _appSession.GpsManager.WriteInfoRightNow(11, _docDto.CustomerId);
                    }
                    else if (_docType == Common.Classes.DocType.Sale)
                    {
                        _appSession.GpsManager.WriteInfoRightNow(21, _docDto.CustomerId);
                    }
                }
                // The dialog is about to close, so GPS leaves the user-started state set in Open.
                _appSession.GpsManager.GPSState = GPSState.Execution;
                base.OKClicked();
            }
        }

        /// <summary>
        /// Runs when Cancel is chosen. Answering No keeps the form open with all edits intact.
        /// </summary>
        protected override void CancelClicked()
        {
            // A read-only document closes without asking for confirmation and without cancelling
            // changes.
            if (_controller.DocHeader.ReadOnly)
            {
                base.CancelClicked();
                return;
            }

            if (MessageBox.Show("Вы действительно хотите закрыть накладную?", "Отмена", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                return;
            }
            // The controller discards the header and line changes before the base form closes the
            // dialog.
            _controller.CancelChanges();
            base.CancelClicked();
        }

        #endregion

        #region ComboBoxHandlers

        /// <summary>
        /// Attached in OpenForm and detached in its finally block, like the other combo handlers
        /// below.
        /// </summary>
        private void _PayTypeR_SelectedValueChanged(object sender, EventArgs e)
        {
            // The request and sale panels bind the same header fields. Each handler reacts only
            // for its own document type, so one change does not reload the customer twice.
            if (_docType == Common.Classes.DocType.Request)
            {
                ReloadCustomerData((Control)sender);
            }
        }

        private void _PayTypeS_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_docType == Common.Classes.DocType.Sale)
            {
                ReloadCustomerData((Control)sender);
            }
        }

        private void _edPriceCategorR_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_docType == Common.Classes.DocType.Request)
            {
                ReloadCustomerData((Control)sender);
            }
        }

        private void _edPriceCategorS_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_docType == Common.Classes.DocType.Sale)
            {
                ReloadCustomerData((Control)sender);
            }
        }

        /// <summary>
        /// Only the sale panel has a storage combo. A new storage needs fresh stock figures rather
        /// than customer data.
        /// </summary>
        private void _edStorageS_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_docType == Common.Classes.DocType.Sale)
            {
                // The handler is detached while the product stock reloads and reattached in
                // finally. Otherwise a selection change raised by ResetBindings would re-enter
                // this handler and reload the stock again.
                _edStorageS.SelectedValueChanged -= new EventHandler(_edStorageS_SelectedValueChanged);
                try
                {
                    ReloadProdRests(_edStorageS);
                }
                finally
                {
                    _edStorageS.SelectedValueChanged += new EventHandler(_edStorageS_SelectedValueChanged);
                }
            }
        }

        #endregion

        #region Switch Tabs

        /// <summary>
        /// Toggles between the header and products. Moving to products may be refused by validation
        /// in ShowDetailsTab.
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
        /// Hiding the menu panel leaves the Back and Menu buttons reachable only from the products
        /// tab.
        /// </summary>
        private void ShowHeaderTab()
        {
            _headerShowed = true;
            _docDetails.UpDown.Visible = false;
            // The product grid is disabled on the header tab, so GetActiveGrid returns null there.
            _docDetails.ProdList.Enabled = false;
            _menuPanel.Visible = false;

            // Only Request and Sale have a header panel. For any other type, whichever panel is on
            // top stays there.
            if (_docType == Common.Classes.DocType.Request)
            {
                _pnRequest.BringToFront();
            }
            else if (_docType == Common.Classes.DocType.Sale)
            {
                _pnSale.BringToFront();
            }
        }

        /// <summary>
        /// The up/down control is shown only when the ShowUpDown setting is on. Otherwise it stays
        /// hidden from ShowHeaderTab.
        /// </summary>
        private void ShowDetailsTab()
        {
            // The header is committed and validated before the product list is shown. If
            // validation fails, the header tab stays visible.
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

                // Focus goes to the grid so keys act on the product list right away.
                _docDetails.ProdList.Focus();
            }
        }

        private void SwitchTabs_Click(object sender, EventArgs e)
        {
            SwitchTabs();
        }

        #endregion

        /// <summary>
        /// Shows the captions stored in _commands in the session's shared context menu.
        /// </summary>
        private void Menu_Click(object sender, EventArgs e)
        {
            _appSession.GlobalCommands.ShowContextMenu(_commands);
        }
    }

}
