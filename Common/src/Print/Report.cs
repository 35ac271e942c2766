using System.Collections.Generic;

namespace Common.Print
{
    /// <summary>
    /// Root of a report definition file (Reports/Base/&lt;name&gt;.xml): the queries that fetch the
    /// data and the bands that lay it out, in the order they are printed.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("report")]
    public class Report
    {
        List<Query> queries;
        List<Band> bands;

        public Report()
        {
            Queries = new List<Query>();
            Bands = new List<Band>();
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("query", typeof(Query))]
        [System.Xml.Serialization.XmlArrayAttribute("queries")]
        public List<Query> Queries
        {
            get { return queries; }
            set { queries = value; }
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
