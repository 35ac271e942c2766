namespace Common.Classes
{
    /// <summary>
    /// How a price is picked. Stored as short, and Unknown is -1.
    /// </summary>
    public enum PriceType : short
    {
        Unknown = -1,
        /// <summary>
        /// Индивидуальные цены по контрагенту
        /// </summary>
        ByCustomer = 0,
        /// <summary>
        /// По количественным диапазонам
        /// </summary>
        ByCountRange = 1,
        /// <summary>
        /// По категориям контрагентов
        /// </summary>
        ByCategory = 2
    }
}
