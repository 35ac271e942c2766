/*
 * Holds a printer name and address, parsed from one semicolon-separated string and written back in
 * the same form.
 */
using System;

namespace Common.Classes
{
    public class PrinterSettings
    {
        public String Name { get; set; }
        public String Address { get; set; }

        public PrinterSettings(String initStr)
        {
            // Only the first two parts are kept, so "A;B;C" gives Name "A" and Address "B", and
            // ToString then returns "A;B". A string with no semicolon gives an empty Address.
            String[] parts = initStr.Split(';');
            Name = parts[0];
            Address = parts.Length>1 ? parts[1] : "";
        }

        public override string ToString()
        {
            return Name + ";" + Address;
        }
    }
}
