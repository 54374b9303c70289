using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScenseBase;
using Xunit;

namespace ElteRel.Tests
{
    public class PictureTests
    {
        private static string MapPath(MainForm form, string pid)
        {
            return Path.Combine(form.m_scene.getAppPath(), "product", "maps", pid + ".jpg");
        }

        private static Color PlanPixel(Bitmap bmp, Matrix matrix, float x, float y)
        {
            PointF[] pt = { new PointF(x, y) };
            matrix.TransformPoints(pt);
            return bmp.GetPixel((int)pt[0].X, (int)pt[0].Y);
        }

        [Fact]
        public void ATexturePickedFromTheMenuOrDroppedGoesOnTheClickedFloor()
        {
            MainForm form = Plan.Open();
            Scene sc = form.m_scene;
            Ground left = Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);
            Ground right = Plan.DrawFloor(form, 5000, 0, 8000, 0, 8000, 3000, 5000, 3000);

            form.SetGroundMap(MapPath(form, "dz_cz02"));
            Plan.Click(sc, 2000, 1500);
            Assert.Equal("dz_cz02", left.pid3d);
            Assert.Equal(new Size(600, 600), left.imgsize);
            Assert.Equal("dz_mb01", right.pid3d);
            Plan.Key(sc, Keys.D5);

            sc.DoDropFile(MapPath(form, "dz_mb03"), new PointH(6000, 1500));
            Assert.Equal("dz_mb03", right.pid3d);
            Assert.Equal("PartsNumber=dz_mb03", right.n_info);
            Assert.Null(sc.getCurOperater());
            form.Close();
        }

        [Fact]
        public void DroppedPartsSpecsSetTheTileSize()
        {
            MainForm form = Plan.Open();
            Ground floor = Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);
            form.m_scene.setCurOperater("GroundOperate");
            form.m_scene.getCurOperater().New_DropObject(MapPath(form, "dz_cz01") + "!PartsSpecs=800*400,PartsNumber=dz_cz01");
            Plan.Click(form.m_scene, 2000, 1500);
            Assert.Equal(new Size(800, 400), floor.imgsize);
            form.Close();
        }

        [Fact]
        public void AHouseStyleGivesEachFloorItsTextureAndALackingTypeBecomesTheFirst()
        {
            MainForm form = Plan.Open();
            Ground living = Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);
            Ground bath = Plan.DrawFloor(form, 5000, 0, 7000, 0, 7000, 2000, 5000, 2000);
            bath.New_SetGroundStyle("卫生间");

            Plan.Menu(form, "风格", "中式古典");
            Assert.Equal("dz_mb03", living.pid3d);
            Assert.Equal("dz_cz02", bath.pid3d);
            Plan.Menu(form, "风格", "北欧");
            Assert.Equal("dz_cz03", living.pid3d);
            Assert.Equal("客厅", bath.groundType);
            Assert.Equal("dz_cz03", bath.pid3d);
            form.Close();
        }

        [Fact]
        public void TheSmallMapShowsTheFloorsFittedToThePlan()
        {
            MainForm form = Plan.Open();
            Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);
            Plan.DrawFloor(form, 20000, 0, 24000, 0, 24000, 3000, 20000, 3000);
            PictureBox map = form.Controls.OfType<Panel>().Single().Controls.OfType<PictureBox>().Single();
            Bitmap bmp = (Bitmap)map.Image;
            Matrix fit = form.m_scene.GetFitMatrix(bmp.Size);

            Assert.Equal(Color.FromArgb(130, 130, 130).ToArgb(), PlanPixel(bmp, fit, 2000, 1500).ToArgb());
            Assert.Equal(Color.FromArgb(130, 130, 130).ToArgb(), PlanPixel(bmp, fit, 22000, 1500).ToArgb());
            Assert.Equal(Color.White.ToArgb(), PlanPixel(bmp, fit, 12000, 1500).ToArgb());
            form.Close();
        }

        [Fact]
        public void ThePlanPictureIsAJpegShowingEveryFloor()
        {
            MainForm form = Plan.Open();
            Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);
            Plan.DrawFloor(form, 20000, 0, 24000, 0, 24000, 3000, 20000, 3000);
            string path = Path.Combine(Path.GetTempPath(), "elterel-" + Guid.NewGuid().ToString("N") + ".jpg");
            form.SaveHouseImage(path);

            using (Bitmap bmp = new Bitmap(path))
            {
                Matrix fit = form.m_scene.GetFitMatrix(bmp.Size);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, bmp.RawFormat.Guid);
                Assert.True(PlanPixel(bmp, fit, 2000, 1500).GetBrightness() < 0.9f);
                Assert.True(PlanPixel(bmp, fit, 22000, 1500).GetBrightness() < 0.9f);
                Assert.True(PlanPixel(bmp, fit, 12000, 1500).GetBrightness() > 0.95f);
            }
            File.Delete(path);
            form.Close();
        }

        [Fact]
        public void ABackgroundPictureIsSeenThroughTheFloors()
        {
            MainForm form = Plan.Open();
            Scene sc = form.m_scene;
            Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000, 0, 3000);
            Bitmap back = new Bitmap(1000, 1000);
            using (Graphics g = Graphics.FromImage(back))
            {
                g.Clear(Color.Black);
            }
            sc.m_backImage = back;
            sc.New_ShowInsertBackImg = true;
            sc.draw();

            Bitmap shown = new Bitmap(sc.m_drawpanel.Width, sc.m_drawpanel.Height);
            sc.m_drawpanel.DrawToBitmap(shown, new Rectangle(Point.Empty, shown.Size));
            Point inside = sc.ToScreen(new PointH(1000, 1000));
            Color seen = shown.GetPixel(inside.X, inside.Y);
            Color floor = new Bitmap(Path.Combine(sc.getAppPath(), "product", "maps", "dz_mb01.jpg")).GetPixel(5, 5);
            Assert.InRange(seen.R, floor.R / 2 - 10, floor.R / 2 + 10);
            form.Close();
        }
    }
}
