/*
 * Reads decoration styles from an XML file into HouseStyle objects, each holding named ColorStyle
 * entries with a colour and a picture path. LoadStyles reads every HouseStyle child of the root,
 * then every ColorStyle child under it, and keeps both in document order. Lookups later match a
 * ColorStyle by its name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace ScenseBase
{
    /// <summary>
    /// 房间类型的颜色与贴图
    /// </summary>
    public class ColorStyle
    {
        public string m_name = "";
        public Color m_Color = Color.White;
        public string m_pic = "";
    }

    /// <summary>
    /// 装修风格：各房间类型的颜色与贴图，读自 HouseStyle.xml
    /// </summary>
    public class HouseStyle
    {
        public string m_name = "";
        private List<ColorStyle> m_colorstyles = new List<ColorStyle>();

        public List<ColorStyle> getColorStyles()
        {
            return m_colorstyles;
        }

        public ColorStyle getColorStyle(string type)
        {
            // Falls back to the first entry when no name matches, so an unknown type still gets a
            // style. For example, entries [kitchen, bedroom] and type "hall" give kitchen. The
            // result is null only when the list is empty.
            return m_colorstyles.FirstOrDefault(x => x.m_name == type) ?? m_colorstyles.FirstOrDefault();
        }

        public bool isHaveColor(string type)
        {
            // Unlike getColorStyle this has no fallback, so callers can tell a real match from the
            // default.
            return m_colorstyles.Any(x => x.m_name == type);
        }

        public static List<HouseStyle> LoadStyles(string path)
        {
            List<HouseStyle> styles = new List<HouseStyle>();
            XmlDocument doc = new XmlDocument();
            // Exceptions from Load, such as a missing or malformed file, reach the caller.
            doc.Load(path);
            foreach (XmlElement stylenode in doc.DocumentElement.SelectNodes("HouseStyle"))
            {
                HouseStyle hs = new HouseStyle();
                // GetAttribute returns an empty string when the attribute is absent.
                hs.m_name = stylenode.GetAttribute("name");
                foreach (XmlElement colornode in stylenode.SelectNodes("ColorStyle"))
                {
                    ColorStyle cs = new ColorStyle();
                    cs.m_name = colornode.GetAttribute("name");
                    cs.m_Color = RgbTool.getColor("color", colornode);
                    cs.m_pic = colornode.GetAttribute("pic");
                    hs.m_colorstyles.Add(cs);
                }
                styles.Add(hs);
            }
            return styles;
        }
    }
}
