/*
 * A user control that lists document rows in a grid and, under it, holds a strip for editing a
 * quantity: minus and plus buttons, a numeric count box, a unit combo box, a clear button and an
 * extra-info button. It also holds an on-screen numeric keypad and an up/down scroller. Keypad
 * presses reach the count box as WM_CHAR messages, and scroller presses reach the grid as
 * WM_KEYDOWN messages, so both act like hardware keys. The host reaches the inner controls through
 * getters and wires its own handlers to them.
 */
#region Using
using System;
using System.Windows.Forms;
using Common.Classes;
using NorviTor.Classes;
#endregion

namespace NorviTor.Controls
{
	/// <summary>
	/// Визуальный компонент для отображения строк документа
	/// </summary>
	public partial class DocDetails : UserControl
	{
		private readonly VirtualKeyboard _keyboard;

		public DocDetails()
		{
			InitializeComponent();

			_keyboard = new VirtualKeyboard(_pnKeyboard, VirtualKeyboardType.UNumeric);
			_keyboard.OnButtonClicked += _keyboard_OnButtonClicked;

			_btnClear.Click += _btnClear_Click;
			_upDown.OnButtonClicked += _upDown_OnButtonClicked;
		}

		void _upDown_OnButtonClicked(object sender, UpDownButtonClickedArgs e)
		{
			// The key code is passed as wParam, so the grid handles it like an ordinary key press,
			// such as moving the current row.
			IntPtr keyData = new IntPtr((int)e.KeyData);
			WndApiHelper.SendMessage(_grList.Handle, WndMessages.WM_KEYDOWN, keyData, IntPtr.Zero);
		}

		void _btnClear_Click(object sender, EventArgs e)
		{
			_edCount.Text = string.Empty;
		}

		void _keyboard_OnButtonClicked(object sender, ButtonClickedArgs e)
		{
			// The letter goes out as a WM_CHAR message, so the count box handles it as a typed
			// character with its usual input handling.
			IntPtr letter = new IntPtr(e.Letter);
			WndApiHelper.SendMessage(_edCount.Handle, WndMessages.WM_CHAR, letter, IntPtr.Zero);
		}

		public DataGrid ProdList
		{
			get { return _grList; }
		}

		public ContextMenu ProdListMenu
		{
			get { return _grList.ContextMenu; }
			set { _grList.ContextMenu = value; }
		}

		/// <summary>
		/// Текстбокс ввода количества
		/// </summary>
		public TextBox ProdCount
		{
			get { return _edCount; }
		}

		public Button BtnSubCount
		{
			get { return _btnSub; }
		}

		public Button BtnAddCount
		{
			get { return _btnAdd; }
		}


		/// <summary>
		/// Кнопка для открытия окна с дополнительной информацией
		/// </summary>
		public Button BtnShowDopInfo
		{
			get { return _btnDopInfo; }
		}

		/// <summary>
		/// Комбобокс  выбора ЕИ
		/// </summary>
		public ComboBox ProdUnitTypes
		{
			get { return _edUnitTypes; }
		}

		public Panel KeyboardPanel
		{
			get { return this._pnKeyboard; }
		}

		public UpDownScroller UpDown
		{
			get { return this._upDown; }
		}

		public Button BtnDopInfo
		{
			get { return _btnDopInfo; }
		}

		public bool ReadOnly
		{
			// Only the count box's Enabled state is read, so enabling or disabling it elsewhere
			// changes what ReadOnly reports.
			get { return !_edCount.Enabled; }

			set
			{
				// The other editing controls copy the count box's state. The grid and the scroller
				// are left alone, so rows can still be browsed when read-only.
				_edCount.Enabled = !value;
				_btnAdd.Enabled = _edCount.Enabled;
				_btnSub.Enabled = _edCount.Enabled;
				_btnDopInfo.Enabled = _edCount.Enabled;
				_keyboard.Enabled = _edCount.Enabled;
				_edUnitTypes.Enabled = _edCount.Enabled;
        _btnClear.Enabled = _edCount.Enabled;
			}
		}

	}
}
