/*
 * Defines the point type used across the plan, in millimetres with optional arc data, plus small
 * enums and a hit-result holder. PointH equality compares only X and Y. Both == and GetHashCode
 * follow that rule and ignore Z and the arc fields, so the points behave consistently in Contains,
 * Distinct or dictionary keys.
 */
using System;
using System.Drawing;

namespace ScenseBase
{
    public enum PointHType
    {
        LINE_POINT,
        ARC_POINT,
        N_ENDARC
    }

    /// <summary>
    /// 平面点（毫米），带圆弧信息
    /// </summary>
    public class PointH
    {
        public float X = 0;
        public float Y = 0;
        public float Z = 0;
        public PointHType N_Type = PointHType.N_ENDARC;
        public float N_Radius = 0;
        public float N_EndAng = 0;

        public PointH()
        {
        }

        public PointH(float x, float y)
        {
            X = x;
            Y = y;
        }

        public PointH(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public PointH Clone()
        {
            // Every field is a value type, so the shallow copy is fully independent of the source.
            return (PointH)MemberwiseClone();
        }

        /// <summary>
        /// Drops Z and the arc data, so a PointH can be passed wherever GDI+ expects a PointF.
        /// </summary>
        public static implicit operator PointF(PointH pt)
        {
            return new PointF(pt.X, pt.Y);
        }

        public override bool Equals(object obj)
        {
            PointH pt = obj as PointH;
            // Uses exact float comparison, so 1.0 and 1.0000001 count as different points.
            return !ReferenceEquals(pt, null) && pt.X == X && pt.Y == Y;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal points always hash alike.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }

        public static bool operator ==(PointH a, PointH b)
        {
            // ReferenceEquals checks for null without calling this operator again, which would
            // recurse.
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }
            return a.Equals(b);
        }

        public static bool operator !=(PointH a, PointH b)
        {
            return !(a == b);
        }
    }

    public enum HIT_STATE
    {
        HIT_NONE,
        HIT_POINT,
        HIT_AREA,
        HIT_TEXT
    }

    public enum Object_Type
    {
        NONE,
        FLOOR
    }

    public enum Mirror_Type
    {
        Mirror_NoHit
    }

    public enum MOUSE_TYPE
    {
        LBUTTONDOWN,
        RBUTTONDOWN,
        MOUSE_MCLICKDOWN
    }

    /// <summary>
    /// Result of a hit test. Scene.isHit treats a Hitinfo whose m_hitobject is null as a miss.
    /// </summary>
    public class Hitinfo
    {
        public HIT_STATE m_hitstate = HIT_STATE.HIT_NONE;
        public DrawObject m_hitobject = null;
        public PointH m_hitpoint = null;
    }
}
