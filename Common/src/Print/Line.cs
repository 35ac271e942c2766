/*
 * Represents one printable line whose text is the element's own content, with a printempty flag
 * and an optional nested list of bands.
 */
using System.Collections.Generic;

namespace Common.Print
{
    public class Line
    {
        string text;
        bool printEmpty;
        List<Band> bands;

        /// <summary>
        /// PrintEmpty is set to true here, so an XML line without a printempty attribute
        /// deserializes as true rather than false.
        /// </summary>
        public Line()
        {
            PrintEmpty = true;
            Bands = new List<Band>();
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("printempty")]
        public bool PrintEmpty
        {
            get { return printEmpty; }
            set { printEmpty = value; }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("band", typeof(Band))]
        [System.Xml.Serialization.XmlArrayAttribute("bands")]
        public List<Band> Bands
        {
            get { return bands; }
            set { bands = value; }
        }
    }
}
