/*
 * Describes one line of a document, keyed by its document Guid and product, with count, unit,
 * price and earlier count values.
 */
using System;
using Common.Classes;

namespace Common.DB
{
	public sealed class DocDetailDto: IEditableDto
	{
		public Guid? Id { get; set; }
		public Guid DocId { get; set; }
		public int ProdId { get; set; }
		public decimal Count { get; set; }
		public short? UnitType { get; set; }
		public int? Quantity { get; set; }
		public decimal Price { get; set; }
		public int? PriceId { get; set; }
		public decimal? Weight { get; set; }
		public decimal? OldCount { get; set; }
		public short? OldUnitType { get; set; }
		public DateTime? OldCountDate { get; set; }
		public string Notes { get; set; }

		#region IEditableDto Members

		/// <summary>
		/// Boxing the nullable Guid means a line without an Id yields null.
		/// </summary>
		public object GetId()
		{
			return this.Id;
		}

		#endregion
	}
}
