using System.Windows.Forms;
using NorviTor.Controls;

namespace NorviTor.Forms
{
  public partial class DopInfoForm
  {
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel _pnNotes;
    private System.Windows.Forms.Panel _pnOldCntDate;
    private System.Windows.Forms.Panel _pnOldCnt;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private NumericTextBox _edOldCnt;
    private System.Windows.Forms.DateTimePicker _edOldCntDate;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox _edNotes;
    private System.Windows.Forms.BindingSource _source;
    private VirtualKeyboardFull _virtualKeyboardFull;
    private System.Windows.Forms.ComboBox _edOldUnitTypes;
    private System.Windows.Forms.ContextMenu _mnClient;

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
      this.panel2 = new System.Windows.Forms.Panel();
      this._virtualKeyboardFull = new NorviTor.Controls.VirtualKeyboardFull();
      this._pnNotes = new System.Windows.Forms.Panel();
      this._edNotes = new System.Windows.Forms.TextBox();
      this._mnClient = new System.Windows.Forms.ContextMenu();
      this._source = new System.Windows.Forms.BindingSource(this.components);
      this.label3 = new System.Windows.Forms.Label();
      this._pnOldCntDate = new System.Windows.Forms.Panel();
      this._edOldCntDate = new System.Windows.Forms.DateTimePicker();
      this.label2 = new System.Windows.Forms.Label();
      this._pnOldCnt = new System.Windows.Forms.Panel();
      this._edOldUnitTypes = new System.Windows.Forms.ComboBox();
      this._edOldCnt = new NorviTor.Controls.NumericTextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this._pnNotes.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._source)).BeginInit();
      this._pnOldCntDate.SuspendLayout();
      this._pnOldCnt.SuspendLayout();
      this.SuspendLayout();
      // 
      // _lbCaption
      // 
      this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
      this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
      this._lbCaption.Size = new System.Drawing.Size(240, 17);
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
      // panel2
      // 
      this.panel2.AutoScroll = true;
      this.panel2.Controls.Add(this._virtualKeyboardFull);
      this.panel2.Controls.Add(this._pnNotes);
      this.panel2.Controls.Add(this._pnOldCntDate);
      this.panel2.Controls.Add(this._pnOldCnt);
      this.panel2.Location = new System.Drawing.Point(0, 17);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(240, 251);
      // 
      // _virtualKeyboardFull
      // 
      this._virtualKeyboardFull.BackColor = System.Drawing.Color.White;
      this._virtualKeyboardFull.Dock = System.Windows.Forms.DockStyle.Top;
      this._virtualKeyboardFull.Location = new System.Drawing.Point(0, 101);
      this._virtualKeyboardFull.Name = "_virtualKeyboardFull";
      this._virtualKeyboardFull.Size = new System.Drawing.Size(227, 180);
      this._virtualKeyboardFull.TabIndex = 7;
      // 
      // _pnNotes
      // 
      this._pnNotes.Controls.Add(this._edNotes);
      this._pnNotes.Controls.Add(this.label3);
      this._pnNotes.Dock = System.Windows.Forms.DockStyle.Top;
      this._pnNotes.Location = new System.Drawing.Point(0, 50);
      this._pnNotes.Name = "_pnNotes";
      this._pnNotes.Size = new System.Drawing.Size(227, 51);
      // 
      // _edNotes
      // 
      this._edNotes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._edNotes.ContextMenu = this._mnClient;
      this._edNotes.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._source, "DocNotes", true));
      this._edNotes.Location = new System.Drawing.Point(3, 14);
      this._edNotes.MaxLength = 50;
      this._edNotes.Multiline = true;
      this._edNotes.Name = "_edNotes";
      this._edNotes.Size = new System.Drawing.Size(221, 36);
      this._edNotes.TabIndex = 2;
      // 
      // _source
      // 
      this._source.DataSource = typeof(Common.DB.ProdRestDto);
      // 
      // label3
      // 
      this.label3.Dock = System.Windows.Forms.DockStyle.Top;
      this.label3.Location = new System.Drawing.Point(0, 0);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(227, 20);
      this.label3.Text = "Примечания";
      // 
      // _pnOldCntDate
      // 
      this._pnOldCntDate.Controls.Add(this._edOldCntDate);
      this._pnOldCntDate.Controls.Add(this.label2);
      this._pnOldCntDate.Dock = System.Windows.Forms.DockStyle.Top;
      this._pnOldCntDate.Location = new System.Drawing.Point(0, 25);
      this._pnOldCntDate.Name = "_pnOldCntDate";
      this._pnOldCntDate.Size = new System.Drawing.Size(227, 25);
      // 
      // _edOldCntDate
      // 
      this._edOldCntDate.DataBindings.Add(new System.Windows.Forms.Binding("Value", this._source, "DocOldCountDate", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, System.DateTime.Today));
      this._edOldCntDate.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      this._edOldCntDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      this._edOldCntDate.Location = new System.Drawing.Point(132, 1);
      this._edOldCntDate.Name = "_edOldCntDate";
      this._edOldCntDate.Size = new System.Drawing.Size(92, 24);
      this._edOldCntDate.TabIndex = 5;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(0, 3);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(124, 20);
      this.label2.Text = "Дата посл. поставки";
      // 
      // _pnOldCnt
      // 
      this._pnOldCnt.Controls.Add(this._edOldUnitTypes);
      this._pnOldCnt.Controls.Add(this._edOldCnt);
      this._pnOldCnt.Controls.Add(this.label1);
      this._pnOldCnt.Dock = System.Windows.Forms.DockStyle.Top;
      this._pnOldCnt.Location = new System.Drawing.Point(0, 0);
      this._pnOldCnt.Name = "_pnOldCnt";
      this._pnOldCnt.Size = new System.Drawing.Size(227, 25);
      // 
      // _edOldUnitTypes
      // 
      this._edOldUnitTypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._edOldUnitTypes.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._source, "DocOldUnitType", true));
      this._edOldUnitTypes.DataSource = this._source;
      this._edOldUnitTypes.DisplayMember = "Id";
      this._edOldUnitTypes.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
      this._edOldUnitTypes.Location = new System.Drawing.Point(179, 1);
      this._edOldUnitTypes.Name = "_edOldUnitTypes";
      this._edOldUnitTypes.Size = new System.Drawing.Size(45, 27);
      this._edOldUnitTypes.TabIndex = 5;
      // 
      // _edOldCnt
      // 
      this._edOldCnt.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._source, "DocOldCount", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N2"));
      this._edOldCnt.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      this._edOldCnt.Location = new System.Drawing.Point(132, 1);
      this._edOldCnt.MaxLength = 6;
      this._edOldCnt.Name = "_edOldCnt";
      this._edOldCnt.NumericValueType = NorviTor.Controls.NumericValueTypes.Decimal;
      this._edOldCnt.Size = new System.Drawing.Size(46, 23);
      this._edOldCnt.TabIndex = 2;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(0, 3);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(132, 20);
      this.label1.Text = "Последняя поставка";
      // 
      // DopInfoForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(240, 268);
      this.ControlBox = false;
      this.Controls.Add(this.panel2);
      this.KeyPreview = true;
      this.MinimizeBox = false;
      this.Name = "DopInfoForm";
      this.Text = "Дополнит. информация";
      this.Controls.SetChildIndex(this.panel1, 0);
      this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
      this.Controls.SetChildIndex(this.panel2, 0);
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this._pnNotes.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._source)).EndInit();
      this._pnOldCntDate.ResumeLayout(false);
      this._pnOldCnt.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
