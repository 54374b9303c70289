using System.Linq;
using System.Windows.Forms;
using ScenseBase;
using Xunit;

namespace ElteRel.Tests
{
    public class DrawFloorTests
    {
        [Fact]
        public void ClickedCornersAndRightClickAddALivingRoomFloorOf12SquareMetres()
        {
            MainForm form = Plan.Open();
            Ground floor = Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);

            Assert.Single(Plan.Floors(form.m_scene));
            Assert.Equal("客厅", floor.groundType);
            Assert.Equal(12f, floor.areal);
            Assert.Null(form.m_scene.getCurOperater());
            form.Close();
        }

        [Fact]
        public void EscapeEndsTheFloorAndUnderThreeCornersAddNone()
        {
            MainForm form = Plan.Open();
            Scene sc = form.m_scene;
            Plan.Menu(form, "地面", "绘制地面");
            Plan.Click(sc, 0, 0);
            Plan.Click(sc, 3000, 0);
            Plan.Key(sc, Keys.Escape);
            Assert.Empty(Plan.Floors(sc));

            Plan.Menu(form, "地面", "绘制地面");
            Plan.Click(sc, 0, 0);
            Plan.Click(sc, 3000, 0);
            Plan.Click(sc, 3000, 0);
            Plan.Click(sc, 3000, 2000);
            Plan.Key(sc, Keys.Escape);
            Assert.Equal(3, Plan.Floors(sc).Single().Points.Count);
            Assert.Equal(3f, Plan.Floors(sc).Single().areal);
            form.Close();
        }

        [Fact]
        public void TypedLengthPlacesTheNextCornerTowardsTheCursorAndShortLengthsAreIgnored()
        {
            MainForm form = Plan.Open();
            Scene sc = form.m_scene;
            Plan.Menu(form, "地面", "绘制地面");
            Plan.Click(sc, 0, 0);
            Plan.Move(sc, 2000, 0);
            Plan.Key(sc, Keys.D3);
            TextBox box = Plan.ShownBoxes(sc).Single();
            Assert.Equal("3", box.Text);
            Plan.TypeInBox(box, "3500");
            Assert.Empty(Plan.ShownBoxes(sc));

            Plan.Move(sc, 3500, 2000);
            Plan.Key(sc, Keys.D5);
            Plan.TypeInBox(Plan.ShownBoxes(sc).Single(), "5");
            Plan.Click(sc, 0, 2000);
            Plan.Key(sc, Keys.Escape);

            Ground floor = Plan.Floors(sc).Single();
            Assert.Equal(new[] { new PointH(0, 0), new PointH(3500, 0), new PointH(0, 2000) }, floor.Points);
            form.Close();
        }

        [Fact]
        public void ACornerClickedNearAWallSideCornerLandsOnIt()
        {
            MainForm form = Plan.Open();
            Scene sc = form.m_scene;
            Wall wall = new Wall(sc, "wall") { m_start = new PointH(0, 0), m_end = new PointH(4000, 0) };
            sc.getcurhouse().getObjects().Add(wall);
            Ground floor = Plan.DrawFloor(form, 60, 170, 3950, 150, 2000, 3000);

            Assert.Equal(new PointH(0, 120), floor.Points[0]);
            Assert.Equal(new PointH(4000, 120), floor.Points[1]);
            Assert.Equal(new PointH(2000, 3000), floor.Points[2]);
            form.Close();
        }
    }
}
