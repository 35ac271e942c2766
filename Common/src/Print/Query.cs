/*
 * Models a named query for XML: the name as an attribute, the SQL text as a child sql element, and
 * its fields as field items inside a fields wrapper.
 */
using System.Collections.Generic;

namespace Common.Print
{
    public class Query
    {
        List<Field> fields;
        string name;
        string sql;

        /// <summary>
        /// Fields starts empty, so a query with no fields element still has a usable list.
        /// </summary>
        public Query()
        {
            Fields = new List<Field>();
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("field", typeof(Field))]
        [System.Xml.Serialization.XmlArrayAttribute("fields")]
        public List<Field> Fields
        {
            get { return fields; }
            set { fields = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute("sql")]
        public string Sql
        {
            get { return sql; }
            set { sql = value; }
        }
    }
}
