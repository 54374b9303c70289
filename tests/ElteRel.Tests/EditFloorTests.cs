using System.Linq;
using System.Windows.Forms;
using ScenseBase;
using Xunit;

namespace ElteRel.Tests
{
    public class EditFloorTests
    {
        private static MainForm m_form;
        private static Scene m_scene;

        private static Ground Rectangle()
        {
            m_form = Plan.Open();
            m_scene = m_form.m_scene;
            return Plan.DrawFloor(m_form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);
        }

        [Fact]
        public void ClickingAFloorSelectsItAndFillsThePropertyBar()
        {
            Ground floor = Rectangle();
            Plan.Click(m_scene, 2000, 1000);

            Assert.True(floor.isSelected());
            Assert.True(m_scene.New_ClickMessage.SelectIsBody);
            Assert.Equal(12f, m_scene.New_ClickMessage.Ground_Area);
            Assert.Equal(4000f, m_scene.New_ClickMessage.Y_N_Kuan);
            Assert.Equal("地面", m_scene.New_ClickMessage.Y_N_Name);

            Plan.Key(m_scene, Keys.D5);
            Assert.Empty(Plan.ShownBoxes(m_scene));
            m_form.Close();
        }

        [Theory]
        [InlineData(0, 4000, 5000, 16f)]
        [InlineData(1, 5000, 3000, 13.5f)]
        public void ALengthTypedInACornerBoxMovesTheCornerAndTheAreaFollows(int box, float x, float y, float area)
        {
            Ground floor = Rectangle();
            Plan.Click(m_scene, 4000, 3000);
            TextBox[] boxes = new[] { floor.m_textlineOne.showtxt, floor.m_textlineTwo.showtxt };
            Assert.Equal(new[] { "3000", "4000" }, boxes.Select(b => b.Text));
            Assert.False(m_scene.New_ClickMessage.SelectIsBody);

            Plan.TypeInBox(boxes[box], "5000");
            Assert.Equal(x, floor.Points[2].X, 2);
            Assert.Equal(y, floor.Points[2].Y, 2);
            Assert.Equal(area, floor.areal);
            m_form.Close();
        }

        [Fact]
        public void DraggingACornerMovesItAndTheBoxesOfTheFirstCornerWrapAround()
        {
            Ground floor = Rectangle();
            Plan.Drag(m_scene, 4000, 3000, 4500, 3500);
            Assert.Equal(new PointH(4500, 3500), floor.Points[2]);
            Assert.Equal(13.75f, floor.areal);

            Plan.Click(m_scene, 0, 0);
            Assert.Equal("3000", floor.m_textlineOne.showtxt.Text);
            Assert.Equal("4000", floor.m_textlineTwo.showtxt.Text);
            m_form.Close();
        }

        [Fact]
        public void DraggingInsideMovesAFreeFloorAndNearTheLabelMovesOnlyTheLabel()
        {
            Ground floor = Rectangle();
            Plan.Drag(m_scene, 500, 500, 1500, 1000);
            Assert.Equal(new PointH(1000, 500), floor.Points[0]);

            PointH label = floor.TextPos.Clone();
            Plan.Drag(m_scene, label.X, label.Y, label.X + 300, label.Y + 200);
            Assert.Equal(new PointH(label.X + 300, label.Y + 200), floor.TextPos);
            Assert.Equal(new PointH(1000, 500), floor.Points[0]);
            m_form.Close();
        }

        [Fact]
        public void MiddleClickInsertsACornerOnAnEdgeRemovesOneNearACornerAndKeepsThree()
        {
            Ground floor = Rectangle();
            Plan.Click(m_scene, 2000, 1000);
            Plan.Click(m_scene, 2000, 50, MouseButtons.Middle);
            Assert.Equal(new PointH(2000, 0), floor.Points[1]);
            Plan.Click(m_scene, 4030, 2980, MouseButtons.Middle);
            Plan.Click(m_scene, 20, 2990, MouseButtons.Middle);
            Assert.Equal(3, floor.Points.Count);

            string message = Plan.AnswerMessageBox(() => Plan.Click(m_scene, 0, 0, MouseButtons.Middle));
            Assert.Equal("至少保证有三个点", message);
            Assert.Equal(3, floor.Points.Count);
            m_form.Close();
        }

