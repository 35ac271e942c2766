using System;
using System.Collections.Generic;

namespace Common.DB
{
	/// <summary>
	/// Compares DatesDto items by Date alone, which suits Distinct over date lists.
	/// </summary>
	public class DateComparer : IEqualityComparer<DatesDto>
	{
		public bool Equals(DatesDto x, DatesDto y)
		{
			return x.Date == y.Date;
		}

		public int GetHashCode(DatesDto obj)
		{
			// Items that are equal must produce the same hash, so it is the date's.
			return obj.Date.GetHashCode();
		}
	}
}
