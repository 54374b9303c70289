/*
 * Draws a dimension line between two points, with its rounded length printed at a separate
 * position point. It also keeps a text box on the scene's drawing panel for typing a length. The
 * nested box subclass turns any hide request into show while the line is showing its own content.
 * DimSelect fills that box with the measured length, unless own content is being shown, and moves
 * the box to the screen location of positionPt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ScenseBase;

namespace CYNENORTextLine
{
    /// <summary>
    /// 尺寸线：两点间的长度，带输入长度的文本框
    /// </summary>
    public class TextLine : DrawObject
    {
        public PointH startPt = new PointH();
        public PointH endPt = new PointH();
        public PointH positionPt = new PointH();
        public bool Visible = false;
        public bool m_IsAddTxtLine = false;
        public TextBox showtxt = null;
        private bool m_bShowMyContext = false;

        /// <summary>
        /// 显示自己的内容时，文本框保持显示
        /// </summary>
        private class DimTextBox : TextBox
        {
            public TextLine m_line = null;

            protected override void SetVisibleCore(bool value)
            {
                // Setting m_bShowMyContext back to false does not hide the box by itself; the box
                // hides on the next `Visible = false`.
                base.SetVisibleCore(value || m_line.m_bShowMyContext);
            }
        }

        public TextLine(Scene sc, string name)
            : base(sc, name)
        {
            // The box starts hidden and is linked back to this line so the override can read its
            // flag. It is only added to the panel when both the scene and its panel exist.
            showtxt = new DimTextBox { m_line = this, Visible = false, Width = 70 };
            if (sc != null && sc.m_drawpanel != null)
            {
                sc.m_drawpanel.Controls.Add(showtxt);
            }
        }

        public bool New_TxtBox_ShowMyContext
        {
            get { return m_bShowMyContext; }
            set
            {
                m_bShowMyContext = value;
                if (value)
                {
                    showtxt.Visible = true;
                }
            }
        }

        public string New_TxtBoxContext
        {
            get { return showtxt.Text; }
            set
            {
                showtxt.Text = value;
                showtxt.SelectionStart = value.Length;
            }
        }

        public string GetLengthText()
        {
            // The length is rounded to a whole number before display; for example, a length of
            // 1234.6 shows as "1235".
            return Math.Round(CalTool.GetLineLength(startPt, endPt)).ToString();
        }

        public void DimSelect()
        {
            // While own content is shown, the typed text is kept and only the box's position is
            // updated.
            if (!m_bShowMyContext)
            {
                showtxt.Text = GetLengthText();
            }
            showtxt.Location = m_scene.ToScreen(positionPt);
        }

        public override void draw()
        {
            // Only the drawn line and label are skipped; the text box's visibility is handled
            // separately.
            if (!Visible)
            {
                return;
            }
            Graphics g = m_scene.getGraphics();
            using (Pen pen = new Pen(Color.DimGray, 15))
            {
                g.DrawLine(pen, startPt, endPt);
            }
            // GraphicsUnit.World makes size 200 a size in drawing units, so the label scales with
            // the scene transform.
            using (Font font = new Font(FontFamily.GenericSansSerif, 200, GraphicsUnit.World))
            {
                g.DrawString(GetLengthText(), font, Brushes.Black, positionPt);
            }
        }
    }
}
