using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SybeZa.Algorithm.Topo;

namespace SybeZa.Algorithm.Topo
{
    /// <summary>
    /// 3D坐标系转换工具
    /// </summary>
    public class TransForm3D
    {
        /// <summary>
        /// 坐标系转换
        /// </summary>
        Transform m_trans;
    }
    /// <summary>
    /// 坐标转换
    /// </summary>
    public class GalmeRixform
    {
        /// <summary>
        /// 三维坐标系转换
        /// </summary>
        private TransForm3D m_trans3D;
        /// <summary>
        /// Revit lines held alongside the 3D transform helper; nothing shown here fills or reads
        /// them.
        /// </summary>
        private List<Line> m_lines;
    }
}
