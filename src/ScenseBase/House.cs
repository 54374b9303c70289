/*
 * Keeps a house's objects in a list whose order is their stacking order. Helpers draw floors
 * beneath everything else, snap a point to wall corners or existing points, and move an object to
 * the end or start of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElteRel;

namespace ScenseBase
{
    /// <summary>
    /// 户型：按绘制顺序排列的对象
    /// </summary>
    public class House
    {
        private List<DrawObject> m_objects = new List<DrawObject>();

        public List<DrawObject> getObjects()
        {
            return m_objects;
        }

        /// <summary>
        /// 地面在下，其他对象在上
        /// </summary>
        public List<DrawObject> GetDrawOrder()
        {
            // OrderBy is stable, so floors keep their list order among themselves, and so do all
            // other objects.
            return m_objects.OrderBy(x => x.ClassName == "floor" ? 0 : 1).ToList();
        }

        /// <summary>
        /// 捕捉墙体边角点和已有点，返回新的点
        /// </summary>
        public PointH New_CatchWall_SidePoint(List<PointH> pts, PointH cur, PointH exclude, double dis)
        {
            List<PointH> candidates = m_objects.OfType<Wall>().SelectMany(x => x.GetSidePoints()).ToList();
            // The excluded point is left out so that a point being placed cannot snap to itself.
            candidates.AddRange(pts.Where(x => x != exclude));
            // When no candidate is returned, cur is used. The result is always a new point that
            // keeps cur's Z.
            PointH nearpt = CalTool.New_GetMinLength(candidates, cur, dis) ?? cur;
            return new PointH(nearpt.X, nearpt.Y, cur.Z);
        }

        public void New_Set_CengJi(DrawObject obj)
        {
            // Objects not in the list are ignored. Moving an object to the end places it last
            // within its group in GetDrawOrder.
            if (m_objects.Remove(obj))
            {
                m_objects.Add(obj);
            }
        }

        public void New_Set_CengJi_Xia(DrawObject obj)
        {
            if (m_objects.Remove(obj))
            {
                m_objects.Insert(0, obj);
            }
        }
    }
}
