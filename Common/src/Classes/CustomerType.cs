namespace Common.Classes
{
    /// <summary>
    /// Stored as short. Unknown is -1 and marks an unset type.
    /// </summary>
    public enum CustomerType : short
    {
        Unknown=-1,
        /// <summary>
        /// Физическое лицо
        /// </summary>
        Customer=0,
        /// <summary>
        /// Юридическое лицо
        /// </summary>
        Firma = 1,
        /// <summary>
        /// Склад
        /// </summary>
        Storage = 2,
    }
}
