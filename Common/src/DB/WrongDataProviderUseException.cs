using System;

namespace Common.DB
{
    /// <summary>
    /// The provider was used before its connection was created.
    /// </summary>
    public class WrongDataProviderUseException : Exception
    {
        public WrongDataProviderUseException()
            : base("Соединение с базой данных не создано.")
        {
        }
    }
}
