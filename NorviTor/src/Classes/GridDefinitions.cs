/*
 * Builds the column layouts for the application's data grids. Each grid method returns a new array
 * of GridColumnData, and each entry pairs a header, a bound field name, a width and, for some
 * columns, a format string and/or a trailing false. Widths live in mutable static fields that
 * start as base values. PrepareColumnWidth passes each one through the Graphics ScaleX extension
 * and stores the result. The grid methods read those fields when they are called, so
 * PrepareColumnWidth must run before the first grid is built, or the grid gets the base widths.
 */
using Common.Classes;
using Common.Controls;

namespace NorviTor.Classes
{
    public static class GridDefinitions
    {
        #region Columns width

        /// <summary>
        /// Read as a .NET custom numeric format, this shows three fixed decimals: 1.5 renders as
        /// 1.500 and 2 as 2.000. ProdRestFormGrid uses it for weight, and RestFormGrid uses it for
        /// the rest count.
        /// </summary>
        private const string WeightFormat = "0.000";
        /// <summary>
        /// Read as a .NET custom date format, this shows a two-digit day and month with no year, so
        /// the fifth of March renders as 05.03.
        /// </summary>
        private const string DateFormat = "dd.MM";

        /// <summary>
        /// These widths are not readonly. PrepareColumnWidth overwrites each one with its converted
        /// value, and every grid method reads the current value at call time. Several grids share
        /// each width, so changing one resizes the matching column in all of them.
        /// </summary>
        private static int FlagFieldWidth = 10;
        private static int DateWidth = 35;
        private static int SummaWidth = 50;
        private static int NumWidth = 30;
        private static int CustomerWidth = 120;
        private static int AddressWidth = 110;
        private static int CurrWidth = 50;
        private static int NotesWidth = 140;
        private static int UnitTypeWidth = 20;
        private static int CountWidth = 30;
        private static int PhoneWidth = 50;
        private static int ProdNameWidth = 150;
        private static int ProdCodeWidth = 50;
        private static int ProdWeightWidth = 50;
        private static int StorageNameWidth = 160;
        private static int PriceWidth = 30;

        #endregion

        #region Columns names

        /// <summary>
        /// Each constant is a field name that several grids bind to, so a rename here follows
        /// through to all of them. Field names used by only one grid, or spelled differently in
        /// different grids such as ProdName and ProductName, are written as inline literals.
        /// </summary>
        private const string DocDate = "DocDate";
        private const string Summa = "Summa";
        private const string Count = "Count";
        private const string OldCount = "OldCount";
        private const string CustomerName = "CustomerName";
        private const string UnitTypeName = "UnitTypeName";
        private const string OldUnitTypeName = "OldUnitTypeName";
        private const string CurrencyName = "CurrencyName";
        private const string Total = "Total";
        private const string Number = "Number";
        private const string ProductName = "ProductName";
        private const string Price = "Price";
        private const string AvgPrice = "AvgPrice";
        private const string ReadOnly = "ReadOnly";
        private const string DocNotes = "DocNotes";

        #endregion

        /// <summary>
        /// Converts every width field in place with g.ScaleX and keeps the result. Each call starts
        /// from the value already stored, so a second call would convert the converted widths
        /// again.
        /// </summary>
        public static void PrepareColumnWidth(System.Drawing.Graphics g)
        {
            FlagFieldWidth = g.ScaleX(FlagFieldWidth);
            DateWidth = g.ScaleX(DateWidth);
            SummaWidth = g.ScaleX(SummaWidth);
            NumWidth = g.ScaleX(NumWidth);
            CustomerWidth = g.ScaleX(CustomerWidth);
            AddressWidth = g.ScaleX(AddressWidth);
            CurrWidth = g.ScaleX(CurrWidth);
            NotesWidth = g.ScaleX(NotesWidth);
            UnitTypeWidth = g.ScaleX(UnitTypeWidth);
            CountWidth = g.ScaleX(CountWidth);
            PhoneWidth = g.ScaleX(PhoneWidth);
            ProdNameWidth = g.ScaleX(ProdNameWidth);
            ProdCodeWidth = g.ScaleX(ProdCodeWidth);
            ProdWeightWidth = g.ScaleX(ProdWeightWidth);
            StorageNameWidth = g.ScaleX(StorageNameWidth);
            PriceWidth = g.ScaleX(PriceWidth);
        }

