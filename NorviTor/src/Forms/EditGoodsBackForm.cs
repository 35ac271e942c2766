/*
 * Runs a modal editor for a goods-back document (DocType.GoodsBack) with two stacked panels: a
 * header panel for firm, customer and notes, and a details panel with the product list. The form
 * handles layout and input, and a PodborController it creates in Init does the loading, filtering,
 * validating and saving. New and Edit lead to Open and then OpenForm, which shows the form with
 * ShowDialog and, once it closes, clears the header source and the controller. The controller
 * reads the current filter back through GetFilter, and the panels are switched by bringing one to
 * the front.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using Common.GPS;
using NorviTor.Classes;

namespace NorviTor.Forms
{
	public partial class EditGoodsBackForm : BaseForm
	{
		/// <summary>
		/// Maps menu captions to handlers. Init fills it and Menu_Click passes it to the global
		/// context menu.
		/// </summary>
		private readonly Dictionary<string, EventHandler> _commands;
		/// <summary>
		/// Both fonts copy the group box's name and size: the regular one is used once a group is
		/// chosen, the italic one for the placeholder text.
		/// </summary>
		private Font _groupSelectedFont;
		private Font _groupEmptyFont;

		private readonly OKCancelMainMenu _menuItems;

		public EditGoodsBackForm()
		{
			// Must come first, because every handler below attaches to controls that
			// InitializeComponent creates.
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
			_edToggleKeyboard.CheckStateChanged += _edToggleKeyboard_CheckStateChanged;
			_edFreeText.TextChanged += _edFreeText_TextChanged;
			_btnClearFreeText.Click += _btnClearFreeText_Click;
			_btnClearProdGroup.Click += _btnClearProdGroup_Click;
		}

		protected override void Init()
		{
			base.Init();

			_appSession.DataGridHelper.Register(_docDetails.ProdList, typeof(ProdRestDto).Name, 
				GridDefinitions.GoodsBackPodborGrid(), string.Empty, GridDecorations.PodborDecoration());

			_appSession.SubscribeToInputPanel(_edNotesS);
			SetFont();

			// Built after SetFont, so they take whatever font name and size the group box has at
			// that point.
			_groupSelectedFont = new Font(_edProdGroup.Font.Name, _edProdGroup.Font.Size, FontStyle.Regular);
			_groupEmptyFont = new Font(_edProdGroup.Font.Name, _edProdGroup.Font.Size, FontStyle.Italic);

			_controller = new PodborController(_appSession);
			_controller.OnTotalCalculated += Controller_OnTotalCalculated;
			_controller.OnCurrentPosCalculated += Controller_OnCurrentPosCalculated;

			_controller.OnProdGroupSelected += Controller_OnProdGroupSelected;
			_controller.OnCustomerLoaded += Controller_OnCustomerLoaded;

			// The handlers are attached before the controller's Init, so any event it raises from
			// there on reaches the form.
			_controller.Init(this);

			_docDetails.ProdList.DataSource = _controller.ListSource;
			_docDetails.ProdUnitTypes.DataSource = _controller.UnitTypesSource;
			_controller.PodborHelper.RegCountTextBox(_docDetails.ProdCount);

			_docDetails.BtnAddCount.Click += _controller.PodborHelper.AddCount_Click;
			_docDetails.BtnSubCount.Click += _controller.PodborHelper.SubCount_Click;

			_docDetails.BtnDopInfo.Click += _controller.ShowDopInfoForm_All_Click;
			// Ticking or clearing the "all" box asks the controller to reload the list.
			_edShowAllProd.CheckStateChanged += _controller.RefreshList_Click;

			_btnFirmaInfoS.Click += _controller.ShowFirmaInfo_Click;
			_btnCustomerSearchS.Click += _controller.SearchCustomer_Click;
			_miCustomerInfo.Click += _controller.ShowCustomerInfo_Click;

			_edFirmaS.DataSource = _appSession.DbHelper.Firms;
			_edFirmaS.DisplayMember = "Name";
			_edFirmaS.ValueMember = "Id";

			// Dictionary.Add throws on a repeated caption, so these entries can be added only once
			// per form instance.
			_commands.Add("История продаж", _controller.ShowSaleHistory_Click);
			_commands.Add("Изм. колонки", ShowGridProps_Click);

			_docDetails.ProdList.DoubleClick += _controller.ShowSaleHistory_Click;
			_appSession.SubscribeToInputPanel(_edFreeText);

		}

		/// <summary>
		/// Each keystroke refreshes the list; the controller reads the text through GetFilter.
		/// </summary>
		void _edFreeText_TextChanged(object sender, EventArgs e)
		{
			_controller.Refresh();
		}

		void _btnClearProdGroup_Click(object sender, EventArgs e)
		{
			ClearFilter();
		}

		void _btnClearFreeText_Click(object sender, EventArgs e)
		{
			// When the box was not already empty, this raises TextChanged, and that handler
			// refreshes the list.
			_edFreeText.Text = string.Empty;
		}

		void _edToggleKeyboard_CheckStateChanged(object sender, EventArgs e)
		{
			// Shows or hides the on-screen keyboard panel. OpenForm loads this choice from the
			// settings and saves it back after the dialog closes.
			_docDetails.KeyboardPanel.Visible = _edToggleKeyboard.Checked;
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// WM_LBUTTONDOWN is the left-button-down on the read-only group box, so a tap opens the
			// group search. The hook is installed on every activation and removed on deactivation,
			// so each pair must match.
			WndProcHooker.HookWndProc(_edProdGroup, SearchProdGroup_Click, WndMessages.WM_LBUTTONDOWN);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			WndProcHooker.UnhookWndProc(_edProdGroup, WndMessages.WM_LBUTTONDOWN);
		}

		private int SearchProdGroup_Click(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled)
		{
			// Marking the message handled keeps the tap from reaching the read-only text box.
			ThreadSafeExecute(new NoParamsDelegate(_controller.SearchProdGroup));
			handled = true;
			return 0;
		}


		protected override bool ProcessKey(Keys key)
		{
			switch (key)
			{
				case Keys.Enter:
					// Enter starts the group search only on the product tab. On the header tab it
					// is still reported as handled.
					if (!_headerShowed)
						_controller.SearchProdGroup();
					break;
				case Keys.Left:
					SwitchTabs();
					break;
				case Keys.Right:
					SwitchTabs();
					break;
				default:
					return false;
			}
			return true;
		}

		public override ViewFilterInfo GetFilter()
		{
			// Controls are read on the UI thread only, so a call from another thread gets null
			// instead of filter values.
			if (InvokeRequired)
				return null;

			// Tag holds the chosen ProductGroupDto, and the as-cast yields null when no group is
			// set.
			return new ViewFilterInfo
			{
				ShowAllProd = _edShowAllProd.Checked,
				ProductGroup = _edProdGroup.Tag as ProductGroupDto,
				FreeText = _edFreeText.Text,
			};
		}

		private void ClearFilter()
		{
			// Without a chosen group there is nothing to clear, so no refresh is made.
			if (_edProdGroup.Tag != null)
			{
				_edProdGroup.Text = string.Empty;
				_edProdGroup.Font = _groupEmptyFont;
				_edProdGroup.Text = "Поиск по группе";
				_edProdGroup.Tag = null;
				_controller.Refresh();
			}
		}

		protected override DataGrid GetActiveGrid()
		{
			// The list is enabled only on the details tab, so the header tab gets null.
			if (_docDetails.ProdList.Enabled)
			{
				return _docDetails.ProdList;
			}
			return null;
		}

		private void Controller_OnTotalCalculated(object sender, TotalsCalculatedEventArgs e)
		{
			_lbCaption.Text = e.CalcResult;
		}

		private void Controller_OnCurrentPosCalculated(object sender, TotalsCalculatedEventArgs e)
		{
			var posValues = e.CalcResult.Split('\n');
			if (posValues.Length == 2)
			{
			}
		}

		private void Controller_OnCustomerLoaded(object sender, CustomerDataEventArgs e)
		{
			// The name is written to the box directly, and ReloadCustomerData then commits the
			// bound fields before the controller reloads.
			_edCustomerS.Text = e.Customer.Name;
			ReloadCustomerData();
		}


		private void Controller_OnProdGroupSelected(object sender, ProdGroupDataEventArgs e)
		{
			_edProdGroup.Font = _groupSelectedFont;
			_edProdGroup.Text = e.ProductGroup.Name;
			_edProdGroup.Tag = e.ProductGroup;
		}

		private void ReloadCustomerData()
		{
			// EndEdit pushes pending edits from bound controls into the DocDto before the
			// controller uses it.
			_headerSource.EndEdit();
			_controller.ReloadCustomerData();
		}


		public void New(int? customerId)
		{
			// A null _docDto marks the document as new, and OKClicked relies on this to choose its
			// GPS record.
			_docDto = null;
			Open(_docDto, customerId);
		}

		public void Edit(DocDto dto)
		{
			_docDto = dto;
			Open(dto, null);
		}

		private void Open(DocDto dto, int? customerId)
		{
			// Events are paused so that ticking the box does not trigger a list refresh before the
			// document is opened; finally re-enables them even if the assignment throws.
			_controller.DisableEvents();
			try
			{
				_edShowAllProd.Checked = true;
			}
			finally
			{
				_controller.EnableEvents();
			}

			// The GPS state stays StartedByUser while the form is open; closing it restores Execution.
			_appSession.GpsManager.GPSState = GPSState.StartedByUser;
			_controller.Open(DocType.GoodsBack, dto, customerId);
			OpenForm();
		}

		private DocDto _docDto;
		private PodborController _controller;


		private void OpenForm()
		{
			ShowHeaderTab();
			// The header DTO becomes the binding source's item, so the firm, customer and notes
			// fields show it. ResetData removes it after the dialog closes.
			_headerSource.Add(_controller.DocHeader);
			SetReadOnlyState(_controller.DocHeader.ReadOnly);
			_appSession.DataGridHelper.LoadGridSettings(_docDetails.ProdList, Name);

			_edToggleKeyboard.Checked = _appSession.AppSettings.ShowKeyboardInDoc;

			// This blocks until the form closes. GPS goes back to Execution however it closed, the
			// keyboard choice is saved and the header source and controller are cleared for the
			// next open.
			ShowDialog();
			_appSession.GpsManager.GPSState = GPSState.Execution;

			_appSession.AppSettings.ShowKeyboardInDoc = _edToggleKeyboard.Checked;

			ResetData();
		}

		private void ResetData()
		{
			_edCustomerS.Text = "";
			_headerSource.Clear();
			_controller.ResetData();
		}

		private void SetReadOnlyState(bool readOnly)
		{
			_pnSaleCont.Enabled = !readOnly;
			_docDetails.ReadOnly = readOnly;
			// OK is enabled exactly when the header panel is editable.
			_menuItems.OK.Enabled = _pnSaleCont.Enabled;
		}

		protected override void OKClicked()
		{
			// A read-only document closes without validating or saving.
			if (_controller.DocHeader.ReadOnly)
			{
				base.OKClicked();
				return;
			}

			_headerSource.EndEdit();
			// If the changes are not saved, the form stays open. On success, a new document and an
			// edited one write different GPS records, and the edited one passes its customer id.
			if (_controller.ChangesSaved())
			{
				if (_docDto == null)
				{
					_appSession.GpsManager.WriteInfoRightNow(50, -1);
				}
				else
				{
					_appSession.GpsManager.WriteInfoRightNow(51, _docDto.CustomerId);
				}
				_appSession.GpsManager.GPSState = GPSState.Execution;
				base.OKClicked();
			}
		}


		protected override void CancelClicked()
		{
			if (_controller.DocHeader.ReadOnly)
			{
				base.CancelClicked();
				return;
			}

			// Answering No keeps the form open; Yes discards the changes through the controller.
			if (MessageBox.Show("Вы действительно хотите закрыть накладную?", "Отмена", MessageBoxButtons.YesNo,
			                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
			{
				return;
			}

			_controller.CancelChanges();
			base.CancelClicked();
		}

		/// <summary>
		/// Starts true, to match the ShowHeaderTab call that OpenForm makes before the dialog
		/// opens.
		/// </summary>
		private bool _headerShowed = true;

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

		private void ShowHeaderTab()
		{
			_headerShowed = true;
			// Disabling the product list also makes GetActiveGrid return null while the header is
			// showing.
			_docDetails.UpDown.Visible = false;
			_menuPanel.Visible = false;
			_docDetails.ProdList.Enabled = false;
			_pnSale.BringToFront();
		}

		private void ShowDetailsTab()
		{
			_headerSource.EndEdit();
			// If validation fails, the header stays in front and the flag and visibility stay as
			// they were.
			if (_controller.ValidateData())
			{
				_headerShowed = false;
				// The up/down control appears on the details tab only when the app setting allows
				// it.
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


		private void Menu_Click(object sender, EventArgs e)
		{
			_appSession.GlobalCommands.ShowContextMenu(_commands);
		}

	}
}
