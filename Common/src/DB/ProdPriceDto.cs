/*
 * Carries one product price row: its product id, the two optional prices and a specification.
 */
namespace Common.DB {
    public sealed class ProdPriceDto {
        public int Id { get; set; }

        public int ProdId { get; set; }

        public decimal? PriceNal { get; set; }

        public decimal? PriceBnal { get; set; }
        
        public short? Specification { get; set; }
    }
}
