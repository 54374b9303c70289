/*
 * A dialog that edits a ground's type, area, thickness, height above floor and whether its area is
 * displayed. Callers set m_ground and m_scene before showing it. On Load the controls are filled
 * from the ground, and OK writes the values back, redraws the scene and closes the dialog.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ScenseBase;

namespace ElteRel
{
    /// <summary>
    /// 地面属性对话框
    /// </summary>
    public class FormGroud : Form
    {
        public Ground m_ground = null;
        public Scene m_scene = null;
        private ComboBox m_type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// NumericUpDown throws ArgumentOutOfRangeException when ShowGround assigns a value outside
        /// these ranges. Area and thickness keep the default minimum of 0, so negative values are
        /// rejected.
        /// </summary>
        private NumericUpDown m_areal = new NumericUpDown { Maximum = 100000, DecimalPlaces = 2 };
        private NumericUpDown m_thickness = new NumericUpDown { Maximum = 10000 };
        private NumericUpDown m_elev = new NumericUpDown { Minimum = -10000, Maximum = 10000 };
        private CheckBox m_showareal = new CheckBox { Text = "显示面积" };

        public FormGroud()
        {
            Text = "地面属性";
            Size = new Size(300, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            table.Controls.AddRange(new Control[]
            {
                new Label { Text = "房间类型" }, m_type, new Label { Text = "面积(㎡)" }, m_areal,
                new Label { Text = "厚度" }, m_thickness, new Label { Text = "离地高度" }, m_elev, new Label(), m_showareal
            });
            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK };
            // The OK button both runs ApplyGround and carries DialogResult.OK. AcceptButton lets
            // Enter trigger the same path.
            ok.Click += (s, e) => ApplyGround();
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            cancel.Click += (s, e) => Close();
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            // Filling is deferred to Load because m_ground and m_scene are assigned after the
            // constructor runs.
            Load += (s, e) => ShowGround();
        }

        private void ShowGround()
        {
            // The type choices are the names of the color styles in the scene's current house
            // style.
            m_type.Items.AddRange(m_scene.getcurHouseStyle().getColorStyles().Select(x => (object)x.m_name).ToArray());
            // A type that is missing from the current style is appended, so it can still be
            // selected and written back unchanged.
            if (!m_type.Items.Contains(m_ground.groundType))
            {
                m_type.Items.Add(m_ground.groundType);
            }
            m_type.SelectedItem = m_ground.groundType;
            m_areal.Value = (decimal)m_ground.areal;
            m_thickness.Value = (decimal)m_ground.thickness;
            m_elev.Value = (decimal)m_ground.elev;
            m_showareal.Checked = m_ground.m_bShowAreal;
        }

        public void ApplyGround()
        {
            // The style is applied using the selected name, and the stored groundType is then
            // updated to the same name.
            m_ground.New_SetGroundStyle((string)m_type.SelectedItem);
            m_ground.groundType = (string)m_type.SelectedItem;
            m_ground.areal = (float)m_areal.Value;
            m_ground.thickness = (float)m_thickness.Value;
            m_ground.elev = (float)m_elev.Value;
            m_ground.m_bShowAreal = m_showareal.Checked;
            // Redraws the scene so the new values show before the dialog closes.
            m_scene.draw();
            Close();
        }
    }
}
