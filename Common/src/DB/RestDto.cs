/*
 * Holds one product's rest count in one storage, with the storage name beside its id.
 */
namespace Common.DB {
    public sealed class RestDto {        
        public int Id { get; set; }

        public int StorageId { get; set; }

        public string StorageName { get; set; }

        public int ProdId { get; set; }

        public decimal? RestCount { get; set; }
    }
}
