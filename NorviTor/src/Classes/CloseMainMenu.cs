/*
 * Creates one Windows Forms menu item with the Russian caption for Close, exposed through a getter
 * whose setter is private.
 */
using System.Windows.Forms;

namespace NorviTor.Classes
{
    public sealed class CloseMainMenu
    {
        private MenuItem close;

        public CloseMainMenu()
        {
            Close = new MenuItem();
            Close.Text = "Закрыть";
        }

        public MenuItem Close
        {
            get { return close; }
            private set { close = value; }
        }
    }
}
