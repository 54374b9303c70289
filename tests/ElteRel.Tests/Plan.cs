using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElteRel;
using ScenseBase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElteRel.Tests
{
    /// <summary>
    /// 像用户一样操作主窗口：菜单、鼠标（平面毫米坐标）、按键
    /// </summary>
    public static class Plan
    {
        public static MainForm Open()
        {
            MainForm form = new MainForm();
            form.Show();
            return form;
        }

        public static void Menu(MainForm form, string top, string item)
        {
            ToolStripMenuItem menu = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(x => x.Text == top);
            menu.DropDownItems.OfType<ToolStripItem>().First(x => x.Text == item).PerformClick();
        }

        public static void Move(Scene sc, float x, float y)
        {
            sc.DoMouseMove(MouseButtons.None, new PointH(x, y));
        }

        public static void Click(Scene sc, float x, float y, MouseButtons button = MouseButtons.Left)
        {
            Move(sc, x, y);
            sc.DoMouseDown(button, new PointH(x, y));
            sc.DoMouseUp(button, new PointH(x, y));
        }

        public static void Drag(Scene sc, float x, float y, float tox, float toy)
        {
            Move(sc, x, y);
            sc.DoMouseDown(MouseButtons.Left, new PointH(x, y));
            sc.DoMouseMove(MouseButtons.Left, new PointH(tox, toy));
            sc.DoMouseUp(MouseButtons.Left, new PointH(tox, toy));
        }

        public static void Key(Scene sc, Keys key)
        {
            sc.DoKeyDown(new KeyEventArgs(key));
        }

        /// <summary>
        /// 菜单“绘制地面”，依次点击各角点，右键结束
        /// </summary>
        public static Ground DrawFloor(MainForm form, params float[] xy)
        {
            Menu(form, "地面", "绘制地面");
            for (int i = 0; i < xy.Length; i += 2)
            {
                Click(form.m_scene, xy[i], xy[i + 1]);
            }
            Click(form.m_scene, xy[0] + 1, xy[1] + 1, MouseButtons.Right);
            return Floors(form.m_scene).FirstOrDefault();
        }

        /// <summary>
        /// 在显示着的长度框里输入并回车
        /// </summary>
        public static void TypeInBox(TextBox box, string text)
        {
            box.Text = text;
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
        }

        public static TextBox[] ShownBoxes(Scene sc)
        {
            return sc.m_drawpanel.Controls.OfType<TextBox>().Where(x => x.Visible).ToArray();
        }

        /// <summary>
        /// 做 act，关掉其间弹出的消息框，返回其文字
        /// </summary>
        public static string AnswerMessageBox(Action act)
        {
            string text = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                {
                    text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.Close();
                }
            };
            timer.Start();
            act();
            timer.Stop();
            return text;
        }

        /// <summary>
        /// 在属性栏改一项
        /// </summary>
        public static void SetProperty(MainForm form, string name, object value)
        {
            typeof(ClickMessage).GetProperty(name).SetValue(form.m_scene.New_ClickMessage, value);
            form.UpdateValue(name);
        }

        public static Ground[] Floors(Scene sc)
        {
            return sc.getcurhouse().getObjects().OfType<Ground>().ToArray();
        }
    }
}
