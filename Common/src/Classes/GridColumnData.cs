/*
 * Holds the display settings for one grid column: its header text, the name of the data column it
 * binds to, its width, a format string, the text shown for null values and whether it shows by
 * default. Every constructor hands off to the six-argument one, which sets each value through its
 * property. The shorter overloads fill format and null text with empty strings, and they set
 * visibility to true unless a flag is passed. The properties store any value unchecked, including
 * null or a negative width.
 */
using System;

namespace Common.Classes
{
    public class GridColumnData
    {
        /// <summary>
        /// These initial values never survive construction, because every overload reaches the full
        /// constructor.
        /// </summary>
        private String _header = null;
        private String _mappingName = null;
        private int _width = 0;
        private String _format = null;
        private String _nullText = null;
        private Boolean _visibleByDefault = false;

        public GridColumnData(String header, String mappingName, int width, String format, String nullText, Boolean visibleByDefault)
        {
            Header = header;
            MappingName = mappingName;
            Width = width;
            Format = format;
            NullText = nullText;
            VisibleByDefault = visibleByDefault;
        }
        /// <summary>
        /// For example, new GridColumnData("Name", "Name", 100) gives an empty Format and NullText
        /// and makes VisibleByDefault true.
        /// </summary>
        public GridColumnData(String header, String mappingName, int width) : this(header, mappingName, width, String.Empty, String.Empty, true)
        {
        }
        public GridColumnData(String header, String mappingName, int width, Boolean visibleByDefault)
            : this(header, mappingName, width, String.Empty, String.Empty, visibleByDefault)
        {
        }
        public GridColumnData(String header, String mappingName, int width, String format)
            : this(header, mappingName, width, format, String.Empty, true)
        {
        }
        /// <summary>
        /// Null text stays empty here, so null cells get whatever an empty NullText produces.
        /// </summary>
        public GridColumnData(String header, String mappingName, int width, String format, Boolean visibleByDefault)
            : this(header, mappingName, width, format, String.Empty, visibleByDefault)
        {
        }
        /// <summary>Header Title for this column</summary>
        public String Header
        {
            get { return _header; }
            set { _header = value; }
        }
        /// <summary>Mapping Name to the dataview column</summary>
        public String MappingName
        {
            get { return _mappingName; }
            set { _mappingName = value; }
        }
        /// <summary>Width</summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        /// <summary>Format</summary>
        public String Format
        {
            get { return _format; }
            set { _format = value; }
        }
        /// <summary>Null text</summary>
        public String NullText
        {
            get { return _nullText; }
            set { _nullText = value; }
        }
        /// <summary>Column visible by default</summary>
        public Boolean VisibleByDefault
        {
            get { return _visibleByDefault; }
            set { _visibleByDefault = value; }
        }
    }
}
