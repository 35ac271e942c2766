using System;

namespace Common.DB
{
    /// <summary>
    /// The database could not be opened, or failed its validation.
    /// </summary>
    public class ConnectionIsNotValidException : Exception
    {
        public ConnectionIsNotValidException()
            : base("База данных недоступна или повреждена. Выполните синхронизацию.")
        {
        }
    }
}
