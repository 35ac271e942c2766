namespace NorviTor.Controls
{
	partial class DocDetails
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this._btnDopInfo = new System.Windows.Forms.Button();
			this._btnAdd = new System.Windows.Forms.Button();
			this._btnSub = new System.Windows.Forms.Button();
			this._edUnitTypes = new System.Windows.Forms.ComboBox();
			this._btnClear = new System.Windows.Forms.Button();
			this._grList = new System.Windows.Forms.DataGrid();
			this._pnKeyboard = new System.Windows.Forms.Panel();
			this._upDown = new NorviTor.Controls.UpDownScroller();
			this._edCount = new NorviTor.Controls.NumericTextBox();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 205);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 27);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this._btnDopInfo);
			this.panel3.Controls.Add(this._btnAdd);
			this.panel3.Controls.Add(this._btnSub);
			this.panel3.Controls.Add(this._edUnitTypes);
			this.panel3.Controls.Add(this._btnClear);
			this.panel3.Controls.Add(this._edCount);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(240, 27);
			// 
			// _btnDopInfo
			// 
			this._btnDopInfo.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this._btnDopInfo.Location = new System.Drawing.Point(211, 2);
			this._btnDopInfo.Name = "_btnDopInfo";
			this._btnDopInfo.Size = new System.Drawing.Size(27, 23);
			this._btnDopInfo.TabIndex = 5;
			this._btnDopInfo.Text = "...";
			// 
			// _btnAdd
			// 
			this._btnAdd.Location = new System.Drawing.Point(78, 2);
			this._btnAdd.Name = "_btnAdd";
			this._btnAdd.Size = new System.Drawing.Size(27, 23);
			this._btnAdd.TabIndex = 3;
			this._btnAdd.Text = "+";
			// 
			// _btnSub
			// 
			this._btnSub.Location = new System.Drawing.Point(2, 2);
			this._btnSub.Name = "_btnSub";
			this._btnSub.Size = new System.Drawing.Size(27, 23);
			this._btnSub.TabIndex = 2;
			this._btnSub.Text = "-";
			// 
			// _edUnitTypes
			// 
			this._edUnitTypes.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this._edUnitTypes.Location = new System.Drawing.Point(107, 2);
			this._edUnitTypes.Name = "_edUnitTypes";
			this._edUnitTypes.Size = new System.Drawing.Size(73, 27);
			this._edUnitTypes.TabIndex = 4;
			// 
			// _btnClear
			// 
			this._btnClear.Location = new System.Drawing.Point(182, 2);
			this._btnClear.Name = "_btnClear";
			this._btnClear.Size = new System.Drawing.Size(27, 23);
			this._btnClear.TabIndex = 3;
			this._btnClear.Text = "X";
			// 
			// _grList
			// 
			this._grList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
			this._grList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this._grList.Location = new System.Drawing.Point(0, 0);
			this._grList.Name = "_grList";
			this._grList.RowHeadersVisible = false;
			this._grList.Size = new System.Drawing.Size(240, 205);
			this._grList.TabIndex = 8;
			// 
			// _pnKeyboard
			// 
			this._pnKeyboard.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._pnKeyboard.Location = new System.Drawing.Point(0, 232);
			this._pnKeyboard.Name = "_pnKeyboard";
			this._pnKeyboard.Size = new System.Drawing.Size(240, 52);
			// 
			// _upDown
			// 
			this._upDown.Location = new System.Drawing.Point(0, 82);
			this._upDown.Name = "_upDown";
			this._upDown.Size = new System.Drawing.Size(26, 84);
			// 
			// _edCount
			// 
			this._edCount.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this._edCount.Location = new System.Drawing.Point(31, 2);
			this._edCount.MaxLength = 6;
			this._edCount.Name = "_edCount";
			this._edCount.NumericValueType = NorviTor.Controls.NumericValueTypes.Decimal;
			this._edCount.Size = new System.Drawing.Size(45, 23);
			this._edCount.TabIndex = 1;
			// 
			// DocDetails
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this._upDown);
			this.Controls.Add(this._grList);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this._pnKeyboard);
			this.Name = "DocDetails";
			this.Size = new System.Drawing.Size(240, 284);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.DataGrid _grList;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button _btnAdd;
		private System.Windows.Forms.Button _btnSub;
		private System.Windows.Forms.ComboBox _edUnitTypes;
		private System.Windows.Forms.Button _btnClear;
		private NumericTextBox _edCount;
		private System.Windows.Forms.Panel _pnKeyboard;
		private UpDownScroller _upDown;
		private System.Windows.Forms.Button _btnDopInfo;
	}
}
