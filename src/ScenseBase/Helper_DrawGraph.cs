/*
 * Geometry and persistence for polygons whose vertices may be arc points. An ARC_POINT vertex
 * stands for a circular arc through its previous and next neighbours, with indices wrapping around
 * the list. The circle through those three points, together with the sweep angle, gives
 * N_SetPointsIsArc the radius and angle it stores on each point. GetOutline samples each arc into
 * 47 points so that N_GetClosePath can build an ordinary polygon path. Arc data goes into XML only
 * for arc points. PointTool and RgbTool convert points and colours to and from comma-separated
 * attribute text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace ScenseBase
{
    /// <summary>
    /// 带圆弧点的多边形：计算、路径与存取
    /// </summary>
    public static class Helper_DrawGraph
    {
        private static bool GetCircle(PointH a, PointH b, PointH c, out double cx, out double cy, out double r)
        {
            // d is zero when the three points are collinear or two of them coincide; in that case
            // there is no single circle, and false is returned with all outputs 0. Example:
            // a(0,0), b(1,1), c(2,0) gives d = -4, centre (1,0) and r = 1.
            double d = 2 * (a.X * (b.Y - c.Y) + b.X * (c.Y - a.Y) + c.X * (a.Y - b.Y));
            cx = cy = r = 0;
            if (Math.Abs(d) < 1e-6)
            {
                return false;
            }
            // Squared lengths are computed in double so that large millimetre coordinates keep
            // their precision.
            double a2 = (double)a.X * a.X + (double)a.Y * a.Y;
            double b2 = (double)b.X * b.X + (double)b.Y * b.Y;
            double c2 = (double)c.X * c.X + (double)c.Y * c.Y;
            cx = (a2 * (b.Y - c.Y) + b2 * (c.Y - a.Y) + c2 * (a.Y - b.Y)) / d;
            cy = (a2 * (c.X - b.X) + b2 * (a.X - c.X) + c2 * (b.X - a.X)) / d;
            r = Math.Sqrt((a.X - cx) * (a.X - cx) + (a.Y - cy) * (a.Y - cy));
            return true;
        }

        /// <summary>
        /// 从上一个点经圆弧点到下一个点的起始角与扫过角（度）
        /// </summary>
        private static double GetSweep(PointH pre, PointH mid, PointH next, double cx, double cy, out double start)
        {
            start = Math.Atan2(pre.Y - cy, pre.X - cx) * 180 / Math.PI;
            // Adding 720 before taking % 360 moves every angle into [0,360) measured from start,
            // because the raw difference lies between -360 and 360.
            double end = (Math.Atan2(next.Y - cy, next.X - cx) * 180 / Math.PI - start + 720) % 360;
            double m = (Math.Atan2(mid.Y - cy, mid.X - cx) * 180 / Math.PI - start + 720) % 360;
            // If mid comes before next in increasing angle, the sweep is positive; otherwise the
            // arc runs the other way and the sweep is negative. For the example circle: start =
            // 180, end = 180, m = 270, so the sweep is -180, passing through (1,1).
            return m < end ? end : end - 360;
        }

        public static void N_SetPointsIsArc(List<PointH> pts)
        {
            for (int i = 0; i < pts.Count; i++)
            {
                PointH pt = pts[i];
                double cx, cy, r, start;
                // With fewer than three points there is no arc, and even ARC_POINT vertices fall
                // into the else branch and become N_ENDARC.
                if (pt.N_Type == PointHType.ARC_POINT && pts.Count >= 3)
                {
                    PointH pre = pts[(i + pts.Count - 1) % pts.Count];
                    PointH next = pts[(i + 1) % pts.Count];
                    if (GetCircle(pre, pt, next, out cx, out cy, out r))
                    {
                        pt.N_Radius = (float)r;
                        // Only the size of the sweep is stored (-180 becomes 180). GetOutline
                        // recomputes the direction from the point positions.
                        pt.N_EndAng = (float)Math.Abs(GetSweep(pre, pt, next, cx, cy, out start));
                        continue;
                    }
                    // Collinear neighbours keep the ARC_POINT type but get zero radius and angle.
                    pt.N_Radius = 0;
                    pt.N_EndAng = 0;
                }
                else
                {
                    // Every point that is not an arc point is reset to N_ENDARC, with no radius or
                    // angle.
                    pt.N_Type = PointHType.N_ENDARC;
                    pt.N_Radius = 0;
                    pt.N_EndAng = 0;
                }
            }
        }

        private static List<PointF> GetOutline(List<PointH> pts)
        {
            List<PointF> outline = new List<PointF>();
            for (int i = 0; i < pts.Count; i++)
            {
                PointH pt = pts[i];
                PointH pre = pts[(i + pts.Count - 1) % pts.Count];
                PointH next = pts[(i + 1) % pts.Count];
                double cx, cy, r, start;
                // An arc point whose neighbours are collinear falls through and is added as a
                // plain vertex.
                if (pt.N_Type == PointHType.ARC_POINT && pts.Count >= 3 && GetCircle(pre, pt, next, out cx, out cy, out r))
                {
                    double sweep = GetSweep(pre, pt, next, cx, cy, out start);
                    // The arc point itself is replaced by samples k = 1..47. Its end points at k =
                    // 0 and k = 48 are left to the neighbours' own iterations.
                    for (int k = 1; k < 48; k++)
                    {
                        double a = (start + sweep * k / 48) * Math.PI / 180;
                        outline.Add(new PointF((float)(cx + r * Math.Cos(a)), (float)(cy + r * Math.Sin(a))));
                    }
                }
                else
                {
                    outline.Add(pt);
                }
            }
            return outline;
        }

        public static GraphicsPath N_GetClosePath(List<PointH> pts)
        {
            GraphicsPath gp = new GraphicsPath();
            List<PointF> outline = GetOutline(pts);
            // Three or more outline points make a closed polygon, two make an open line, and zero
            // or one leave the path empty.
            if (outline.Count > 2)
            {
                gp.AddPolygon(outline.ToArray());
            }
            else if (outline.Count == 2)
            {
                gp.AddLines(outline.ToArray());
            }
            return gp;
        }

        public static GraphicsPath N_GetClosePath(List<PointH> pts, Graphics g, Pen pen)
        {
            // Each call creates a new GraphicsPath, which the caller must dispose.
            GraphicsPath gp = N_GetClosePath(pts);
            g.DrawPath(pen, gp);
            return gp;
        }

        public static bool SetXMLData(XmlElement vertex, PointH pt)
        {
            if (pt.N_Type != PointHType.ARC_POINT)
            {
                // Plain vertices get no arc attributes, so GetXMLData leaves their values as they
                // are when reading them back.
                return false;
            }
            vertex.SetAttribute("type", pt.N_Type.ToString());
            // Invariant culture keeps '.' as the decimal separator whatever the machine's locale,
            // matching GetXMLData.
            vertex.SetAttribute("radius", pt.N_Radius.ToString(CultureInfo.InvariantCulture));
            vertex.SetAttribute("endang", pt.N_EndAng.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        public static PointH GetXMLData(XmlElement vertex, PointH pt)
        {
            PointHType type;
            // A missing or unparseable "type" leaves pt unchanged. Once the type parses, "radius"
            // and "endang" must be valid numbers, or float.Parse throws.
            if (Enum.TryParse(vertex.GetAttribute("type"), out type))
            {
                pt.N_Type = type;
                pt.N_Radius = float.Parse(vertex.GetAttribute("radius"), CultureInfo.InvariantCulture);
                pt.N_EndAng = float.Parse(vertex.GetAttribute("endang"), CultureInfo.InvariantCulture);
            }
            return pt;
        }
    }

    public static class PointTool
    {
        public static PointH getPoint(string attr, XmlElement element)
        {
            // Accepts "x,y" or "x,y,z", with z defaulting to 0. A single value throws on v[1], and
            // an empty attribute fails in float.Parse.
            float[] v = element.GetAttribute(attr).Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return new PointH(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }

        public static string getPoint(PointH pt)
        {
            // Always writes three parts; the point (1.5, 2, 0) becomes "1.5,2,0".
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", pt.X, pt.Y, pt.Z);
        }
    }

    public static class RgbTool
    {
        public static Color getColor(string attr, XmlElement element)
        {
            int[] v = element.GetAttribute(attr).Split(',').Select(int.Parse).ToArray();
            // Alpha is not stored, so the colour is always opaque. A component outside 0–255 makes
            // FromArgb throw. For example, "255,0,0" gives red.
            return Color.FromArgb(v[0], v[1], v[2]);
        }

        public static string getColor(Color color)
        {
            // Writes only R, G and B, so a semi-transparent colour reads back as opaque.
            return color.R + "," + color.G + "," + color.B;
        }
    }
}
