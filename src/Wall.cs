/*
 * Models walls as thick segments in plan millimetres, a Room that groups walls, and a tool command
 * that links a Ground to its walls. A Wall derives its four corner points from its start, end and
 * thickness. Its bounds and filled shape build on those corners, while hit testing uses distance
 * from the centreline. RoomOperater parses a createroom command of object ids, where the last id
 * names the ground and the others name its walls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using CXML_XMLHelper;
using ScenseBase;

namespace ElteRel
{
    public enum GroundOp
    {
        G_CREAT_NO,
        G_CREAT_FIRST,
        G_CREAT_NEXT,
        G_SET_MAP,
        G_Move_Point,
        G_Move_Body,
        G_Move_String
    }

    /// <summary>
    /// 墙：起点、终点、厚度、高度
    /// </summary>
    public class Wall : DrawObject
    {
        public PointH m_start = new PointH();
        public PointH m_end = new PointH();
        public float m_thickness = 240;
        public float wallheight = 2800;

        public Wall(Scene sc, string name)
            : base(sc, name)
        {
            ClassName = "wall";
        }

        /// <summary>
        /// 墙体两侧的四个角点
        /// </summary>
        public List<PointH> GetSidePoints()
        {
            // The offset is half the thickness. When GetLineAngle gives 0 and the thickness is
            // 240, dx is 0 and dy is 120, so the corners lie 120 mm to either side of the
            // centreline.
            double angle = CalTool.GetLineAngle(m_start, m_end);
            float dx = (float)(Math.Sin(angle) * m_thickness / 2);
            float dy = (float)(Math.Cos(angle) * m_thickness / 2);
            // Corner order (start+, end+, end-, start-) walks around the outline, so the polygon
            // does not cross itself.
            return new List<PointH>
            {
                new PointH(m_start.X + dx, m_start.Y + dy),
                new PointH(m_end.X + dx, m_end.Y + dy),
                new PointH(m_end.X - dx, m_end.Y - dy),
                new PointH(m_start.X - dx, m_start.Y - dy)
            };
        }

        public override RectangleF getRect()
        {
            List<PointH> pts = GetSidePoints();
            // Axis-aligned box around the four corners, so it includes the thickness.
            return RectangleF.FromLTRB(pts.Min(x => x.X), pts.Min(x => x.Y), pts.Max(x => x.X), pts.Max(x => x.Y));
        }

        public override bool loadfromxml(XmlNode Module)
        {
            LoadBaseXml((XmlElement)Module);
            // Expects a wall child element carrying the geometry.
            XmlElement wall = (XmlElement)Module.SelectSingleNode("wall");
            m_start = PointTool.getPoint("start", wall);
            m_end = PointTool.getPoint("end", wall);
            XMLHelper.New_GetXmlAttract(wall, "thickness", ref m_thickness);
            XMLHelper.New_GetXmlAttract(wall, "height", ref wallheight);
            // Always reports success, so Scene.OpenFile keeps every wall it creates.
            return true;
        }

        public override XmlNode savetoxml(XmlDocument outdoc)
        {
            XmlElement newobject = outdoc.CreateElement("object");
            SavetBaseXml(newobject);
            XmlElement wall = outdoc.CreateElement("wall");
            wall.SetAttribute("start", PointTool.getPoint(m_start));
            wall.SetAttribute("end", PointTool.getPoint(m_end));
            wall.SetAttribute("thickness", m_thickness.ToString());
            wall.SetAttribute("height", wallheight.ToString());
            newobject.AppendChild(wall);
            return newobject;
        }

        public override Hitinfo isHit(PointH p, float w = 10, bool bAddSelect = true)
        {
            Hitinfo retinfo = new Hitinfo();
            float dis = 0;
            // dis receives the distance that GetClosePt computes between p and the wall line. The
            // wall is hit when that distance is at most half the thickness, so at 240 mm a point
            // 100 mm away hits and one 130 mm away misses.
            CalTool.GetClosePt(m_start, m_end, p, false, ref dis);
            if (dis <= m_thickness / 2)
            {
                retinfo.m_hitstate = HIT_STATE.HIT_AREA;
                retinfo.m_hitobject = this;
                retinfo.m_hitpoint = p;
            }
            // Returned even on a miss, with m_hitobject left null.
            return retinfo;
        }

        public void draw(Graphics g)
        {
            PointF[] pts = GetSidePoints().Select(x => (PointF)x).ToArray();
            // Selected walls fill in steel blue, all others in dim grey.
            g.FillPolygon(isSelected() ? Brushes.SteelBlue : Brushes.DimGray, pts);
        }

        public override void draw()
        {
            // The plan view, house image and small map all reach draw(Graphics), so each draws the
            // same shape.
            draw(m_scene.getGraphics());
        }

        public override void DrawHouseImage(Graphics graph)
        {
            draw(graph);
        }

        public override void New_DrawSmallMap(Graphics smallgrap, PointH center)
        {
            draw(smallgrap);
        }
    }

    /// <summary>
    /// 房间：围成房间的墙
    /// </summary>
    public class Room
    {
        private List<Wall> m_walls = new List<Wall>();

        public Room(List<Wall> walls)
        {
            m_walls = walls;
        }

        public List<Wall> getwalls()
        {
            return m_walls;
        }

        public float GetRoomHeight()
        {
            // The room takes the height of its tallest wall; Max throws when the room has no
            // walls.
            return m_walls.Max(x => x.wallheight);
        }

        /// <summary>
        /// 沿墙中线的房间轮廓
        /// </summary>
        public List<PointH> YYF_GetRoomCenterPoint()
        {
            // Uses each wall's start point in list order. The clones let callers edit the outline
            // without moving the walls.
            return m_walls.Select(x => x.m_start.Clone()).ToList();
        }
    }

    /// <summary>
    /// 房间工具：createroom=墙id,…,地面id
    /// </summary>
    public class RoomOperater : BaseOperate
    {
        public RoomOperater(Scene sc)
            : base(sc, "RoomOperater")
        {
        }

        public override void ActCommand(string strcommand)
        {
            if (strcommand.StartsWith("createroom="))
            {
                // Each comma-separated id must parse as an integer, or int.Parse throws.
                // "createroom=4,5,6,9" gives walls 4, 5 and 6 and ground 9.
                List<int> ids = strcommand.Substring("createroom=".Length).Split(',').Select(int.Parse).ToList();
                Ground ground = m_scene.getObjectByID(ids.Last()) as Ground;
                // Ids that do not resolve to a Wall are dropped without notice.
                List<Wall> walls = ids.Take(ids.Count - 1).Select(x => m_scene.getObjectByID(x)).OfType<Wall>().ToList();
                // Nothing changes unless the last id is a Ground and at least one wall resolves.
                if (ground != null && walls.Count > 0)
                {
                    ground.faterRoom = new Room(walls);
                    ground.isRoomGround = true;
                }
            }
        }
    }
}
