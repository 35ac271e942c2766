/*
 * Creates an OK item and a Cancel item for a Windows Forms menu, each captioned in the constructor
 * and readable but not reassignable from outside.
 */
using System.Windows.Forms;

namespace NorviTor.Classes
{
    public sealed class OKCancelMainMenu
    {
        private MenuItem ok;

        public OKCancelMainMenu()
        {
            OK = new MenuItem();
            Cancel = new MenuItem();
            // Both items exist before captioning, since each Text assignment reads through the
            // property.
            OK.Text = "ОК";
            Cancel.Text = "Отменить";
        }

        public MenuItem OK
        {
            get { return ok; }
            private set { ok = value; }
        }

        private MenuItem cancel;

        public MenuItem Cancel
        {
            get { return cancel; }
            private set { cancel = value; }
        }
    }
}
