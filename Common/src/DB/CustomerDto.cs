/*
 * Holds one customer's identity, tax, bank and licence details with a debt figure, renders the
 * main fields as labelled multi-line text, and reports whether the licence has run out.
 */
using System;
using System.Text;
using Common.Classes;

namespace Common.DB
{
    public sealed class CustomerDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string LongName { get; set; }

        public CustomerType CustType { get; set; }

        public string Contact { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Phone { get; set; }

        public string Edrpou { get; set; }

        public string Inn { get; set; }

        public string TaxDocNumber { get; set; }

        public string Account { get; set; }

        public string Mfo { get; set; }

        public string Bank { get; set; }

        public string LicenceNumber { get; set; }

        public DateTime? LicenceExpiry { get; set; }

        public double? X { get; set; }

        public double? Y { get; set; }

        public string PriceId { get; set; }

        public short? Discount { get; set; }

        public decimal? Debet { get; set; }

        public override string ToString()
        {
            // Builds one "label: value" line per field, each ending in CRLF; a null value prints
            // as empty text after its label.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}: {1}\r\n", "Наим-е", Name);
            sb.AppendFormat("{0}: {1}\r\n", "ЕДРПОУ", Edrpou);
            sb.AppendFormat("{0}: {1}\r\n", "ИНН", Inn);
            sb.AppendFormat("{0}: {1}\r\n", "Ном. свид", TaxDocNumber);
            sb.AppendFormat("{0}: {1}\r\n", "Адрес 1", Address1);
            // Address2 is the only line left out when it is null or empty.
            if (!string.IsNullOrEmpty(Address2))
                sb.AppendFormat("{0}: {1}\r\n", "Адрес 2", Address2);
            sb.AppendFormat("{0}: {1}\r\n", "Телефон", Phone);
            sb.AppendFormat("{0}: {1}\r\n", "Контактное лицо", Contact);
            sb.AppendFormat("{0}: {1}\r\n", "№ лицензии", LicenceNumber);
            // With no expiry date or no debt the format prints nothing after the label; a Debet of
            // 12.5 prints as 12.50.
            sb.AppendFormat("{0}: {1:dd.MM.yyyy}\r\n", "Дата окончания лицензии", LicenceExpiry);
            sb.AppendFormat("{0}: {1:0.00}\r\n", "Долг", Debet);
            return sb.ToString();
        }

        public bool LicenceExpired
        {
            get
            {
                // Compares against the local current time, so a licence expiring now or earlier
                // counts as expired; no expiry date means it never expires.
                return LicenceExpiry.HasValue && LicenceExpiry.Value <= DateTime.Now;
            }
        }
            
    }
}
