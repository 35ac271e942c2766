using System;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;
using NorviTor.Controls;

namespace NorviTor.Forms
{
  public partial class DopInfoForm : BaseForm
  {
    /// <summary>
    /// Separate menu items that are added to the form menu, so that OK and Cancel decide whether
    /// Open copies values back.
    /// </summary>
    private OKCancelMainMenu _okCancelMenu;

    private readonly ProdRestDto _internalDto;
    
    private Control _activeControl;

    private PodborController _podborController;

    public DopInfoForm()
    {
      InitializeComponent();

      _okCancelMenu = new OKCancelMainMenu();
      _mainMenu.MenuItems.Add(_okCancelMenu.OK);
      _mainMenu.MenuItems.Add(_okCancelMenu.Cancel);
      _okCancelMenu.OK.Click += OKButton_Click;
      _okCancelMenu.Cancel.Click += CancelButton_Click;

      // A single private copy stays bound to _source for the whole life of the form, so edits
      // never reach the caller's object until OK.
      _internalDto = new ProdRestDto();

      _source.Add(_internalDto);

      _virtualKeyboardFull.OnButtonClicked += _virtualKeyboardFull_OnButtonClicked;

      _edNotes.GotFocus += common_GotFocus;
      _edOldCnt.GotFocus += common_GotFocus;
    }

    private void _virtualKeyboardFull_OnButtonClicked(object sender, ButtonClickedArgs e)
    {
      //отправим нажатый символ в активный элемент как WM_CHAR
      if (_activeControl != null)
      {
        // The key's character is sent as WM_CHAR to the focused editor, so it is typed just
        // as a hardware key would be.
        WndApiHelper.SendMessage(_activeControl.Handle, WndMessages.WM_CHAR, new IntPtr(e.Letter), IntPtr.Zero);
      }
    }

    private void common_GotFocus(object sender, EventArgs e)
    {
      // Only _edNotes and _edOldCnt subscribe, so keyboard input goes to the last of these two
      // that had focus.
      _activeControl = sender as Control;
      //сменим тип клавиатуры в зависимости от объекта, который удостоился фокуса
      if (_activeControl.Equals(_edOldCnt))
      {
        _virtualKeyboardFull.Keyboard.ChangeKeyboardType(true, false);
      }
      else
      {
        _virtualKeyboardFull.Keyboard.ChangeKeyboardType(false, false);
      }    
    }

    protected override void Init()
    {
      base.Init();
      _edOldUnitTypes.DataSource = _appSession.DbHelper.UnitTypes;
      _edOldUnitTypes.DisplayMember = "Name";
      _edOldUnitTypes.ValueMember = "Id";
    }

    private void CommentItem_Click(object sender, EventArgs e)
    {
      _podborController.FillTextBox(sender, _edNotes);
    }

    /// <summary>
    /// The on-screen keyboard keeps the focus, so the boxes it types into and the date box hand
    /// over what they show.
    /// </summary>
    protected override void OKClicked()
    {
      foreach (Control box in new Control[] { _edNotes, _edOldCnt, _edOldCntDate })
      {
        if (box.Visible)
          WriteBindings(box);
      }
      base.OKClicked();
    }

    public void Open(ProdRestDto dto, bool isStorCheck, PodborController podborController)
    {
      _podborController = podborController;
      // Handlers are detached before the items are cleared and refilled, so a reopened form never
      // runs CommentItem_Click twice.
      foreach (MenuItem item in _mnClient.MenuItems)
      {
        item.Click -= CommentItem_Click;
      }
      _mnClient.MenuItems.Clear();


      _podborController.FillMenuItems(_mnClient.MenuItems, false);
      foreach (MenuItem item in _mnClient.MenuItems)
      {
        item.Click += CommentItem_Click;        
      }


      _pnOldCnt.Visible = isStorCheck;
      _pnOldCntDate.Visible = isStorCheck;
      _edOldCnt.Focus();
      _lbCaption.Text = dto.ProdName;
      Update();
      _internalDto.DocNotes = dto.DocNotes;
      _internalDto.DocOldCount = dto.DocOldCount;
      _internalDto.DocOldCountDate = dto.DocOldCountDate;
      _internalDto.DocOldUnitType = dto.DocOldUnitType;
      _source.ResetBindings(false);
      if (ShowDialog() == DialogResult.OK)
      {
        dto.DocNotes = _internalDto.DocNotes;
        dto.DocOldCount = _internalDto.DocOldCount;
        dto.DocOldCountDate = _internalDto.DocOldCountDate;
        dto.DocOldUnitType = _internalDto.DocOldUnitType;
        dto.DocOldUnitTypeName = _appSession.DbHelper.GetUnitTypeName(dto.DocOldUnitType);
      }
      // The copy is cleared so that the next Open starts without this product's values.
      _internalDto.DocNotes = null;
      _internalDto.DocOldCount = null;
      _internalDto.DocOldCountDate = null;
      _internalDto.DocOldUnitType = null;
    }
  }
}
