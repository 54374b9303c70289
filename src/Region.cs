using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ElteRel
{
    /// <summary>
    /// 代替 System.Drawing.Region 的区域（Ground 的命名空间里先找到它）。
    /// Mono 的 libgdiplus 对大于约 1448×1448 单位的路径区域做 IsVisible 时中止整个进程，而户型以毫米计；
    /// 这里直接用路径判断点是否在区域内，其余与原区域相同。
    /// </summary>
    public class Region : IDisposable
    {
        private GraphicsPath m_path = null;

        public Region(GraphicsPath path)
        {
            m_path = (GraphicsPath)path.Clone();
        }

        public bool IsVisible(PointF p)
        {
            return m_path.IsVisible(p);
        }

        public void Dispose()
        {
            m_path.Dispose();
        }
    }
}
