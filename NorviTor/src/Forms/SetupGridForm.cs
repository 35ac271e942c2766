/*
 * Shows a dialog that lists a grid's columns as check box items. The columns the grid shows come
 * first, checked and in grid order, followed by the rest unchecked. The user picks an item and
 * moves it with the two buttons or the optional up/down scroller. OK returns the checked columns
 * in list order, and cancel returns null. Items are held in _list.Controls in reverse of the
 * result order, and GetColumns reverses them back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using NorviTor.Controls;

namespace NorviTor.Forms
{
	public class SetupGridForm : BaseForm
	{
		private Panel _pnBase;
		private Panel panel2;
		private Button _btnDown;
		private Button _btnUp;
		private UpDownScroller _upDown;
		private Panel _list;
		private ItemWithCheckBox _current;
		private NorviTor.Classes.OKCancelMainMenu _menuItems;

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
			_pnBase = new System.Windows.Forms.Panel();
			_list = new System.Windows.Forms.Panel();
			_upDown = new NorviTor.Controls.UpDownScroller();
			panel2 = new System.Windows.Forms.Panel();
			_btnDown = new System.Windows.Forms.Button();
			_btnUp = new System.Windows.Forms.Button();
			panel1.SuspendLayout();
			_pnBase.SuspendLayout();
			panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _lbCaption
			// 
			this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
			this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this._lbCaption.Size = new System.Drawing.Size(240, 17);
			this._lbCaption.Text = "SetupGridForm";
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
			// _pnBase
			// 
			this._pnBase.AutoScroll = true;
			this._pnBase.Controls.Add(this._list);
			this._pnBase.Controls.Add(this._upDown);
			this._pnBase.Controls.Add(this.panel2);
			this._pnBase.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnBase.Location = new System.Drawing.Point(0, 17);
			this._pnBase.Name = "_pnBase";
			this._pnBase.Size = new System.Drawing.Size(240, 251);
			// 
			// _list
			// 
			this._list.AutoScroll = true;
			this._list.Dock = System.Windows.Forms.DockStyle.Right;
			this._list.Location = new System.Drawing.Point(32, 0);
			this._list.Name = "_list";
			this._list.Size = new System.Drawing.Size(208, 219);
			// 
			// _upDown
			// 
			this._upDown.Location = new System.Drawing.Point(0, 82);
			this._upDown.Name = "_upDown";
			this._upDown.Size = new System.Drawing.Size(26, 84);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this._btnDown);
			this.panel2.Controls.Add(this._btnUp);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 219);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 32);
			// 
			// _btnDown
			// 
			this._btnDown.Location = new System.Drawing.Point(123, 6);
			this._btnDown.Name = "_btnDown";
			this._btnDown.Size = new System.Drawing.Size(72, 20);
			this._btnDown.TabIndex = 1;
			this._btnDown.Text = "Ниже";
			// 
			// _btnUp
			// 
			this._btnUp.Location = new System.Drawing.Point(45, 6);
			this._btnUp.Name = "_btnUp";
			this._btnUp.Size = new System.Drawing.Size(72, 20);
			this._btnUp.TabIndex = 0;
			this._btnUp.Text = "Выше";
			// 
			// SetupGridForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this._pnBase);
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "SetupGridForm";
			this.Text = "Настройка списка";
			this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this._pnBase, 0);
			this.panel1.ResumeLayout(false);
			this._pnBase.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components = null;

		public SetupGridForm()
		{
			InitializeComponent();
			_menuItems = new NorviTor.Classes.OKCancelMainMenu();
			_mainMenu.MenuItems.Add(_menuItems.OK);
			_mainMenu.MenuItems.Add(_menuItems.Cancel);
			_menuItems.OK.Click += new EventHandler(OKButton_Click);
			_menuItems.Cancel.Click += new EventHandler(CancelButton_Click);
			_btnDown.Click += _btnClick;
			_btnUp.Click += _btnClick;
			_upDown.OnButtonClicked += _upDown_OnButtonClicked;                
		}

		private void SetCaption(DataGrid grid)
		{
			_lbCaption.Text = Text;

			// The caption gains a form's text only when the grid's direct parent is a form.
			if (grid.Parent == null || !(grid.Parent is Form))
			return;

			Form form = (Form)grid.Parent;
			_lbCaption.Text = _lbCaption.Text + " - " + form.Text;
		}

		public List<GridColumnData> Open(DataGrid grid, GridColumnData[] columns)
		{
			if (_appSession.AppSettings.ShowUpDown)
			{
				_upDown.Visible = true;
				_list.Dock = DockStyle.Right;
				// The list is docked right and narrowed by the scroller's width, so it fills the
				// space beside the scroller.
				_list.Width = _pnBase.Width - _upDown.Width;
			}
			else 
			{
				_upDown.Visible = false;
				_list.Dock = DockStyle.Fill;
			}
        
			SetCaption(grid);
			FillList(grid, columns);

			if (ShowDialog() == DialogResult.OK)
			{
				return GetColumns();
			}

			return null;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_list.Focus();
		}

		private void FillList(DataGrid grid, IEnumerable<GridColumnData> columns)
		{                        
			try
			{
				_list.Controls.Clear();
				DataGridTableStyle gridStyle = grid.TableStyles[0];

				// Each grid column style is matched to the column data with the same MappingName,
				// and styles with no match are dropped. A MappingName held by two entries makes
				// SingleOrDefault throw, and the catch below shows that error.
				List<GridColumnData> list =
					gridStyle.GridColumnStyles.Cast<DataGridColumnStyle>()
						.Select(col => columns.SingleOrDefault(c => c.MappingName == col.MappingName))
						.Where(colData => colData != null)
						.ToList();
				// Example: grid columns A, B, C plus a hidden D give controls C, B, A, D at
				// indexes 0 to 3. D becomes the first current item, and GetColumns returns A, B,
				// C.
				list.Reverse();
				foreach (var column in list)
				{
					var iCheckBox = new ItemWithCheckBox(true, column.Header, column);
					_list.Controls.Add(iCheckBox);
					iCheckBox.Click += IcbClick;
				}

				foreach (var column in columns)
				{
					if (list.Contains(column))
						continue;

					var iCheckBox = new ItemWithCheckBox(false, column.Header, column);
					_list.Controls.Add(iCheckBox);
					iCheckBox.Click += IcbClick;
				}

				if (_list.Controls.Count > 0)
				{
					_current = (ItemWithCheckBox)_list.Controls[_list.Controls.Count - 1];
					_current.Select();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		
		private void IcbClick(object sender, EventArgs e)
		{
			var iCheckBox = sender as ItemWithCheckBox;
			if (iCheckBox == null)
				return;

			// Only a different, previous item is deselected; clicking the current item again just
			// selects it again.
			if (_current != null && !_current.Equals(iCheckBox)) 
				_current.Deselect();

            _current = iCheckBox;
            _current.Select();
		}

		private List<GridColumnData> GetColumns()
		{
			try
			{
				var list = new List<GridColumnData>();
				foreach (ItemWithCheckBox iCheckBox in _list.Controls)
				{
					if (iCheckBox.Checked)
					{
						list.Add(iCheckBox.Column);
					}
				}

				list.Reverse();
				return list;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return null;
		}

		private void _btnClick(object sender, EventArgs e)
		{
			var button = sender as Button;
			if (button == null)
				return;        
		
			// A higher control index means an earlier place in the returned columns. Up therefore
			// raises the index, and from the last index it wraps to 0.
			int index = _list.Controls.IndexOf(_current);

			switch (button.Name)
			{
				case "_btnUp":
					 if(index == _list.Controls.Count - 1)
					 {
						_list.Controls.SetChildIndex(_current, 0);
					 }
					 else
					 {
						_list.Controls.SetChildIndex(_current, index + 1);
					 }
					break;
				case "_btnDown":
					if (index == 0)
					{
						_list.Controls.SetChildIndex(_current, _list.Controls.Count);
						_list.Controls.SetChildIndex(_list.Controls[index], 0);
					}
					else
					{
						// Lowering the index by one moves the item one place later in the result.
						_list.Controls.SetChildIndex(_current, index - 1);
					}
					break;
			}
			_current.Focus();
		}

		private void _upDown_OnButtonClicked(object sender, UpDownButtonClickedArgs e)
		{
			// The key code is passed as the WM_KEYDOWN wParam. The list panel then handles each
			// scroller press, including the timer's repeats, as a key-down of that key.
			IntPtr wParam = new IntPtr((int)e.KeyData);
			Common.Classes.WndApiHelper.SendMessage(_list.Handle, WndMessages.WM_KEYDOWN, wParam, IntPtr.Zero);
		}
	}
}
