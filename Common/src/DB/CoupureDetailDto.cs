/*
 * Holds one line of a coupure record's breakdown, pairing a nominal with a count under the record
 * referenced by CoupureId; GetId returns Id as the editing key.
 */
using System;
using Common.Classes;

namespace Common.DB
{
    /// <summary>Класс для детализации состояния купюрника</summary>
    public sealed class CoupureDetailDto :  IEditableDto
    {
        /// <summary>Код записи</summary>
        public Guid Id { get; set; }

        /// <summary>Код купюрника</summary>
        public Guid CoupureId { get; set; }

        /// <summary>Номинал</summary>
        public int Nominal { get; set; }

        /// <summary>Количество</summary>
        public int Count { get; set; }

        #region Реализация интерфейса IEditableDTO

        public object GetId()
        {
            return Id;
        }

        #endregion
    }
}