        #region Columns for grid definition

        /// <summary>
        /// Has four columns: the ReadOnly flag, the document date as dd.MM, the Total amount with
        /// two decimals, and the currency name.
        /// </summary>
        public static GridColumnData[] CoupureGrid()
        {
            return new[]
                       {
                           new GridColumnData("С", ReadOnly, FlagFieldWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Сумма", Total, SummaWidth, "0.00"),
                           new GridColumnData("Валюта", CurrencyName, CurrWidth)
                       };
        }

        /// <summary>
        /// This grid opens with a PaymentType flag column instead of ReadOnly. It shows three
        /// amounts side by side: DocAmount, PayedTotal and DebetAmount, all two-decimal and all
        /// SummaWidth wide. The currency name comes last.
        /// </summary>
        public static GridColumnData[] DebetGrid()
        {
            return new[]
                       {
                           new GridColumnData("Тип", "PaymentType", FlagFieldWidth),
                           new GridColumnData("№", Number, NumWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Клиент", CustomerName, CustomerWidth),
                           new GridColumnData("Всего", "DocAmount", SummaWidth, "0.00"), 
                           new GridColumnData("Опл.", "PayedTotal", SummaWidth, "0.00"),
                           new GridColumnData("Долг", "DebetAmount", SummaWidth, "0.00"),
                           new GridColumnData("Валюта", CurrencyName, CurrWidth)
                       };
        }

        /// <summary>
        /// Like SaleGrid, with one extra DeliveryDate column. That column reuses DateWidth and
        /// DateFormat, so both dates render the same way, for example 05.03.
        /// </summary>
        public static GridColumnData[] RequestGrid()
        {
            return new[]
                       {
                           new GridColumnData("С", ReadOnly, FlagFieldWidth),
                           new GridColumnData("№", Number, NumWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Клиент", CustomerName, CustomerWidth),
                           new GridColumnData("Сумма", Total, SummaWidth, "0.00"),
                           new GridColumnData("Доставка", "DeliveryDate", DateWidth, DateFormat)
                       };
        }

        /// <summary>
        /// Covers the five columns shared by several document lists: ReadOnly flag, number, date,
        /// customer and Total with two decimals.
        /// </summary>
        public static GridColumnData[] SaleGrid()
        {
            return new[]
                       {
                           new GridColumnData("С", ReadOnly, FlagFieldWidth),
                           new GridColumnData("№", Number, NumWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Клиент", CustomerName, CustomerWidth),
                           new GridColumnData("Сумма", Total, SummaWidth, "0.00")
                       };
        }

        /// <summary>
        /// Binds to customer fields prefixed with Customer, such as CustomerAddress1 and
        /// CustomerPhone. SearchCustomerGrid has the same layout but binds to the unprefixed
        /// Address1, Phone and Name fields.
        /// </summary>
        public static GridColumnData[] RouteGrid()
        {
            return new[]
                       {
                           new GridColumnData("Л", "LicenceExpired", FlagFieldWidth),
                           new GridColumnData("Клиент", CustomerName, CustomerWidth),
                           new GridColumnData("Адрес", "CustomerAddress1", AddressWidth),
                           new GridColumnData("Телефоны", "CustomerPhone", PhoneWidth),
                           new GridColumnData("Долг", "Debet", SummaWidth, "0.00")
                       };
        }

        /// <summary>
        /// Differs from SaleGrid in two ways: the amount is bound to Summa rather than Total, and a
        /// currency column is added.
        /// </summary>
        public static GridColumnData[] PaymentGrid()
        {
            return new[]
                       {
                           new GridColumnData("С", ReadOnly, FlagFieldWidth),
                           new GridColumnData("№", Number, NumWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Клиент", CustomerName, CustomerWidth),
                           new GridColumnData("Сумма", Summa, SummaWidth, "0.00"),
                           new GridColumnData("Валюта", CurrencyName, CurrWidth)
                       };
        }

        /// <summary>
        /// Has four product columns. Weight is the only one with a format: WeightFormat, three
        /// decimals.
        /// </summary>
        public static GridColumnData[] ProdRestFormGrid()
        {
            return new[]
                       {
                           new GridColumnData("Товар", "ProdName", ProdNameWidth),
                           new GridColumnData("ЕИ", UnitTypeName, UnitTypeWidth),
                           new GridColumnData("Код", "ProdCode", ProdCodeWidth),
                           new GridColumnData("Вес", "Weight", ProdWeightWidth, WeightFormat)
                       };
        }

        /// <summary>
        /// Shows stock per storage in two columns. The RestCount here uses WeightFormat with three
        /// decimals, while PodborGrid formats RestCount with two.
        /// </summary>
        public static GridColumnData[] RestFormGrid()
        {
            return new[]
                       {
                           new GridColumnData("Склад", "StorageName", StorageNameWidth),
                           new GridColumnData("Остаток", "RestCount", CountWidth, WeightFormat)
                       };
        }

        /// <summary>
        /// The first six columns are header, unit, price, ordered count, rest and code, with the
        /// numbers shown to two decimals. The seven columns that follow, from notes through the
        /// last-order and last-unload pairs, each end in false, and none of them passes a format.
        /// </summary>
        public static GridColumnData[] PodborGrid()
        {
            return new[]
                       {
                           new GridColumnData("Товар", "ProdName", ProdNameWidth),
                           new GridColumnData("ЕИ", "DocUnitTypeName", UnitTypeWidth),
                           new GridColumnData("Цена", "DocPrice", PriceWidth, "0.00"),
                           new GridColumnData("Заказ", "DocCount", CountWidth, "0.00"),
                           new GridColumnData("Остаток", "RestCount", CountWidth, "0.00"),
                           new GridColumnData("Код", "ProdCode", ProdCodeWidth),
                           new GridColumnData("Примечания", DocNotes, NotesWidth, false),
                           new GridColumnData("Текущ.ост.", "CurrentRest", CountWidth, false),
                           new GridColumnData("Текущ.ост.ЕИ", "CurrentRestUnitTypeName", UnitTypeWidth, false),
                           new GridColumnData("Пред.заказ", "LastOrderCnt", CountWidth, false),
                           new GridColumnData("Пред.заказ ЕИ", "LastOrderUnitTypeName", UnitTypeWidth, false),
                           new GridColumnData("Пред.отгр.", "LastUnloadCnt", CountWidth, false),
                           new GridColumnData("Пред.отгр.ЕИ", "LastUnloadUnitTypeName", UnitTypeWidth, false)
                       };
        }

        /// <summary>
        /// Binds the unprefixed customer fields Name, Address1 and Phone, alongside LicenceExpired
        /// and Debet, in the same order and widths as RouteGrid.
        /// </summary>
        public static GridColumnData[] SearchCustomerGrid()
        {
            return new[]
                       {
                           new GridColumnData("Л", "LicenceExpired", FlagFieldWidth),
                           new GridColumnData("Наименование", "Name", CustomerWidth),
                           new GridColumnData("Адрес", "Address1", AddressWidth),
                           new GridColumnData("Телефоны", "Phone", PhoneWidth),
                           new GridColumnData("Долг", "Debet", SummaWidth, "0.00")
                       };
        }

        /// <summary>
        /// Count has no format, while Price and Summa use two decimals. The last two columns,
        /// OldCount and OldUnitTypeName, end in false; both reuse the count and unit widths.
        /// </summary>
        public static GridColumnData[] SaleHistoryGrid()
        {
            return new[]
                       {
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Кол.", Count, CountWidth),
                           new GridColumnData("ЕИ", UnitTypeName, UnitTypeWidth),
                           new GridColumnData("Цена", Price, PriceWidth, "0.00"),
                           new GridColumnData("Сумма", Summa, SummaWidth, "0.00"),
                           new GridColumnData("Ост.", OldCount, CountWidth, false),
                           new GridColumnData("ЕИ", OldUnitTypeName, UnitTypeWidth, false)
                       };
        }

        /// <summary>
        /// Uses ProductName rather than the ProdName field used by the selection grids. The count
        /// column is not formatted, and price and sum are shown to two decimals.
        /// </summary>
        public static GridColumnData[] HistoryByCustomerGrid()
        {
            return new[]
                       {
                           new GridColumnData("Товар", ProductName, ProdNameWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("№", Number, NumWidth),
                           new GridColumnData("Кол.", Count, CountWidth),
                           new GridColumnData("Цена", Price, PriceWidth, "0.00"),
                           new GridColumnData("Сумма", Summa, SummaWidth, "0.00")
                       };
        }

        /// <summary>
        /// A grouped variant of HistoryByCustomerGrid. It drops date and number and shows AvgPrice
        /// in place of Price, with the same PriceWidth and two decimals.
        /// </summary>
        public static GridColumnData[] HistoryByCustomerGroupedGrid()
        {
            return new[]
                       {
                           new GridColumnData("Товар", ProductName, ProdNameWidth),
                           new GridColumnData("Ц.cр.", AvgPrice, PriceWidth, "0.00"),
                           new GridColumnData("Кол.", Count, CountWidth),
                           new GridColumnData("Сумма", Summa, SummaWidth, "0.00")
                       };
        }

        /// <summary>
        /// Has the same four columns as GoodsBackGrid. Each method builds its own array, so either
        /// can be changed without affecting the other.
        /// </summary>
        public static GridColumnData[] StorCheckGrid()
        {
            return new[]
                       {
                           new GridColumnData("С", ReadOnly, FlagFieldWidth),
                           new GridColumnData("№", Number, NumWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Клиент", CustomerName, CustomerWidth)
                       };
        }

        /// <summary>
        /// Has the same four columns as StorCheckGrid: ReadOnly flag, number, date and customer.
        /// </summary>
        public static GridColumnData[] GoodsBackGrid()
        {
            return new[]
                       {
                           new GridColumnData("С", ReadOnly, FlagFieldWidth),
                           new GridColumnData("№", Number, NumWidth),
                           new GridColumnData("Дата", DocDate, DateWidth, DateFormat),
                           new GridColumnData("Клиент", CustomerName, CustomerWidth)
                       };
        }

        /// <summary>
        /// Has two columns, bound to lower-case name and value fields. Both use ProdNameWidth.
        /// </summary>
        public static GridColumnData[] ProdInfoGrid()
        {
            return new[]
                       {
                           new GridColumnData("Свойство", "name", ProdNameWidth),
                           new GridColumnData("Значение", "value", ProdNameWidth)
                       };
        }

        /// <summary>
        /// The "DocOldCount" and "DocOldCountDate" columns pass both a format and the trailing
        /// false. This is the five-argument overload, unlike the other flagged columns.
        /// </summary>
        public static GridColumnData[] StorCheckPodborGrid()
        {
            // The first six entries follow the PodborGrid pattern, without a price column.
            // DocOldUnitTypeName, placed between the two five-argument columns, ends in false with
            // no format.
            return new[]
                       {
                           new GridColumnData("Товар", "ProdName", ProdNameWidth),
                           new GridColumnData("ЕИ", "DocUnitTypeName", UnitTypeWidth),
                           new GridColumnData("Кол-во", "DocCount", CountWidth, "0.00"),
                           new GridColumnData("Остаток", "RestCount", CountWidth, "0.00"),
                           new GridColumnData("Код", "ProdCode", ProdCodeWidth),
                           new GridColumnData("Примечания", DocNotes, NotesWidth, false),
                           new GridColumnData("Кол-во посл. пост.", "DocOldCount", CountWidth, "0.00", false),
                           new GridColumnData("ЕИ посл. пост.", "DocOldUnitTypeName", UnitTypeWidth, false),
                           new GridColumnData("Дата посл. пост.", "DocOldCountDate", DateWidth, DateFormat, false)
                       };
        }

        /// <summary>
        /// Has the same columns as StorCheckPodborGrid up to the notes, minus the RestCount column.
        /// DocNotes is the only column that ends in false.
        /// </summary>
        public static GridColumnData[] GoodsBackPodborGrid()
        {
            return new[]
                       {
                           new GridColumnData("Товар", "ProdName", ProdNameWidth),
                           new GridColumnData("ЕИ", "DocUnitTypeName", UnitTypeWidth),
                           new GridColumnData("Кол-во", "DocCount", CountWidth, "0.00"),
                           new GridColumnData("Код", "ProdCode", ProdCodeWidth),
                           new GridColumnData("Примечания", DocNotes, NotesWidth, false)
                       };
        }
        #endregion
    }
}
