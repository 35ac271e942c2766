/*
 * One row per product in a customer's history, with an average price, a count and a sum but no
 * document date.
 */
namespace Common.DB
{
    public sealed class HistoryByCustomerGroupedDto
    {
        public string ProductName { get; set; }
        public decimal AvgPrice { get; set; }
        public decimal Count { get; set; }

        public decimal Summa { get; set; }
    }
}
