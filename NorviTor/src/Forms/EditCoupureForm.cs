/*
 * A dialog that edits a coupure document: a header with date, currency and rate, bound through
 * _headerSource, and one CoupureNominal row for each detail record the controller supplies. New or
 * Edit goes through Open, which loads data through the controller, binds the header, builds the
 * rows and shows totals. Open then blocks in ShowDialog and, once the dialog closes, tears
 * everything down in ResetData. The keypad types into whichever rate or count box last had focus.
 * Any change to a count saves every row back and recomputes the total shown in the caption.
 */
#region Using
using System;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using NorviTor.Classes;
using NorviTor.Controls;
#endregion

namespace NorviTor.Forms
{
	public partial class EditCoupureForm : BaseForm
	{
		/// <summary>
		/// The total is shown with two decimals, so 1234.5 becomes "(1234.50) Купюрник".
		/// </summary>
		private const string CAPTION = "({0:0.00}) Купюрник";
		private readonly OKCancelMainMenu _menuItems;
		private readonly VirtualKeyboard _keyboard;
		/// <summary>
		/// Set by GotFocus of the rate box or any count box. It is null until one of them gets
		/// focus, and keypad presses are dropped while it is null.
		/// </summary>
		private TextBox _activeControl;

		private ValidatingTextFields.ValidatorsManager _validatorsManager;
		private CoupureEditController _controller;

		#region Инициализация
		/// <summary>
		/// Constructor.
		/// </summary>
		public EditCoupureForm()
		{
			InitializeComponent();

			_menuItems = new OKCancelMainMenu();
			_mainMenu.MenuItems.Add(_menuItems.OK);
			_mainMenu.MenuItems.Add(_menuItems.Cancel);
			_menuItems.OK.Click += OKButton_Click;
			_menuItems.Cancel.Click += CancelButton_Click;

			_keyboard = new VirtualKeyboard(_pnKeyboard, VirtualKeyboardType.UNumericVertical);
			_keyboard.OnButtonClicked += _keyboard_OnButtonClicked;

			_edCourse.GotFocus += CountTextBox_GotFocus;
		}

		void _keyboard_OnButtonClicked(object sender, ButtonClickedArgs e)
		{
			IntPtr letter = new IntPtr(e.Letter);
			if (_activeControl != null)
			{
				WndApiHelper.SendMessage(_activeControl.Handle, WndMessages.WM_CHAR, letter, IntPtr.Zero);
			}
		}

		protected override void Init()
		{
			base.Init();
			// The controller is created here, and Open, ResetData and the OK and Cancel handlers
			// all rely on it.
			_controller = _appSession.ControllerManager.GetController<CoupureEditController>();
			_controller.Init(this);

			_edCurrency.DataSource = _appSession.DbHelper.Currencies;
			_edCurrency.DisplayMember = "Name";
			_edCurrency.ValueMember = "Id";
		}
		#endregion

		#region Загрузка и инициализация данных
		public void New()
		{
			Open(null);
		}

		public void Edit(Common.DB.CoupureDto doc)
		{
			Open(doc);
		}

		private void Open(Common.DB.CoupureDto doc)
		{
			_controller.Open(doc);
			_headerSource.Add(_controller.DocHeader);

			SetReadOnlyState(_controller.DocHeader.ReadOnly);

			CreateNominals();
			ShowTotals();

			// ShowDialog blocks, so ResetData runs only after the dialog is closed by OK or
			// Cancel.
			ShowDialog();
			ResetData();
		}

		private void ResetData()
		{
			_headerSource.Clear();
			_controller.ResetData();

			// The handlers are detached and each row's detail is cleared, so rows being disposed
			// no longer call ShowTotals.
			foreach (CoupureNominal nominal in _pnContainer.Controls)
			{
				nominal.CountTextBox.TextChanged -= CountTextBox_TextChanged;
				nominal.CountTextBox.GotFocus -= CountTextBox_GotFocus;
				nominal.CoupureDetail = null;
			}

			// Disposing a row also takes it out of the container; the keypad waits for a box of
			// the next opening to be focused.
			for (int i = _pnContainer.Controls.Count - 1; i >= 0; i--)
				_pnContainer.Controls[i].Dispose();
			_activeControl = null;
		}

		private void SetReadOnlyState(bool readOnly)
		{
      _pnContainer.Enabled = !readOnly;
			_edCurrency.Enabled = _pnContainer.Enabled;
			_dtDoc.Enabled = _pnContainer.Enabled;
			_edCourse.Enabled = _pnContainer.Enabled;
			_keyboard.Enabled = _pnContainer.Enabled;
		}

		private void CreateNominals()
		{
			// The row heights are summed so the container fits every row, and the auto-scrolling
			// base panel can scroll them. For example, 5 rows of 30 px give 150.
			int height = 0;
			foreach (Common.DB.CoupureDetailDto rec in _controller.ListSource)
			{
				var nominal = new CoupureNominal(_appSession);
				nominal.CoupureDetail = rec;
				nominal.Dock = DockStyle.Top;
				_pnContainer.Controls.Add(nominal);
				nominal.CountTextBox.TextChanged += CountTextBox_TextChanged;
				nominal.CountTextBox.GotFocus += CountTextBox_GotFocus;

				height += nominal.Height;
			}

			_pnContainer.Height = height;
		}

		void CountTextBox_GotFocus(object sender, EventArgs e)
		{
			_activeControl = sender as TextBox;
		}

		void CountTextBox_TextChanged(object sender, EventArgs e)
		{
			ShowTotals();
		}

		private void ShowTotals()
		{
			// Every row is saved into its detail first, so CalcTotals sees the current texts.
			foreach (CoupureNominal nominal in _pnContainer.Controls)
			{
				nominal.SaveData();
			}

			_lbCaption.Text = string.Format(CAPTION, _controller.CalcTotals());
		}
		#endregion

		#region Сохранение данных
		protected override void OKClicked()
		{
			// Read-only documents close without saving.
			if (_controller.DocHeader.ReadOnly)
			{
				base.OKClicked();
				return;
			}

			// The OK key has already handed the focused box (say the rate) to the bound header;
			// EndEdit commits the header's pending edits before saving.
			_headerSource.EndEdit();
			foreach (var control in _pnContainer.Controls)
			{
				var nominal = control as CoupureNominal;
				nominal.SaveData();
			}

			// The dialog closes only if the controller reports the changes saved. Otherwise it
			// stays open.
			if (_controller.ChangesSaved())
			{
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
			// Changes are discarded before closing, but only for editable documents.
			_controller.CancelChanges();
			base.CancelClicked();
		}
		#endregion
	}
}
