/*
 * Holds one payment document as a mutable record. Around the stored fields it adds three things: a
 * display string built from Number and DocDate, a ReadOnly flag derived from State, and an
 * optional link to the document the payment was based on. BaseDocDescription reads that link,
 * giving BaseDebet priority over BaseDoc. Clone makes a shallow copy, and GetId exposes Id to code
 * that works through IEditableDto.
 */
using System;

using Common.Classes;

namespace Common.DB {
    public sealed class PaymentDto : ICloneable, IEditableDto {
        public Guid Id { get; set; }

        public DateTime DocDate { get; set; }

        public string Number { get; set; }

        public short TypeId { get; set; }

        public int? FirmaId { get; set; }

        public int? DebetId { get; set; }

        public Guid? OrderId { get; set; }
        
        public int? CustomerId { get; set; }
        
        public string CustomerName { get; set; }

        public decimal Summa { get; set; }

        public short? CurrencyId { get; set; }
        
        public string CurrencyName { get; set; }
        
        public decimal? Course { get; set; }

        public short? State { get; set; }

        
        public override string ToString() {
            // DocDate prints as two-digit day, month and year separated by dots. A null Number
            // prints as nothing between the quotes, because string.Format renders null arguments
            // as empty.
            return string.Format("Оплата № '{0}' от {1:dd.MM.yy}", Number, DocDate);
        }


        /// <summary>
        /// Only the two name strings are set to empty here; Number stays null until assigned.
        /// </summary>
        public PaymentDto() {
            CustomerName = string.Empty;
            CurrencyName = string.Empty;
        }

        #region IEditableDoc<PaymentDoc>

        /// <summary>
        /// Не редактируемый ли это документ
        /// </summary>
        public bool ReadOnly {
            // ReadOnly is true only when State has a value above zero. Null, zero or a negative
            // State leaves the document editable.
            get { return this.State != null && this.State.Value > 0;}
        }


        public string BaseDocDescription {
            get {
                // BaseDebet is checked first, so when both links are set BaseDoc is ignored. When
                // neither is set, the result is an empty string, not null.
                string result = string.Empty;
                // На основании какого документа создан этот документ
                if (BaseDebet != null) {
                    result = BaseDebet.ToString();
                } else if (BaseDoc != null) {
                    result = BaseDoc.ToString();
                }

                return result;
            }
        }

        
        private DebetDto m_BaseDebet = null;

        /// <summary>
        /// Свойство BaseDebet
        /// </summary>
        public DebetDto BaseDebet {
            get { return m_BaseDebet; }
            set { m_BaseDebet = value; }
        }

        private DocDto m_BaseDoc = null;

        /// <summary>
        /// Свойство BaseDoc
        /// </summary>
        public DocDto BaseDoc {
            get { return m_BaseDoc; }
            set { m_BaseDoc = value; }
        }

        #endregion IEditableDoc<PaymentDoc>

        #region ICloneable Members

        /// <summary>
        /// Создаёт точную копию этого экземпляра.
        /// </summary>
        public object Clone() {
            // MemberwiseClone is shallow: the copy shares the same BaseDebet and BaseDoc objects,
            // so changes made through one instance's base objects show in the other.
            return this.MemberwiseClone();
        }

        #endregion ICloneable Members

        #region IEditableDto Members

        public object GetId() {
            // The Guid comes back boxed as object, so compare it with Equals rather than == on
            // object references.
            return Id;
        }

        #endregion        
    }
}
