/*
 * Pairs a Guid or integer id with a nullable total.
 */
using System;

namespace Common.DB
{
	public sealed class TotalDto
	{
		public Guid Id { get; set; }
		public int? IntId { get; set; }
		public decimal? Total { get; set; }
	}
}
