namespace Common.Classes
{
    /// <summary>
    /// Stored as short. Unknown is 0, so a default value reads as Unknown.
    /// </summary>
    public enum TaxType : short
    {
        Unknown=0,
        /// <summary>
        /// в т.ч. НДС
        /// </summary>
        WithNds=1,
        /// <summary>
        /// без НДС
        /// </summary>
        NoNds=2
    }
}
