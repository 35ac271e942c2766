/*
 * Shows the product groups from the session's database helper as a tree and returns the group the
 * user picks. Init loads the flat group list and builds the tree from parent ids, fully expanded
 * with the first node selected. Search shows the form modally and gives back the selected node's
 * group on OK, or null. While the form is active, a window-procedure hook on the tree turns a
 * double-click on a leaf into OK. The scroller's buttons are passed to the tree as key presses.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorviTor.Classes;
using Common.Classes;
using Common.DB;
using Common.Interfaces;

#endregion

namespace NorviTor.Forms
{
	/// <summary>
	/// Summary description for SearchProdGroupForm.
	/// </summary>
	public class SearchProdGroupForm : BaseForm
	{
		#region Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region NetCF/Windows Form Designer generated code
		private void InitializeComponent() {
			this.panel2 = new System.Windows.Forms.Panel();
			this._expandAll = new System.Windows.Forms.Button();
			this._collapseAll = new System.Windows.Forms.Button();
			this._tvGroups = new System.Windows.Forms.TreeView();
			this._upDown = new NorviTor.Controls.UpDownScroller();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _lbCaption
			// 
			this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(55)), ((System.Byte)(145)), ((System.Byte)(211)));
			this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this._lbCaption.Size = new System.Drawing.Size(240, 17);
			this._lbCaption.Text = "BaseForm";
			// 
			// panel1
			// 
			this.panel1.Size = new System.Drawing.Size(240, 17);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this._expandAll);
			this.panel2.Controls.Add(this._collapseAll);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 17);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 25);
			// 
			// _expandAll
			// 
			this._expandAll.Location = new System.Drawing.Point(81, 3);
			this._expandAll.Name = "_expandAll";
			this._expandAll.Size = new System.Drawing.Size(85, 20);
			this._expandAll.TabIndex = 1;
			this._expandAll.Text = "Развернуть";
			// 
			// _collapseAll
			// 
			this._collapseAll.Location = new System.Drawing.Point(3, 3);
			this._collapseAll.Name = "_collapseAll";
			this._collapseAll.Size = new System.Drawing.Size(72, 20);
			this._collapseAll.TabIndex = 0;
			this._collapseAll.Text = "Свернуть";
			// 
			// _tvGroups
			// 
			this._tvGroups.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tvGroups.Location = new System.Drawing.Point(0, 42);
			this._tvGroups.Name = "_tvGroups";
			this._tvGroups.Size = new System.Drawing.Size(240, 226);
			this._tvGroups.TabIndex = 5;
			// 
			// _upDown
			// 
			this._upDown.Location = new System.Drawing.Point(0, 82);
			this._upDown.Name = "_upDown";
			this._upDown.Size = new System.Drawing.Size(26, 84);
			// 
			// SearchProdGroupForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this._upDown);
			this.Controls.Add(this._tvGroups);
			this.Controls.Add(this.panel2);
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "SearchProdGroupForm";
			this.Text = "Выберите группу товаров";
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.panel2, 0);
			this.Controls.SetChildIndex(this._tvGroups, 0);
			this.Controls.SetChildIndex(this._upDown, 0);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion


		private Panel panel2;
		private Button _expandAll;
		private Button _collapseAll;
		private TreeView _tvGroups;
		private NorviTor.Controls.UpDownScroller _upDown;

		private OKCancelMainMenu _menuItems;
		public SearchProdGroupForm()
		{
			InitializeComponent();
			//
			// Required for Windows Form Designer support
			//			
			_menuItems = new OKCancelMainMenu();
			// The OK and Cancel items go on the base form's main menu, so confirming runs
			// OKClicked below.
			_mainMenu.MenuItems.Add(_menuItems.OK);
			_mainMenu.MenuItems.Add(_menuItems.Cancel);

			_menuItems.OK.Click += new System.EventHandler(this.OKButton_Click);
			_menuItems.Cancel.Click += new System.EventHandler(this.CancelButton_Click);

			_expandAll.Click += new EventHandler(ExpandAll_Click);
			_collapseAll.Click += new EventHandler(CollapseAll_Click);
			Activated += new EventHandler(SearchProdGroupForm_Activated);
			Deactivate += new EventHandler(SearchProdGroupForm_Deactivate);

			_upDown.OnButtonClicked += new EventHandler<NorviTor.Controls.UpDownButtonClickedArgs>(_upDown_OnButtonClicked);
		}


		protected override void Init()
		{
			base.Init();
			LoadData();
			// The scroller shows only when the application setting asks for it.
			_upDown.Visible = _appSession.AppSettings.ShowUpDown;
		}

		public ProductGroupDto Search()
		{
			if( ShowDialog() == DialogResult.OK )
			{
				if( _tvGroups.SelectedNode != null && _tvGroups.SelectedNode.Tag != null )
				{
					// Tag holds the ProductGroupDto set in AddTreeNode, so a selected node without
					// a Tag also gives null.
					return (ProductGroupDto)_tvGroups.SelectedNode.Tag;
				}
			}

			return null;
		}

		private void SearchProdGroupForm_Deactivate(object sender, EventArgs e)
		{
			// Paired with the hook added in Activated, so the double-click callback runs only
			// while this form is active.
			WndProcHooker.UnhookWndProc( _tvGroups, WndMessages.WM_LBUTTONDBLCLK );
		}

		private void SearchProdGroupForm_Activated(object sender, EventArgs e)
		{
			WndProcHooker.HookWndProc( _tvGroups, new WndProcHooker.WndProcCallback( Groups_DblClick ), 
				WndMessages.WM_LBUTTONDBLCLK );
		}

		private int Groups_DblClick( IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled )
		{
			if( _tvGroups.SelectedNode != null )
			{
				// Only a leaf group confirms on double-click. On a node with children, handled
				// stays false and the tree handles the double-click as usual.
				if( _tvGroups.SelectedNode.GetNodeCount( false ) == 0 )
				{
					ThreadSafeExecute( new NoParamsDelegate( OKClicked ) );
					handled = true;
				}
			}

			return 0;
		}

		private void SelectFirstNode()
		{			
			if( _tvGroups.Nodes.Count > 0 )
			{
				// Clearing first means the assignment below is a change of selection even when the
				// first node was already selected.
				_tvGroups.SelectedNode = null;
				_tvGroups.SelectedNode = _tvGroups.Nodes[ 0 ];				
			}
		}

		private void CollapseAll_Click(object sender, EventArgs e)
		{
			_tvGroups.CollapseAll();
			SelectFirstNode();
		}

		private void ExpandAll_Click(object sender, EventArgs e)
		{
			_tvGroups.ExpandAll();
			SelectFirstNode();
		}

		private void LoadData()
		{
			_tvGroups.Nodes.Clear();
			List<ProductGroupDto> groups = _appSession.DbHelper.GetProdGroups().ToList();
			for( int i=0; i < groups.Count; i++ )
			{
				ProductGroupDto group = groups[i];
				// A root is a group with no parent, or whose ParentId equals its own Id. For
				// example, Id 5 with ParentId 5 is a root. A group whose ParentId matches no group
				// is not shown.
				if( !group.ParentId.HasValue || (group.ParentId.Value == group.Id) )
				{
					AddTreeNode( groups, group, _tvGroups.Nodes );
				}
			}

			_tvGroups.ExpandAll();
			SelectFirstNode();
		}

		private void AddTreeNode( List<ProductGroupDto> groups, ProductGroupDto parent, 
			TreeNodeCollection parentNodes )
		{			
			// Each call scans the whole list for children, so building costs about groups × nodes
			// comparisons.
			TreeNode newNode = parentNodes.Add( parent.Name );
			newNode.Tag = parent;
			for( int i=0; i < groups.Count; i++ )
			{
				ProductGroupDto child = groups[i];
				// The self-parent test keeps a root like Id 5 / ParentId 5 from adding itself
				// again without end.
				if( child.ParentId.HasValue && (child.ParentId.Value == parent.Id) && 
					(child.ParentId.Value != child.Id) ) 
				{
					AddTreeNode( groups, child, newNode.Nodes );
				}
			}
		}

		protected override void OKClicked()
		{
			// With nothing selected, a message is shown and the dialog stays open.
			if( _tvGroups.SelectedNode == null )
			{
				MessageBox.Show( "Группа товаров не выбрана.", "NorviTor", MessageBoxButtons.OK, 
					MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1 );
			}
			else
				base.OKClicked();			
		}

		private void _upDown_OnButtonClicked(object sender, NorviTor.Controls.UpDownButtonClickedArgs e)
		{
			// The key code from the scroller becomes the wParam of a WM_KEYDOWN sent straight to
			// the tree's window.
			IntPtr key = new IntPtr( (int)e.KeyData );
			WndApiHelper.SendMessage( _tvGroups.Handle, WndMessages.WM_KEYDOWN, key, IntPtr.Zero );
		}

	}
}
