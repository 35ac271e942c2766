using System.Drawing;
using System.Windows.Forms;
using Common.DB;
using NorviTor.Controls;

namespace NorviTor.Forms
{
	public partial class EditGoodsBackForm
	{
		private System.ComponentModel.IContainer components = null;

		private ContextMenu _mnClient;
		private MenuItem _miCustomerInfo;
		private BindingSource _headerSource;
		private Panel _pnDetails;
		private DocDetails _docDetails;
		private Panel panel3;
		private TextBox _edProdGroup;
		private Panel _pnSale;
		private TextBox _edNotesS;
		private TextBox _edCustomerS;
		private Button _btnCustomerSearchS;
		private Button _btnFirmaInfoS;
		private ComboBox _edFirmaS;
		private Label label7;
		private Label label11;
		private Label label12;
		private TextBox _edFreeText;
		private CheckBox _edToggleKeyboard;
		private CheckBox _edShowAllProd;
		private Button _btnClearFreeText;
		private Button _btnGoods2;
		private Panel _menuPanel;
		public Button _btnMenu;
		public Button _btnBack;
		private Panel _pnSaleCont;
		private Button _btnClearProdGroup;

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
			this.components = new System.ComponentModel.Container();
			this._headerSource = new BindingSource(this.components);
			this._mnClient = new ContextMenu();
			this._miCustomerInfo = new MenuItem();
			this._pnDetails = new Panel();
			this._docDetails = new DocDetails();
			this.panel3 = new Panel();
			this._btnClearProdGroup = new Button();
			this._btnClearFreeText = new Button();
			this._edFreeText = new TextBox();
			this._edToggleKeyboard = new CheckBox();
			this._edShowAllProd = new CheckBox();
			this._edProdGroup = new TextBox();
			this._pnSale = new Panel();
			this._pnSaleCont = new Panel();
			this._edCustomerS = new TextBox();
			this._edFirmaS = new ComboBox();
			this.label12 = new Label();
			this._edNotesS = new TextBox();
			this.label11 = new Label();
			this.label7 = new Label();
			this._btnCustomerSearchS = new Button();
			this._btnFirmaInfoS = new Button();
			this._btnGoods2 = new Button();
			this._menuPanel = new Panel();
			this._btnMenu = new Button();
			this._btnBack = new Button();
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
			this._lbCaption.BackColor = Color.FromArgb(55, 145, 211);
			this._lbCaption.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			this._lbCaption.Size = new Size(149, 20);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._menuPanel);
			this.panel1.Size = new Size(240, 20);
			this.panel1.Controls.SetChildIndex(this._menuPanel, 0);
			this.panel1.Controls.SetChildIndex(this._lbCaption, 0);
			// 
			// _pnInputPanelSite
			// 
			this._pnInputPanelSite.Location = new Point(0, 320);
			this._pnInputPanelSite.Size = new Size(240, 0);
			// 
			// _headerSource
			// 
			this._headerSource.DataSource = typeof(DocDto);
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
			this._pnDetails.Dock = DockStyle.Fill;
			this._pnDetails.Location = new Point(0, 20);
			this._pnDetails.Name = "_pnDetails";
			this._pnDetails.Size = new Size(240, 300);
			// 
			// _docDetails
			// 
			this._docDetails.BackColor = Color.White;
			this._docDetails.Dock = DockStyle.Fill;
			this._docDetails.Location = new Point(0, 43);
			this._docDetails.Name = "_docDetails";
			this._docDetails.ProdListMenu = null;
			this._docDetails.ReadOnly = true;
			this._docDetails.Size = new Size(240, 257);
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
			this.panel3.Dock = DockStyle.Top;
			this.panel3.Location = new Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(240, 43);
			// 
			// _btnClearProdGroup
			// 
			this._btnClearProdGroup.Location = new Point(111, 1);
			this._btnClearProdGroup.Name = "_btnClearProdGroup";
			this._btnClearProdGroup.Size = new Size(17, 23);
			this._btnClearProdGroup.TabIndex = 37;
			this._btnClearProdGroup.Text = "X";
			// 
			// _btnClearFreeText
			// 
			this._btnClearFreeText.Location = new Point(221, 1);
			this._btnClearFreeText.Name = "_btnClearFreeText";
			this._btnClearFreeText.Size = new Size(17, 23);
			this._btnClearFreeText.TabIndex = 36;
			this._btnClearFreeText.Text = "X";
			// 
			// _edFreeText
			// 
			this._edFreeText.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this._edFreeText.Location = new Point(129, 1);
			this._edFreeText.Name = "_edFreeText";
			this._edFreeText.Size = new Size(91, 23);
			this._edFreeText.TabIndex = 35;
			// 
			// _edToggleKeyboard
			// 
			this._edToggleKeyboard.Checked = true;
			this._edToggleKeyboard.CheckState = CheckState.Checked;
			this._edToggleKeyboard.Location = new Point(3, 24);
			this._edToggleKeyboard.Name = "_edToggleKeyboard";
			this._edToggleKeyboard.Size = new Size(48, 18);
			this._edToggleKeyboard.TabIndex = 34;
			this._edToggleKeyboard.Text = "Клв";
			// 
			// _edShowAllProd
			// 
			this._edShowAllProd.Location = new Point(71, 24);
			this._edShowAllProd.Name = "_edShowAllProd";
			this._edShowAllProd.Size = new Size(49, 18);
			this._edShowAllProd.TabIndex = 32;
			this._edShowAllProd.Text = "Все";
			// 
			// _edProdGroup
			// 
			this._edProdGroup.BackColor = SystemColors.Info;
			this._edProdGroup.Font = new Font("Tahoma", 10F, FontStyle.Italic);
			this._edProdGroup.Location = new Point(3, 1);
			this._edProdGroup.Name = "_edProdGroup";
			this._edProdGroup.ReadOnly = true;
			this._edProdGroup.Size = new Size(107, 23);
			this._edProdGroup.TabIndex = 26;
			this._edProdGroup.Text = "Поиск по группе";
			// 
			// _pnSale
			// 
			this._pnSale.AutoScroll = true;
			this._pnSale.Controls.Add(this._pnSaleCont);
			this._pnSale.Controls.Add(this._btnGoods2);
			this._pnSale.Dock = DockStyle.Fill;
			this._pnSale.Location = new Point(0, 0);
			this._pnSale.Name = "_pnSale";
			this._pnSale.Size = new Size(240, 320);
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
			this._pnSaleCont.Dock = DockStyle.Top;
			this._pnSaleCont.Location = new Point(0, 0);
			this._pnSaleCont.Name = "_pnSaleCont";
			this._pnSaleCont.Size = new Size(240, 113);
			// 
			// _edCustomerS
			// 
			this._edCustomerS.BackColor = SystemColors.Info;
			this._edCustomerS.ContextMenu = this._mnClient;
			this._edCustomerS.DataBindings.Add(new Binding("Text", this._headerSource, "CustomerName", true));
			this._edCustomerS.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this._edCustomerS.Location = new Point(4, 46);
			this._edCustomerS.Name = "_edCustomerS";
			this._edCustomerS.ReadOnly = true;
			this._edCustomerS.Size = new Size(192, 23);
			this._edCustomerS.TabIndex = 2;
			// 
			// _edFirmaS
			// 
			this._edFirmaS.DataBindings.Add(new Binding("SelectedValue", this._headerSource, "FirmaId", true));
			this._edFirmaS.Font = new Font("Tahoma", 12F, FontStyle.Regular);
			this._edFirmaS.Location = new Point(60, 3);
			this._edFirmaS.Name = "_edFirmaS";
			this._edFirmaS.Size = new Size(136, 27);
			this._edFirmaS.TabIndex = 0;
			// 
			// label12
			// 
			this.label12.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.label12.Location = new Point(4, 3);
			this.label12.Name = "label12";
			this.label12.Size = new Size(53, 20);
			this.label12.Text = "Фирма";
			// 
			// _edNotesS
			// 
			this._edNotesS.DataBindings.Add(new Binding("Text", this._headerSource, "Notes", true));
			this._edNotesS.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this._edNotesS.Location = new Point(4, 88);
			this._edNotesS.Name = "_edNotesS";
			this._edNotesS.Size = new Size(234, 23);
			this._edNotesS.TabIndex = 7;
			this._edNotesS.TabStop = false;
			// 
			// label11
			// 
			this.label11.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.label11.Location = new Point(4, 29);
			this.label11.Name = "label11";
			this.label11.Size = new Size(85, 20);
			this.label11.Text = "Клиент / ТТ";
			// 
			// label7
			// 
			this.label7.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			this.label7.Location = new Point(4, 71);
			this.label7.Name = "label7";
			this.label7.Size = new Size(98, 20);
			this.label7.Text = "Примечания";
			// 
			// _btnCustomerSearchS
			// 
			this._btnCustomerSearchS.Location = new Point(198, 46);
			this._btnCustomerSearchS.Name = "_btnCustomerSearchS";
			this._btnCustomerSearchS.Size = new Size(39, 23);
			this._btnCustomerSearchS.TabIndex = 3;
			this._btnCustomerSearchS.Text = "...";
			// 
			// _btnFirmaInfoS
			// 
			this._btnFirmaInfoS.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			this._btnFirmaInfoS.Location = new Point(198, 3);
			this._btnFirmaInfoS.Name = "_btnFirmaInfoS";
			this._btnFirmaInfoS.Size = new Size(39, 23);
			this._btnFirmaInfoS.TabIndex = 1;
			this._btnFirmaInfoS.Text = "i";
			// 
			// _btnGoods2
			// 
			this._btnGoods2.Location = new Point(3, 117);
			this._btnGoods2.Name = "_btnGoods2";
			this._btnGoods2.Size = new Size(72, 20);
			this._btnGoods2.TabIndex = 17;
			this._btnGoods2.Text = "Товары >";
			// 
			// _menuPanel
			// 
			this._menuPanel.BackColor = Color.FromArgb(55, 145, 211);
			this._menuPanel.Controls.Add(this._btnMenu);
			this._menuPanel.Controls.Add(this._btnBack);
			this._menuPanel.Dock = DockStyle.Right;
			this._menuPanel.Location = new Point(149, 0);
			this._menuPanel.Name = "_menuPanel";
			this._menuPanel.Size = new Size(91, 20);
			// 
			// _btnMenu
			// 
			this._btnMenu.Location = new Point(1, 1);
			this._btnMenu.Name = "_btnMenu";
			this._btnMenu.Size = new Size(49, 18);
			this._btnMenu.TabIndex = 3;
			this._btnMenu.Text = "Меню";
			// 
			// _btnBack
			// 
			this._btnBack.Location = new Point(53, 1);
			this._btnBack.Name = "_btnBack";
			this._btnBack.Size = new Size(36, 18);
			this._btnBack.TabIndex = 2;
			this._btnBack.Text = "<";
			// 
			// EditGoodsBackForm
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(240, 320);
			this.ControlBox = false;
			this.Controls.Add(this._pnDetails);
			this.Controls.Add(this._pnSale);
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "EditGoodsBackForm";
			this.Text = "Возврат";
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
	}
}
