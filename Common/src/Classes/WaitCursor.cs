using System;
using System.Windows.Forms;

namespace Common.Classes
{
    /// <summary>
    /// Класс-обертка для представления курсора ожидания.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        /// <summary>
        /// Создает экземпляр WaitCursor.
        /// </summary>
        public WaitCursor()
        {
            // Shows the wait cursor for the lifetime of the object; use it in a using block.
            Cursor.Current = Cursors.WaitCursor;
        }

        #region IDisposable Members

        /// <summary>
        /// Restores the default cursor, not the one that was set before.
        /// </summary>
        public void Dispose()
        {
            Cursor.Current = Cursors.Default;
        }

        #endregion
    }
}
