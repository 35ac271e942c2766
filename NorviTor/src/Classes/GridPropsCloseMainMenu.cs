/*
 * Creates two Windows Forms menu items in the constructor, a Close item and a Columns item, each
 * with a Russian caption and each readable but not reassignable from outside.
 */
using System.Windows.Forms;

namespace NorviTor.Classes
{
    public sealed class GridPropsCloseMainMenu
    {
        private MenuItem close;

        public MenuItem Close
        {
            get { return close; }
            private set { close = value; }
        }
        public GridPropsCloseMainMenu()
        {
            Close = new MenuItem();
            Close.Text = "Закрыть";
            
            GridProps = new MenuItem();
            GridProps.Text = "Колонки";
        }

        /// <summary>
        /// Backing field for GridProps, declared after the constructor yet still set there.
        /// </summary>
        private MenuItem gridProps;

        public MenuItem GridProps
        {
            get { return gridProps; }
            private set { gridProps = value; }
        }
    }
}
