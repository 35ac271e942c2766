/*
 * Describes a customer on a route plan with contact details, licence expiry and debt.
 */
using System;

namespace Common.DB
{
	public sealed class RouteDto
	{
		public RouteDto() 
		{
			this.CustomerName = string.Empty;
			this.CustomerAddress1 = string.Empty;
			this.CustomerPhone = string.Empty;
		}
		public int Id { get; set; }
		public short PlanDate { get; set; }
		public int CustomerId { get; set; }
		public string CustomerName { get; set; }
		public string CustomerAddress1 { get; set; }
		public string CustomerPhone { get; set; }
		public DateTime? LicenceExpiry { get; set; }
		/// <summary>
		/// Compares against local DateTime.Now on each read, so the result changes over time; a
		/// null expiry counts as not expired.
		/// </summary>
		public bool LicenceExpired { get { return this.LicenceExpiry.HasValue && this.LicenceExpiry.Value <= DateTime.Now; } }
		public decimal? Debet { get; set; }
	}
}
