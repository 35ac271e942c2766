/*
 * Adds an integer Id to the name and description dictionary entry.
 */
namespace Common.DB
{
	public sealed class IntSimpleDictionaryDto: SimpleDictionaryDto
	{
		public int Id { get; set; }
	}
}
