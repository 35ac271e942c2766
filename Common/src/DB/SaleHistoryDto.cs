using System;

namespace Common.DB
{
    /// <summary>
    /// One sale of a product to a customer, with the quantity of the previous delivery.
    /// </summary>
    public sealed class SaleHistoryDto
    {
        public DateTime DocDate { get; set; }
        public decimal Count { get; set; }
        public string UnitTypeName { get; set; }
        public decimal Price { get; set; }
        public decimal Summa { get; set; }
        public decimal OldCount { get; set; }
        public string OldUnitTypeName { get; set; }
    }
}
