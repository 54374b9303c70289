/*
 * Reads optional values from XML attributes and from key=value strings. A value is written into
 * the ref parameter only when a match is found, so whatever the caller passed in acts as the
 * default.
 */
using System;
using System.Xml;

namespace CXML_XMLHelper
{
    public static class XMLHelper
    {
        public static void New_GetXmlAttract(XmlElement element, string name, ref float value)
        {
            if (element.HasAttribute(name))
            {
                // The text is parsed with the current culture, and parsing throws if the attribute
                // is present but not a number.
                value = float.Parse(element.GetAttribute(name));
            }
        }

        public static void New_GetXmlAttract(XmlElement element, string name, ref string value)
        {
            if (element.HasAttribute(name))
            {
                value = element.GetAttribute(name);
            }
        }

        /// <summary>
        /// 取 key=value 项的值
        /// </summary>
        public static void Get_SplicString(string[] items, string key, char sep, ref string value)
        {
            foreach (string item in items)
            {
                int i = item.IndexOf(sep);
                // `i > 0` skips items with no separator and items whose key is empty. The key is
                // trimmed but the value is not: with sep '=', " a = 1" matches key "a" and yields
                // " 1". Only the first matching item is used.
                if (i > 0 && item.Substring(0, i).Trim() == key)
                {
                    value = item.Substring(i + 1);
                    return;
                }
            }
        }
    }
}
