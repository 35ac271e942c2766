/*
 * A one-row control that shows a nominal value and lets the user set a count for it, by typing up
 * to six digits or with the + and - buttons. A PodborHelper built from the session holds the
 * count: the constructor registers the text box with it and sends both button clicks to its
 * handlers. The CoupureDetail setter puts the nominal in the label and the count in the helper.
 * Reading the property first runs SaveData, which writes the helper's count back into that same
 * detail object.
 */
using System;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;

namespace NorviTor.Controls
{
  public class CoupureNominal : UserControl
  {
    private const int MaxNumbOfDigits = 6;
    private CoupureDetailDto _coupureDetail;
    private readonly PodborHelper _podborHelper;

    public CoupureNominal(AppSession appSession)
    {
      components = null;
      InitializeComponent();
      _podborHelper = new PodborHelper(appSession);
      // This runs after InitializeComponent, so this limit replaces the one set there.
      _edCount.MaxLength = MaxNumbOfDigits;
      _podborHelper.RegCountTextBox(_edCount);
      // обработчики по кнопкам +/-
      _btnAdd.Click += _podborHelper.AddCount_Click;
      _btnSub.Click += _podborHelper.SubCount_Click;
    }

    public TextBox CountTextBox { get { return _edCount; } }

    public CoupureDetailDto CoupureDetail
    {
      get
      {
        SaveData();
        return _coupureDetail;
      }
      set
      {
        _coupureDetail = value;
        // A null value is stored but leaves the label and the helper unchanged, and a later read
        // of CoupureDetail then throws in SaveData.
        if (value != null)
        {
          _lbNominal.Text = value.Nominal.ToString();
          _podborHelper.Count = value.Count;
        }
      }
    }

    public void SaveData()
    {
      _coupureDetail.Count = Convert.ToInt32(_podborHelper.Count);
    }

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
      this._lbNominal = new System.Windows.Forms.Label();
      this._edCount = new NorviTor.Controls.NumericTextBox();
      this._btnAdd = new System.Windows.Forms.Button();
      this._btnSub = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // _lbNominal
      // 
      this._lbNominal.Location = new System.Drawing.Point(0, 0);
      this._lbNominal.Name = "_lbNominal";
      this._lbNominal.Size = new System.Drawing.Size(35, 24);
      this._lbNominal.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // _edCount
      // 
      this._edCount.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
      this._edCount.Location = new System.Drawing.Point(80, 0);
      this._edCount.MaxLength = 6;
      this._edCount.Name = "_edCount";
      this._edCount.NumericValueType = NorviTor.Controls.NumericValueTypes.Int;
      this._edCount.Size = new System.Drawing.Size(48, 23);
      this._edCount.TabIndex = 1;
      // 
      // _btnAdd
      // 
      this._btnAdd.Location = new System.Drawing.Point(130, 0);
      this._btnAdd.Name = "_btnAdd";
      this._btnAdd.Size = new System.Drawing.Size(39, 23);
      this._btnAdd.TabIndex = 2;
      this._btnAdd.Text = "+";
      // 
      // _btnSub
      // 
      this._btnSub.Location = new System.Drawing.Point(39, 0);
      this._btnSub.Name = "_btnSub";
      this._btnSub.Size = new System.Drawing.Size(39, 23);
      this._btnSub.TabIndex = 2;
      this._btnSub.Text = "-";
      // 
      // CoupureNominal
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this._btnSub);
      this.Controls.Add(this._btnAdd);
      this.Controls.Add(this._edCount);
      this.Controls.Add(this._lbNominal);
      this.Name = "CoupureNominal";
      this.Size = new System.Drawing.Size(222, 24);
      this.ResumeLayout(false);
    }

    #endregion

    private System.ComponentModel.IContainer components;
    private Label _lbNominal;
    private NumericTextBox _edCount;
    private Button _btnAdd;
    private Button _btnSub;
  }
}
