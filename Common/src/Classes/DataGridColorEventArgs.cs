using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Classes
{
    /// <summary>
    /// Handler raised to pick colors for data grid cells.
    /// </summary>
    public delegate void DataGridColorEventHandler(Object sender, DataGridColorEventArgs e);

    /// <summary>
    /// The cell being painted: column mapping name, row and the grid's list. A handler sets
    /// BackBrush/ForeBrush; null keeps the column's default.
    /// </summary>
    public class DataGridColorEventArgs : EventArgs
    {
        public DataGridColorEventArgs(string mappingName, int rowNum, CurrencyManager source)
        {
            MappingName = mappingName;
            RowNum = rowNum;
            Source = source;
        }

        public string MappingName { get; private set; }
        public int RowNum { get; private set; }
        public CurrencyManager Source { get; private set; }

        public Brush BackBrush { get; set; }
        public Brush ForeBrush { get; set; }
    }
}
