/*
 * A directed straight edge kept only as an EdgeKey. Its unit direction is recomputed from the
 * key's points on each read, and reversal builds a new edge over the same two points swapped.
 */
using Autodesk.Revit.DB;
using SybeZa.DbrTool;

namespace SybeZa.Algorithm.Topo
{
    /// <summary>
    /// 拓扑边：从起点到终点的有向直线段
    /// </summary>
    public class TopoEdge
    {
        private EdgeKey m_key;

        public TopoEdge(XYZ start, XYZ end)
        {
            m_key = new EdgeKey(start, end);
        }

        public EdgeKey EdgeKey
        {
            get => m_key;
        }

        /// <summary>
        /// 单位方向
        /// </summary>
        public XYZ Direction
        {
            get => (m_key.end - m_key.start).Normalize();
        }

        /// <summary>
        /// 拓扑边翻转
        /// </summary>
        public TopoEdge Reversal()
        {
            return new TopoEdge(m_key.end, m_key.start);
        }
    }
}
