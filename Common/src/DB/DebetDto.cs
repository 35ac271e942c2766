/*
 * Holds one customer document with its amount and two nullable payment sums, and derives the
 * outstanding balance and the total paid from them.
 */
using System;

namespace Common.DB
{
	public sealed class DebetDto
	{
		public DebetDto()
		{
			this.CustomerName = string.Empty;
			this.CurrencyName = string.Empty;
		}
		public int Id { get; set; }
		public DateTime DocDate { get; set; }
		public DateTime? PayDate { get; set; }
		public string Number { get; set; }
		public short? PaymentType { get; set; }
		public int? FirmaId { get; set; }
		public int CustomerId { get; set; }
		public string CustomerName { get; set; }
		public decimal DocAmount { get; set; }
		public decimal? PayedAmount { get; set; }
		public decimal? PayedAmountByDocs { get; set; }
		/// <summary>
		/// Missing payments count as zero: DocAmount 100, PayedAmount 30 and PayedAmountByDocs null
		/// give 70, and the result goes negative when payments exceed the amount.
		/// </summary>
		public decimal DebetAmount
		{
			get
			{
				return this.DocAmount - 
					(this.PayedAmount.HasValue ? this.PayedAmount.Value : 0) -
					(this.PayedAmountByDocs.HasValue ? this.PayedAmountByDocs.Value : 0);
			}
		}
		public decimal? PayedTotal
		{
			get
			{
				return (this.PayedAmount.HasValue ? this.PayedAmount.Value : 0) +
					(this.PayedAmountByDocs.HasValue ? this.PayedAmountByDocs.Value : 0); 
			}
		}
		public short? CurrencyId { get; set; }
		public string CurrencyName { get; set; }

		/// <summary>
		/// Shows the number, the date as dd.MM.yy, and the document and paid amounts with two
		/// decimals.
		/// </summary>
		public override string ToString()
		{
			return
				string.Format(@"Накладная № '{0}' от {1:dd.MM.yy} на сумму: {2:0.00}, оплачено: {3:0.00}", this.Number, this.DocDate, this.DocAmount, this.PayedTotal);
		}
	}
}
