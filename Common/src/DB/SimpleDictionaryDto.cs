/*
 * A dictionary entry with a name and description, whose caption prefers the description and which
 * can read the description as an integer or PayType.
 */
using Common.Classes;

namespace Common.DB
{
	public class SimpleDictionaryDto
	{
		public SimpleDictionaryDto()
		{
			this.Name = string.Empty;
			this.Description = string.Empty;
		}
		public string Name { get; set; }
		public string Description { get; set; }
		public bool? Default { get; set; }
		public string Ident { get; set; }

		public override string ToString()
		{
			return string.IsNullOrEmpty(this.Description) ? this.Name : this.Description;
		}

		/// <summary>
		/// Any parse failure, such as a null or non-numeric Description, is swallowed and gives
		/// null.
		/// </summary>
		public int? DescriptionAsInt
		{
			get
			{
				int? result = null;
				try
				{
					result = int.Parse(this.Description);
				}
				catch
				{ }
				return result;
			}
		}

		/// <summary>
		/// Falls back to PayType.Unknown when parsing fails; any parsed integer is cast directly to
		/// PayType.
		/// </summary>
		public PayType PayType
		{
			get
			{
				PayType result = PayType.Unknown;
				try
				{
					result = (PayType) int.Parse(this.Description);
				}
				catch
				{ }
				return result;
			}
		}
	}
}
