/*
 * Combines one product's catalogue data with the optional fields of a document detail line for
 * that product. The catalogue data includes up to four packaging variants, each with its own
 * weight, barcode, unit type and quantity. Alongside these are the current rest and the last order
 * and unload counts. The constructor replaces null with empty strings for the name fields.
 * ClearDocProps blanks the document-line values so the same object can stand for the bare product
 * again, and its flag decides whether DocDetailId is dropped too.
 */
using System;

namespace Common.DB {
    public sealed class ProdRestDto {
        #region DocDetail Поля

        public Guid? DocDetailId { get; set; }

        public decimal? DocCount { get; set; }

        public int? DocQuantity { get; set; }
        
        /// <summary>
        /// DocUnitType and DocUnitTypeName are set and cleared together: ClearDocProps resets the
        /// id to null and the name to an empty string.
        /// </summary>
        public short? DocUnitType { get; set; }
        
        public string DocUnitTypeName { get; set; }
        
        public decimal? DocWeight { get; set; }
        
        public decimal? DocPrice { get; set; }
        
        public int? DocPriceId { get; set; }
        
        public decimal? DocOldCount { get; set; }

        public short? DocOldUnitType { get; set; }

        public string DocOldUnitTypeName { get; set; }    

        public DateTime? DocOldCountDate { get; set; }
        
        /// <summary>
        /// Примечания
        /// </summary>
        /// <remarks>
        /// Поле запроса. Не таблицы DocDetail.
        /// </remarks>
        public string DocNotes { get; set; }


        #endregion DocDetail Поля


        #region Несохраняемые поля

        /// <summary>
        /// Текущий остаток на складе
        /// </summary>
        /// <remarks>
        /// Не сохраняется в DocDetail
        /// </remarks>
        public decimal? RestCount { get; set; }

        #endregion Несохраняемые поля


        #region Prod Поля

        /// <summary>
        /// Price, PriceId and the other catalogue fields below are left untouched by ClearDocProps;
        /// only the document-line values and the rest and last-count figures are reset.
        /// </summary>
        public decimal? Price { get; set; }

        public int? PriceId { get; set; }
        
        public int? GroupId { get; set; }
        
        public string GroupName { get; set; }
        
        public int ProdId { get; set; }
        
        public string ProdName { get; set; }

        public string ProdCode { get; set; }

        public string ImagePath { get; set; }

        public string Description { get; set; }

        public short? DiscountLimit { get; set; }

        public decimal? Weight { get; set; }

        public string Barcode { get; set; }
        
        public string UnitTypeName { get; set; }

        public short? UnitTypeId { get; set; }

        // Упаковка 1
        public decimal? Weight1 { get; set; }

        public string Barcode1 { get; set; }

        public string UnitTypeName1 { get; set; }

        public short? UnitTypeId1{ get; set; }
        
        public int? Quantity1 { get; set; }

        // Упаковка 2
        public decimal? Weight2 { get; set; }

        public string Barcode2 { get; set; }

        public string UnitTypeName2 { get; set; }

        public short? UnitTypeId2{ get; set; }
        
        public int? Quantity2 { get; set; }

        // Упаковка 3
        public decimal? Weight3 { get; set; }

        public string Barcode3 { get; set; }

        public string UnitTypeName3 { get; set; }

        public short? UnitTypeId3{ get; set; }
        
        public int? Quantity3 { get; set; }

        // Упаковка 4
        public decimal? Weight4 { get; set; }

        public string Barcode4 { get; set; }

        public string UnitTypeName4 { get; set; }

        public short? UnitTypeId4 { get; set; }

        public int? Quantity4 { get; set; }

        /// <summary>
        /// Although these sit among the product fields, ClearDocProps resets CurrentRest,
        /// LastOrderCnt and LastUnloadCnt and their unit type names. Their unit type ids are not
        /// reset.
        /// </summary>
        public decimal? CurrentRest { get; set; }

        public short? CurrentRestUnitType { get; set; }

        public string CurrentRestUnitTypeName { get; set; }

        public decimal? LastOrderCnt { get; set; }

        public short? LastOrderUnitType { get; set; }

        public string LastOrderUnitTypeName { get; set; }

        public decimal? LastUnloadCnt { get; set; }

        public short? LastUnloadUnitType { get; set; }

        public string LastUnloadUnitTypeName { get; set; }

        public short? Specification { get; set; }

        #endregion


        /// <summary>
        /// Инициализирует свыйства класса
        /// </summary>
        public ProdRestDto() {
            #region DocDetail
            // Only the unit type names and the group, product and code names start as empty
            // strings. Barcode, ImagePath, Description and DocNotes still start as null.
            DocUnitTypeName = string.Empty;
            DocOldUnitTypeName = string.Empty;
            #endregion DocDetail

            #region Prod
            GroupName = string.Empty;
            ProdName = string.Empty;
            ProdCode = string.Empty;
            UnitTypeName = string.Empty;
            UnitTypeName1 = string.Empty;
            UnitTypeName2 = string.Empty;
            UnitTypeName3 = string.Empty;
            UnitTypeName4 = string.Empty;
            CurrentRestUnitTypeName = string.Empty;
            LastOrderUnitTypeName = string.Empty;
            LastUnloadUnitTypeName = string.Empty;
            #endregion Prod
        }

        /// <summary>
        /// Очищает все свойства DocDetail
        /// </summary>
        /// <param name="withId">Признак, указывающий, что необходимо очищать и поле DocDetailId</param>
        public void ClearDocProps(bool withId) {
            // With withId false, DocDetailId survives and only the line's values are blanked. With
            // true, the object no longer refers to any detail line.
            if (withId)
                DocDetailId = null;
            
            DocCount = null;
            DocQuantity = null;
            DocUnitType = null;
            // Name fields go back to String.Empty, matching the constructor, while DocNotes at the
            // line before returns to null.
            DocUnitTypeName = String.Empty;
            DocWeight = null;
            DocPriceId = null;
            DocNotes = null;
            DocOldCount = null;
            DocOldUnitType = null;
            DocOldUnitTypeName = String.Empty;
            DocOldCountDate = null;
            
            // Resetting these here means a cleared object shows no current rest or last order and
            // unload figures until they are filled in again.
            CurrentRest = null;
            CurrentRestUnitTypeName = String.Empty;
            LastOrderCnt = null;
            LastOrderUnitTypeName = String.Empty;
            LastUnloadCnt = null;
            LastUnloadUnitTypeName = String.Empty;            
        }
    }
}
