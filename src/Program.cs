/*
 * The entry point runs the main window. InitScene prepares a scene: it registers the ground and
 * room tools, adds creators for "floor" and "wall", and attaches a handler that reloads each
 * ground's image after a house is opened.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ScenseBase;

namespace ElteRel
{
    public static class Program
    {
        /// <summary>
        /// Windows Forms, including the file dialogs used by MainForm, needs a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }

        /// <summary>
        /// 注册工具和对象类型，打开户型后重新加载已下载的贴图
        /// </summary>
        public static void InitScene(Scene sc)
        {
            sc.addOperater(new GroundOperate(sc));
            sc.addOperater(new RoomOperater(sc));
            sc.addCreator("floor", s => new Ground(s, "客厅"));
            sc.addCreator("wall", s => new Wall(s, "wall"));
            sc.Opened += (s, e) =>
            {
                // Runs after a house has been opened, so every Ground loaded from the file reloads
                // its image, not only newly drawn ones.
                foreach (Ground ground in sc.getcurhouse().getObjects().OfType<Ground>())
                {
                    ground.New_ReLoadImg();
                }
            };
        }
    }
}
