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
    }
}
