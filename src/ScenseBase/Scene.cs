/*
 * Holds one open floor plan with its view, selection and active tool, and routes input from its
 * own panel to them. Mouse, key and drop events are converted from pixels to plan millimetres by
 * ToPlan and passed to the current BaseOperate. With no tool active, a left click does hit testing
 * and rubber-band selection instead. Each draw call repaints an off-screen bitmap in plan
 * coordinates and then invalidates the panel, whose Paint handler only copies that bitmap. Files
 * are XML with a house root, and their object children are rebuilt through creators registered by
 * class name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CXML_XMLHelper;

namespace ScenseBase
{
    /// <summary>
    /// 打开的户型图、视图和操作工具
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// 可获得焦点的绘图区
        /// </summary>
        private class DrawPanel : Control
        {
            public DrawPanel()
            {
                // Selectable lets the panel take focus so KeyDown reaches it. The user-paint and
                // double-buffer flags suit a Paint handler that only copies a finished bitmap.
                SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = Color.White;
                AllowDrop = true;
            }
        }

        public Control m_drawpanel = new DrawPanel();
        public ClickMessage New_ClickMessage = new ClickMessage();
        public Paramets N_Paramets = null;
        public Hitinfo m_HItInfo_YYF = new Hitinfo();
        /// <summary>
        /// Cleared each time a tool is started through setCurOperater.
        /// </summary>
        public PointH YF_AddFirstPoint = null;
        public float XLine = 0;
        public float YLine = 0;
        public float m_floorheigth = 2800;
        public string New_OpenFilePath = "";
        public bool New_ShowInsertBackImg = false;
        /// <summary>
        /// The constructor sets a colour matrix that halves alpha. draw uses these attributes to
        /// blend the floor layer when a background image is shown.
        /// </summary>
        public ImageAttributes n_backAttributes = new ImageAttributes();
        public Image m_backImage = null;
        /// <summary>
        /// At 0.1, a 5000 mm wall spans 500 px, and 1 px covers 10 mm.
        /// </summary>
        public float m_scale = 0.1f; //每毫米像素
        /// <summary>
        /// With the default origin (-1000,-1000) and scale 0.1, plan point (0,0) maps to pixel
        /// (100,100).
        /// </summary>
        public PointF m_origin = new PointF(-1000, -1000); //绘图区左上角的平面坐标
        public event EventHandler Drawn;
        public event EventHandler Opened;

        private House m_house = new House();
        private List<HouseStyle> m_styles = new List<HouseStyle>();
        private HouseStyle m_curstyle = null;
        private List<BaseOperate> m_operators = new List<BaseOperate>();
        /// <summary>
        /// Keyed by the class attribute of saved object elements. OpenFile looks creators up here,
        /// and registering the same name again replaces the earlier creator.
        /// </summary>
        private Dictionary<string, Func<Scene, DrawObject>> m_creators = new Dictionary<string, Func<Scene, DrawObject>>();
        private BaseOperate m_curop = null;
        /// <summary>
        /// True when a left click on a floor started GroundOperate implicitly, or after a tool's
        /// mouseup left no temporary objects. While it is set, a click that leaves the selection
        /// empty ends the tool.
        /// </summary>
        private bool m_bSelectOp = false;
        /// <summary>
        /// Drawn on top of the house objects but never saved; ResetTempObject clears them.
        /// </summary>
        private List<DrawObject> m_temps = new List<DrawObject>();
        private List<DrawObject> m_selection = new List<DrawObject>();
        private List<PointH> m_grips = new List<PointH>();
        /// <summary>
        /// Off-screen frame that draw renders into and the panel's Paint handler copies.
        /// </summary>
        private Bitmap m_frame = null;
        /// <summary>
        /// Graphics for m_frame with the plan transform. draw points it at another bitmap for a
        /// while, because objects render through getGraphics.
        /// </summary>
        private Graphics m_framegraphics = null;
        /// <summary>
        /// Highest object id handed out or recorded so far.
        /// </summary>
        private int m_maxid = 0;
        /// <summary>
        /// Angle label text and position; draw shows the text only while a tool is active.
        /// </summary>
        private string m_angletext = null;
        private PointH m_anglepos = null;
        /// <summary>
        /// Corners of the rubber-band selection box. A null start means no box is being dragged.
        /// </summary>
        private PointH m_boxstart = null;
        private PointH m_boxend = null;

        public Scene()
        {
            N_Paramets = new Paramets(this);
            // The file must define at least one HouseStyle, because the first one becomes the
            // current style.
            m_styles = HouseStyle.LoadStyles(getAppPath() + "\\HouseStyle.xml");
            m_curstyle = m_styles[0];
            ColorMatrix cm = new ColorMatrix();
            // Matrix33 scales the alpha channel, so images drawn with these attributes come out
            // half transparent.
            cm.Matrix33 = 0.5f;
            n_backAttributes.SetColorMatrix(cm);

            // Paint only copies the last finished frame; all rendering happens in draw.
            m_drawpanel.Paint += (s, e) => { if (m_frame != null) e.Graphics.DrawImage(m_frame, 0, 0); };
            m_drawpanel.Resize += (s, e) => draw();
            // Focuses the panel first so later key presses reach it. Each handler converts the
            // pixel position to plan millimetres before passing it on.
            m_drawpanel.MouseDown += (s, e) => { m_drawpanel.Focus(); DoMouseDown(e.Button, ToPlan(e.Location)); };
            m_drawpanel.MouseMove += (s, e) => DoMouseMove(e.Button, ToPlan(e.Location));
            m_drawpanel.MouseUp += (s, e) => DoMouseUp(e.Button, ToPlan(e.Location));
            m_drawpanel.MouseDoubleClick += (s, e) => DoDoubleClick(ToPlan(e.Location));
            m_drawpanel.KeyDown += (s, e) => DoKeyDown(e);
            m_drawpanel.DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            // Only the first dropped file is used. Drop coordinates are in screen space, so they
            // are converted to client pixels and then to plan.
            m_drawpanel.DragDrop += (s, e) => DoDropFile(((string[])e.Data.GetData(DataFormats.FileDrop))[0], ToPlan(m_drawpanel.PointToClient(new Point(e.X, e.Y))));
        }

        #region 对象、风格与工具

        public string getAppPath()
        {
            // Trims the trailing separator so callers can append paths that start with a backslash
            // without doubling it.
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        }

        public House getcurhouse()
        {
            return m_house;
        }

        public List<HouseStyle> getHouseStyles()
        {
            return m_styles;
        }

        public HouseStyle getcurHouseStyle()
        {
            return m_curstyle;
        }

        public void setcurHouseStyle(HouseStyle hs)
        {
            // Every object in the house is given the new style before the single redraw.
            m_curstyle = hs;
            foreach (DrawObject obj in m_house.getObjects())
            {
                obj.ChangeStyle(hs);
            }
            draw();
        }

        public void addOperater(BaseOperate op)
        {
            m_operators.Add(op);
        }

        public void addCreator(string classname, Func<Scene, DrawObject> creator)
        {
            m_creators[classname] = creator;
        }

        /// <summary>
        /// Returns the first operator with a matching name, or null when none matches.
        /// </summary>
        public BaseOperate getOperateror(string name)
        {
            return m_operators.FirstOrDefault(x => x.getname() == name);
        }

        public BaseOperate getCurOperater()
        {
            return m_curop;
        }

        public void setCurOperater(string name)
        {
            // The name must belong to an added operator. Otherwise m_curop becomes null and the
            // OnBeginOp call on it throws.
            m_curop = getOperateror(name);
            // Clears the implicit-tool flag. DoMouseDown sets it again after this call when the
            // click itself started the tool.
            m_bSelectOp = false;
            YF_AddFirstPoint = null;
            m_curop.OnBeginOp();
        }

        public void finshEnd()
        {
            if (m_curop != null)
            {
                // Gives the tool a chance to finish before it is dropped; with no active tool,
                // only the field is cleared.
                m_curop.OnFinshOp();
            }
            m_curop = null;
        }

        public int NewObjectID()
        {
            // Pre-increment, so after a reset to 0 the first id handed out is 1.
            return ++m_maxid;
        }

        public void UseObjectID(int id)
        {
            // Keeps the counter at or above every id seen. After recording ids 3 and 7,
            // NewObjectID returns 8.
            m_maxid = Math.Max(m_maxid, id);
        }

        public DrawObject getObjectByID(int id)
        {
            return m_house.getObjects().FirstOrDefault(x => x.getObjectID() == id);
        }

        #endregion

        #region 选择

        public bool isSelected(DrawObject obj)
        {
            return m_selection.Contains(obj);
        }

        public List<DrawObject> getSelection()
        {
            return m_selection;
        }

        public Hitinfo isHit(PointH p, float w, bool bAddSelect)
        {
            List<DrawObject> order = m_house.GetDrawOrder();
            // Tests in reverse draw order, so the object drawn last, on top, wins where objects
            // overlap.
            order.Reverse();
            foreach (DrawObject obj in order)
            {
                Hitinfo info = obj.isHit(p, w, bAddSelect);
                // Objects may return a Hitinfo without an object (Wall does this on a miss), so
                // both checks are needed.
                if (info != null && info.m_hitobject != null)
                {
                    if (bAddSelect)
                    {
                        // A hit replaces the whole selection with just this object; the grips are
                        // left as they are.
                        m_selection = new List<DrawObject> { obj };
                    }
                    return info;
                }
            }
            if (bAddSelect)
            {
                // A miss in select mode clears both the selection and the grips.
                m_selection = new List<DrawObject>();
                m_grips = new List<PointH>();
            }
            return null;
        }

        public void delSelectObject(bool bDraw)
        {
            // Each selected object is taken out of the house list before its Delete runs;
            // afterwards the selection, grips and temporaries are cleared and the plan is redrawn.
            foreach (DrawObject obj in m_selection)
            {
                m_house.getObjects().Remove(obj);
                obj.Delete();
            }
            m_selection = new List<DrawObject>();
            m_grips = new List<PointH>();
            ResetTempObject();
            draw();
        }

        public void addObjectBack(DrawObject obj, bool bDraw)
        {
            // Inserts at index 0 of the object list; the plan is redrawn only when bDraw is true.
            m_house.getObjects().Insert(0, obj);
            if (bDraw)
            {
                draw();
            }
        }

        public void ResetTempObject()
        {
            // Hides the on-screen text control of every temporary text line, so it does not stay
            // visible once the list is dropped.
            foreach (CYNENORTextLine.TextLine line in m_temps.OfType<CYNENORTextLine.TextLine>())
            {
                line.showtxt.Visible = false;
            }
            m_temps = new List<DrawObject>();
        }

        public void AddTempObject(DrawObject obj)
        {
            m_temps.Add(obj);
        }

        public void YYF_AddShowGrandPoints(List<PointH> pts)
        {
            // Keeps the caller's list itself rather than a copy. draw renders each grip as a 120
            // mm square.
            m_grips = pts;
        }

        public void New_SetAngle(List<PointH> pts, PointH pt)
        {
            if (pts.Count == 0)
            {
                return;
            }
            // Angle in degrees of the segment from the last existing point to pt.
            double ang = CalTool.GetLineAngle(pts.Last(), pt) * 180 / Math.PI;
            // Adding 360 and taking the remainder maps negative angles into range, for example -90
            // to 270. The value is then rounded to whole degrees, so 359.6 prints as 360°.
            m_angletext = Math.Round((ang + 360) % 360).ToString() + "°";
            m_anglepos = pt;
        }

        public void New_SetAngle(bool isShow)
        {
            // Only hides the label; passing true leaves it unchanged, and the other overload is
            // what shows it.
            if (!isShow)
            {
                m_angletext = null;
            }
        }

        /// <summary>
        /// 显示属性栏，选中整个对象
        /// </summary>
        public void New_ShowEleBar(PointH pt)
        {
            New_ClickMessage.SelectIsBody = true;
        }

        public void New_DownLoadNotFile_ForTieTu(string info)
        {
            // The info string is split on commas, and the PartsNumber and PicPath values are read
            // from items that use '=' as the separator.
            string number = "";
            string picpath = "";
            string[] items = info.Split(',');
            XMLHelper.Get_SplicString(items, "PartsNumber", '=', ref number);
            XMLHelper.Get_SplicString(items, "PicPath", '=', ref picpath);
            // A download is requested only when both values are present and neither the product
            // maps folder nor the webbase files folder already holds number.jpg.
            if (number != "" && picpath != "" && !File.Exists(getAppPath() + "\\product\\maps\\" + number + ".jpg")
                && !File.Exists(getAppPath() + "\\webbase\\files\\" + number + ".jpg"))
            {
                N_Paramets.SetDownFilePath("贴图", picpath, number, "normal");
            }
        }

        #endregion

        #region 鼠标与按键

        private static MOUSE_TYPE ToMouseType(MouseButtons button)
        {
            // Right and Middle map to their own types. Any other button, including None during a
            // plain move, reports LBUTTONDOWN.
            if (button == MouseButtons.Right)
            {
                return MOUSE_TYPE.RBUTTONDOWN;
            }
            return button == MouseButtons.Middle ? MOUSE_TYPE.MOUSE_MCLICKDOWN : MOUSE_TYPE.LBUTTONDOWN;
        }

        public void DoMouseDown(MouseButtons button, PointH p)
        {
            MOUSE_TYPE ty = ToMouseType(button);
            // With no tool, a left click selects. A floor hit starts GroundOperate, a click on
            // empty space clears the selection and starts a rubber band, and any other hit selects
            // that object.
            if (m_curop == null && ty == MOUSE_TYPE.LBUTTONDOWN)
            {
                // Uses a 50 mm tolerance. false only tests the point and leaves the selection
                // unchanged.
                Hitinfo hit = isHit(p, 50, false);
                if (hit != null && hit.m_hitobject.ClassName == "floor")
                {
                    setCurOperater("GroundOperate");
                    // Set after setCurOperater, which would otherwise clear it.
                    m_bSelectOp = true;
                }
                else if (hit == null)
                {
                    isHit(p, 50, true);
                    m_boxstart = p;
                }
                else
                {
                    isHit(p, 50, true);
                }
            }
            // Also runs for a tool just started above, so the same click reaches GroundOperate.
            if (m_curop != null)
            {
                m_curop.mousedown(ty, (int)p.X, (int)p.Y);
                // If the implicitly started tool ends up with nothing selected, the tool is closed
                // and the click starts a rubber band instead.
                if (m_bSelectOp && m_selection.Count == 0)
                {
                    finshEnd();
                    m_boxstart = p;
                }
            }
            draw();
        }

        public void DoMouseMove(MouseButtons button, PointH p)
        {
            if (m_curop != null)
            {
                // Both overloads receive plan coordinates cut to integers. The second wraps the
                // same plan values in a Point, not the pixel position.
                m_curop.mousemove(ToMouseType(button), (int)p.X, (int)p.Y);
                m_curop.mousemove(m_drawpanel, new Point((int)p.X, (int)p.Y), ToMouseType(button));
            }
            else if (m_boxstart != null)
            {
                // Only updates the rubber band while one is being dragged.
                m_boxend = p;
                draw();
            }
        }

        public void DoMouseUp(MouseButtons button, PointH p)
        {
            if (m_curop != null)
            {
                m_curop.mouseup(ToMouseType(button), (int)p.X, (int)p.Y);
                // The first mouseup call may end the tool, so the tool is checked again before the
                // second call.
                if (m_curop != null)
                {
                    m_curop.mouseup(m_drawpanel, new Point((int)p.X, (int)p.Y), ToMouseType(button));
                    //贴图放下后与选中时一样：点空白处结束工具
                    m_bSelectOp = m_bSelectOp || m_temps.Count == 0;
                }
            }
            else if (m_boxstart != null)
            {
                // Normalising the corners works for a drag in any direction. Start (500,800) and
                // end (100,200) give LTRB 100,200,500,800.
                RectangleF rect = RectangleF.FromLTRB(Math.Min(m_boxstart.X, p.X), Math.Min(m_boxstart.Y, p.Y), Math.Max(m_boxstart.X, p.X), Math.Max(m_boxstart.Y, p.Y));
                // Replaces the selection with the objects that onhitrect accepts. The grips are
                // left unchanged.
                m_selection = m_house.getObjects().Where(x => x.onhitrect(rect)).ToList();
                m_boxstart = null;
                m_boxend = null;
                draw();
            }
        }

        public void DoDoubleClick(PointH p)
        {
            Hitinfo hit = isHit(p, 50, false);
            if (hit != null)
            {
                // Opens the properties of the topmost object under the cursor without changing the
                // selection.
                hit.m_hitobject.onProperty();
            }
        }

        public void DoKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete goes to the active tool, or deletes the selection when no tool is active.
                // It is never forwarded as a raw key.
                if (m_curop != null)
                {
                    m_curop.New_DeleteObj();
                }
                else
                {
                    delSelectObject(true);
                }
                return;
            }
            if (m_curop == null)
            {
                return;
            }
            // Top-row and keypad digits are both passed as the digit string; for example, NumPad7
            // and D7 both give "7".
            if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
            {
                m_curop.New_KeyDown(((int)(e.KeyCode - Keys.D0)).ToString());
            }
            else if (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
            {
                m_curop.New_KeyDown(((int)(e.KeyCode - Keys.NumPad0)).ToString());
            }
            else if (e.KeyCode == Keys.Escape)
            {
                m_curop.New_KeyDown("Escape");
            }
            // A digit or Escape handler may end the tool, so the tool is checked again before the
            // raw key event is forwarded.
            if (m_curop != null)
            {
                m_curop.OnkeyDown(m_drawpanel, e);
            }
        }

        /// <summary>
        /// 拖入图片文件作为贴图
        /// </summary>
        public void DoDropFile(string path, PointH p)
        {
            // Runs a whole GroundOperate cycle in one call: start the tool, hand over the path,
            // move to the drop point, place the object, then end the tool.
            setCurOperater("GroundOperate");
            // The file name without its extension becomes the part number, so maps\oak.jpg is sent
            // as "maps\oak.jpg!PartsNumber=oak".
            m_curop.New_DropObject(path + "!PartsNumber=" + Path.GetFileNameWithoutExtension(path));
            m_curop.mousemove(MOUSE_TYPE.LBUTTONDOWN, (int)p.X, (int)p.Y);
            m_curop.New_MouseUp_DropObj(p);
            finshEnd();
        }

        #endregion

        #region 绘制

        public Point ToScreen(PointH p)
        {
            // Computes (p - origin) * scale and truncates to int. Plan (1000,500) with the default
            // origin and scale gives pixel (200,150).
            return new Point((int)((p.X - m_origin.X) * m_scale), (int)((p.Y - m_origin.Y) * m_scale));
        }

        public PointH ToPlan(Point p)
        {
            // Inverse of ToScreen: pixel / scale + origin. Pixel (200,150) gives back (1000,500).
            return new PointH(p.X / m_scale + m_origin.X, p.Y / m_scale + m_origin.Y);
        }

        private Matrix GetPlanMatrix()
        {
            // The same mapping as ToScreen as a GDI+ matrix, so objects can draw directly in
            // millimetres.
            return new Matrix(m_scale, 0, 0, m_scale, -m_origin.X * m_scale, -m_origin.Y * m_scale);
        }

        public Graphics getGraphics()
        {
            if (m_framegraphics == null)
            {
                // Created lazily. Math.Max keeps the size at least 1x1, because Bitmap rejects a
                // zero width or height, which a minimised panel can have.
                m_frame = new Bitmap(Math.Max(1, m_drawpanel.Width), Math.Max(1, m_drawpanel.Height));
                m_framegraphics = Graphics.FromImage(m_frame);
                m_framegraphics.SmoothingMode = SmoothingMode.AntiAlias;
                m_framegraphics.Transform = GetPlanMatrix();
            }
            return m_framegraphics;
        }

        public Graphics getWinGraphics()
        {
            // Draws straight on the panel, outside the frame bitmap, so the output is not kept by
            // the next Paint; the caller owns the Graphics.
            Graphics g = m_drawpanel.CreateGraphics();
            g.Transform = GetPlanMatrix();
            return g;
        }

        /// <summary>
        /// 包住全部对象、大小为 size 的变换
        /// </summary>
        public Matrix GetFitMatrix(Size size)
        {
            // Skips zero-sized bounds so empty objects do not stretch the union.
            List<RectangleF> rects = m_house.getObjects().Select(x => x.getRect()).Where(x => x.Width > 0 || x.Height > 0).ToList();
            // An empty plan falls back to a 10 m square.
            RectangleF all = rects.Count == 0 ? new RectangleF(0, 0, 10000, 10000) : rects.Aggregate(RectangleF.Union);
            // Adds a 500 mm margin on every side.
            all.Inflate(500, 500);
            // Picks the tighter axis and centres along the other. Bounds -500..10500 (11000 wide
            // and high) in 1100x550 give s = min(0.1, 0.05) = 0.05, an x offset of 25 + 275 = 300
            // and a y offset of 25.
            float s = Math.Min(size.Width / all.Width, size.Height / all.Height);
            return new Matrix(s, 0, 0, s, -all.X * s + (size.Width - all.Width * s) / 2, -all.Y * s + (size.Height - all.Height * s) / 2);
        }

        public void draw()
        {
            // After a panel resize the old graphics is disposed, so getGraphics builds a bitmap of
            // the new size.
            if (m_frame != null && m_frame.Size != m_drawpanel.Size)
            {
                m_framegraphics.Dispose();
                m_framegraphics = null;
            }
            Graphics g = getGraphics();
            // Resets to pixel space so Clear covers the whole bitmap, then restores the plan
            // matrix.
            g.ResetTransform();
            g.Clear(Color.White);
            g.Transform = GetPlanMatrix();
            if (New_ShowInsertBackImg && m_backImage != null)
            {
                // Drawn at the plan origin, with each image pixel covering 10 plan units.
                g.DrawImage(m_backImage, 0, 0, m_backImage.Width * 10, m_backImage.Height * 10);
            }
            List<DrawObject> order = m_house.GetDrawOrder();
            if (New_ShowInsertBackImg)
            {
                //libgdiplus 的 TextureBrush 不理 ImageAttributes：地面画在另一层，按 n_backAttributes 半透明贴上
                using (Bitmap layer = new Bitmap(m_frame.Width, m_frame.Height))
                {
                    // Floors render through getGraphics, so m_framegraphics points at the layer
                    // while they draw and is set back to g afterwards.
                    m_framegraphics = Graphics.FromImage(layer);
                    m_framegraphics.Transform = GetPlanMatrix();
                    order.Where(x => x.ClassName == "floor").ToList().ForEach(x => x.draw());
                    m_framegraphics.Dispose();
                    m_framegraphics = g;
                    g.ResetTransform();
                    // Copied in pixel space with the half-alpha attributes.
                    g.DrawImage(layer, new Rectangle(Point.Empty, layer.Size), 0, 0, layer.Width, layer.Height, GraphicsUnit.Pixel, n_backAttributes);
                    g.Transform = GetPlanMatrix();
                }
                // Floors are removed from the draw order so they are not drawn again at full
                // opacity.
                order = order.Where(x => x.ClassName != "floor").ToList();
            }
            // Temporary objects draw after the house objects, so they appear on top.
            foreach (DrawObject obj in order.Concat(m_temps))
            {
                obj.draw();
                // g is read again after each object, so later overlays use whatever graphics the
                // frame holds at that point.
                g = getGraphics();
            }
            foreach (PointH pt in m_grips)
            {
                // Each grip is a 120 mm white square centred on its point with a 20 mm blue
                // border.
                g.FillRectangle(Brushes.White, pt.X - 60, pt.Y - 60, 120, 120);
                g.DrawRectangle(new Pen(Color.Blue, 20), pt.X - 60, pt.Y - 60, 120, 120);
            }
            if (m_angletext != null && m_curop != null)
            {
                // World units make the 200 mm text scale with the zoom. It sits 150 mm right of
                // and 300 mm above the point.
                g.DrawString(m_angletext, new Font(FontFamily.GenericSansSerif, 200, GraphicsUnit.World), Brushes.Blue, m_anglepos.X + 150, m_anglepos.Y - 300);
            }
            if (m_boxstart != null && m_boxend != null)
            {
                g.DrawRectangle(new Pen(Color.Gray, 10) { DashStyle = DashStyle.Dash }, Math.Min(m_boxstart.X, m_boxend.X), Math.Min(m_boxstart.Y, m_boxend.Y), Math.Abs(m_boxend.X - m_boxstart.X), Math.Abs(m_boxend.Y - m_boxstart.Y));
            }
            // Invalidate lets Paint copy the new frame; Drawn fires after that request is made.
            m_drawpanel.Invalidate();
            if (Drawn != null)
            {
                Drawn(this, EventArgs.Empty);
            }
        }

        #endregion

        #region 文件

        public void SaveFile(string path)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("house");
            doc.AppendChild(root);
            foreach (DrawObject obj in m_house.getObjects())
            {
                XmlNode node = obj.savetoxml(doc);
                // Objects whose savetoxml returns null are left out of the file.
                if (node != null)
                {
                    root.AppendChild(node);
                }
            }
            doc.Save(path);
            // Updated only after Save succeeds, because a failing Save throws first.
            New_OpenFilePath = path;
        }

        /// <summary>
        /// 打开户型文件，不是户型文件时返回 false
        /// </summary>
        public bool OpenFile(string path)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(path);
            }
            catch (XmlException)
            {
                // Only malformed XML returns false; I/O errors such as a missing file reach the
                // caller.
                return false;
            }
            if (doc.DocumentElement.Name != "house")
            {
                return false;
            }
            // Clears temporaries, objects, selection, grips, the id counter and the active tool
            // before loading, so nothing from the previous plan remains.
            ResetTempObject();
            m_house = new House();
            m_selection = new List<DrawObject>();
            m_grips = new List<PointH>();
            m_maxid = 0;
            finshEnd();
            New_OpenFilePath = path;
            foreach (XmlElement node in doc.DocumentElement.SelectNodes("object"))
            {
                Func<Scene, DrawObject> creator;
                // Elements with an unregistered class are skipped, and objects whose loadfromxml
                // returns false are discarded.
                if (m_creators.TryGetValue(node.GetAttribute("class"), out creator))
                {
                    DrawObject obj = creator(this);
                    if (obj.loadfromxml(node))
                    {
                        m_house.getObjects().Add(obj);
                    }
                }
            }
            // Loops over a copy of the list and runs only after every object is loaded, so each
            // object's init sees the complete set.
            foreach (DrawObject obj in m_house.getObjects().ToList())
            {
                obj.ActCommand("init");
            }
            // Opened fires before the first draw of the new plan.
            if (Opened != null)
            {
                Opened(this, EventArgs.Empty);
            }
            draw();
            return true;
        }

        #endregion
    }
}
