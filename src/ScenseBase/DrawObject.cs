/*
 * Base types for the scene. DrawObject is the abstract shape: it holds a scene-issued id, a name,
 * a lock flag and a class name, reads and writes the shared XML attributes, and offers empty
 * virtual hooks for drawing, hit testing, transforms and persistence. BaseOperate is the base for
 * tools, with empty virtual handlers for mouse input, keys, commands and property updates.
 * Subclasses override only the hooks they use. Any hook left alone does nothing, or returns an
 * empty default: an empty rectangle, a null clone, false from loading, null XML or a default
 * Hitinfo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ScenseBase
{
    /// <summary>
    /// 场景中的图形对象
    /// </summary>
    public abstract class DrawObject
    {
        protected Scene m_scene = null;
        protected string m_name = "";
        protected Graphics m_g = null;
        protected CalTool cal = new CalTool();
        /// <summary>
        /// Written to the "class" attribute and compared with "floor" by House.GetDrawOrder. It
        /// stays empty until a subclass assigns it.
        /// </summary>
        public string ClassName = "";
        public bool isMove = true;
        private Object_Type m_type = Object_Type.NONE;
        private int m_id = 0;
        private bool m_lock = false;

        public DrawObject(Scene sc, string name)
        {
            m_scene = sc;
            m_name = name;
            if (sc != null)
            {
                // An id is issued only when a scene is given. Without a scene the object keeps id
                // 0, and isSelected returns false.
                m_id = sc.NewObjectID();
            }
        }

        public void settype(Object_Type type)
        {
            m_type = type;
        }

        public int getObjectID()
        {
            return m_id;
        }

        public string getname()
        {
            return m_name;
        }

        public void setname(string name)
        {
            m_name = name;
        }

        public bool isSelected()
        {
            return m_scene != null && m_scene.isSelected(this);
        }

        public bool GetIsLock()
        {
            return m_lock;
        }

        public void SetLock(bool isLock)
        {
            m_lock = isLock;
        }

        public void CopyBase(DrawObject to)
        {
            // Copies only the name, lock and isMove; id, type, scene and ClassName are left as
            // they are on the target.
            to.m_name = m_name;
            to.m_lock = m_lock;
            to.isMove = isMove;
        }

        public void LoadBaseXml(XmlElement element)
        {
            // Throws if "id" is missing or not an integer. The object must have a scene, because
            // the loaded id is then reported to it through UseObjectID.
            m_id = int.Parse(element.GetAttribute("id"));
            m_name = element.GetAttribute("name");
            // Only the exact text "True", which is what bool.ToString writes in SavetBaseXml, sets
            // the lock. A missing attribute or any other text gives false.
            m_lock = element.GetAttribute("lock") == "True";
            m_scene.UseObjectID(m_id);
        }

        public void SavetBaseXml(XmlElement element)
        {
            element.SetAttribute("id", m_id.ToString());
            // "class" is written for readers of the file but is not read back by LoadBaseXml.
            element.SetAttribute("class", ClassName);
            element.SetAttribute("name", m_name);
            element.SetAttribute("lock", m_lock.ToString());
        }

        public virtual void ActCommand(string strcommand)
        {
        }

        public virtual RectangleF getRect()
        {
            // An empty rectangle at the origin. MainForm.TransformSelection unions these
            // rectangles, so an object that does not override this method adds (0,0) to the union.
            return new RectangleF();
        }

        public virtual void ChangeStyle(HouseStyle hStyle)
        {
        }

        public virtual DrawObject clone()
        {
            return null;
        }

        public virtual bool loadfromxml(XmlNode Module)
        {
            return false;
        }

        public virtual XmlNode savetoxml(XmlDocument outdoc)
        {
            return null;
        }

        /// <summary>
        /// w defaults to 10, and the default result is an empty Hitinfo.
        /// </summary>
        public virtual Hitinfo isHit(PointH p, float w = 10, bool bAddSelect = true)
        {
            return new Hitinfo();
        }

        public virtual bool onhitrect(RectangleF selectrec)
        {
            return false;
        }

        public virtual void onProperty()
        {
        }

        public virtual void New_DrawSmallMap(Graphics smallgrap, PointH center)
        {
        }

        public virtual void draw()
        {
        }

        public virtual void DrawHouseImage(Graphics graph)
        {
        }

        public virtual void Move(PointH p)
        {
        }

        public virtual void Move(PointH center, PointH p)
        {
        }

        public virtual void rotate(float angle)
        {
        }

        public virtual void rotate(PointH center, float angle)
        {
        }

        public virtual void mirror(PointH center, Mirror_Type mirrortype = Mirror_Type.Mirror_NoHit)
        {
        }

        public virtual void scale(float scale)
        {
        }

        public virtual void Delete()
        {
        }
    }

    /// <summary>
    /// 操作工具：接收绘图区的鼠标和按键
    /// </summary>
    public class BaseOperate
    {
        protected Scene m_scene = null;
        protected string m_name = "";

        public BaseOperate(Scene sc, string name)
        {
            m_scene = sc;
            m_name = name;
        }

        public string getname()
        {
            return m_name;
        }

        /// <summary>
        /// StartOperate sends commands such as "GroundCreate" through this method.
        /// </summary>
        public virtual void ActCommand(string strcommand)
        {
        }

        public virtual void New_DeleteObj()
        {
        }

        public virtual void OnBeginOp()
        {
        }

        public virtual void OnFinshOp()
        {
        }

        public virtual void InitUI()
        {
        }

        public virtual DrawObject instanceobject()
        {
            return null;
        }

        /// <summary>
        /// SetGroundMap passes a string of the form "path!key=value,key=value".
        /// </summary>
        public virtual void New_DropObject(string info)
        {
        }

        public virtual void mousemove(object sender, Point e, MOUSE_TYPE ty)
        {
        }

        public virtual void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void mouseup(object sender, Point e, MOUSE_TYPE ty)
        {
        }

        public virtual void mouseup(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void New_MouseUp_DropObj(PointH downPT)
        {
        }

        /// <summary>
        /// MainForm's "置于底层" menu item calls this with 0.
        /// </summary>
        public virtual void SetCengJi(int i)
        {
        }

        public virtual void OnkeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// MainForm.UpdateValue calls this with false for every property edit other than the lock.
        /// </summary>
        public virtual void New_UpObjValue(bool isClose)
        {
        }

        public virtual void New_KeyDown(string keydown)
        {
        }

        /// <summary>
        /// Receives the new N_IsLock value from the property grid.
        /// </summary>
        public virtual void AddLock(bool isadd)
        {
        }
    }
}
