using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Common.Classes;
using Common.DB;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace Common.Print
{
    /// <summary>
    /// Builds a text report from its definition (&lt;ReportPath&gt;/&lt;name&gt;.xml) and the local
    /// database, and shows it in the browser or sends it to the Bluetooth printer.
    /// A band prints its lines once per row of its query (a band without src prints them once),
    /// then its totals once; bands inside a line run once per row of the band around them, and
    /// their queries may use that row's columns as @parameters. Line text takes {field} or
    /// {field:format}; a field is looked up in the current row, then in the rows around it, then
    /// in the report parameters.
    /// </summary>
    public class Printer
    {
        private static readonly Regex FieldRegex = new Regex(@"\{(\w+)(?::([^}]*))?\}");
        private static readonly Regex ParamRegex = new Regex(@"@\w+");

        private readonly AppSession _session;
        private readonly string _reportFileName;
        private readonly Dictionary<string, object> _prms;

        /// <summary>
        /// One row being printed, with the query it came from and the rows around it.
        /// </summary>
        private class Context
        {
            public Context Parent;
            public Query Query;
            public DataTable Table;
            public DataRow Row;
        }

        public Printer(AppSession session, string reportFileName, Dictionary<string, object> prms)
        {
            _session = session;
            _reportFileName = reportFileName;
            _prms = prms ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Writes the report as an HTML page to Reports/report.html and opens it.
        /// </summary>
        public void Preview()
        {
            string text = BuildOrShowError();
            if (text == null)
                return;

            string html = string.Format(
                "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/><title>{0}</title></head><body><pre>{1}</pre></body></html>",
                System.Security.SecurityElement.Escape(_reportFileName),
                System.Security.SecurityElement.Escape(text));
            BrowserLauncher.ShowPrintPreviewForm(html, _session);
        }

        /// <summary>
        /// Sends the report to the printer chosen in Settings ("Name;Address", the address being the
        /// decimal form of the Bluetooth address) over the serial port service.
        /// </summary>
        public void Print()
        {
            if (!BluetoothWrapper.IsSupported)
            {
                MessageBox.Show("Bluetooth не поддерживается.\nПечать невозможна.", "NorviTor");
                return;
            }

            long address;
            PrinterSettings printer = new PrinterSettings(_session.AppSettings.Printer);
            if (!long.TryParse(printer.Address, out address))
            {
                MessageBox.Show("Принтер не выбран. Выберите принтер в настройках.", "NorviTor");
                return;
            }

            string text = BuildOrShowError();
            if (text == null)
                return;

            bool wasOff = BluetoothWrapper.IsPowerOff;
            try
            {
                if (wasOff)
                    BluetoothWrapper.Connect();

                byte[] data = Encoding.GetEncoding(866).GetBytes(text.Replace("\n", "\r\n") + "\r\n\r\n\r\n");
                using (BluetoothClient client = new BluetoothClient())
                {
                    client.Connect(new BluetoothEndPoint(new BluetoothAddress(address), BluetoothService.SerialPort));
                    using (Stream stream = client.GetStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Ошибка печати на {0}: {1}", printer.Name, ex.Message), "NorviTor");
            }
            finally
            {
                if (wasOff)
                    BluetoothWrapper.Disconnect();
            }
        }

        private string BuildOrShowError()
        {
            try
            {
                return Build();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "NorviTor");
                return null;
            }
        }

        private string Build()
        {
            Report report;
            string path = Path.Combine(_session.ReportPath, _reportFileName + ".xml");
            using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
            {
                report = (Report)new XmlSerializer(typeof(Report)).Deserialize(reader);
            }

            StringBuilder output = new StringBuilder();
            BaseDbProvider provider = _session.DbHelper.DbProvider;
            if (provider.OpenConnection())
            {
                try
                {
                    foreach (Band band in report.Bands)
                    {
                        PrintBand(report, band, null, output);
                    }
                }
                finally
                {
                    provider.CloseConnection();
                }
            }
            return output.ToString();
        }

        private void PrintBand(Report report, Band band, Context parent, StringBuilder output)
        {
            if (string.IsNullOrEmpty(band.Source))
            {
                PrintLines(report, band.Lines, parent, output);
                PrintLines(report, band.Totals, parent, output);
                return;
            }

            Query query = report.Queries.Find(q => string.Equals(q.Name, band.Source, StringComparison.OrdinalIgnoreCase));
            if (query == null)
                throw new InvalidOperationException(string.Format("{0}: нет запроса {1}", _reportFileName, band.Source));

            DataTable table = RunQuery(query, parent);
            foreach (DataRow row in table.Rows)
            {
                PrintLines(report, band.Lines, new Context { Parent = parent, Query = query, Table = table, Row = row }, output);
            }
            // Aggregate fields (Sum(...), Count(...)) hold the same value in every row.
            DataRow last = table.Rows.Count > 0 ? table.Rows[table.Rows.Count - 1] : null;
            PrintLines(report, band.Totals, new Context { Parent = parent, Query = query, Table = table, Row = last }, output);
        }

        private void PrintLines(Report report, List<Line> lines, Context context, StringBuilder output)
        {
            foreach (Line line in lines)
            {
                string text = (line.Text ?? string.Empty).TrimEnd();
                // A line that only holds bands prints nothing of its own.
                if (line.Bands.Count == 0 || text.Trim().Length > 0)
                {
                    bool anyField = false;
                    bool anyValue = false;
                    string result = FieldRegex.Replace(text, m =>
                    {
                        anyField = true;
                        string value = FormatField(m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null, context);
                        if (value.Trim().Length > 0)
                            anyValue = true;
                        return value;
                    });
                    if (line.PrintEmpty || !anyField || anyValue)
                        output.Append(result).Append('\n');
                }
                foreach (Band band in line.Bands)
                {
                    PrintBand(report, band, context, output);
                }
            }
        }

        private DataTable RunQuery(Query query, Context parent)
        {
            Dictionary<string, object> prms = new Dictionary<string, object>();
            foreach (Match m in ParamRegex.Matches(query.Sql ?? string.Empty))
            {
                object value;
                if (!prms.ContainsKey(m.Value) && TryGetValue(m.Value.Substring(1), parent, out value))
                    prms.Add(m.Value, value);
            }

            DataTable table = _session.DbHelper.DbProvider.GetItems(query.Sql, prms) ?? new DataTable();
            foreach (Field field in query.Fields)
            {
                if (!string.IsNullOrEmpty(field.Expression) && !table.Columns.Contains(field.Name))
                {
                    Type type = Type.GetType(field.Datatype ?? "System.String", false) ?? typeof(string);
                    table.Columns.Add(field.Name, type, field.Expression);
                }
            }
            return table;
        }

        /// <summary>
        /// Row columns first (the innermost row wins), then the report parameters (with or without @).
        /// </summary>
        private bool TryGetValue(string name, Context context, out object value)
        {
            for (Context c = context; c != null; c = c.Parent)
            {
                if (c.Table != null && c.Table.Columns.Contains(name))
                {
                    value = c.Row != null ? c.Row[name] : Aggregate(c.Table, name);
                    return true;
                }
            }
            return _prms.TryGetValue("@" + name, out value) || _prms.TryGetValue(name, out value);
        }

        /// <summary>
        /// The totals of a band with no rows: Count(...) gives 0, Sum(...) and plain columns nothing.
        /// </summary>
        private static object Aggregate(DataTable table, string name)
        {
            try
            {
                string expression = table.Columns[name].Expression;
                return string.IsNullOrEmpty(expression) ? DBNull.Value : table.Compute(expression, null);
            }
            catch (Exception)
            {
                return DBNull.Value;
            }
        }

        private string FormatField(string name, string format, Context context)
        {
            Field field = null;
            for (Context c = context; c != null && field == null; c = c.Parent)
            {
                if (c.Table != null && c.Table.Columns.Contains(name))
                    field = c.Query.Fields.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            }
            if (format == null && field != null)
                format = field.Format;

            object value;
            string text = string.Empty;
            if (TryGetValue(name, context, out value) && value != null && value != DBNull.Value)
            {
                IFormattable formattable = value as IFormattable;
                text = (formattable != null && !string.IsNullOrEmpty(format))
                    ? formattable.ToString(format, CultureInfo.CurrentCulture)
                    : value.ToString();
            }

            if (field != null)
            {
                if (field.Length > 0 && text.Length > field.Length)
                    text = text.Substring(0, field.Length);
                text = text.PadLeft(field.PadLeft).PadRight(field.PadRight);
            }
            return text;
        }
    }
}
