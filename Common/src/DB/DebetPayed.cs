/*
 * Pairs an integer id with a nullable paid total.
 */
namespace Common.DB
{
	public sealed class DebetPayed
	{
		public int Id { get; set; }
		public decimal? Total { get; set; }
	}
}
