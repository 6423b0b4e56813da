/*
 * Turns a list of curves into profile lines. Straight curves are copied as bound lines, other
 * curves become tessellation chords, and all of them go into m_locLines, which is then sorted by a
 * cross-product side test. DoPreValid walks m_srcCurves in list order. It checks that neighbours
 * touch and meet end to start within 1e-9, closing back to the first curve. LoopRelation maps each
 * following line into a frame built from the first two lines, groups the lines that run along
 * local +Z, and builds oriented lists from the rest. Both depend on state the constructor sets
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TTransform = Autodesk.Revit.DB.Transform;
using TXYZ = Autodesk.Revit.DB.XYZ;
using TLine = Autodesk.Revit.DB.Line;
using SybeZa.GeometricTool;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm.Topo
{
    class FaceProfile
    {
        List<Curve> m_srcCurves;
        /// <summary>
        /// Start point of each chord that Curve2Curves stores, taken after any reversal; lines
        /// copied from straight curves add nothing here.
        /// </summary>
        List<TXYZ> m_points;
        List<TLine> m_locLines;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FaceProfile(List<Curve> curves)
        {
            m_srcCurves = curves;
            m_points = new List<TXYZ>();
            m_locLines = new List<TLine>();
            foreach (Curve curve in curves)
            {
                if (curve as TLine != null)
                {
                    m_locLines.Add(TLine.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1)));
                    continue;
                }
                Curve2Curves(curve);
            }
            // The comparison gives the sign of the Z of (l direction × (s end − l start)).
            // Example: l from (0,0,0) to (1,0,0) and s ending at (2,−1,0) give Z −1, so s sorts
            // before l. An end on the counterclockwise side sorts s after l, and an end on l's
            // line compares equal.
            m_locLines.Sort((s, l) =>
            {
                return (l.GetEndPoint(1) - l.GetEndPoint(0)).CrossProduct(s.GetEndPoint(1) - l.GetEndPoint(0)).Z.CompareTo(0.0);
            });
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Curve2Curves(Curve curve)
        {
            List<XYZ> xyzArray = curve.Tessellate();
            for (int k = 0; k < xyzArray.Count - 1; ++k)
            {
                XYZ pt1 = xyzArray[k];
                XYZ pt2 = xyzArray[k + 1];
                if (!pt1.IsAlmostEqualTo(pt2))
                {
                    TLine l = TLine.CreateBound(pt1, (curve is Arc arc && arc.Radius.IsAlmostEquals(0.0)) ? (pt2 + pt1) * 0.5 : pt2);
                    // The chord is stored as built when this Z is zero or positive and reversed
                    // otherwise; m_points gets the start of whichever line is stored.
                    if ((pt2 - pt1).Normalize().CrossProduct(l.GetEndPoint(1) - pt1).Z >= 0.0)
                    {
                        m_locLines.Add(l);
                        m_points.Add(l.GetEndPoint(0));
                    }
                    else
                    {
                        m_locLines.Add(TLine.CreateBound(l.GetEndPoint(1), l.GetEndPoint(0)));
                        m_points.Add(l.GetEndPoint(1));
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Checks that the source curves chain in list order into a closed loop. The first curve
        /// after each curve that touches it must be the next one, and the neighbouring endpoints
        /// must meet within 1e-9.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DoPreValid()
        {
            int i = 0;
            foreach (Curve curve in m_srcCurves)
            {
                // Searches from the curve after i for the first curve that, without being Equal to
                // curve, overlaps it at an intersection point not outside curve; Intersect is
                // called on a clone of curve.
                int k = m_srcCurves.FindIndex(i + 1, p =>
                  {
                      IntersectionResultArray presultArray;
                      if (!p.Equals(curve) && (curve.Clone().Intersect(p, out presultArray) == SetComparisonResult.Overlap))
                      {
                          foreach (IntersectionResult presult in presultArray)
                          {
                              if ((presult != null) && (!curve.IsOutside(presult.XYZPoint)))
                              {
                                  return true;
                              }
                          }
                      }
                      return false;
                  });
                if (k != -1)
                {
                    if (k < (m_srcCurves.Count - 1))
                    {
                        if (i != k - 1)
                        {
                            return false;
                        }
                        // For the first curve the previous neighbour is the last curve, so the
                        // loop must close: the last curve's end meets the first curve's start.
                        if (k == 1)
                        {
                            if ((m_srcCurves.Last().GetEndPoint(1) - curve.GetEndPoint(0)).GetLength() > 1e-9)
                            {
                                return false;
                            }
                        }
                        else if (k > 1)
                        {
                            // Here k−2 equals i−1, the curve before the current one, and its end
                            // must meet the current start.
                            if ((m_srcCurves[k - 2].GetEndPoint(1) - curve.GetEndPoint(0)).GetLength() > 1e-9)
                            {
                                return false;
                            }
                        }
                        if ((m_srcCurves[k].GetEndPoint(0) - curve.GetEndPoint(1)).GetLength() > 1e-9)
                        {
                            return false;
                        }
                        else
                        {
                            i = k;
                            continue;
                        }
                    }
                    else
                    {
                        // Reaching the last curve as a neighbour ends the scan; the chain is
                        // checked below.
                        break;
                    }
                }
                return false;
            }
            // When the chain reached the second-to-last curve, the last curve must start where it
            // ends, and end where the first curve starts. A chain that reached the last curve from
            // an earlier one skipped the curves between.
            if (i == m_srcCurves.Count - 2)
            {
                if ((m_srcCurves.Last().GetEndPoint(0) - m_srcCurves.GetRange(0, m_srcCurves.Count - 1).Last().GetEndPoint(1)).GetLength() > 1e-9)
                {
                    return false;
                }
                if ((m_srcCurves.Last().GetEndPoint(1) - m_srcCurves[0].GetEndPoint(0)).GetLength() > 1e-9)
                {
                    return false;
                }
            }
            // Example with 4 curves: the searches find k=1, then 2, then 3, which is the last
            // index and breaks with i=2, so the closing checks decide the result. With 2 curves
            // the first search finds k=1 at once and i stays 0. A single curve finds no neighbour
            // and gives false.
            return i == m_srcCurves.Count - 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<List<TLine>>> LoopRelation()
        {
            List<TLine> srcLines = new List<TLine>();
            TransForm3D transForm3 = null;
            TTransform transform;
            List<List<List<TLine>>> fValues = new List<List<List<TLine>>>();
            List<List<List<TLine>>> values = new List<List<List<TLine>>>();
            int index = 0;

            do
            {
                // The frame is made once, from the cross product of the second line's direction
                // with the vector from its start to the first line's start, placed at the first
                // line's end. With fewer than two lines in m_locLines the indexing throws.
                if (index == 0)
                {
                    transForm3 = new TransForm3D((m_locLines[1].GetEndPoint(1) - m_locLines[1].GetEndPoint(0)).CrossProduct(m_locLines[0].GetEndPoint(0) - m_locLines[1].GetEndPoint(0)),
                    m_locLines[0].GetEndPoint(1), HWUtils.m_doc);
                }
                if (index < m_locLines.Count - 1)
                {
                    // Each step takes the transform at the end of the current line and applies it
                    // to both ends of the following line, with the ends swapped. The last line
                    // pairs with the first.
                    transform = transForm3.getCoordinateTransForm(m_locLines[index].GetEndPoint(1));
                    srcLines.Add(TLine.CreateBound(transform.OfPoint(m_locLines[index + 1].GetEndPoint(1)), transform.OfPoint(m_locLines[index + 1].GetEndPoint(0))));
                }
                else
                {
                    transform = transForm3.getCoordinateTransForm(m_locLines[index].GetEndPoint(1));
                    srcLines.Add(TLine.CreateBound(transform.OfPoint(m_locLines[0].GetEndPoint(1)), transform.OfPoint(m_locLines[0].GetEndPoint(0))));
                }
            } while (++index < m_locLines.Count);
            // First pass: only lines whose local unit direction is almost +Z are grouped. A line
            // goes after a group member that ends where it starts, or before one that starts where
            // it ends, within 1e-9; otherwise it opens a new group.
            foreach (TLine line in srcLines)
            {
                if (!line.Direction.Z.IsAlmostEquals(1))
                {
                    continue;
                }
                bool b = false;
                foreach (List<List<TLine>> lines in values)
                {
                    int k = lines[0].FindIndex(p => (line.GetEndPoint(0) - p.GetEndPoint(1)).GetLength() < 1e-9);
                    if (k >= 0)
                    {
                        lines[0].Insert(k + 1, line);
                        b = true;
                        break;
                    }
                    k = lines[0].FindIndex(p => (line.GetEndPoint(1) - p.GetEndPoint(0)).GetLength() < 1e-9);
                    if (k >= 0)
                    {
                        lines[0].Insert(k, line);
                        b = true;
                        break;
                    }
                }
                if (!b)
                {
                    List<List<TLine>> lines = new List<List<TLine>>() { new List<TLine>() };
                    lines[0].Add(line);
                    values.Add(lines);
                }
            }

            // Second pass, per group: lines not along +Z that touch any group's line end to end
            // are added as they are, and the others are oriented against the average of the
            // group's start points.
            for (int i = 0; i < values.Count; ++i)
            {
                List<List<TLine>> lines = new List<List<TLine>>() { new List<TLine>() };
                int j = 0;
                foreach (TLine line in values[i][0])
                {
                    if (line.Direction.Z.IsAlmostEquals(1))
                    {
                        continue;
                    }
                    bool b = false;
                    foreach (List<List<TLine>> lines1 in values)
                    {
                        if (lines1[0].FindIndex(p => (line.GetEndPoint(0) - p.GetEndPoint(1)).GetLength() < 1e-9) >= 0)
                        {
                            lines[0].Add(line);
                            b = true;
                            break;
                        }
                        else if (lines1[0].FindIndex(p => (line.GetEndPoint(1) - p.GetEndPoint(0)).GetLength() < 1e-9) >= 0)
                        {
                            lines[0].Add(line);
                            b = true;
                            break;
                        }
                    }
                    if (b)
                    {
                        continue;
                    }
                    List<TXYZ> starts = values[i][0].Select(p => p.GetEndPoint(0)).ToList();
                    TXYZ center = new TXYZ(starts.Average(p => p.X), starts.Average(p => p.Y), starts.Average(p => p.Z));
                    // Example: origin (0,0,0), centre (0,1,0), direction (1,0,0) give
                    // (0,1,0)×(1,0,0) with Z −1, so the line is reversed. The added line then has
                    // the centre on its clockwise side.
                    if ((center - line.Origin).Normalize().CrossProduct(line.Direction).Z < 0)
                    {
                        lines[j].Add(TLine.CreateBound(line.GetEndPoint(1), line.GetEndPoint(0)));
                    }
                    else
                    {
                        lines[j].Add(line);
                    }
                }
                // Only groups that produced at least one line are returned; j stays 0, so each
                // returned group holds one list.
                if (lines[j].Count > 0)
                {
                    fValues.Add(lines);
                }

            }
            return fValues;
        }
    }
}
