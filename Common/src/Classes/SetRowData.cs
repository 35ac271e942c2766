/*
 * Delegate that copies an item of type T into the given DataRow.
 */
using System.Data;

namespace Common.Classes
{
    public delegate void SetRowData<T>(T item, DataRow row);
}
