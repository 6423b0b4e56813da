using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    internal class LoopGeomtory
    {
        public List<VexterNode> m_VexterNodes;

        public LoopGeomtory(CurveLoop loop)
        {
            // baseV takes the minimum X, Y and Z separately, so it is a bounding-box corner and
            // need not be a vertex.
            var startPoints = loop.ToList().Select(a => a.GetEndPoint(0)).ToList();
            var lstxs = startPoints.Select(a => a.X).ToList();
            lstxs.Sort();
            var lstys = startPoints.Select(a => a.Y).ToList();
            lstys.Sort();
            var lszs = startPoints.Select(a => a.Z).ToList();
            lszs.Sort();
            XYZ baseV = new XYZ(lstxs.First(), lstys.First(), lszs.First());

            List<VexterNode> nodes = new List<VexterNode>();

            // 先乱序
            foreach (var curve in loop)
            {
                foreach (var baseVx in curve.GetEndPoints())
                {
                    // Shared endpoints of neighbouring curves are stored once; the style kept
                    // comes from the first curve that reaches the point.
                    var findVexter = nodes.FirstOrDefault(p => p.m_Vector.IsAlmostEqualTo(baseVx));
                    if (findVexter != null)
                    {
                        continue;
                    }
                    VexterNode node = new VexterNode(baseVx, curve.LineStyle());
                    nodes.Add(node);
                }
            }

            // 排序 (vertices as far from the corner, e.g. two corners of a square, by X then Y, so
            // the order does not depend on where or which way the loop runs)
            m_VexterNodes = nodes.OrderBy(p => p.m_Vector.DistanceTo(baseV).Round(6)).ThenBy(p => p.m_Vector.X.Round(6)).ThenBy(p => p.m_Vector.Y.Round(6)).ToList();
        }

        public bool Compare(LoopGeomtory other, bool isContainsReflect)
        {
            if (this.IsEquals(other, false))
            {
                return true;
            }
            else if (isContainsReflect && !m_VexterNodes[0].m_Vector.IsAlmostEqualTo(other.m_VexterNodes[0].m_Vector, MathTool.GetTol2()) && this.IsEquals(other, true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrored: pairs this loop's vertices with other's mirrored ones, both sorted by distance
        /// from their own box corner. Both lists must have the same count.
        /// </summary>
        private bool IsEquals(LoopGeomtory other, bool isReflect)
        {
            if (m_VexterNodes.Count != other.m_VexterNodes.Count)
            {
                return false;
            }
            else
            {
                if (isReflect)
                {
                    var point = other.m_VexterNodes[0].m_Vector;
                    // Mirrors across the line through both loops' first vertices (Compare skips
                    // this test when those coincide).
                    var lsts = other.m_VexterNodes.Select(r => r.m_Vector.Reflect(Line.CreateBound(m_VexterNodes[0].m_Vector, point))).ToList();
                    var xs = lsts.Select(r => r.X).ToList();
                    xs.Sort();
                    var ys = lsts.Select(r => r.Y).ToList();
                    ys.Sort();
                    var zs = lsts.Select(r => r.Z).ToList();
                    zs.Sort();
                    var baseP = new XYZ(xs.First(), ys.First(), zs.First());

                    //找到loopb 与 loopa 第一个顶点对应的点 (the mirrored vertices sorted as this loop's are)
                    var verses = lsts.OrderBy(a => a.DistanceTo(baseP).Round(6)).ThenBy(a => a.X.Round(6)).ThenBy(a => a.Y.Round(6)).Select(a => lsts.IndexOf(a)).ToList();
                    for (int i = 0; i < m_VexterNodes.Count; i++)
                    {
                        var verse = verses[i];
                        var thisVerse = m_VexterNodes[i];
                        var otherVerse = other.m_VexterNodes[verse];
                        XYZ vect = otherVerse.m_Vector;
                        if (thisVerse.m_Vector.IsAlmostEqualTo(vect.Reflect(Line.CreateBound(m_VexterNodes[0].m_Vector, other.m_VexterNodes[0].m_Vector)), 0.35) == false)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    // Each vertex of either loop must have one of the other's within the tolerance,
                    // whichever way near-equal distances (two corners of a square a little off) were sorted.
                    return m_VexterNodes.All(a => other.m_VexterNodes.Any(b => a.m_Vector.IsAlmostEqualTo(b.m_Vector, 0.35)))
                        && other.m_VexterNodes.All(b => m_VexterNodes.Any(a => a.m_Vector.IsAlmostEqualTo(b.m_Vector, 0.35)));
                }
            }
        }
    }
}
