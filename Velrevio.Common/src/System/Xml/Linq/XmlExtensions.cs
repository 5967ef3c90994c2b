/*
 * Reads typed values from XML element attributes, returning the caller's default when the
 * attribute is absent. Most overloads parse the text with the framework Parse methods and let
 * their exceptions through, while the enum and Guid readers fall back instead of throwing;
 * ToAttributeValue writes the "(null)" marker that the nullable int reader recognises.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace System.Xml.Linq
{
    public static class XmlExtensions
    {
        /// <summary>
        /// Returns null when the attribute is absent, which the string overload with a default
        /// replaces by defaultValue.
        /// </summary>
        public static string GetAttribute(this XElement element, string name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return null;

            return attr.Value;
        }

        public static string GetAttribute(this XElement element, string name, string defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;

            return attr.Value;
        }

        public static bool GetAttribute(this XElement element, string name, bool defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;

            // bool.Parse accepts true or false in any letter case, with surrounding whitespace,
            // and throws FormatException on anything else.
            return bool.Parse(attr.Value);
        }

        public static TimeSpan GetAttribute(this XElement element, string name, TimeSpan defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;

            return TimeSpan.Parse(attr.Value);
        }

        public static DateTime GetAttribute(this XElement element, string name, DateTime defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;

            // Parsed with the current culture, unlike the nullable overload below, which uses the
            // invariant culture and also treats an empty value as absent.
            return DateTime.Parse(attr.Value);
        }

        public static DateTime? GetAttribute(this XElement element, string name, DateTime? defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null || string.IsNullOrEmpty(attr.Value))
                return defaultValue;

            return DateTime.Parse(attr.Value, CultureInfo.InvariantCulture);
        }

        public static int? GetAttribute(this XElement element, string name, int? defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;
            // The literal (null), written by ToAttributeValue, yields null rather than the
            // default, so absent and explicitly null attributes stay distinct.
            if (attr.Value.Equals("(null)"))
                return null;

            return int.Parse(attr.Value);
        }

        public static int GetAttribute(this XElement element, string name, int defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;

            return int.Parse(attr.Value);
        }

        public static double GetAttribute(this XElement element, string name, double defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;

            // Parsed with the current culture, so the decimal separator expected follows the
            // machine's settings.
            return double.Parse(attr.Value);
        }

        public static string ToAttributeValue(this int? element)
        {
            if (element.HasValue)
                return element.ToString();

            return "(null)";
        }

        public static TEnum GetAttribute<TEnum>(this XElement element, string name, TEnum defaultValue)
            where TEnum : struct
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
                return defaultValue;

            TEnum result;
            // Enum.TryParse is case-sensitive here and also accepts numeric text, so "3" parses
            // even if no member has that value; unparseable text gives the default.
            if (Enum.TryParse<TEnum>(attr.Value, out result))
                return result;

            return defaultValue;
        }

        /// <summary>
        /// Absent or unparseable attributes both give Guid.Empty.
        /// </summary>
        public static Guid GetGuidAttribute(this XElement element, string name)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
            {
                return Guid.Empty;
            }

            Guid result;
            if (Guid.TryParse(attr.Value, out result))
                return result;
            return Guid.Empty;
        }

        public static Guid GetAttribute(this XElement element, string name, Guid defaultValue)
        {
            XAttribute attr = element.Attribute(name);
            if (attr == null)
            {
                return defaultValue;
            }

            // Only an absent attribute returns defaultValue; text that is present but not a valid
            // Guid returns Guid.Empty.
            Guid result;
            if (Guid.TryParse(attr.Value, out result))
                return result;
            return Guid.Empty;
        }
    }
}
