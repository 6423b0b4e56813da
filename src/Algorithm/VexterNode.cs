/*
 * Holds one loop vertex position and the line style stored with it.
 */
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    internal class VexterNode
    {
        /// <summary>
        /// 顶点的位置矢量
        /// </summary>
        public XYZ m_Vector;

        /// <summary>
        /// 下一个顶点的类型
        /// </summary>
        public LineStyleEnum m_LineStyle;

        public VexterNode(XYZ vector, LineStyleEnum lineStyle)
        {
            m_Vector = vector;
            this.m_LineStyle = lineStyle;
        }

        public bool IsEquals(VexterNode other)
        {
            // Matches within 0.35 in position and also requires equal line styles; a null other
            // gives false.
            if (other != null && m_Vector.IsAlmostEqualTo(other.m_Vector, 0.35) && m_LineStyle.Equals(other.m_LineStyle))
            {
                return true;
            }
            return false;
        }
    }
}
