/*
 * Models one floor polygon in a 2D plan scene. It keeps an ordered vertex list, some vertices
 * carrying arc data, and derives from it a bounding rectangle, a centre, a label position and an
 * area in square metres. It draws the polygon as a tiled texture or a solid fill. Most geometry
 * edits end in New_CalCenter, which refreshes all derived values once there are at least three
 * points. loadfromxml and savetoxml round-trip the polygon, material, label and 3D data through an
 * "object" XML element, and texture files are looked up by pid3d across several application
 * folders. Two lazily created TextLine helpers show segment lengths while the polygon is being
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CXML_XMLHelper;
using CYNENORTextLine;
using ScenseBase;

namespace ElteRel
{
    /// <summary>
    /// Floor object of a scene. m_points is the single source for every derived value (BodyRect,
    /// Center, TextPos, areal), so those values are only current after a recalculation has run on
    /// the present points.
    /// </summary>
    public class Ground : DrawObject
    {
        #region 上下板厚

        /// <summary>
        /// Backing fields for the two dimension lines; they stay null until N_Set_One_Dim or
        /// N_Set_Two_Dim first creates them through N_New_TextLine.
        /// </summary>
        private TextLine m_textlineOne1 = null;
        private TextLine m_textlineTwo2 = null;

        public TextLine m_textlineOne
        {
            get { return m_textlineOne1; }
            set { m_textlineOne1 = value; }
        }

        public TextLine m_textlineTwo
        {
            get { return m_textlineTwo2; }
            set { m_textlineTwo2 = value; }
        }

        #endregion

        public List<PointH> New_XMLPtS=new List<PointH>(); //光釉砖 
        /// <summary>
        /// Ordered polygon vertices; the closing edge from the last point back to the first is
        /// implied. The same list instance is handed out by Points and New_Lock_GetAllPoints, so
        /// edits through them change this polygon directly.
        /// </summary>
        private List<PointH> m_points = new List<PointH>(); //地面点
        /// <summary>
        /// Floating end point used while Y_isAdd is true: draw appends it to a temporary copy of
        /// the vertices, so the outline follows the cursor without the point being stored in
        /// m_points.
        /// </summary>
        private PointH m_lastpoint = null;
        [Obsolete("", true)]
        private PointF[] m_pts = null;
        /// <summary>
        /// Written to the material element's color attribute and read back from it; ChangeStyle
        /// replaces it with the style colour.
        /// </summary>
        private Color m_GroundColor = Color.FromArgb(219, 237, 225);
        /// <summary>
        /// Texture image; null means draw fills with a solid brush instead of a TextureBrush.
        /// </summary>
        private Image m_image = null;
        [Obsolete("", true)]
        private Image m_srcimage = null;
        /// <summary>
        /// Saved and loaded as the floor element's thickness attribute and reported as Y_N_Gao in
        /// New_GetDetailValue.
        /// </summary>
        private float m_thickness = 1.0f;
        /// <summary>
        /// Elevation, saved as the elev attribute and reported as the Z value in
        /// New_GetDetailValue.
        /// </summary>
        private float m_elev = 0.0f;
        /// <summary>
        /// Texture identifier; New_SelectImgPath uses it as the file name stem "&lt;pid&gt;.jpg",
        /// and an empty value means no texture is set.
        /// </summary>
        private String m_pid3d = "";
        /// <summary>
        /// Size in plan units that one texture tile covers; draw scales the image to this size.
        /// Style changes set it to 600x600, and loadfromxml reads it from the material width and
        /// length.
        /// </summary>
        private Size m_size = new Size(100, 100);
        /// <summary>
        /// Room height written as the RoomHeight attribute; when no RoomHeight is stored,
        /// loadfromxml takes the scene's floor height instead.
        /// </summary>
        public float N_Floorheight = 3000; //立方体高 


        /// <summary>
        /// When true and a room is linked, savetoxml replaces the stored RoomHeight with the room's
        /// computed height. loadfromxml sets it to false whenever a RoomHeight attribute is
        /// present.
        /// </summary>
        public bool N_AutoCalFloorheight = true; //True： 当前高度是自动计算  False： 当前高度是手动设置
        /// <summary>
        /// True while the polygon is being drawn: draw adds m_lastpoint and a dimension line,
        /// selects the adding pen, and New_DrawSmallMap skips this ground.
        /// </summary>
        public bool Y_isAdd = false;
        public string m_category = "";
        public string m_categoryex = "";
        public string m_spec = "";
        /// <summary>
        /// Set by loadfromxml from whether assowall is empty. It blocks Move when isMove is false,
        /// and it makes calAreal use the room's points.
        /// </summary>
        private bool m_isRoomGround = true;
        /// <summary>
        /// Axis-aligned bounding box of m_points, recomputed by New_CalCenter.
        /// </summary>
        private RectangleF m_BodyRect = new RectangleF();
        /// <summary>
        /// Centre of the bounding box. New_CalCenter writes into this instance, and mirror and
        /// rotate transform it in place.
        /// </summary>
        private PointH m_Center = new PointH();
        /// <summary>
        /// Room type name: the key for HouseStyle lookups and the first line of the area label.
        /// </summary>
        public string m_groundType = "客厅";

        /// <summary>
        /// Comma-separated object IDs of the walls bounding this ground. savetoxml rebuilds it from
        /// the linked room, and ActCommand passes it on to create a room.
        /// </summary>
        private string m_assowall = "";
        /// <summary>
        /// Area in square metres rounded to two decimals, written by New_CalAreal or calAreal.
        /// </summary>
        private float m_areal = 0f;
        private bool m_bShowText = true; //是否显示文字
        public Room m_room = null;
        private float m_mapangle = 0f;
        /// <summary>
        /// Initial label position; the first New_CalCenter passes it to New_SetTxtPT, which keeps
        /// it only if it lies inside the polygon and otherwise searches for an inside point.
        /// </summary>
        private PointH m_TextPos = new PointH(-50000, -50000);
        /// <summary>
        /// Saved and loaded as the iscalareal attribute.
        /// </summary>
        private bool m_bCalAreal = true; //是否计算面积
        /// <summary>
        /// Controls whether draw paints the type-and-area label; saved on object2dSelf.
        /// </summary>
        public bool m_bShowAreal = true; //是否显示面积

        /// <summary>
        /// Written as the inner text of the data3D element and read back from it unchanged.
        /// </summary>
        public string data3D = ""; //地面3D信息

        /// <summary>
        /// Comma-separated key=value text. When the texture file is missing, loadfromxml takes the
        /// download path from its "PicPath" entry.
        /// </summary>
        public String n_info = ""; //地面3D信息

        public int n_visible = 1;

        #region 梁 跃

        /// <summary>
        /// Chooses the highlighted brush instead of the grey one in New_DrawSmallMap.
        /// </summary>
        public bool N_SmallMapIsSelect = false;
        /// <summary>
        /// Raw inner XML of the TopFace element, written back verbatim by savetoxml; an empty value
        /// means no TopFace element is written.
        /// </summary>
        public string N_TopFace = ""; //3D顶面"
        /// <summary>
        /// isExist attribute of TopFace, parsed with Convert.ToInt32 on load.
        /// </summary>
        public int N_Top_IsExist = 0; //0:没有，1：有

        /// <summary>
        /// Lock object for New_Lock_GetAllPoints; it is held only while the list reference is read.
        /// </summary>
        public object getLocks = new object();

        #endregion

        #region 方法
        
        /// <summary>
        /// The base class constructor must have set m_scene first, because New_SetGroundStyle reads
        /// the scene's current HouseStyle. That call dereferences the ColorStyle for both the old
        /// and the new type name, so the style must define them. Since pid3d is still empty, the
        /// call sets the type and tries to load its default texture.
        /// </summary>
        public Ground(Scene sc, string name)
            : base(sc, name)
        {
            ClassName = "floor";
            settype(Object_Type.FLOOR);

            New_SetGroundStyle("客厅");
            // With isMove false, Move returns early for a room ground until the flag is changed
            // elsewhere.
            isMove = false;
        }
        
        public bool iscalareal
        {
            get { return m_bCalAreal; }
            set { m_bCalAreal = value; }
        }

        public PointH TextPos
        {
            get { return m_TextPos; }
            set { m_TextPos = value; }
        }

        public float MapAngle
        {
            get { return m_mapangle; }
            set { m_mapangle = value; }
        }

        public bool isShowText
        {
            get { return m_bShowText; }
            set { m_bShowText = value; }
        }

        /// <summary>
        /// Linked room: calAreal uses it for the area, and savetoxml uses it for the room height
        /// and the wall ID list.
        /// </summary>
        public Room faterRoom
        {
            get { return m_room; }
            set { m_room = value; }
        }

        public string groundType
        {
            get { return m_groundType; }
            set { m_groundType = value; }
        }

        /// <summary>
        /// Returns deep copies, so callers can change them without touching the polygon, unlike
        /// Points, which exposes the live list.
        /// </summary>
        public List<PointH> GetGroundPoints()
        {
            List<PointH> retpoints = new List<PointH>();
            foreach (PointH pt in m_points)
            {
                retpoints.Add(pt.Clone());
            }
            return retpoints;
        }

        /// <summary>
        /// Any command containing "init" forwards to the scene's RoomOperater. For example,
        /// assowall "12,13,14" and object ID 7 produce "createroom=12,13,14,7". A ground without
        /// associated walls does nothing.
        /// </summary>
        public override void ActCommand(string strcommand)
        {
            if (strcommand.Contains("init"))
            {
                if (m_assowall == "")
                {
                    return;
                }
                string newcommand = "createroom=" + m_assowall + "," + getObjectID();
                BaseOperate ba = m_scene.getOperateror("RoomOperater");
                ba.ActCommand(newcommand);
            }
        }

        /// <summary>
        /// Copies every non-vertex setting from another ground, so clone copies the vertices
        /// itself. Center and TextPos are cloned, but the Image, the Room and the other reference
        /// values are shared with the source. BodyRect, Center and areal are copied rather than
        /// recomputed, so they match the source's last calculation.
        /// </summary>
        public void setByoldGround(Ground oldground)
        {
            m_image = oldground.gimg;
            m_size = oldground.imgsize;
            m_thickness = oldground.thickness;
            m_pid3d = oldground.pid3d;
            m_GroundColor = oldground.GroundColor;
            groundType = oldground.groundType;
            Center = oldground.Center.Clone();
            isRoomGround = oldground.isRoomGround;
            BodyRect = oldground.BodyRect;
            groundType = oldground.groundType;
            assowall = oldground.assowall;
            areal = oldground.areal;
            elev = oldground.elev;
            m_category = oldground.m_category;
            m_categoryex = oldground.m_categoryex;
            m_spec = oldground.m_spec;
            faterRoom = oldground.faterRoom;
            MapAngle = oldground.MapAngle;
            TextPos = oldground.TextPos.Clone();
            iscalareal = oldground.iscalareal;
            N_Floorheight = oldground.N_Floorheight;
        }

        /// <summary>
        /// The setter replaces the instance; New_CalCenter, mirror and rotate then modify whichever
        /// instance is current.
        /// </summary>
        public PointH Center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public string GroundName
        {
            get { return getname(); }
            set { setname(value); }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        private List<PointH> getPoints()
        {
            return m_points;
        }

        /// <summary>
        /// Stores a fresh PointH, so later changes to the caller's point do not move the floating
        /// end point.
        /// </summary>
        public void SetLastPoint(PointH pt)
        {
            m_lastpoint = new PointH(pt.X,pt.Y,pt.Z);
        }

        /// <summary>
        /// A point that CalTool.CheckInPoint finds already in the list is dropped. Otherwise the
        /// caller's instance itself is stored, not a copy, and derived values are refreshed, which
        /// takes effect from the third point onwards.
        /// </summary>
        public void AddPoint(PointH pt, bool settext = true)
        {
            if (true == CalTool.CheckInPoint(pt, m_points))
            {
                return;
            }
            m_points.Add(pt);
            New_CalCenter();
        }

        /// <summary>
        /// The list is cleared in place, so holders of the Points reference see the new vertices.
        /// Arc data is derived before New_CalCenter so the area includes the arc segments.
        /// </summary>
        public void New_ReSetAllPoint(List<PointH> Pts)
        {
            Points.Clear();
            foreach (PointH pt in Pts)
            {
                Points.Add(pt.Clone());
            }
            Helper_DrawGraph.N_SetPointsIsArc(m_points);

            New_CalCenter();
        }

        #endregion

        #region 方法

        public Image gimg
        {
            get { return m_image; }
            set { m_image = value; }
        }

        /// <summary>
        /// With AddCenter true, four corners of the imgsize rectangle are added starting at the
        /// origin; 600x600 gives (0,0),(600,0),(600,600),(0,600). With false nothing is added, and
        /// every call in this class passes false.
        /// </summary>
        public void SetShowImg(bool AddCenter = true)
        {
            int newwidth = imgsize.Width;
            int newlength = imgsize.Height;
            if (AddCenter)
            {
                AddPoint(new PointH(0, 0), false);
                AddPoint(new PointH(newwidth, 0), false);
                AddPoint(new PointH(newwidth, newlength), false);
                AddPoint(new PointH(0, newlength), false);
            }
        }

        /// <summary>
        /// Decides between texture fill and solid fill in draw.
        /// </summary>
        public bool isHaveImg()
        {
            if (m_image == null)
            {
                return false;
            }
            return true;
        }

        public float thickness
        {
            get { return m_thickness; }
            set { m_thickness = value; }
        }

        public Size imgsize
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public string pid3d
        {
            get { return m_pid3d; }
            set { m_pid3d = value; }
        }

        public bool isRoomGround
        {
            get { return m_isRoomGround; }
            set { m_isRoomGround = value; }
        }

        public Room GetGroundRoom()
        {
            return faterRoom;
        }

        /// <summary>
        /// Recomputes before returning, so edits made since the last calculation are reflected; as
        /// a side effect, the text position and area are refreshed too.
        /// </summary>
        public override RectangleF getRect()
        {
            New_CalCenter();
            return m_BodyRect;
        }

        /// <summary>
        /// 计算包围矩形、中心点、文字位置和面积
        /// </summary>
        public void New_CalCenter()
        {
            // With two or fewer points the rectangle, centre, text position and area all keep
            // their previous values.
            if (m_points.Count > 2)
            {
                var minx = m_points.Min(x => x.X);
                var miny = m_points.Min(x => x.Y);
                var maxx = m_points.Max(x => x.X);
                var maxy = m_points.Max(x => x.Y);
                // Example: points (0,0), (4000,0) and (4000,3000) give the rectangle
                // (0,0,4000,3000) and the centre (2000,1500).
                m_BodyRect = new RectangleF(minx, miny, maxx - minx, maxy - miny);

                m_Center.X = (maxx + minx) / 2;
                m_Center.Y = (maxy + miny) / 2;

                // Passes the current label point itself with ismovePT false: an inside point is
                // kept, and an outside one triggers the search for a new position.
                New_SetTxtPT(m_TextPos, false);
                New_CalAreal();
            }
        }

        /// <summary>
        /// Same result as GetGroundPoints: a deep copy of the vertices.
        /// </summary>
        public List<PointH> Clone_Points()
        {
            List<PointH> retpoints = new List<PointH>();
            foreach (PointH pt in Points)
            {
                retpoints.Add(pt.Clone());
            }
            return retpoints;
        }


        #endregion

        #region 基本属性及获取

        /// <summary>
        /// The setter swaps the list without any recalculation, so call N_ReCal_Points or
        /// New_CalCenter afterwards to refresh the derived values.
        /// </summary>
        public List<PointH> Points
        {
            get { return m_points; }
            set { m_points = value; }
        }

        public Color GroundColor
        {
            get { return m_GroundColor; }
            set { m_GroundColor = value; }
        }

        /// <summary>
        /// Looks up the style entry for the current type and returns when there is none. If the
        /// style lacks a colour for this type, the entry's name becomes the type and the object
        /// name. A picture id loads that texture with a 600x600 tile and zero angle; no picture
        /// clears the image and pid3d.
        /// </summary>
        public override void ChangeStyle(HouseStyle hStyle)
        {
            ColorStyle cs = hStyle.getColorStyle(groundType);
            if (cs == null)
            {
                return;
            }
            if (hStyle.isHaveColor(groundType) != true)
            {
                groundType = cs.m_name;
                setname(groundType);
            }
            GroundColor = cs.m_Color;
            if (cs.m_pic != "")
            {
                string imgpath = New_SelectImgPath(cs.m_pic);
                // If no file is found, New_LoadImg returns false and m_image keeps its previous
                // value, while pid3d below is still updated.
                New_LoadImg(imgpath);
                pid3d = cs.m_pic;
                imgsize = new Size(600, 600);
                MapAngle = 0;
                SetShowImg(false);
            }
            else
            {
                m_image = null;
                m_pid3d = "";
            }
        }

        public RectangleF BodyRect
        {
            get { return m_BodyRect; }
            set { m_BodyRect = value; }
        }

        #endregion

        #region 公共功能  实现 序列化  导入导出 判定图形选中

        /// <summary>
        /// The constructor runs the default style setup, CopyBase copies the base data, and the
        /// vertices are deep-copied. setByoldGround then overwrites the style, image and derived
        /// values with this ground's values.
        /// </summary>
        public override DrawObject clone()
        {
            Ground retground = new Ground(m_scene, m_name);
            this.CopyBase(retground);
            retground.Points = new List<PointH>();
            if (m_points.Count > 0)
            {
                for (int i = 0; i < m_points.Count; i++)
                {
                    retground.Points.Add(m_points[i].Clone());
                }
            }
            retground.setByoldGround(this);
            New_CalCenter();
            return retground;
        }

        public float elev
        {
            get { return m_elev; }
            set { m_elev = value; }
        }

        public float areal
        {
            get { return m_areal; }
            set { m_areal = value; }
        }

        public string assowall
        {
            get { return m_assowall; }
            set { m_assowall = value; }
        }

        public void loadimg(string strpath)
        {
        }

        /// <summary>
        /// Clears the image, reads the base data, then reads the floor, section, data3D, material,
        /// object2dSelf and TopFace children in that order. Any exception, such as a missing
        /// section or a malformed number, makes it return false; fields assigned before the failure
        /// keep their new values.
        /// </summary>
        public override bool loadfromxml(XmlNode Module)
        {
            try
            {
                m_image = null;
                LoadBaseXml((XmlElement)Module);
                XmlElement primitiveNode = (XmlElement)Module.SelectSingleNode("floor");

                XMLHelper.New_GetXmlAttract(primitiveNode, "thickness", ref m_thickness);
                XMLHelper.New_GetXmlAttract(primitiveNode, "elev", ref m_elev);
                XMLHelper.New_GetXmlAttract(primitiveNode, "assowall", ref m_assowall);
                XMLHelper.New_GetXmlAttract(primitiveNode, "m_areal", ref m_areal);
                XMLHelper.New_GetXmlAttract(primitiveNode, "RoomType", ref m_groundType);
                XMLHelper.New_GetXmlAttract(primitiveNode, "Info", ref n_info);

                // An absent or empty attribute keeps the current flag. bool.Parse accepts the
                // "True"/"False" text that savetoxml writes.
                string _iscalareal = primitiveNode.GetAttribute("iscalareal");
                if (_iscalareal != "")
                {
                    iscalareal = bool.Parse(_iscalareal);
                }
                // Whether a ground belongs to a room is inferred from whether wall IDs were
                // stored.
                if (m_assowall == "")
                {
                    m_isRoomGround = false;
                }
                else
                {
                    m_isRoomGround = true;
                }

                XmlElement section = (XmlElement)Module.SelectSingleNode("section");
                // A missing section element makes this call throw, and loadfromxml then returns
                // false.
                XmlElement outerboundary = (XmlElement)section.SelectSingleNode("outerboundary");
                XmlElement data3DNode = (XmlElement) Module.SelectSingleNode("data3D");
                if (data3DNode != null)
                {
                    data3D = data3DNode.InnerText;
                }

                if (outerboundary != null)
                {
                    // GetElementsByTagName searches at any depth, so it finds the vertex elements
                    // inside the shape element that savetoxml writes.
                    XmlNodeList vertexs = outerboundary.GetElementsByTagName("vertex");
                    for (int i = 0; i < vertexs.Count; i++)
                    {
                        XmlElement vertex = (XmlElement)vertexs[i];
                        PointH pt = PointTool.getPoint("pos", vertex);
                        // The position from "pos" is completed with the extra vertex data read by
                        // GetXMLData, then added as a clone. AddPoint drops duplicates and
                        // recalculates after each vertex.
                        pt=Helper_DrawGraph.GetXMLData(vertex, pt);
                        AddPoint(pt.Clone(),true);
                    }
                    // Arc data is derived only after all vertices are present, then everything is
                    // recomputed so the area includes the arc segments.
                    Helper_DrawGraph.N_SetPointsIsArc(m_points);

                    New_CalCenter();
                }

                XmlElement material = (XmlElement)Module.SelectSingleNode("material");
                if (material != null)
                {
                    // int.Parse and float.Parse throw when width, length or MapAngle is missing,
                    // which makes the whole load return false.
                    int svgwidth = int.Parse(material.GetAttribute("width"));
                    int svglength = int.Parse(material.GetAttribute("length"));
                    MapAngle = float.Parse(material.GetAttribute("MapAngle"));
                    m_size = new Size(svgwidth, svglength);
                    m_pid3d = material.GetAttribute("pid3d");
                    // A texture id triggers a local file search. A found file is loaded; otherwise
                    // a download is registered, as the existing comments describe.
                    if (m_pid3d != "")
                    {
                        // 从外部引入的文件不一定会存在本地，
                        // 所以要经过加载，
                        // 如果还是没有资源就再加载
                        string imgpath = New_SelectImgPath(m_pid3d);
                        if (imgpath != "")
                        {
                            New_LoadImg(imgpath);
                            SetShowImg(false);
                        }
                        else
                        {
                            //从地面信息中取贴图路径
                            if (n_info != null)
                            {
                                // Example: "A=1,PicPath=img/p.jpg" yields the entry
                                // "PicPath=img/p.jpg", and Split('=')[1] gives "img/p.jpg", which
                                // is passed with pid3d to the scene's download list.
                                List<String> ls = n_info.Split(',').ToList();
                                String pathurl = ls.Where(c => c.Contains("PicPath")).FirstOrDefault();
                                if (pathurl != null)
                                {
                                    pathurl = pathurl.Split('=')[1];
                                    m_scene.N_Paramets.SetDownFilePath("贴图", pathurl, m_pid3d, "normal");
                                }
                            }
                        }
                    }

                    // The colour and the category, categoryex and spec strings are read even when
                    // no texture id is set.
                    this.m_GroundColor = RgbTool.getColor("color", material);
                    m_category = material.GetAttribute("category");
                    m_categoryex = material.GetAttribute("categoryex");
                    m_spec = material.GetAttribute("spec");
                }

                XmlElement object2dSelf = (XmlElement)Module.SelectSingleNode("object2dSelf ");
                // This RoomType replaces the one read earlier from the floor element.
                m_groundType = object2dSelf.GetAttribute("RoomType");
                TextPos = PointTool.getPoint("m_TextPos", object2dSelf);
                if (object2dSelf.GetAttribute("m_bShowAreal") != "")
                {
                    m_bShowAreal = bool.Parse(object2dSelf.GetAttribute("m_bShowAreal"));
                }

                XmlNode n_3dtop = Module.SelectSingleNode("TopFace");
                if (n_3dtop != null)
                {
                    N_TopFace = n_3dtop.InnerXml;

                    // isExist must be present; a missing attribute throws and makes the load
                    // return false.
                    string n_isexist = n_3dtop.Attributes["isExist"].Value;
                    N_Top_IsExist = Convert.ToInt32(n_isexist);

                    // Info values on TopLine and RingTop are handed to the scene so that any
                    // texture files they name can be fetched if missing.
                    XmlNode n_TopLine = n_3dtop.SelectSingleNode("TopLine");
                    if (n_TopLine != null)
                    {
                        if (n_TopLine.Attributes["Info"] != null)
                        {
                            string n_value = n_TopLine.Attributes["Info"].Value;
                            m_scene.New_DownLoadNotFile_ForTieTu(n_value);
                        }
                    }

                    XmlNode n_RingTop = n_3dtop.SelectSingleNode("RingTop");
                    if (n_RingTop != null)
                    {
                        if (n_RingTop.Attributes["Info"] != null)
                        {
                            string n_value = n_RingTop.Attributes["Info"].Value;
                            m_scene.New_DownLoadNotFile_ForTieTu(n_value);
                        }
                    }
                }

                // Without RoomHeight the scene's height is used and the height stays automatic.
                // Because savetoxml always writes RoomHeight, a ground saved by this class reloads
                // with N_AutoCalFloorheight false.
                if (primitiveNode.Attributes["RoomHeight"] == null)
                {
                    N_Floorheight = m_scene.m_floorheigth;
                    N_AutoCalFloorheight = true;
                }
                else
                {
                    N_AutoCalFloorheight = false;
                    XMLHelper.New_GetXmlAttract(primitiveNode, "RoomHeight", ref N_Floorheight);
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for fewer than three points or on any exception. Otherwise it returns an
        /// "object" element holding floor, section/outerboundary/shape, material, object2dSelf,
        /// data3D and, when N_TopFace is set, TopFace.
        /// </summary>
        public override XmlNode savetoxml(XmlDocument outdoc)
        {
            try
            {
                if (m_points.Count < 3)
                {
                    return null;
                }
                XmlElement newobject = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "object", "");
                SavetBaseXml(newobject);

                XmlElement floor = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "floor", "");
                floor.SetAttribute("thickness", m_thickness.ToString());
                floor.SetAttribute("elev", m_elev.ToString());
                // Written from N_Floorheight first and overwritten below by the room's height when
                // the height is automatic and a room is linked.
                floor.SetAttribute("RoomHeight", N_Floorheight.ToString());
                floor.SetAttribute("m_areal", m_areal.ToString());
                floor.SetAttribute("iscalareal", iscalareal.ToString());
                floor.SetAttribute("RoomType", m_groundType);
                if(n_info!="") floor.SetAttribute("Info", n_info.ToString());
                newobject.AppendChild(floor);

                XmlElement section = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "section", "");
                newobject.AppendChild(section);

                XmlElement outerboundary = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "outerboundary", "");
                section.AppendChild(outerboundary);

                // The wall IDs are joined with commas: walls 5, 8 and 9 give "5,8,9", and a single
                // wall gives "5". With no room the value is empty, so the reloaded ground is not a
                // room ground. m_assowall is updated to match.
                Room wallroom = GetGroundRoom();
                string roomids = "";
                if (wallroom != null)
                {
                    if (N_AutoCalFloorheight)
                    {
                        floor.SetAttribute("RoomHeight", wallroom.GetRoomHeight().ToString());
                    }
                    for (int i = 0; i < wallroom.getwalls().Count; i++)
                    {
                        Wall wa = wallroom.getwalls()[i];
                        if (wallroom.getwalls().Count == 1)
                        {
                            roomids = wa.getObjectID().ToString();
                            break;
                        }
                        if (i == wallroom.getwalls().Count - 1)
                        {
                            roomids += wa.getObjectID().ToString();
                        }
                        else
                        {
                            roomids = roomids + wa.getObjectID().ToString() + ",";
                        }
                    }
                }
                floor.SetAttribute("assowall", roomids);
                m_assowall = roomids;
                XmlElement shape = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "shape", "");
                shape.SetAttribute("type", "polyline");
                // Becomes true when SetXMLData reports extra data on any vertex; the shape then
                // carries flag="1". bulge is always written as "0".
                bool edflag = false;
                foreach (PointH pt in Points)
                {
                    XmlElement vertex = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "vertex", "");
                    vertex.SetAttribute("bulge", "0");
                    vertex.SetAttribute("pos", PointTool.getPoint(pt));
                    bool flag = Helper_DrawGraph.SetXMLData(vertex, pt);
                    if (flag == true)
                    {
                        edflag = true;
                    }
                    shape.AppendChild(vertex);
                }
                if (edflag == true)
                {
                    shape.SetAttribute("flag", "1");
                }
                outerboundary.AppendChild(shape);

                XmlElement material = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "material", "");
                material.SetAttribute("category", m_category);
                material.SetAttribute("categoryex", m_categoryex);
                material.SetAttribute("spec", m_spec);
                material.SetAttribute("pid3d", pid3d);
                material.SetAttribute("color", RgbTool.getColor(m_GroundColor));
                
                material.SetAttribute("spec", m_spec);

                // Tile size and rotation, read back by loadfromxml into m_size and MapAngle.
                material.SetAttribute("width", m_size.Width.ToString());
                material.SetAttribute("length", m_size.Height.ToString());
                material.SetAttribute("MapAngle", MapAngle.ToString());

                newobject.AppendChild(material);

                XmlElement object2dSelf = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "object2dSelf", "");
                object2dSelf.SetAttribute("RoomType", m_groundType);
                object2dSelf.SetAttribute("m_TextPos", PointTool.getPoint(TextPos));
                object2dSelf.SetAttribute("m_bShowAreal", m_bShowAreal.ToString());

                newobject.AppendChild(object2dSelf);

                XmlElement data3DNode = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "data3D", "");
                data3DNode.InnerText = data3D;
                newobject.AppendChild(data3DNode);

                // InnerXml parses N_TopFace as XML, so malformed text throws here and savetoxml
                // returns null.
                if (N_TopFace != "")
                {
                    XmlElement N_TopNode = (XmlElement)outdoc.CreateNode(XmlNodeType.Element, "TopFace", "");
                    N_TopNode.SetAttribute("isExist", N_Top_IsExist.ToString());

                    N_TopNode.InnerXml = N_TopFace;
                    newobject.AppendChild(N_TopNode);
                }
                return newobject;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A vertex hit takes precedence: CalTool.New_GetMinLength is given a limit of 100d. If no
        /// vertex matches, the closed outline is turned into a Region and tested for containment.
        /// With two or fewer points an empty Hitinfo is returned.
        /// </summary>
        public override Hitinfo isHit(PointH p, float w = 10, bool bAddSelect = true)
        {
            Hitinfo retinfo = new Hitinfo();
            if (m_points.Count > 2)
            {

                PointH newnearpt = CalTool.New_GetMinLength(this.New_Lock_GetAllPoints(), p, 100d);
                if (newnearpt != null)
                {
                    retinfo.m_hitstate = HIT_STATE.HIT_POINT;
                    retinfo.m_hitobject = this;
                    retinfo.m_hitpoint = newnearpt;
                }
                else
                {
                    using (GraphicsPath gp = Helper_DrawGraph.N_GetClosePath(this.New_Lock_GetAllPoints()))
                    {
                        using (Region center = new Region(gp))
                        {
                            if (center.IsVisible(p))
                            {
                                retinfo.m_hitstate = HIT_STATE.HIT_AREA;
                                retinfo.m_hitobject = this;
                                retinfo.m_hitpoint = p;
                            }
                        }
                    }
                }
            }
            return retinfo;
        }

        /// <summary>
        /// True only when every vertex lies inside the selection rectangle, so a partly covered
        /// ground is not selected. An empty ground returns false. Each PointH converts implicitly
        /// to PointF here.
        /// </summary>
        public override bool onhitrect(RectangleF selectrec)
        {
            if (m_points.Count < 1)
            {
                return false;
            }
            PointF[] pts = new PointF[m_points.Count];
            bool flag = true;
            for (int i = 0; i < m_points.Count; i++)
            {
                pts[i] = m_points[i];
                if (selectrec.Contains(pts[i]) == false)
                {
                    flag = false;
                }
            }
            if (flag == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens a non-modal FormGroud bound to this ground and its scene.
        /// </summary>
        public override void onProperty()
        {
            FormGroud group=new FormGroud();
            group.m_ground = this;
            group.m_scene = m_scene;
            group.Show();
        }

        #endregion

        #region 绘图

        /// <summary>
        /// Draws directly to the window graphics and disposes it; draw() uses the scene's graphics
        /// instead and does not dispose it.
        /// </summary>
        public void DrawWin()
        {
            //绘制 可以直接在这画

            m_g = m_scene.getWinGraphics();
            inDraw();
            m_g.Dispose();
        }

        /// <summary>
        /// Skipped while the polygon is being added or when it has fewer than two points. The
        /// closed outline is filled with a highlight or grey brush depending on N_SmallMapIsSelect.
        /// </summary>
        public override void New_DrawSmallMap(Graphics smallgrap, PointH center)
        {
            if (Y_isAdd)
            {
                return;
            }
            if (m_points.Count < 2)
            {
                return;
            }

            List<PointH> addertmppoints = new List<PointH>();
            foreach (PointH pt in New_Lock_GetAllPoints())
            {
                addertmppoints.Add(pt);
            }
            SolidBrush br;
            if (N_SmallMapIsSelect)
            {
                br = new SolidBrush(Color.FromArgb(225, 238, 210));
            }
            else
            {
                br = new SolidBrush(Color.FromArgb(130, 130, 130));
            }
            GraphicsPath wallpath = Helper_DrawGraph.N_GetClosePath(addertmppoints);
            smallgrap.FillPath(br, wallpath);
            wallpath.Dispose();
        }

        public override void draw()
        {
            m_g = m_scene.getGraphics();
            inDraw();
        }

        /// <summary>
        /// Returns the live list; the lock covers only reading the reference, not the caller's
        /// later iteration.
        /// </summary>
        public List<PointH> New_Lock_GetAllPoints()
        {
            lock (getLocks)
            {
                return m_points;
            }
        }

        private void inDraw()
        {
            draw(m_g);
        }

        public override void DrawHouseImage(Graphics graph)
        {
            draw(graph);
        }

        /// <summary>
        /// Works on a copy of the vertex list so that adding the floating end point while Y_isAdd
        /// is set never changes m_points.
        /// </summary>
        public void draw(Graphics g)
        {
            if (m_points.Count < 1)
            {
                return;
            }

            List<PointH> addertmppoints = new List<PointH>();

            foreach (PointH pt in New_Lock_GetAllPoints())
            {
                addertmppoints.Add(pt);
            }

            if (Y_isAdd)
            {
                addertmppoints.Add(m_lastpoint);
                // Aims the first dimension line from the last stored vertex to the floating point,
                // with its text box hidden.
                N_Set_One_Dim(m_points.Last(), m_lastpoint, null, false);
            }
            Pen pen;
    
            // The pen colour and width depend on state: selected, being added, or plain black.
            if (isSelected())
            {
                pen = new Pen(Color.FromArgb(27, 122, 252), 75);
                pen.SetLineCap(LineCap.RoundAnchor, LineCap.RoundAnchor, DashCap.Round);
            }
            else if (Y_isAdd)
            {
                pen = new Pen(Color.FromArgb(22, 119, 255), 75);
                pen.SetLineCap(LineCap.RoundAnchor, LineCap.RoundAnchor, DashCap.Round);
            }
            else
            {
                pen = new Pen(Color.Black, 30);
            }
            GraphicsPath wallpath = Helper_DrawGraph.N_GetClosePath(addertmppoints, g, pen);
            
            // The texture tiles from the top-left of the path bounds and is scaled so that one
            // image covers imgsize. For example, a 300x300 image with imgsize 600x600 gets a scale
            // of 2.0 on both axes. With New_ShowInsertBackImg set, the scene's n_backAttributes
            // are applied to the brush.
            if (isHaveImg())
            {
                TextureBrush tb;
                if (m_scene.New_ShowInsertBackImg)
                {
                    tb = new TextureBrush(m_image,new RectangleF(0, 0, m_image.Width, m_image.Height),m_scene.n_backAttributes);
                }
                else
                {
                    tb = new TextureBrush(m_image, new Rectangle(0, 0, m_image.Width, m_image.Height));
                    
                }
              
                tb.WrapMode = WrapMode.Tile;
                RectangleF rf = wallpath.GetBounds();
                tb.TranslateTransform(rf.X, rf.Y);
                float xs = (float)imgsize.Width / m_image.Width;
                float ys = (float)imgsize.Height / m_image.Height;
                tb.ScaleTransform(xs, ys);
                g.FillPath(tb, wallpath);
                tb.Dispose();
            }
            else
            {
                Brush br ;
                // When the inserted background image is shown, the solid fill uses alpha 125
                // instead of 255, so the image stays visible underneath.
                if (m_scene.New_ShowInsertBackImg)
                {
                    br = new SolidBrush(Color.FromArgb(125, 220, 192, 119));
                }
                else
                {
                    br = new SolidBrush(Color.FromArgb(255, 220, 192, 119));
                }
               
                g.FillPath(br, wallpath);
            }
            wallpath.Dispose();

            // The label is the room type, a newline, then the area with "㎡", for example a type
            // followed by "12.5㎡". It is drawn offset from TextPos by (-350,-300).
            if (m_bShowAreal)
            {
                SolidBrush sbr = new SolidBrush(Color.Black);
                string arealstr = m_areal.ToString();
                string showtxt = m_groundType + "\n" + arealstr + "㎡";
                g.DrawString(showtxt, new Font("黑体", 12), sbr, TextPos.X - 350, TextPos.Y - 300);
            }
        }

        #endregion

        /// <summary>
        /// A room ground takes its outline from the linked room's points; any other ground uses its
        /// own vertices. The result is divided by 1,000,000 and rounded to two decimals. For
        /// example, a 4000 by 3000 outline gives 12,000,000 / 1,000,000 = 12.00. Unlike
        /// New_CalCenter, this method ignores arc data.
        /// </summary>
        public void calAreal()
        {
            Room wallroom = GetGroundRoom();
            List<PointH> pts;
            if (wallroom != null && m_isRoomGround == true)
            {
                pts = wallroom.YYF_GetRoomCenterPoint();
                double calvalue = Convert.ToDouble(cal.CalAreal(pts) / 1000000.0f);
                m_areal = Convert.ToSingle(Math.Round(calvalue, 2));
            }
            else
            {
                double calvalue = Convert.ToDouble(cal.CalAreal(m_points) / 1000000.0f);
                m_areal = Convert.ToSingle(Math.Round(calvalue, 2));
            }
        }

        #region 公共操作接口

        /// <summary>
        /// Moves the ground so that its current centre lands on p.
        /// </summary>
        public override void Move(PointH p)
        {
            Move(m_Center, p);
        }

        /// <summary>
        /// A room ground moves only when isMove is true, and the constructor sets it false. Every
        /// vertex and the label are shifted in place by p minus center. For example, center
        /// (2000,1500) and p (2500,1500) shift everything by (500,0).
        /// </summary>
        public override void Move(PointH center, PointH p)
        {
            if (isRoomGround == true && base.isMove == false)
            {
                return;
            }
            PointH pT = new PointH(p.X - center.X, p.Y - center.Y);
            foreach (PointH pt in m_points)
            {
                cal.Translate(pT, pt);
            }
            TextPos = cal.Translate(pT, TextPos.Clone());
            New_CalCenter();
        }

        public override void rotate(float angle)
        {
        }

        /// <summary>
        /// Mirrors the vertices, the label and the centre in place. Arc data is derived again only
        /// if at least one vertex is not of type N_ENDARC, and then the derived values are
        /// recomputed.
        /// </summary>
        public override void mirror(PointH center, Mirror_Type mirrortype = Mirror_Type.Mirror_NoHit)
        {
            bool isjudge = false;
            foreach (PointH pt in m_points)
            {
                cal.mirror(center, pt, mirrortype);
                if (pt.N_Type!=PointHType.N_ENDARC)
                {
                    isjudge = true;
                }
            }
            cal.mirror(center, TextPos, mirrortype);
            cal.mirror(center,m_Center,mirrortype);
            if (isjudge)
            {
                Helper_DrawGraph.N_SetPointsIsArc(m_points);
            }
           
            New_CalCenter();
        }

        /// <summary>
        /// Rotates the vertices, the label and the centre around center, then re-checks the label.
        /// BodyRect and areal are refreshed the next time getRect or New_CalCenter runs.
        /// </summary>
        public override void rotate(PointH center, float angle)
        {
            foreach (PointH pt in m_points)
            {
                cal.Angle(center, angle, pt);
            }
            cal.Angle(center, angle, TextPos); 
            cal.Angle(center, angle, m_Center);
            New_SetTxtPT(TextPos);
        }

        public override void scale(float scale)
        {
        }

        /// <summary>
        /// Only with an explicit index, and only when the point there Equals old, are its X and Y
        /// overwritten; the point object itself stays the same. The default -1 returns false with
        /// no change, and an index out of range throws.
        /// </summary>
        public bool UpPoint(PointH old, PointH newpt, int index = -1)
        {
            bool retvalue = false;
            if (index != -1)
            {
                if (m_points[index].Equals(old))
                {
                    m_points[index].X = newpt.X;
                    m_points[index].Y = newpt.Y;
                    retvalue = true;
                }
            }
            if (retvalue)
            {
                Helper_DrawGraph.N_SetPointsIsArc(m_points);
                New_CalCenter();
            }
            return retvalue;
        }

        #endregion

        #region 立刡墙体厚度

        [Obsolete("",true)]
        public void YYF_SetTextLine(TextLine txtline, PointH startp, PointH endp)
        {

            txtline.startPt = startp;
            txtline.endPt = endp;
            PointH center = CalTool.GetPointCenter(startp, endp);
            txtline.positionPt = new PointH(center.X + 200, center.Y + 200);

            txtline.Visible = true;
            txtline.DimSelect();
        }

        /// <summary>
        /// Reuses or creates the first dimension line and spans it from startp to endp. Its label
        /// is placed 200 units right and down of the midpoint: start (0,0) and end (1000,0) give
        /// (700,200). isshow controls both the text box visibility and m_IsAddTxtLine.
        /// </summary>
        public TextLine N_Set_One_Dim(PointH startp, PointH endp, KeyEventHandler uppoint, bool isshow = true)
        {
            m_textlineOne = N_New_TextLine(m_textlineOne, uppoint);
            m_textlineOne.startPt = startp;
            m_textlineOne.endPt = endp;
            PointH center = CalTool.GetPointCenter(startp, endp);
            m_textlineOne.positionPt = new PointH(center.X + 200, center.Y + 200);
            m_textlineOne.DimSelect();
            m_textlineOne.showtxt.Visible = isshow;
            m_textlineOne.m_IsAddTxtLine = isshow;
            return m_textlineOne;
        }

        /// <summary>
        /// Same as N_Set_One_Dim but for the second dimension line.
        /// </summary>
        public TextLine N_Set_Two_Dim(PointH startp, PointH endp, KeyEventHandler uppoint, bool isshow = true)
        {
            m_textlineTwo = N_New_TextLine(m_textlineTwo, uppoint);
            m_textlineTwo.startPt = startp;
            m_textlineTwo.endPt = endp;
            PointH center = CalTool.GetPointCenter(startp, endp);
            m_textlineTwo.positionPt = new PointH(center.X + 200, center.Y + 200);
            m_textlineTwo.DimSelect();
            m_textlineTwo.showtxt.Visible = isshow;
            m_textlineTwo.m_IsAddTxtLine = isshow;

            return m_textlineTwo;
        }

        /// <summary>
        /// The KeyDown handler is attached only when the line is first created, so a different
        /// handler passed later is ignored. Each call resets the line to visible with its text
        /// hidden.
        /// </summary>
        public TextLine N_New_TextLine(TextLine optline, KeyEventHandler uppoint)
        {
            if (optline == null)
            {
                optline = new TextLine(m_scene, "line");
                optline.showtxt.KeyDown += uppoint;
            }
            optline.Visible = true;
            optline.showtxt.Visible = false;
            optline.m_IsAddTxtLine = false;
            return optline;
        }

        /// <summary>
        /// Hides the dimension text boxes without discarding the lines, so later calls reuse them.
        /// </summary>
        public void N_ClearTextLine()
        {
            if (m_textlineTwo != null)
            {
                m_textlineTwo.showtxt.Visible = false;
                m_textlineTwo.m_IsAddTxtLine = false;
            }
            if (m_textlineOne != null)
            {
                m_textlineOne.showtxt.Visible = false;
                m_textlineOne.m_IsAddTxtLine = false;
            }
        }

        #endregion

        #region 编辑时撤销操作

        /// <summary>
        /// Returns the stored floating point itself, not a copy.
        /// </summary>
        public PointH GetLastPoint()
        {
            return m_lastpoint;
        }

        /// <summary>
        /// 寻找修改点的上一个点和下一个点
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public List<PointH> YYF_FindNextAndPreviousPoint(PointH p)
        {
            // Returns clones of [previous, p, next], wrapping at the ends. For four points with p
            // at index 0 the result is [3, 0, 1]; if p is not found the list is empty. With a
            // single point, a match at index 0 reads Points[1] and throws.
            List<PointH> retpoints = new List<PointH>();
            int itemcount = Points.Count;
            for (int i = 0; i < itemcount; i++)
            {
                if (m_points[i].Equals(p))
                {
                    if (i == 0)
                    {
                        retpoints.Add(Points[itemcount - 1].Clone());
                        retpoints.Add(Points[0].Clone());
                        retpoints.Add(Points[1].Clone());
                        break;
                    }
                    else if (i == itemcount - 1)
                    {
                        retpoints.Add(Points[i - 1].Clone());
                        retpoints.Add(Points[i].Clone());
                        retpoints.Add(Points[0].Clone());
                        break;

                    }
                    else
                    {
                        retpoints.Add(Points[i - 1].Clone());
                        retpoints.Add(Points[i].Clone());
                        retpoints.Add(Points[i + 1].Clone());
                        break;
                    }
                }
            }
            return retpoints;
        }

        #endregion

        public override void Delete()
        {

        }

        #region 梁跃函数

        /// <summary>
        /// Publishes this ground's values to the scene's click panel. getRect runs first so
        /// BodyRect and the rectangle position are current. The bounding box gives the width and
        /// depth, thickness the height, elev the Z value, and all three angles are zero.
        /// </summary>
        internal void New_GetDetailValue()
        {
            m_scene.New_ClickMessage.optype = ClassName;
            m_scene.New_ClickMessage.N_IsLock = GetIsLock();

            if (isRoomGround) m_scene.New_ClickMessage.Y_N_Name = "房间";
            else m_scene.New_ClickMessage.Y_N_Name = "地面";

            RectangleF rect = this.getRect();
            m_scene.New_ShowEleBar(new PointH(rect.X,rect.Y));

            m_scene.New_ClickMessage.Y_N_Kuan = m_BodyRect.Width;
            m_scene.New_ClickMessage.Y_N_Sheng = m_BodyRect.Height;
            m_scene.New_ClickMessage.Y_N_Gao = thickness;
            m_scene.New_ClickMessage.Y_N_X = rect.X;
            m_scene.New_ClickMessage.Y_N_Y = rect.Y;
            m_scene.New_ClickMessage.Y_N_Z = elev;
            m_scene.New_ClickMessage.Y_N_XAng = 0;
            m_scene.New_ClickMessage.Y_N_YAng = 0;
            m_scene.New_ClickMessage.Y_N_ZAng = 0;
            m_scene.New_ShowEleBar(new PointH(rect.X, rect.Y));
            m_scene.New_ClickMessage.Y_N_Pid3D = getObjectID().ToString();
            m_scene.New_ClickMessage.N_Roomheight = N_Floorheight;
            m_scene.New_ClickMessage.Ground_IsRoomGround = isRoomGround;
            m_scene.New_ClickMessage.Ground_Type = m_groundType;
            m_scene.New_ClickMessage.Ground_Area = areal;
            m_scene.New_ClickMessage.Ground_CalArea = iscalareal;
            m_scene.New_ClickMessage.Ground_ShowArea = m_bShowAreal;
        }

        /// <summary>
        /// Only tries to load when no image is in memory; a missing file leaves the ground
        /// untextured.
        /// </summary>
        public void New_ReLoadImg()
        {
            if (m_image == null)
            {
                string imgpath = New_SelectImgPath(pid3d);
                if (imgpath != "")
                {
                    New_LoadImg(imgpath);
                    SetShowImg(false);
                }
            }
            
        }

        /// <summary>
        /// 按原尺寸重新生成图像
        /// </summary>
        /// <param name="sourceImage"></param>
        /// <returns></returns>
        public static Image ReCreateNewImage(Image sourceImage)
        {
            int width = sourceImage.Width;
            int height = sourceImage.Height;

            Bitmap pic_MySourceImage = new Bitmap(sourceImage.Width, sourceImage.Height);
            Graphics newGraphic = Graphics.FromImage(pic_MySourceImage);
            newGraphic.SmoothingMode = SmoothingMode.HighSpeed;
            newGraphic.DrawImage(sourceImage, 0, 0, width, height);
            sourceImage.Dispose();
            return pic_MySourceImage;
        }

        /// <summary>
        /// The target box is the source size times bili; the source keeps its aspect ratio, is
        /// centred on white, and is only ever shrunk. Example: 1000x500 with bili 0.5 gives a
        /// 500x250 box; the last branch gives 500 by 500*500/1000=250, drawn at (0,0). A 100x100
        /// source with bili 2 stays 100x100, drawn at (50,50) in a 200x200 box. The source is
        /// disposed.
        /// </summary>
        public static Image imgCompress(Image sourceImage, float bili)
        {
            //原始图片
            int Fwidth = sourceImage.Width;
            int Fheight = sourceImage.Height;
            //获取压缩之后的宽高
            int width = Convert.ToInt32(Fwidth * bili);
            int height = Convert.ToInt32(Fheight * bili);
            
            //获取压缩之后的格式
            ImageFormat isrcFmt = sourceImage.RawFormat;
            
            Bitmap destBitmap = new Bitmap(width, height);
            Graphics gr = Graphics.FromImage(destBitmap);
            // 用白色清空 
            gr.Clear(Color.White); 
            int finalwidth, finalheight; // 宽，高
            if (sourceImage.Width > width && sourceImage.Height <= height)        //原始图片的宽大于要压缩的宽，但图片高小于要压缩的高，按到宽来压缩   
            {
                finalwidth = width;
                finalheight = (finalwidth*sourceImage.Height)/sourceImage.Width;
            }
            else if (sourceImage.Width <= width && sourceImage.Height > height)   //原始图片的宽小于要压缩的宽，但图片高大于要压缩的高，按高来压缩   
            {
                finalheight = height;
                finalwidth = (finalheight*sourceImage.Width)/sourceImage.Height;
            }
            else if (sourceImage.Width <= width && sourceImage.Height <= height)  //都小于就不压缩了
            {
                finalwidth = sourceImage.Width;
                finalheight = sourceImage.Height;
            }
            else
            {
                finalwidth = width;
                finalheight = (finalwidth*sourceImage.Height)/sourceImage.Width;
                if(finalheight>height)
                {
                    finalheight = height;
                    finalwidth = (finalheight*sourceImage.Width)/sourceImage.Height;
                }
            }
            gr.DrawImage(sourceImage, (width - finalwidth) / 2, (height - finalheight) / 2, finalwidth, finalheight);

            sourceImage.Dispose();

            return destBitmap;
        }

        /// <summary>
        /// Returns false and leaves m_image unchanged when the file does not exist. Otherwise the
        /// file image is replaced by the same-size copy made by ReCreateNewImage, which disposes
        /// the first image.
        /// </summary>
        public bool New_LoadImg(string imgpath)
        {
            if (File.Exists(imgpath))
            {
                FileStream fs = new FileStream(imgpath, FileMode.Open, FileAccess.Read);
                m_image = Image.FromStream(fs);
                fs.Dispose();
                m_image = ReCreateNewImage(m_image);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Linear search over the installed encoders by MIME type; returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int i;
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
            for (i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }
            return null;
        }
        
        /// <summary>
        ///  图片压缩
        /// </summary>
        /// <param name="srcBitmap"></param>
        /// <param name="destStream"></param>
        /// <param name="level"></param>
        public static void Compress(System.Drawing.Bitmap srcBitmap, System.IO.Stream destStream, long level)
        {
            System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo;


            System.Drawing.Imaging.Encoder myEncoder;
            System.Drawing.Imaging.EncoderParameter myEncoderParameter;
            System.Drawing.Imaging.EncoderParameters myEncoderParameters;


            // Get an ImageCodecInfo object that represents the JPEG codec.
            myImageCodecInfo = GetEncoderInfo("image/jpeg");


            // Create an Encoder object based on the GUID

            // for the Quality parameter category.
            myEncoder = System.Drawing.Imaging.Encoder.Quality;


            // Create an EncoderParameters object.

            // An EncoderParameters object has an array of EncoderParameter

            // objects. In this case, there is only one

            // EncoderParameter object in the array.
            myEncoderParameters = new EncoderParameters(1);

            myEncoderParameter = new EncoderParameter(myEncoder, level);
            myEncoderParameters.Param[0] = myEncoderParameter;
            srcBitmap.Save(destStream, myImageCodecInfo, myEncoderParameters);
        }

        /// <summary>
        /// Creates or truncates destFile, writes the JPEG and then closes the file stream.
        /// </summary>
        public static void Compress(System.Drawing.Bitmap srcBitMap, string destFile, long level)
        {
            System.IO.Stream s = new System.IO.FileStream(destFile, System.IO.FileMode.Create);
            Compress(srcBitMap, s, level);
            s.Close();
        }

        /// <summary>
        /// Tries four candidates in order: product\maps, webbase\files, a folder named after the
        /// opened plan file without its extension, then Temp\matedit. The first existing file wins,
        /// and an empty string means none was found. For example, the opened file "plans\house.xml"
        /// with pid "p1" gives "plans\house\p1.jpg".
        /// </summary>
        private string New_SelectImgPath(string pid)
        {
            string retpath = "";
            string needpath1 = m_scene.getAppPath() + "\\product\\maps\\" + pid + ".jpg";
            string needpath2 = m_scene.getAppPath() + "\\webbase\\files\\" + pid + ".jpg";
            string needpath3 = m_scene.getAppPath() + "\\Temp\\matedit\\" + pid + ".jpg";
            string needpath4 = m_scene.New_OpenFilePath;
            if (needpath4 != "")
            {
                string new_path = needpath4.Substring(0, needpath4.LastIndexOf('.'));  //最后一个'.'前面的字符串
                needpath4 = new_path + "\\" + pid + ".jpg";//加文件名

            }

            
            bool newjudge1 = File.Exists(needpath1);
            bool newjudge2 = File.Exists(needpath2);
            bool newjudge4 = File.Exists(needpath4);
            bool newjudge3 = File.Exists(needpath3);
            if (newjudge1)
            {
                retpath = needpath1;
            }
            else if (newjudge2)
            {
                retpath = needpath2;
            }
            else if (newjudge4)
            {
                retpath = needpath4;
            }
            else if (newjudge3)
            {
                retpath = needpath3;
            }
            return retpath;
        }

        /// <summary>
        /// An inside point is copied into the existing TextPos. An outside point is rejected, and
        /// when ismovePT is false a new position is searched on a grid built from the distinct
        /// sorted vertex coordinates. The return value says whether an inside position was found.
        /// </summary>
        public bool New_SetTxtPT(PointH newPT, bool ismovePT=false)
        {
            PointF pt = new PointF(newPT.X, newPT.Y);
            bool iscalvalue = N_TestTxTInPts(newPT);
            if (iscalvalue == true)
            {
                TextPos.X = pt.X;
                TextPos.Y = pt.Y;
            }
            else
            {
                if (ismovePT == false)
                {
                    float[] xs = new float[m_points.Count];
                    float[] ys = new float[m_points.Count];
                    for (int i = 0; i < m_points.Count; i++)
                    {
                        xs[i] = m_points[i].X;
                        ys[i] = m_points[i].Y;
                    }
                    // GroupBy followed by Key yields the distinct coordinate values, which are
                    // then sorted.
                    float[] Newxs = xs.GroupBy(x => x).Select(x => x.Key).ToArray();
                    float[] Newys = ys.GroupBy(x => x).Select(x => x.Key).ToArray();
                    Array.Sort(Newxs);
                    Array.Sort(Newys);
                    if (Newxs.Length > 1 && Newys.Length > 1)
                    {
                        float checkX = 0;
                        PointH checkPT = new PointH();
                        // Tries the midpoints between neighbouring distinct X and Y values, one X
                        // column at a time. For the rectangle (0,0)-(4000,3000) the only candidate
                        // is (2000,1500). The first candidate inside the polygon becomes
                        // m_TextPos.
                        for (int i = 0; i < Newxs.Length - 1; i++)
                        {
                            checkX = (Newxs[i] + Newxs[i + 1]) / 2;
                            float checkY = 0;
                            for (int j = 0; j < Newys.Length - 1; j++)
                            {
                                checkY = (Newys[j] + Newys[j + 1]) / 2;
                                checkPT.X = checkX;
                                checkPT.Y = checkY;
                                bool checkvalue = N_TestTxTInPts(checkPT);
                                if (checkvalue == true)
                                {
                                    m_TextPos = checkPT;
                                    iscalvalue = true;
                                    return iscalvalue;
                                }
                            }
                        }
                        // If no candidate lies inside, the label falls back to the midpoint of the
                        // two smallest X and the two smallest Y values, and false is returned.
                        if (iscalvalue == false)
                        {
                            m_TextPos.X = (Newxs[0] + Newxs[1]) / 2;
                            m_TextPos.Y = (Newys[0] + Newys[1]) / 2;
                        }
                    }
                }
            }
            return iscalvalue;
        }

        /// <summary>
        /// Builds a Region from the vertices and tests containment; a null region counts as
        /// outside.
        /// </summary>
        private bool N_TestTxTInPts(PointF newPT)
        {
            Region r = CalTool.GetPointsRegion(m_points);
            if (r != null && r.IsVisible(newPT) == true)
            {
                return true;
            }
            return false;
        }
      
        /// <summary>
        /// Switches the room type. The texture is replaced only when none is set or when it is
        /// still the old type's default picture, so a separately chosen texture survives. In that
        /// last case, though, groundType is also left unchanged. When no file is found, the type
        /// and pid3d still switch while the image stays.
        /// </summary>
        public void New_SetGroundStyle(string newtp)
        {
            string oldtype = groundType;
            HouseStyle hs = m_scene.getcurHouseStyle();
            ColorStyle oldcs = hs.getColorStyle(oldtype);
            ColorStyle newcs = hs.getColorStyle(newtp);

            string oldpid3d = oldcs.m_pic;
            string newpic = newcs.m_pic;

            if (pid3d == "")
            {
                groundType = newtp;
                m_pid3d = newpic;
                string imgpath = New_SelectImgPath(m_pid3d);
                if (New_LoadImg(imgpath))
                {
                    imgsize = new Size(600, 600);
                    MapAngle = 0;
                    SetShowImg(false);
                }
            }
            else
            {
                if (m_pid3d == oldpid3d)
                {
                    groundType = newtp;
                    m_pid3d = newpic;
                    string imgpath = New_SelectImgPath(m_pid3d);
                    if (New_LoadImg(imgpath))
                    {
                        imgsize = new Size(600, 600);
                        MapAngle = 0;
                        SetShowImg(false);
                    }
                }
            }
        }

        /// <summary>
        /// Vertices of type N_ENDARC are put in cornerpts and form the polygon; all other vertices
        /// go to arcpts and add arc segments. The sum is rounded to two decimals and stored in
        /// m_areal.
        /// </summary>
        public float New_CalAreal()
        {
           List<PointH> cornerpts=new List<PointH>();
           List<PointH> arcpts=new List<PointH>();
            //分圆弧和其他点
            foreach (PointH pt in m_points)
            {
                if (pt.N_Type == PointHType.N_ENDARC)
                {
                    cornerpts.Add(pt);
                }
                else
                {
                    arcpts.Add(pt);
                }
            }

            double arcValue=0d; //圆弧 的面积
            foreach (PointH arcpt in arcpts)
            {
                double arcRadian=arcpt.N_EndAng/180f*Math.PI;//弧度
                float ang = arcpt.N_EndAng;//°
                //计算扇形面积
                //S扇=n圆的2次方／360 
                //S扇=nπ圆的2次方／360=１／2ｒｌ 扇 
                //式中，n表示圆心角的度数，圆的2次方表示扇形所在圆的半径的平方，Pi表示圆周率，数值等于3。14159265；l 表示扇形的弧长。s表示扇形的面积。 这两个公式之间的联系在于I=nπ圆。
                double areavalue = 0.5 * (arcpt.N_Radius * arcpt.N_Radius) * (Math.PI * ang / 180 - Math.Sin(arcRadian))/1000000.0d;

                bool ishavearc = CalTool.TestPointInGraph(cornerpts, arcpt); //判断当前这点是否在多边形包住的圆弧内
                if (ishavearc == true)
                {
                    arcValue = arcValue - areavalue; //如果再多边形包围里 面积减去这个扇形弧度
                }
                else
                {
                    arcValue = arcValue + areavalue;
                }
            }
            double polygonvalue = 0;
            // With fewer than three corner points only the arc segment areas count.
            if (cornerpts.Count >= 3)
            {
                polygonvalue = Convert.ToDouble(cal.CalAreal(cornerpts) / 1000000.0f); //除100万是：㎡单位的 CalTool.CalAreal 计算的是 mm²
                
            }
            m_areal = Convert.ToSingle(Math.Round(polygonvalue + arcValue, 2));  //多边形面积加上圆弧部分的面积
          
            return m_areal;
        }

        /// <summary>
        /// Shifts by the offset without the room-ground check that Move applies, then derives arc
        /// data again and recomputes.
        /// </summary>
        public void New_MoveBody(PointH dps)
        {
            foreach (PointH pt in m_points)
            {
                cal.Translate(dps, pt);
            }
            cal.Translate(dps, m_TextPos);
            Helper_DrawGraph.N_SetPointsIsArc(m_points);
            New_CalCenter();
        }

        /// <summary>
        /// Call after any direct edit of the vertex list: it derives arc data first and then the
        /// rectangle, centre, label position and area.
        /// </summary>
        public void N_ReCal_Points()
        {
            Helper_DrawGraph.N_SetPointsIsArc(m_points);
            New_CalCenter();
        }

        /// <summary>
        /// Removal is refused with a message box while three or fewer points remain; an index out
        /// of range is silently ignored.
        /// </summary>
        public void N_RemovePT(int i)
        {
            if (m_points.Count <= 3)
            {
                MessageBox.Show("至少保证有三个点");
                return;
            }
            if (i < m_points.Count && i >= 0)
            {
                m_points.RemoveAt(i);
                N_ReCal_Points();
            }
        }

        /// <summary>
        /// i may equal Count to append. Unlike AddPoint there is no duplicate check, and the
        /// caller's instance is stored as is.
        /// </summary>
        public void N_AddPT(PointH addPt, int i)
        {
            if (i >= 0 && i <= m_points.Count)
            {
                m_points.Insert(i, addPt);
                N_ReCal_Points();
            }
        }
        #endregion
    }
}
