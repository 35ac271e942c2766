/*
 * Describes one band of a print layout for XML serialization: a src attribute plus two wrapped
 * lists, lines and totals, each holding line elements. Because Line in turn holds bands, bands and
 * lines can nest recursively.
 */
using System.Collections.Generic;

namespace Common.Print
{
    public class Band
    {
        string src;
        List<Line> lines;
        List<Line> totals;

        /// <summary>
        /// Both lists start empty so callers can add without null checks, though the setters can
        /// still replace them with null.
        /// </summary>
        public Band()
        {
            Lines = new List<Line>();
            Totals = new List<Line>();
        }

        [System.Xml.Serialization.XmlAttributeAttribute("src")]
        public string Source
        {
            get { return src; }
            set { src = value; }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("line", typeof(Line))]
        [System.Xml.Serialization.XmlArrayAttribute("lines")]
        public List<Line> Lines
        {
            get { return lines; }
            set { lines = value; }
        }
        [System.Xml.Serialization.XmlArrayItemAttribute("line", typeof(Line))]
        [System.Xml.Serialization.XmlArrayAttribute("totals")]
        public List<Line> Totals
        {
            get { return totals; }
            set { totals = value; }
        }
    }
}
