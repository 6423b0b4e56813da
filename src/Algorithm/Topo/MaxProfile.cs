/*
 * Builds the outer outline of planar curves. Both constructors flatten the curves into lines,
 * merge collinear pieces and sort them. Each line is then mapped into a local frame made from the
 * first curve's direction and start and stored reversed in m_LocalLines. OutLine cuts the local
 * lines at junctions and walks the outer boundary, and the result goes back to the world through
 * the inverse transform at the first curve's start. The constructor without point3 first keeps
 * only lines past CombineLine's RightValues and also sets WLoop and WCurveloop. Fit2ArcCurve
 * copies every line loop into WCurveLoops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TTransform = Autodesk.Revit.DB.Transform;
using TXYZ = Autodesk.Revit.DB.XYZ;
using TLine = Autodesk.Revit.DB.Line;
using SybeZa.Algorithm.Space;
using SybeZa.GeometricTool;
using System.Runtime.CompilerServices;
using SybeZa.Algorithm.Space.Direction;
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm.Topo
{
    class MaxProfile
    {
        /// <summary>
        /// Lines in the local frame, each stored end to start; OutLine reads them.
        /// </summary>
        private List<TLine> m_LocalLines = new List<TLine>();
        private List<List<TLine>> m_wLineLoops = new List<List<TLine>>();
        /// <summary>
        /// Set only by MaxProfile(curves), and only when at least two lines were kept; otherwise
        /// null.
        /// </summary>
        private List<TLine> m_wLoop;
        private List<Curve> m_wCurveLoop;
        private List<List<Curve>> m_curveLoops = new List<List<Curve>>();
        public List<List<TLine>> WLineLoops
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_wLineLoops; }
        }
        public List<Line> WLoop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_wLoop; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_wLoop = value; }
        }
        public List<Curve> WCurveloop
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_wCurveLoop; }
        }
        public List<List<Curve>> WCurveLoops
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_curveLoops; }
        }

        /// <summary>
        /// 轮廓最大化,不带取点
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MaxProfile(List<Curve> curves)
        {
            List<TLine> srcLines = new List<TLine>();
            TransForm3D transForm3 = new TransForm3D(curves[0].GetEndPoint(1) - curves[0].GetEndPoint(0), curves[0].GetEndPoint(0), HWUtils.m_doc);
            List<TLine> newLines = new List<TLine>();
            foreach (Curve p in curves)
            {
                if (p as TLine != null)
                {
                    newLines.Add(p as TLine);
                    continue;
                }
                HWUtils.Curve2Lines(p, newLines);
            }

            HWUtils.RemoveCollinearLines(newLines, out srcLines);

            TTransform transform;

            // l sorts after s when s's end lies counterclockwise of l's direction (positive Z),
            // before it when clockwise, and equal within 1e-3.
            srcLines.Sort((l, s) =>
            {
                XYZ p = (l.GetEndPoint(1) - l.GetEndPoint(0)).CrossProduct(s.GetEndPoint(1) - l.GetEndPoint(0));
                if (p.Z.IsAlmostEquals(0.0, 1e-3))
                {
                    return 0;
                }
                else if (p.Z > 0)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            });
            foreach (TLine line in srcLines)
            {
                // Each line is mapped with the transform at its own start point.
                transform = transForm3.getCoordinateTransForm(line.GetEndPoint(0));
                m_LocalLines.Add(TLine.CreateBound(transform.OfPoint(line.GetEndPoint(1)), transform.OfPoint(line.GetEndPoint(0))));
            }
            
            // With fewer than three local lines, every merged line is mapped again with the
            // transform at its end point and appended. Two lines thus become four entries, both
            // mappings of each.
            if(!(m_LocalLines.Count > 2))
            {
                foreach (TLine line in srcLines)
                {
                    transform = transForm3.getCoordinateTransForm(line.GetEndPoint(1));
                    m_LocalLines.Add(TLine.CreateBound(transform.OfPoint(line.GetEndPoint(1)), transform.OfPoint(line.GetEndPoint(0))));

                }
            }
            
            List<TLine> values = new List<TLine>();
            CombineLine combineLine = new CombineLine(m_LocalLines, 0.5, 0.0, null);
            foreach (TLine p in m_LocalLines)
            {
                // Lines whose origin Y is at or above RightValues().Y are kept; when fewer than
                // two pass, the same test is tried on X.
                if (p.Origin.Y >= combineLine.RightValues().Y)
                {
                    values.Add(p);
                }
            }
            if (values.Count < 2)
            {
                values.Clear();
                foreach (TLine p in m_LocalLines)
                {
                    if (p.Origin.X >= combineLine.RightValues().X)
                    {
                        values.Add(p);
                    }
                }
            }
            // With at most one kept line no loop is built, WLoop stays null and WCurveloop ends up
            // null.
            if (values.Count > 1)
            {
                // The outline of the kept lines, back in the world.
                transform = transForm3.getCoordinateTransForm(curves[0].GetEndPoint(0)).Inverse;
                m_wLineLoops.Add(m_wLoop = OutLine(values).Select(l => l.CreateTransformed(transform) as TLine).ToList());
            }
            Fit2ArcCurve();
            m_wCurveLoop = m_curveLoops.FirstOrDefault();
        }

        /// <summary>
        /// Outline of plan lines, counterclockwise: from the lowest point, each step takes the edge
        /// turning most to the right (ClockWiseMatch), until it is back at the start.
        /// </summary>
        private static List<TLine> OutLine(List<TLine> lines)
        {
            List<TLine> outLine = new List<TLine>();
            // Each line is cut where another line ends on it (a junction that merged collinear
            // pieces hide) or crosses it, so the walk can turn there.
            List<XYZ> ends = lines.SelectMany(l => new[] { l.GetEndPoint(0), l.GetEndPoint(1) }).Concat(lines.SelectMany(a => lines.Select(b =>
                a.Intersect(b, out IntersectionResultArray r) == SetComparisonResult.Overlap ? r.get_Item(0).XYZPoint : null)).Where(p => p != null)).ToList();
            lines = lines.SelectMany(l =>
            {
                List<XYZ> cuts = new List<XYZ>();
                // Points within 1e-6 of the line are taken by distance from its start, repeats
                // dropped, and consecutive pairs become pieces. Example: (0,0,0)–(4,0,0), with
                // another line ending at (1,0,0) and one crossing at (3,0,0), gives cuts at X 0,
                // 1, 3, 4 and three pieces.
                foreach (XYZ p in ends.Where(p => l.Distance(p) < 1e-6).OrderBy(p => (p - l.GetEndPoint(0)).GetLength()))
                {
                    if (cuts.Count == 0 || !cuts.Last().IsAlmostEqualTo(p)) cuts.Add(p);
                }
                return cuts.Skip(1).Select((p, i) => TLine.CreateBound(cuts[i], p));
            }).ToList();
            // The lowest point, leftmost among equals, lies on the outer boundary; the walk starts
            // there with back set to (0,−1).
            XYZ start = lines.SelectMany(l => new[] { l.GetEndPoint(0), l.GetEndPoint(1) }).OrderBy(p => p.Y).ThenBy(p => p.X).First(), cur = start;
            XY back = new XY(0, -1);
            do
            {
                // Every piece touching cur becomes an edge leaving cur, so all candidates are
                // compared from the same point.
                List<ClockWiseMatch> matches = lines.Where(l => l.GetEndPoint(0).IsAlmostEqualTo(cur) || l.GetEndPoint(1).IsAlmostEqualTo(cur)).Select(l => new ClockWiseMatch(
                    l.GetEndPoint(0).IsAlmostEqualTo(cur) ? new TopoEdge(l.GetEndPoint(0), l.GetEndPoint(1)) : new TopoEdge(l.GetEndPoint(1), l.GetEndPoint(0)))).ToList();
                // The way back (angle 0 or NaN by rounding) counts as a full turn.
                matches.ForEach(m => m.Angle = back.CalAngle(m.Dir) > 1e-9 ? back.CalAngle(m.Dir) : 2 * Math.PI);
                // The smallest angle wins, and a tie goes to the earlier match because OrderBy is
                // stable.
                TopoEdge next = matches.OrderBy(m => m.Angle).First().TopoEdge;
                // A piece that goes straight on lengthens the edge before it.
                bool straightOn = outLine.Count > 0 && outLine.Last().Direction.IsAlmostEqualTo((next.EdgeKey.end - next.EdgeKey.start).Normalize());
                XYZ from = straightOn ? outLine.Last().GetEndPoint(0) : next.EdgeKey.start;
                if (straightOn) outLine.RemoveAt(outLine.Count - 1);
                outLine.Add(TLine.CreateBound(from, next.EdgeKey.end));
                // back becomes the reverse of the chosen edge, so the next angles are measured
                // from the direction the walk came from.
                back = new XY(-next.Direction.X, -next.Direction.Y);
                cur = next.EdgeKey.end;
            } while (!cur.IsAlmostEqualTo(start) && outLine.Count < 2 * lines.Count);
            return outLine;
        }

        /// <summary>
        /// 轮廓最大化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MaxProfile(List<Curve> curves, XYZ point3)
        {
            List<TLine> srcLines = new List<TLine>();
            TransForm3D transForm3 = new TransForm3D(curves[0].GetEndPoint(1) - curves[0].GetEndPoint(0), curves[0].GetEndPoint(0), HWUtils.m_doc);

            List<TLine> newLines = new List<TLine>();
            foreach (Curve p in curves)
            {
                if (p as TLine != null)
                {
                    newLines.Add(p as TLine);
                    continue;
                }
                HWUtils.Curve2Lines(p, newLines);
            }
            HWUtils.RemoveCollinearLines(newLines, out srcLines);
            TTransform transform;
            srcLines.Sort((l, s) =>
            {
                XYZ p = (l.GetEndPoint(1) - l.GetEndPoint(0)).CrossProduct(s.GetEndPoint(1) - l.GetEndPoint(0));
                if (Math.Abs(p.Z) < 1e-3)
                {
                    return 0;
                }
                else if (p.Z > 0)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            });

            foreach (TLine line in srcLines)
            {
                transform = transForm3.getCoordinateTransForm(line.GetEndPoint(0));
                m_LocalLines.Add(TLine.CreateBound(transform.OfPoint(line.GetEndPoint(1)), transform.OfPoint(line.GetEndPoint(0))));
            }

            // Same fallback as MaxProfile(curves): with fewer than three local lines, each line is
            // mapped again at its end and appended.
            if (m_LocalLines.Count < 3)
            {
                foreach (TLine line in srcLines)
                {
                    transform = transForm3.getCoordinateTransForm(line.GetEndPoint(1));
                    m_LocalLines.Add(TLine.CreateBound(transform.OfPoint(line.GetEndPoint(1)), transform.OfPoint(line.GetEndPoint(0))));

                }
            }

            // The outline of the local lines, back in the world, is the loop (the walk of MaxProfile(curves)).
            transform = transForm3.getCoordinateTransForm(curves[0].GetEndPoint(0)).Inverse;
            m_wLineLoops.Add(OutLine(m_LocalLines).Select(l => l.CreateTransformed(transform) as TLine).ToList());
            // Loops are ordered by the side of point3 on which the line before the first line not
            // passing through point3 ends; the loop is closed, so the line before the first one is
            // the last one.
            Func<List<TLine>, XYZ> end = l => l[(l.FindIndex(r => !HWUtils.IsPointOnSegment(point3, r)) + l.Count - 1) % l.Count].GetEndPoint(1);
            m_wLineLoops.Sort((p, s) =>
            {
                // p sorts after s when point3 lies counterclockwise of the vector from p's end to
                // s's end.
                return (end(s) - end(p)).CrossProduct(point3 - end(p)).Z.CompareTo(0);
            });
            Fit2ArcCurve();
        }

        /// <summary>
        /// 将线拟合
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Fit2ArcCurve()
        {
            foreach (List<TLine> p in m_wLineLoops)
            {
                List<Curve> tem = new List<Curve>();
                foreach (TLine l in p)
                {
                    // Each line is copied into a new bound line between the same ends, so the
                    // curve loops mirror the line loops and hold no arcs.
                    tem.Add(TLine.CreateBound(l.GetEndPoint(0), l.GetEndPoint(1)));
                }
                m_curveLoops.Add(tem);
            }
        }

    }
}
