/*
 * Holds the values a PropertyGrid shows for the selected object. Attributes set each field's label
 * and mark it read-only or hidden. A nested converter turns the point-type field into a drop-down
 * of two PointHType names. Paramets downloads a resource into a folder under the application path
 * and saves it under the given pid.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace ScenseBase
{
    /// <summary>
    /// 属性栏显示的选中对象信息
    /// </summary>
    public class ClickMessage
    {
        /// <summary>
        /// Browsable(false) hides this field and the other non-browsable ones from the grid, while
        /// code can still read and write them.
        /// </summary>
        [Browsable(false)] public string optype { get; set; }
        [DisplayName("锁定")] public bool N_IsLock { get; set; }
        /// <summary>
        /// ReadOnly(true) fields are shown but cannot be edited in the grid, so they never raise
        /// PropertyValueChanged; only code changes them.
        /// </summary>
        [DisplayName("名称"), ReadOnly(true)] public string Y_N_Name { get; set; }
        [DisplayName("宽"), ReadOnly(true)] public float Y_N_Kuan { get; set; }
        [DisplayName("深"), ReadOnly(true)] public float Y_N_Sheng { get; set; }
        [DisplayName("厚度")] public float Y_N_Gao { get; set; }
        [DisplayName("X"), ReadOnly(true)] public float Y_N_X { get; set; }
        [DisplayName("Y"), ReadOnly(true)] public float Y_N_Y { get; set; }
        [DisplayName("离地高度")] public float Y_N_Z { get; set; }
        [Browsable(false)] public float Y_N_XAng { get; set; }
        [Browsable(false)] public float Y_N_YAng { get; set; }
        [Browsable(false)] public float Y_N_ZAng { get; set; }
        [DisplayName("编号"), ReadOnly(true)] public string Y_N_Pid3D { get; set; }
        [DisplayName("房间高度")] public float N_Roomheight { get; set; }
        [DisplayName("房间地面"), ReadOnly(true)] public bool Ground_IsRoomGround { get; set; }
        [DisplayName("类型")] public string Ground_Type { get; set; }
        [DisplayName("面积")] public float Ground_Area { get; set; }
        [DisplayName("计算面积")] public bool Ground_CalArea { get; set; }
        [DisplayName("显示面积")] public bool Ground_ShowArea { get; set; }
        [Browsable(false)] public bool SelectIsBody { get; set; }
        /// <summary>
        /// The converter gives this field a drop-down instead of a free text box.
        /// </summary>
        [DisplayName("点类型"), TypeConverter(typeof(PointTypeConverter))] public string N_PointType { get; set; }
        [DisplayName("半径"), ReadOnly(true)] public float Y_N_Radius { get; set; }

        private class PointTypeConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                // Returning true makes the grid show a drop-down. GetStandardValuesExclusive is
                // not overridden and stays false, so other text can still be typed.
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The drop-down offers only these two names, in the form produced by the enum's
                // ToString.
                return new StandardValuesCollection(new[] { PointHType.N_ENDARC.ToString(), PointHType.ARC_POINT.ToString() });
            }
        }
    }

    /// <summary>
    /// 资源下载
    /// </summary>
    public class Paramets
    {
        private Scene m_scene = null;

        public Paramets(Scene sc)
        {
            m_scene = sc;
        }

        /// <summary>
        /// 下载 url 到 webbase/files/pid.jpg
        /// </summary>
        public void SetDownFilePath(string kind, string url, string pid, string mode)
        {
            // The folder is webbase\files under the application path. CreateDirectory also creates
            // missing parents and does nothing if the folder already exists.
            string dir = m_scene.getAppPath() + "\\webbase\\files";
            Directory.CreateDirectory(dir);
            // Only WebException is caught; other errors, such as an invalid path, propagate to the
            // caller.
            try
            {
                using (WebClient client = new WebClient())
                {
                    // The file is always named <pid>.jpg, whatever the format at url, and an
                    // existing file with that name is overwritten.
                    client.DownloadFile(url, dir + "\\" + pid + ".jpg");
                }
            }
            catch (WebException)
            {
                // 取不到贴图时地面不带贴图
            }
        }
    }
}
