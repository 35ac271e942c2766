/*
 * Holds one field definition of a query, mapped entirely to XML attributes of a field element:
 * four text settings (name, expression, format and datatype) plus three integer sizes.
 */
namespace Common.Print
{
    public class Field
    {
        string name;
        string expression;
        string format;
        /// <summary>
        /// Datatype stays a plain string here, and this class does no parsing or checking of it.
        /// </summary>
        string datatype;
        /// <summary>
        /// If the length, padleft or padright attribute is absent, the value stays at its default
        /// of 0, because the serializer only sets attributes present in the XML.
        /// </summary>
        int length;
        int padLeft;
        int padRight;

        public Field()
        {
        }

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("expression")]
        public string Expression
        {
            get { return expression; }
            set { expression = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("format")]
        public string Format
        {
            get { return format; }
            set { format = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("datatype")]
        public string Datatype
        {
            get { return datatype; }
            set { datatype = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("length")]
        public int Length
        {
            get { return length; }
            set { length = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("padleft")]
        public int PadLeft
        {
            get { return padLeft; }
            set { padLeft = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute("padright")]
        public int PadRight
        {
            get { return padRight; }
            set { padRight = value; }
        }
    }
}
