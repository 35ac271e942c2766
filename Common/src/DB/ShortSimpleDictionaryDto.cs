/*
 * Two dictionary entries extend SimpleDictionaryDto with a short Id; the first derives a tax type
 * from its Id and a numeric rate from its Description text.
 */
namespace Common.DB
{
    public sealed class ShortSimpleDictionaryDto : SimpleDictionaryDto
    {
        private short _id;
        public short Id { get => _id; set => _id = value; }
        /// <summary>
        /// The Id is cast straight to the enum, so an Id with no named TaxType member yields an
        /// unnamed enum value.
        /// </summary>
        public Common.Classes.TaxType TaxType { get { return (Common.Classes.TaxType)Id; } }
        public short TaxRate
        {
            get
            {
                try
                {
                    // Any parse failure (null, non-numeric or out-of-range text) is swallowed and
                    // gives 0, e.g. "18" gives 18 and "abc" gives 0.
                    return short.Parse(Description);
                }
                catch { }
                return 0;
            }
        }
    }

    public sealed class PayTypeDictionaryDto : SimpleDictionaryDto
    {
        private short _id;
        public short Id { get => _id; set => _id = value; }

        private bool _isNal;
        public bool IsNal { get => _isNal; set => _isNal = value; }
    }
}
