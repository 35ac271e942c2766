// Part of the SQL Server Compact stand-in: turns the SQL CE texts the program sends into SQLite
// texts and tells which CLR type SQL CE gives each expression column (SQLite types those by the
// stored value: Int64, Double or text).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeDialect
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        // set identity_insert T on|off: SQLite takes explicit ids anyway.
        private static readonly Regex IdentityInsert = new Regex(@"^\s*set\s+identity_insert\s+\S+\s+(on|off)\s*;?\s*$", Options);

        // alter table T add primary key (c): a unique index gives the command builder its key.
        private static readonly Regex AddPrimaryKey = new Regex(@"^\s*alter\s+table\s+\[?(\w+)\]?\s+add\s+primary\s+key\s*\(\s*\[?(\w+)\]?\s*\)\s*;?\s*$", Options);

        private static readonly Regex InformationSchemaTables = new Regex(@"\binformation_schema\.tables\b", Options);

        // cast(convert(nvarchar(10), x, 20) as datetime): the day of a datetime.
        private static readonly Regex DatePart = new Regex(@"cast\s*\(\s*convert\s*\(\s*nvarchar\s*\(\s*10\s*\)\s*,\s*([\w.\[\]]+)\s*,\s*20\s*\)\s+as\s+datetime\s*\)", Options);

        private static readonly Regex Top = new Regex(@"^(\s*select\s+)top\s*\(\s*(\d+)\s*\)\s*", Options);

        private static readonly Regex CreateTable = new Regex(@"^\s*create\s+table\b", Options);

        // SQL CE compares text case-insensitively: character columns of new tables get NOCASE.
        private static readonly Regex TextType = new Regex(@"\b(n?varchar|n?char|ntext)\b(?>(\s*\(\s*\d+\s*\))?)(?!\s*collate\b)", Options);

        // An expression's end in a select list: ")" then an optional alias, then "," or "from".
        private static readonly Regex ExpressionEnd = new Regex(@"\)\s*(?:(?:as\s+)?(\w+)\s*)?(?=,|\bfrom\b)", Options);

        /// <summary>
        /// Sums over int columns stay int in SQL CE; the program's only one is the cash count
        /// total over coupure_det's int columns. Other sums, averages and arithmetic run over
        /// numeric columns and give numeric.
        /// </summary>
        private static readonly HashSet<string> IntExpressions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "sum(nom*cnt)" };

        /// <summary>
        /// Returns the SQLite text (null when the statement needs no running) and the types of
        /// its expression columns by column name.
        /// </summary>
        public static string Translate(string sql, out Dictionary<string, Type> columnTypes)
        {
            columnTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            if (IdentityInsert.IsMatch(sql))
            {
                return null;
            }
            var key = AddPrimaryKey.Match(sql);
            if (key.Success)
            {
                return string.Format("create unique index if not exists [{0}_pk] on [{0}]([{1}])", key.Groups[1].Value, key.Groups[2].Value);
            }
            if (CreateTable.IsMatch(sql))
            {
                return TextType.Replace(sql, "$0 collate nocase");
            }
            sql = InformationSchemaTables.Replace(sql, "(select name table_name, 'TABLE' table_type from sqlite_master where type = 'table' and name not like 'sqlite%')");
            sql = DatePart.Replace(sql, "date($1)");
            var top = Top.Match(sql);
            if (top.Success)
            {
                sql = Top.Replace(sql, "$1").TrimEnd().TrimEnd(';') + " limit " + top.Groups[2].Value;
            }
            foreach (Match end in ExpressionEnd.Matches(sql))
            {
                var expression = ExpressionBefore(sql, end.Index);
                var type = ExpressionType(Regex.Replace(expression, @"\s+", string.Empty));
                if (type != null)
                {
                    columnTypes[end.Groups[1].Success ? end.Groups[1].Value : expression] = type;
                }
            }
            return sql;
        }

        /// <summary>The text from the function name or "(" that the ")" at closeIndex ends.</summary>
        private static string ExpressionBefore(string sql, int closeIndex)
        {
            int depth = 0, start = closeIndex;
            for (; start >= 0; start--)
            {
                if (sql[start] == ')') depth++;
                else if (sql[start] == '(' && --depth == 0) break;
            }
            if (start < 0)
            {
                return string.Empty;
            }
            while (start > 0 && (char.IsLetterOrDigit(sql[start - 1]) || sql[start - 1] == '_'))
            {
                start--;
            }
            return sql.Substring(start, closeIndex - start + 1);
        }

        private static Type ExpressionType(string expression)
        {
            var lower = expression.ToLowerInvariant();
            if (lower.StartsWith("count(") || IntExpressions.Contains(lower))
                return typeof(int);
            if (lower.StartsWith("date("))
                return typeof(DateTime);
            if (lower.StartsWith("sum(") || lower.StartsWith("avg(") || lower.StartsWith("(") || (lower.StartsWith("cast(") && lower.EndsWith("asnumeric)")))
                return typeof(decimal);
            return null;
        }
    }
}
