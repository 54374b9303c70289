using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using ScenseBase;
using Xunit;

namespace ElteRel.Tests
{
    public class PlanFileTests
    {
        private static string TempFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "elterel-" + Guid.NewGuid().ToString("N") + "-" + name);
        }

        private static string ExamplePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "examples", "room.xml");
        }

        [Fact]
        public void SavedFloorsOpenAgainWithTheirArcsTexturesAndData()
        {
            MainForm form = Plan.Open();
            Scene sc = form.m_scene;
            Ground arc = Plan.DrawFloor(form, 0, 0, 2000, -1000, 4000, 0, 4000, 3000, 0, 3000);
            arc.Points[1].N_Type = PointHType.ARC_POINT;
            arc.N_ReCal_Points();
            Ground tiled = Plan.DrawFloor(form, 5000, 0, 8000, 0, 8000, 2000, 5000, 2000);
            tiled.pid3d = "dz_cz02";
            tiled.gimg = new Bitmap(8, 8);
            tiled.n_info = "PartsNumber=dz_cz02,PicPath=http://localhost/none.jpg";
            tiled.data3D = "<mesh a=\"1\" />";
            tiled.N_TopFace = "<TopLine Info=\"PartsNumber=dz_mb01\" />";
            tiled.N_Top_IsExist = 1;
            tiled.TextPos = new PointH(6000, 500);
            tiled.thickness = 15;
            tiled.elev = 30;
            string path = TempFile("plan.xml");
            sc.SaveFile(path);

            MainForm opened = Plan.Open();
            Assert.True(opened.m_scene.OpenFile(path));
            Ground[] floors = Plan.Floors(opened.m_scene);
            Ground arc2 = floors.Single(x => x.getObjectID() == arc.getObjectID());
            Ground tiled2 = floors.Single(x => x.getObjectID() == tiled.getObjectID());
            Assert.Equal(PointHType.ARC_POINT, arc2.Points[1].N_Type);
            Assert.Equal(arc.Points[1].N_Radius, arc2.Points[1].N_Radius);
            Assert.Equal(arc.areal, arc2.areal);
            Assert.Equal(14.8f, arc2.areal);
            Assert.True(tiled2.isHaveImg());
            Assert.Equal("dz_cz02", tiled2.pid3d);
            Assert.Equal(tiled.n_info, tiled2.n_info);
            Assert.Equal(tiled.data3D, tiled2.data3D);
            Assert.Equal(tiled.N_TopFace, tiled2.N_TopFace);
            Assert.Equal(1, tiled2.N_Top_IsExist);
            Assert.Equal(new PointH(6000, 500), tiled2.TextPos);
            Assert.Equal(15f, tiled2.thickness);
            Assert.Equal(30f, tiled2.elev);
            Assert.Equal(tiled.Points, tiled2.Points);
            Assert.Equal(path, opened.m_scene.New_OpenFilePath);
            File.Delete(path);
            form.Close();
            opened.Close();
        }

        [Fact]
        public void TheExampleRoomFloorJoinsItsWallsStaysInPlaceAndSavesTheRoomHeight()
        {
            MainForm form = Plan.Open();
            Scene sc = form.m_scene;
            Assert.True(sc.OpenFile(ExamplePath()));
            Ground floor = Plan.Floors(sc).Single();
            Assert.Equal(4, floor.faterRoom.getwalls().Count);
            Assert.True(floor.isRoomGround);

            Plan.Drag(sc, 2000, 1000, 3000, 1500);
            Assert.Equal(new PointH(120, 120), floor.Points[0]);
            Assert.Equal("房间", sc.New_ClickMessage.Y_N_Name);
            Plan.SetProperty(form, "N_Roomheight", 3200f);
            string path = TempFile("room.xml");
            sc.SaveFile(path);

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            Assert.Equal("3200", doc.SelectSingleNode("//floor/@RoomHeight").Value);
            Assert.Equal("1,2,3,4", doc.SelectSingleNode("//floor/@assowall").Value);
            Assert.All(doc.SelectNodes("//wall/@height").Cast<XmlNode>(), x => Assert.Equal("3200", x.Value));
            File.Delete(path);
            form.Close();
        }

        [Fact]
        public void ATextureMissingOnDiskIsFetchedFromItsPicPathAndShown()
        {
            string picture = TempFile("tile.jpg");
            new Bitmap(16, 16).Save(picture, System.Drawing.Imaging.ImageFormat.Jpeg);
            string url = new Uri(picture).AbsoluteUri;
            string plan = File.ReadAllText(ExamplePath())
                .Replace("pid3d=\"dz_mb01\"", "pid3d=\"fetched_floor\"")
                .Replace("RoomType=\"客厅\" assowall", "Info=\"PartsNumber=fetched_floor,PicPath=" + url + "\" RoomType=\"客厅\" assowall")
                .Replace("<data3D>", "<TopFace isExist=\"1\"><TopLine Info=\"PartsNumber=fetched_top,PicPath=" + url + "\" /></TopFace><data3D>");
            string path = TempFile("fetch.xml");
            File.WriteAllText(path, plan);

            MainForm form = Plan.Open();
            string files = Path.Combine(form.m_scene.getAppPath(), "webbase", "files");
            Assert.True(form.m_scene.OpenFile(path));
            Assert.True(Plan.Floors(form.m_scene).Single().isHaveImg());
            Assert.True(File.Exists(Path.Combine(files, "fetched_floor.jpg")));
            Assert.True(File.Exists(Path.Combine(files, "fetched_top.jpg")));
            Directory.Delete(files, true);
            File.Delete(path);
            File.Delete(picture);
            form.Close();
        }

        [Fact]
        public void AFileThatIsNotAPlanIsRefusedAndThePlanStays()
        {
            MainForm form = Plan.Open();
            Plan.DrawFloor(form, 0, 0, 4000, 0, 4000, 3000);
            string path = TempFile("notes.txt");
            File.WriteAllText(path, "not a plan");
            Assert.False(form.m_scene.OpenFile(path));
            File.WriteAllText(path, "<notes />");
            Assert.False(form.m_scene.OpenFile(path));
            Assert.Single(Plan.Floors(form.m_scene));
            File.Delete(path);
            form.Close();
        }
    }
}
