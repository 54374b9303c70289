/*
 * The main window. It creates a Scene, registers tools through Program.InitScene, and lays out the
 * scene's drawing panel, a right-hand panel holding a property grid and a small map, and a menu.
 * Menu commands either switch to the ground tool and send it commands, transform the selection
 * around its shared centre, or go through file dialogs to open, save, export an image or set a
 * background. The property grid edits the scene's New_ClickMessage object, and edits are passed to
 * the current tool. Each Drawn event from the scene re-renders the small map.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScenseBase;

namespace ElteRel
{
    /// <summary>
    /// 主窗口：绘图区、菜单、属性栏和小地图
    /// </summary>
    public class MainForm : Form
    {
        public Scene m_scene = null;
        private PropertyGrid m_propertygrid = new PropertyGrid { Dock = DockStyle.Fill };
        private PictureBox m_smallmap = new PictureBox { Dock = DockStyle.Bottom, Height = 180, BorderStyle = BorderStyle.FixedSingle };

        public MainForm()
        {
            Text = "ElteRel 户型设计";
            Size = new Size(1100, 750);
            m_scene = new Scene();
            // Registers the tools that StartOperate and SetGroundMap later select by the name
            // "GroundOperate".
            Program.InitScene(m_scene);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("文件");
            file.DropDownItems.Add("打开…", null, (s, e) => OpenPlan());
            file.DropDownItems.Add("保存…", null, (s, e) => SavePlan());
            file.DropDownItems.Add("导出图片…", null, (s, e) => ExportImage());
            file.DropDownItems.Add("背景图…", null, (s, e) => SetBackImage());
            ToolStripMenuItem ground = new ToolStripMenuItem("地面");
            ground.DropDownItems.Add("绘制地面", null, (s, e) => StartOperate("GroundCreate"));
            ground.DropDownItems.Add("贴图…", null, (s, e) => SetGroundMap());
            // Does nothing when no tool is current; otherwise passes 0 to the tool's SetCengJi.
            ground.DropDownItems.Add("置于底层", null, (s, e) => { if (m_scene.getCurOperater() != null) m_scene.getCurOperater().SetCengJi(0); });
            // Deletion reuses the scene's key handling by sending it a simulated Delete key press.
            ground.DropDownItems.Add("删除", null, (s, e) => m_scene.DoKeyDown(new KeyEventArgs(Keys.Delete)));
            ground.DropDownItems.Add("旋转90°", null, (s, e) => TransformSelection(true));
            ground.DropDownItems.Add("镜像", null, (s, e) => TransformSelection(false));
            ToolStripMenuItem style = new ToolStripMenuItem("风格");
            foreach (HouseStyle hs in m_scene.getHouseStyles())
            {
                // Copied to a local so that each menu item's handler selects its own style.
                HouseStyle curstyle = hs;
                style.DropDownItems.Add(hs.m_name, null, (s, e) => m_scene.setcurHouseStyle(curstyle));
            }
            menu.Items.AddRange(new ToolStripItem[] { file, ground, style });

            // Docked controls are laid out from the last added to the first. The menu is added
            // last and takes the top edge, the right panel takes the right side, and the drawing
            // panel fills what remains.
            Panel right = new Panel { Dock = DockStyle.Right, Width = 260 };
            right.Controls.Add(m_propertygrid);
            // The small map is docked to the bottom first, and the grid fills the rest of the
            // right panel.
            right.Controls.Add(m_smallmap);
            m_scene.m_drawpanel.Dock = DockStyle.Fill;
            Controls.Add(m_scene.m_drawpanel);
            Controls.Add(right);
            Controls.Add(menu);
            MainMenuStrip = menu;

            m_propertygrid.SelectedObject = m_scene.New_ClickMessage;
            // Only the name of the changed property is passed on; UpdateValue reads the new value
            // from New_ClickMessage or lets the tool pick it up.
            m_propertygrid.PropertyValueChanged += (s, e) => UpdateValue(e.ChangedItem.PropertyDescriptor.Name);
            // Refreshing on each mouse down shows any values that changed in New_ClickMessage
            // since the last refresh.
            m_scene.m_drawpanel.MouseDown += (s, e) => m_propertygrid.Refresh();
            m_scene.Drawn += (s, e) => DrawSmallMap();
        }

        private void StartOperate(string command)
        {
            // Switches to the ground tool before sending the command, whatever tool was active.
            m_scene.setCurOperater("GroundOperate");
            m_scene.getCurOperater().ActCommand(command);
            m_scene.draw();
        }

        /// <summary>
        /// 属性栏的修改交给当前工具
        /// </summary>
        public void UpdateValue(string name)
        {
            BaseOperate op = m_scene.getCurOperater();
            if (op != null)
            {
                // A lock change is passed to AddLock with the new flag. Any other property change
                // calls New_UpObjValue(false).
                if (name == "N_IsLock")
                {
                    op.AddLock(m_scene.New_ClickMessage.N_IsLock);
                }
                else
                {
                    op.New_UpObjValue(false);
                }
            }
            // Redraws even when no tool is current.
            m_scene.draw();
        }

        public void DrawSmallMap()
        {
            // Creating a Bitmap with a zero width or height throws, for example while the window
            // is minimised, so drawing is skipped.
            if (m_smallmap.Width < 1 || m_smallmap.Height < 1)
            {
                return;
            }
            Bitmap bmp = new Bitmap(m_smallmap.Width, m_smallmap.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.Transform = m_scene.GetFitMatrix(bmp.Size);
                // GetDrawOrder puts floors first, so other objects are painted over them.
                foreach (DrawObject obj in m_scene.getcurhouse().GetDrawOrder())
                {
                    obj.New_DrawSmallMap(g, new PointH());
                }
            }
            // The old image is disposed only after the new one is assigned, so the picture box
            // never holds a disposed image.
            Image old = m_smallmap.Image;
            m_smallmap.Image = bmp;
            if (old != null)
            {
                old.Dispose();
            }
        }

        /// <summary>
        /// 整个户型图画进位图，存为 JPEG
        /// </summary>
        public void SaveHouseImage(string path)
        {
            // The export size is fixed at 1600×1200, whatever the window size; GetFitMatrix is
            // given that size.
            using (Bitmap bmp = new Bitmap(1600, 1200))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.Transform = m_scene.GetFitMatrix(bmp.Size);
                    foreach (DrawObject obj in m_scene.getcurhouse().GetDrawOrder())
                    {
                        obj.DrawHouseImage(g);
                    }
                }
                // Ground.Compress writes the bitmap to path with 90 as its third argument. The
                // call stays inside the using block so the bitmap is still alive.
                Ground.Compress(bmp, path, 90L);
            }
        }

        public void TransformSelection(bool isRotate)
        {
            // Aggregate without a seed throws on an empty sequence, so an empty selection returns
            // early.
            if (m_scene.getSelection().Count == 0)
            {
                return;
            }
            RectangleF rect = m_scene.getSelection().Select(x => x.getRect()).Aggregate(RectangleF.Union);
            // The centre is the middle of the union of all selected rectangles; a union of
            // (0,0,100,40) gives a centre of (50,20).
            PointH center = new PointH(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            foreach (DrawObject obj in m_scene.getSelection())
            {
                if (isRotate)
                {
                    // Every object turns 90 about the same centre, so the selection rotates as one
                    // group.
                    obj.rotate(center, 90);
                }
                else
                {
                    obj.mirror(center);
                }
            }
            m_scene.draw();
        }

        public void SetGroundMap(string path)
        {
            m_scene.setCurOperater("GroundOperate");
            // The info string is the path, then "!", then comma-separated key=value items. For
            // "maps/oak.jpg" it is "maps/oak.jpg!PartsSpecs=600*600,PartsNumber=oak".
            m_scene.getCurOperater().New_DropObject(path + "!PartsSpecs=600*600,PartsNumber=" + Path.GetFileNameWithoutExtension(path));
        }

        private string AskFile(FileDialog dialog, string filter, string dir = null)
        {
            dialog.Filter = filter;
            if (dir != null)
            {
                dialog.InitialDirectory = dir;
            }
            // Returns null when the dialog is cancelled; every caller checks for null before
            // acting.
            return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
        }

        private void SetGroundMap()
        {
            // The dialog starts in product/maps under the application path.
            string path = AskFile(new OpenFileDialog(), "图片|*.jpg;*.png;*.bmp", Path.Combine(m_scene.getAppPath(), "product", "maps"));
            if (path != null)
            {
                SetGroundMap(path);
            }
        }

        private void OpenPlan()
        {
            string path = AskFile(new OpenFileDialog(), "户型|*.xml|全部|*.*");
            // OpenFile returning false means the file was not accepted as a plan, and the user is
            // told so.
            if (path != null && !m_scene.OpenFile(path))
            {
                MessageBox.Show("不是户型文件");
            }
        }

        private void SavePlan()
        {
            string path = AskFile(new SaveFileDialog(), "户型|*.xml");
            if (path != null)
            {
                m_scene.SaveFile(path);
            }
        }

        private void ExportImage()
        {
            string path = AskFile(new SaveFileDialog(), "图片|*.jpg");
            if (path != null)
            {
                SaveHouseImage(path);
            }
        }

        private void SetBackImage()
        {
            string path = AskFile(new OpenFileDialog(), "图片|*.jpg;*.png;*.bmp");
            if (path != null)
            {
                m_scene.m_backImage = Image.FromFile(path);
                // Turns on the background display so the newly loaded image appears on the redraw.
                m_scene.New_ShowInsertBackImg = true;
                m_scene.draw();
            }
        }
    }
}
