/*
 * Describes a product group; the nullable ParentId optionally links a parent group.
 */
namespace Common.DB
{
    public sealed class ProductGroupDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int? ParentId { get; set; }
    }
}
