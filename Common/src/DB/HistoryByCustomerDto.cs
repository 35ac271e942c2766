/*
 * One product line in a customer's history, with its document date and number, count, price and
 * sum.
 */
using System;

namespace Common.DB
{
    public sealed class HistoryByCustomerDto
    {
        public string ProductName { get; set; }
        public DateTime DocDate { get; set; }
        public string Number { get; set; }
        public decimal Count { get; set; }
        public decimal Price { get; set; }

        public decimal Summa { get; set; }
    }
}
