using System.Drawing;

namespace Common.Classes
{
    /// <summary>
    /// Shared list colours, day names and banknote values.
    /// </summary>
    public static class Constants
    {
        // Document/payment state flag column: 0 not sent, 1 sent to the server, 2 in progress,
        // 3 completed.
        public static readonly Color State0ColumnColor = Color.White;
        public static readonly Color State1ColumnColor = Color.Yellow;
        public static readonly Color State2ColumnColor = Color.Orange;
        public static readonly Color State3ColumnColor = Color.LimeGreen;

        // Customer trade licence flag column.
        public static readonly Color LicenceExpiredTrueColumnColor = Color.Red;
        public static readonly Color LicenceExpiredFalseColumnColor = Color.White;

        // Payment type flag column.
        public static readonly Color PayTypeCashColumnColor = Color.LightGreen;
        public static readonly Color PayTypeCashlessColumnColor = Color.LightSkyBlue;
        public static readonly Color PayTypeCashlessCheckColumnColor = Color.Plum;
        public static readonly Color PayTypeCheckFactColumnColor = Color.Khaki;

        public static readonly Color DefaultActiveRowColor = Color.FromArgb(153, 204, 255);

        /// <summary>
        /// Route day names: route day i is DAY_NAMES[i - 1], Monday first.
        /// </summary>
        public static readonly string[] DAY_NAMES = { "Пн", "Вт", "Ср", "Чт", "Пт", "Сб", "Вс" };

        /// <summary>
        /// Day names indexed by (int)DayOfWeek, Sunday first.
        /// </summary>
        public static readonly string[] DAY_NAMES_BY_DAY_OF_WEEK = { "Вс", "Пн", "Вт", "Ср", "Чт", "Пт", "Сб" };

        /// <summary>
        /// Banknote values; a new cash count gets one zero line for each.
        /// </summary>
        public static readonly int[] COUPURE_NOMINALS = { 500, 200, 100, 50, 20, 10, 5, 2, 1 };
    }
}
