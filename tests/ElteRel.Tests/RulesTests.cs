using System.Collections.Generic;
using ScenseBase;
using Xunit;

namespace ElteRel.Tests
{
    public class RulesTests
    {
        [Fact]
        public void AnArcPointGetsTheRadiusAndCentralAngleOfItsMinorOrMajorArc()
        {
            List<PointH> pts = new List<PointH>
            {
                new PointH(0, 0), new PointH(2000, -1000) { N_Type = PointHType.ARC_POINT }, new PointH(4000, 0),
                new PointH(4000, 3000) { N_Type = PointHType.LINE_POINT }
            };
            Helper_DrawGraph.N_SetPointsIsArc(pts);
            Assert.Equal(2500f, pts[1].N_Radius, 1);
            Assert.Equal(106.26f, pts[1].N_EndAng, 1);
            Assert.Equal(PointHType.N_ENDARC, pts[3].N_Type);

            pts[1].Y = -3000;
            Helper_DrawGraph.N_SetPointsIsArc(pts);
            Assert.Equal(2166.67f, pts[1].N_Radius, 1);
            Assert.Equal(225.24f, pts[1].N_EndAng, 1);
        }

        [Fact]
        public void AFloorIsHitOnACornerWithin100InsideItsAreaOrNotAtAll()
        {
            MainForm form = Plan.Open();
            Ground floor = Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);

            Hitinfo corner = floor.isHit(new PointH(4060, 3060));
            Assert.Equal(HIT_STATE.HIT_POINT, corner.m_hitstate);
            Assert.Equal(new PointH(4000, 3000), corner.m_hitpoint);
            Assert.Equal(HIT_STATE.HIT_AREA, floor.isHit(new PointH(3800, 2800)).m_hitstate);
            Assert.Null(floor.isHit(new PointH(4200, 1000)).m_hitobject);
            form.Close();
        }
    }
}
