/*
 * Carries a document header with type, date, customer, pay and tax kinds, state and total, and
 * offers a short caption, a read-only flag derived from State, and a shallow copy.
 */
using System;
using Common.Classes;

namespace Common.DB
{
	public sealed class DocDto: ICloneable, IEditableDto
	{
		public DocDto()
		{
			this.CustomerName = string.Empty;
			this.CustomerAddress = string.Empty;
		}
		public Guid Id { get; set; }
		public Guid? ParentId { get; set; }
		public Guid? Parent2Id { get; set; }
		public DocType DocType { get; set; }
		public DateTime DocDate { get; set; }
		public int? StorageId { get; set; }
		public string Number { get; set; }
		public int CustomerId { get; set; }
		public string CustomerName { get; set; }
		public string CustomerAddress { get; set; }
		public PayType PayType { get; set; }
		public TaxType TaxType { get; set; }
		public DateTime? DeliveryDate { get; set; }
		public short? DeliveryTypeId { get; set; }
		public PriceType? PriceType { get; set; }
		public string PriceId { get; set; }
		public DocState? State { get; set; }
		public bool? PrintState { get; set; }
		public string Notes { get; set; }
		public decimal? Total { get; set; }
		public int? FirmaId { get; set; }
		public int? DebetId { get; set; }
		public short? Discount { get; set; }

		/// <summary>
		/// Only Request and Sale documents get a caption of number and dd.MM.yy date; any other
		/// DocType yields an empty string.
		/// </summary>
		public override string ToString()
		{
			string result = string.Empty;
			switch (this.DocType)
			{
				case DocType.Request:
					result = string.Format("Заказ № '{0}' от {1:dd.MM.yy}", this.Number, this.DocDate);
					break;
				case DocType.Sale:
					result = string.Format("Продажа № '{0}' от {1:dd.MM.yy}", this.Number, this.DocDate);
					break;
			}
			return result;
		}

		/// <summary>
		/// Any State whose numeric value is above zero makes the document read-only; a null State,
		/// or one at zero or below, leaves it editable.
		/// </summary>
		public bool ReadOnly { get { return this.State.HasValue && (short) this.State.Value > 0; } }

		#region ICloneable Members

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so reference-typed fields are shared with the
		/// original rather than duplicated.
		/// </summary>
		public object Clone()
		{
			return base.MemberwiseClone();
		}

		#endregion

		#region IEditableDto Members

		public object GetId()
		{
			return this.Id;
		}

		#endregion
	}
}
