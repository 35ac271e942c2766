/*
 * Stores a key/value pair fixed at construction and records whether the value holds several
 * bar-separated parts.
 */
using System;

namespace NorviTor.Utils
{
    public class DictItem
    {   

        public DictItem(string key, string value)
        {
            Key = key;
            Value = value;
            // Value must not be null here; "a|b" gives true.
            MultiValue = value.Contains("|");
        }

        public string Key { get; private set; }

        public string Value { get; private set; }

        public bool MultiValue { get; private set; }
    }
}
