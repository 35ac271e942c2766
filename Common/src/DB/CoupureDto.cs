/*
 * Carries the header of a coupure record: document date, currency, course and total, with State
 * deciding whether it may still be edited. Clone gives a copy and GetId exposes Id for editing.
 */
using System;
using Common.Classes;

namespace Common.DB
{
    /// <summary>Класс состояния купюрника</summary>
    public sealed class CoupureDto : ICloneable, IEditableDto
    {
        public CoupureDto()
        {
            // Starts CurrencyName as empty rather than null, so it reads as a string before
            // assignment.
            CurrencyName = string.Empty;
        }

        /// <summary>Код купюрника</summary>
        public Guid Id { get; set; }

        /// <summary>Дата документа</summary>
        public DateTime DocDate { get; set; }

        /// <summary>Состояние</summary>
        public short? State { get; set; }

        /// <summary>Код валюты</summary>
        public short? CurrencyId { get; set; }

        /// <summary>Наименование валюты</summary>
        public string CurrencyName { get; set; }

        /// <summary>Курс</summary>
        public decimal? Course { get; set; }

        /// <summary>Общая сумма</summary>
        public int? Total { get; set; }

        public override string ToString()
        {
            // Shows only the document date as two-digit day, month and year; the time part is
            // dropped.
            return string.Format("Купюрник от {0:dd.MM.yy}",
                DocDate);
        }

        public bool ReadOnly 
        {
            // A null or zero State leaves the record editable; any positive value, such as 1,
            // locks it.
            get { return State.HasValue && State.Value > 0; }
        }

        #region Реализации интерфейса ICloneable

        public object Clone()
        {
            // The copy is shallow, but every field is a value type or a string, so nothing is
            // shared by reference.
            return this.MemberwiseClone();
        }

        #endregion

        #region Реализация интерфейса IEditableDto

        public object GetId()
        {
            return this.Id;
        }

        #endregion
    }
}
