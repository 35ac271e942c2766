/*
 * Delegate that converts one DataRow into an object of type T.
 */
using System.Data;

namespace Common.Classes
{
    public delegate T RowToDto<T>(DataRow row);
}
