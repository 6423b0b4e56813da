/*
 * Turns a set of Revit lines into chains of linked CEdge nodes and back into output lines, and
 * separately picks a point inside the lines' plan extent. CombinePre appends to m_pts. CombineDo
 * reads m_pts and m_lines to build m_edges. Convert2Lines reads m_edges and each node's m_next to
 * fill m_outPts and m_outLines, which OutLines exposes. Each step therefore needs the lists the
 * one before it fills, and points are matched with IsAlmostEqualTo at a 0.003 tolerance
 * throughout.
 */
using SybeZa.DbrTool;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm.Topo
{
    internal class CombineLine
    {
        /// <summary>
        /// The caller's list itself is kept rather than a copy, so lines that CombineDo removes
        /// also disappear from the caller's list.
        /// </summary>
        private List<Autodesk.Revit.DB.Line> m_lines;
        private List<Autodesk.Revit.DB.XYZ> m_pts;
        private List<CEdge> m_edges;
        private List<Autodesk.Revit.DB.XYZ> m_outPts; //输出点
        private List<Autodesk.Revit.DB.Line> m_outLines; //输出直线
        public List<Autodesk.Revit.DB.Line> OutLines
        {
            get => m_outLines;
        }
        public CombineLine(List<Autodesk.Revit.DB.Line> lines)
        {
            m_lines = lines;
        }

        private double m_xRate;
        private double m_yRate;
        private Autodesk.Revit.DB.Transform m_transform;

        /// <summary>
        /// xRate and yRate place RightValues within the plan box of the lines' endpoints;
        /// transform (may be null) maps that point.
        /// </summary>
        public CombineLine(List<Autodesk.Revit.DB.Line> lines, double xRate, double yRate, Autodesk.Revit.DB.Transform transform) : this(lines)
        {
            m_xRate = xRate;
            m_yRate = yRate;
            m_transform = transform;
        }

        /// <summary>
        /// Interpolates between the lowest and highest endpoint X and Y by m_xRate and m_yRate, and
        /// uses the lowest endpoint Z. For example, X from 0 to 10 and Y from 2 to 6 with rates 0.5
        /// and 0.25 give (5, 3, minZ). With the one-argument constructor both rates are 0, so the
        /// result is the box's lower-left corner. An empty m_lines makes Min throw.
        /// </summary>
        public Autodesk.Revit.DB.XYZ RightValues()
        {
            List<Autodesk.Revit.DB.XYZ> pts = m_lines.SelectMany(p => new[] { p.GetEndPoint(0), p.GetEndPoint(1) }).ToList();
            double minX = pts.Min(p => p.X), minY = pts.Min(p => p.Y);
            Autodesk.Revit.DB.XYZ pt = new Autodesk.Revit.DB.XYZ(minX + (pts.Max(p => p.X) - minX) * m_xRate, minY + (pts.Max(p => p.Y) - minY) * m_yRate, pts.Min(p => p.Z));
            return m_transform == null ? pt : m_transform.OfPoint(pt);
        }

        private void InitialCEdge(CEdge curEdge, Autodesk.Revit.DB.XYZ curPt,
           CEdge preEdge, CEdge nextEdge)
        {
            curEdge.m_curPt = curPt;
            curEdge.m_prev = preEdge;
            curEdge.m_next = nextEdge;
        }

        /// <summary>
        /// Works on a snapshot of m_pts so that appending to m_pts leaves the loop bounds
        /// unchanged. For each ordered pair of different points, curPt is appended again whenever
        /// it lies outside the 0.002 by 0.002 square centred on comparePt. Three points all farther
        /// apart than that are each appended twice, growing m_pts from 3 to 9.
        /// </summary>
        private void CombinePre()
        {
            List<Autodesk.Revit.DB.XYZ> combinePts = m_pts.ToList();
            for (int i = 0; i < combinePts.Count; i++)
            {
                Autodesk.Revit.DB.XYZ curPt = combinePts[i];
                for (int j = 0; j < combinePts.Count; j++)
                {
                    if (j == i)
                        continue;
                    Autodesk.Revit.DB.XYZ comparePt = combinePts[j];
                    if(!TopoCommon.IsPointOnPt1AndPt2(
                        curPt, comparePt.Add(
                            new Autodesk.Revit.DB.XYZ(0.001,0.001,0))
                    ,comparePt.Add(new Autodesk.Revit.DB.XYZ(-0.001, -0.001, 0))))
                    {
                        m_pts.Add(curPt);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// A point already held by a node (within 0.003) is skipped. Otherwise, lines with an
        /// endpoint at that point contribute their far endpoint as new nodes in m_edges, and each
        /// such line is removed from m_lines so it is not matched again.
        /// </summary>
        private void CombineDo()
        {
            for (int i = 0; i < m_pts.Count; i++)
            {
                Autodesk.Revit.DB.XYZ curPt = m_pts[i];
                bool bFind = false;
                for (int j = 0; j < m_edges.Count; j++)
                {
                    if (m_edges[j].m_curPt.IsAlmostEqualTo(curPt, 0.003))
                    {
                        bFind = true;
                        break;
                    }
                }

                if (bFind)
                    continue;

                CEdge curEdge = new CEdge();
                CEdge prevEdge = new CEdge();
                CEdge nextEdge = new CEdge();
                Autodesk.Revit.DB.XYZ pt;
                Autodesk.Revit.DB.Line curLine = null;
                for (int j = 0; j < m_lines.Count; j++)
                {
                    if (m_lines[j].GetEndPoint(0).IsAlmostEqualTo(curPt,0.003))
                    {
                        pt = m_lines[j].GetEndPoint(1);
                        curLine = m_lines[j];
                    }
                    else if (m_lines[j].GetEndPoint(1).IsAlmostEqualTo(curPt,0.003))
                    {
                        pt = m_lines[j].GetEndPoint(0);
                        curLine = m_lines[j];
                    }
                    else
                        continue;
                    // The filled node becomes prevEdge, and nextEdge keeps the first node of the
                    // run, because its m_curPt is null only until then. A fresh node carrying the
                    // same point takes its place.
                    prevEdge = curEdge;
                    curEdge.m_curPt = pt;
                    if (nextEdge.m_curPt == null)
                        nextEdge = curEdge;
                    curEdge = new CEdge();
                    curEdge.m_curPt = pt;
                    m_edges.Add(prevEdge);
                    m_lines.Remove(curLine);
                    // When j reaches the last remaining line, the pending node is linked after
                    // prevEdge and back to the run's first node. Setting j to -1 then restarts the
                    // scan from the first remaining line with new nodes.
                    if (j == m_lines.Count - 1)
                    {
                        curEdge.m_prev = prevEdge;
                        curEdge.m_next = nextEdge;
                        prevEdge.m_next = curEdge;
                        m_edges.Add(curEdge);
                        prevEdge = new CEdge();
                        nextEdge = new CEdge();
                        curEdge = new CEdge();
                        j = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Every edge needs m_next set, because its next node's point is the line's second end.
        /// Both ends are added to m_outPts only when no stored point lies within 0.003.
        /// Line.CreateBound rejects ends closer than Revit's short-curve tolerance.
        /// </summary>
        private void Convert2Lines()
        {
            for (int i = 0; i < m_edges.Count; i++)
            {
                Autodesk.Revit.DB.XYZ curPt1 = m_edges[i].m_curPt;
                Autodesk.Revit.DB.XYZ curPt2 = m_edges[i].m_curPt;
                bool b = false;
                for (int j = 0; j < m_outPts.Count; j++)
                {
                    if (m_edges[i].m_curPt.IsAlmostEqualTo(m_outPts[j], 0.003))
                    {
                        b = true;
                        break;
                    }
                }

                if (!b)
                    m_outPts.Add(curPt1);

                curPt2 = m_edges[i].m_next.m_curPt;
                b = false;
                for (int j = 0; j < m_outPts.Count; j++)
                {
                    if (m_edges[i].m_next.m_curPt.IsAlmostEqualTo(m_outPts[j], 0.003))
                    {
                        b = true;
                        break;
                    }
                }

                if (!b)
                    m_outPts.Add(curPt2);

                Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(curPt1, curPt2);
                m_outLines.Add(line);
            }
        }

        private class CEdge
        {
            internal Autodesk.Revit.DB.XYZ m_curPt;
            internal CEdge m_prev;
            internal CEdge m_next;
        }
    }
}
