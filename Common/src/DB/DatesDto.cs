/*
 * Holds one dated entry as a plain data object: a date, a route day number, a description and a
 * DatesType category, each freely settable with no checks.
 */
using System;

namespace Common.DB
{
    public class DatesDto
    {
        DateTime _date;
        /// <summary>
        /// Тип Дата
        /// </summary>
        public DateTime Date
        {
            set { _date = value; }
            get { return _date; }
        }

        int _routeDay;
        /// <summary>
        /// Тип Маршрут
        /// </summary>
        public int RouteDay
        {
            set { _routeDay = value; }
            get { return _routeDay; }
        }

        string _description;
        /// <summary>
        /// Тип Описание
        /// </summary>
        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }

        /// <summary>
        /// Returns only the description, so anything formatting this object as text shows that
        /// text, or null when Description was never set.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

        Common.Classes.DatesType _datetype;
        /// <summary>
        /// Тип Событие
        /// </summary>
        public Common.Classes.DatesType DateType
        {
            set { _datetype = value; }
            get { return _datetype; }
        }
    }
}
