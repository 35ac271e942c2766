using System;

namespace Common.Classes
{
    /// <summary>
    /// Handler raised to pick colors for data grid cells.
    /// </summary>
    public delegate void DataGridColorEventHandler(Object sender, DataGridColorEventArgs e);
}
