/*
 * Groups the settings of one table in a plain holder: its table name, settings file name, column
 * descriptions, decorator and two Windows Forms scroll bars, each behind a get/set property with
 * no checks.
 */
using Common.Classes;
using System.Windows.Forms;

namespace NorviTor.Controls
{
    // Представляет настройки текущей таблицы
    public class DataGridInfo
    {
        private string _TableName;
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }

        private string _SettingsFileName;
        public string SettingsFileName
        {
            get { return _SettingsFileName; }
            set { _SettingsFileName = value; }
        }

        /// <summary>
        /// The setter keeps the array reference it is given, so later changes to that array show
        /// through Columns; it is null until assigned.
        /// </summary>
        private GridColumnData[] _Columns;
        public GridColumnData[] Columns
        {
            get { return _Columns; }
            set { _Columns = value; }
        }

        private GridDecorator _Decorator;
        public GridDecorator Decorator
        {
            get { return _Decorator; }
            set { _Decorator = value; }
        }

        /// <summary>
        /// Only a reference is held here; this class neither creates nor disposes the scroll bar.
        /// </summary>
        private ScrollBar _VScroll;
        public ScrollBar VScroll
        {
            get { return _VScroll; }
            set { _VScroll = value; }
        }

        private ScrollBar _HScroll;
        public ScrollBar HScroll
        {
            get { return _HScroll; }
            set { _HScroll = value; }
        }
    }
}
