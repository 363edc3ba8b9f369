/*
 * Reads text from LINQ to XML elements and attributes, treating a missing node and an empty value
 * alike and substituting a default, and turns XML strings into objects with XmlSerializer. Each
 * reader repeats the same null-and-empty check before parsing, so callers can pass the result of
 * an Element or Attribute lookup directly without testing it for null.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace WpfWebUpdaterMVVM.Utility {
    public static class XAttributeExtensions {
        /// <summary>
        /// Null, empty or whitespace-only text returns null without creating a serializer; other
        /// text is encoded as UTF-8 bytes and read through an in-memory stream.
        /// </summary>
        public static T ToObject<T>(this string i_Str) where T : class {
            if (string.IsNullOrWhiteSpace(i_Str)) {
                return null;
            } else {
                XmlSerializer s = new XmlSerializer(typeof(T));
                return s.Deserialize(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(i_Str))) as T;
            }
        }

        public static bool IsNullOrEmpty(this string i_Source) { return string.IsNullOrEmpty(i_Source); }

        public static string IfNullOrEmpty(this string i_Source, string i_ThenValue) {
            return IsNullOrEmpty(i_Source) ? i_ThenValue : i_Source;
        }

        public static string ValueOrDefault(this XElement i_Element) { return i_Element != null && !IsNullOrEmpty(i_Element.Value) ? i_Element.Value : ""; }
        public static string ValueOrDefault(this XAttribute i_Attribute) { return i_Attribute != null && !IsNullOrEmpty(i_Attribute.Value) ? i_Attribute.Value : ""; }
        /// <summary>
        /// A missing or empty attribute becomes an empty string before trimming, so the result is
        /// never null.
        /// </summary>
        public static string TrimmedValueOrDefault(this XAttribute i_Attribute, char[] i_TrimCharacters) {
            string retString = i_Attribute != null && !IsNullOrEmpty(i_Attribute.Value) ? i_Attribute.Value : "";
            return retString.Trim(i_TrimCharacters);
        }

        /// <summary>
        /// A missing or empty attribute yields -1 rather than null.
        /// </summary>
        public static int? ValueInt(this XAttribute i_Attribute) { return i_Attribute != null && !IsNullOrEmpty(i_Attribute.Value) ? System.Convert.ToInt32(i_Attribute.Value) : -1; }

        /// <summary>
        /// Falls back to the given default, or to 0.0 when that is null; with a null default and
        /// the text "abc" the result is 0.0. TryParse reads the number in the invariant culture's
        /// format, so "1.5" is one and a half on every machine.
        /// </summary>
        public static double ValueDoublelOrDefault(this XAttribute i_Attribute, double? i_Default) {
            double returnValue = i_Default ?? 0.0;
            string valueString = i_Attribute != null && !IsNullOrEmpty(i_Attribute.Value) ? i_Attribute.Value : "";
            double parsedValue;
            if (double.TryParse(valueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedValue)) returnValue = parsedValue;
            return returnValue;
        }

        public static bool ValueBoolOrDefault(this XAttribute i_Attribute, bool? i_Default) {
            bool returnValue = i_Default ?? false;
            string valueString = i_Attribute != null && !IsNullOrEmpty(i_Attribute.Value) ? i_Attribute.Value : "";
            bool parsedValue;
            if (bool.TryParse(valueString, out parsedValue)) returnValue = parsedValue;
            return returnValue;
        }

        /// <summary>
        /// Unlike the attribute overload, an empty element still reaches TryParse, which fails and
        /// leaves the default in place.
        /// </summary>
        public static bool ValueBoolOrDefault(this XElement i_Element, bool? i_Default) {
            bool retval = i_Default ?? false;
            if (i_Element == null) return retval;
            bool parsedValue;
            if (bool.TryParse(i_Element.Value, out parsedValue)) retval = parsedValue;
            return retval;
        }

        /// <summary>
        /// Returns null for a missing element or non-integer text, so "12" gives 12 and "x" gives
        /// null.
        /// </summary>
        public static int? ValueInt(this XElement i_Element) {
            if (i_Element == null) return null;
            int i = -1;
            if (int.TryParse(i_Element.Value, out i)) {
                return i;
            }

            return null;
        }
    }
}
