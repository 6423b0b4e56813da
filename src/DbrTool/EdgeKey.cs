/*
 * Holds an edge's start and end points in the order given, so a key also fixes the edge's
 * direction.
 */
using Autodesk.Revit.DB;

namespace SybeZa.DbrTool
{
    /// <summary>
    /// 拓扑边的键：起点和终点
    /// </summary>
    public class EdgeKey
    {
        public XYZ start;
        public XYZ end;

        public EdgeKey(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }
    }
}