        [Fact]
        public void PropertyBarEditsTheFloorAndTurnsACornerIntoAnArc()
        {
            Ground floor = Rectangle();
            Plan.Click(m_scene, 2000, 1000);
            Plan.SetProperty(m_form, "Ground_Type", "厨房");
            Plan.SetProperty(m_form, "Y_N_Gao", 20f);
            Plan.SetProperty(m_form, "Y_N_Z", 50f);
            Plan.SetProperty(m_form, "Ground_ShowArea", false);
            Assert.Equal("厨房", floor.groundType);
            Assert.Equal(20f, floor.thickness);
            Assert.Equal(50f, floor.elev);
            Assert.False(floor.m_bShowAreal);

            Plan.Click(m_scene, 2000, 0, MouseButtons.Middle);
            Plan.Drag(m_scene, 2000, 0, 2000, -1000);
            Plan.SetProperty(m_form, "N_PointType", "ARC_POINT");
            Assert.Equal(PointHType.ARC_POINT, floor.Points[1].N_Type);
            Plan.Click(m_scene, 2000, 1000);
            Assert.Equal(14.8f, m_scene.New_ClickMessage.Ground_Area);

            Plan.Click(m_scene, 2000, -1000);
            Plan.SetProperty(m_form, "N_PointType", "N_ENDARC");
            Plan.Click(m_scene, 2000, 1000);
            Assert.Equal(14f, m_scene.New_ClickMessage.Ground_Area);
            m_form.Close();
        }

        [Fact]
        public void AnArcCornerDraggedTowardsItsChordStopsTwoHundredAway()
        {
            Ground floor = Rectangle();
            Plan.Click(m_scene, 2000, 1000);
            Plan.Click(m_scene, 2000, 0, MouseButtons.Middle);
            Plan.Drag(m_scene, 2000, 0, 2000, -1000);
            Plan.SetProperty(m_form, "N_PointType", "ARC_POINT");
            Plan.Drag(m_scene, 2000, -1000, 2000, -50);
            Assert.Equal(new PointH(2000, -200), floor.Points[1]);
            m_form.Close();
        }

        [Fact]
        public void ALockedFloorKeepsItsCornersAndBodyAndShowsNoLengthBoxes()
        {
            Ground floor = Rectangle();
            Plan.Click(m_scene, 2000, 1000);
            Plan.SetProperty(m_form, "N_IsLock", true);
            Plan.Drag(m_scene, 4000, 3000, 4500, 3500);
            Plan.Drag(m_scene, 500, 500, 1500, 1000);
            Assert.Equal(new PointH(4000, 3000), floor.Points[2]);
            Assert.Equal(new PointH(0, 0), floor.Points[0]);
            Assert.Empty(Plan.ShownBoxes(m_scene));
            m_form.Close();
        }

        [Fact]
        public void SendToBottomAndDeleteActOnTheSelectedFloor()
        {
            Ground first = Rectangle();
            Ground second = Plan.DrawFloor(m_form, 5000, 0, 7000, 0, 7000, 2000);
            Plan.Click(m_scene, 6500, 500);
            Plan.Click(m_scene, 2000, 1000);
            Assert.Same(first, m_scene.getcurhouse().getObjects().Last());
            Plan.Menu(m_form, "地面", "置于底层");
            Assert.Same(first, m_scene.getcurhouse().getObjects().First());

            Plan.Key(m_scene, Keys.Delete);
            Assert.Equal(new[] { second }, Plan.Floors(m_scene));
            m_form.Close();
        }

        [Fact]
        public void DoubleClickOpensThePropertiesDialogWhichAppliesTheRoomType()
        {
            Ground floor = Rectangle();
            m_scene.DoDoubleClick(new PointH(2000, 1000));
            FormGroud dialog = Application.OpenForms.OfType<FormGroud>().Single();
            Control[] fields = dialog.Controls[0].Controls.Cast<Control>().ToArray();
            Assert.Equal("12.00", fields.OfType<NumericUpDown>().First().Text);
            fields.OfType<ComboBox>().Single().SelectedItem = "卧室";
            fields.OfType<Button>().First().PerformClick();

            Assert.Equal("卧室", floor.groundType);
            Assert.Equal("dz_mb02", floor.pid3d);
            m_form.Close();
        }

        [Fact]
        public void RotateMirrorAndBoxSelectActOnTheFloor()
        {
            Ground floor = Rectangle();
            Plan.Click(m_scene, 2000, 1000);
            Plan.Menu(m_form, "地面", "旋转90°");
            Assert.Equal(new PointH(3500, -500), floor.Points[0]);
            Plan.Menu(m_form, "地面", "镜像");
            Assert.Equal(new PointH(500, -500), floor.Points[0]);

            PointH center = floor.Center.Clone();
            PointH label = floor.TextPos.Clone();
            Ground copy = (Ground)floor.clone();
            copy.rotate(new PointH(0, 0), 90);
            Assert.Equal(center, floor.Center);
            Assert.Equal(label, floor.TextPos);

            Plan.Click(m_scene, 6000, 6000);
            Assert.False(floor.isSelected());
            Plan.Drag(m_scene, -1000, -1000, 5000, 4000);
            Assert.True(floor.isSelected());
            m_form.Close();
        }
    }
}
