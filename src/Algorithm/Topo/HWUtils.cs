/*
 * Static helpers for planar profiles in a Revit document. They flatten curves into line segments,
 * merge collinear pieces, test points on segments, compute a shoelace area and draw model curves
 * on a sketch plane. Thin wrappers build MinProfile, MaxProfile and FaceProfile objects and return
 * their loops. CalcuArea and MaxProfile both pass through Curve2Lines and RemoveCollinearLines, so
 * a tolerance changed there changes their results. The static m_doc is handed to every TransForm3D
 * created by CalcuArea, MaxProfile and FaceProfile.
 */
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;
using tRectangle = System.Windows.Shapes.Rectangle;
using System.IO;
using Autodesk.Revit.DB;
using TTransform = Autodesk.Revit.DB.Transform;
using TXYZ = Autodesk.Revit.DB.XYZ;
using TLine = Autodesk.Revit.DB.Line;
using SybeZa.Algorithm.Space;
using SybeZa.Algorithm.Space.Direction;
using System.Runtime.CompilerServices;

namespace SybeZa.Algorithm.Topo
{
    public class HWUtils
    {
        /// <summary>
        /// Document passed to TransForm3D by CalcuArea, MaxProfile and FaceProfile; nothing in
        /// these helpers assigns it.
        /// </summary>
        static public Document m_doc;

        /// <summary>
        /// The plane normal from the first line's start and the first later line not in line with it.
        /// </summary>
        static TXYZ PlaneNormal(List<TLine> lines) => lines.Skip(1)
            .Select(l => (l.GetEndPoint(1) - lines[0].GetEndPoint(0)).CrossProduct(l.GetEndPoint(0) - lines[0].GetEndPoint(0)))
            .First(n => !n.IsZeroLength()).Normalize();

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DrawModelCurve(List<TLine> lines, Document doc)
        {
            // PlaneNormal throws when every later line lies in line with the first line's start,
            // because First then finds no non-zero cross product.
            TXYZ dirZ = PlaneNormal(lines);

            // A line in the plane is left out only when it lies on the first earlier line of its
            // direction (a repeat), so each side is drawn once and none is lost.
            List<TLine> given = lines.ToList();
            // RemoveAll changes the caller's list. The copy in given keeps the original order, so
            // FindIndex, with a count of IndexOf(l), looks only at lines that came before l.
            lines.RemoveAll(l =>
            {
                TXYZ dir = (l.GetEndPoint(1) - l.GetEndPoint(0));
                if (dir.IsAlmostEqualTo(TXYZ.Zero))
                {
                    return false;
                }
                // A line with a component along the normal leaves the plane and is dropped.
                if (!dir.IsAlmostNormalTo(dirZ))
                {
                    return true;
                }

                TLine opLine = l.CreateReversed() as TLine;
                int k = given.FindIndex(0, given.IndexOf(l), s =>
                {
                    if (s.EqualDir(l) || s.EqualDir(opLine))
                    {
                        return true;
                    }
                    return false;
                });
                if (k < 0)
                {
                    return false;
                }
                // Both ends of l must lie on that earlier line; a line of the same direction that
                // only partly overlaps it, or runs beside it, is kept.
                if (IsPointOnSegment(l.GetEndPoint(0), given[k]) && IsPointOnSegment(l.GetEndPoint(1), given[k]))
                {
                    return true;
                }
                return false;
            });
            // The plane passes through the start of the last line left after removal, with the
            // normal computed before removal.
            Autodesk.Revit.DB.SketchPlane destSketchPlane = Autodesk.Revit.DB.SketchPlane.Create(doc, SybeZa.CommonFunction.Utils.ExUtils.CreatePlane(dirZ, lines.Last().GetEndPoint(0)));
            foreach (TLine line in lines)
            {
                doc.Create.NewModelCurve(line, destSketchPlane);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> TranslationCurves(List<Curve> curves, XYZ point)
        {
            // point is a translation vector, not a target position.
            Transform transform = Transform.CreateTranslation(point);
            List<Curve> entitys = new List<Curve>();
            // If CreateTransformed throws, the exception is swallowed and only the curves
            // translated before it are returned, so the result can be shorter than the input.
            try
            {
                foreach (Curve curve in curves)
                {
                    entitys.Add(curve.CreateTransformed(transform));
                }

            }
            catch (Exception)
            {
            }
            
            return entitys;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawModelCurve(List<Curve> curves, Document doc)
        {
            // Lines go straight into newLines and every other curve is tessellated into it; arcs
            // are also kept in srcArcs.
            List<Arc> srcArcs = new List<Arc>();
            List<TLine> newLines = new List<TLine>();
            foreach (Curve curve in curves)
            {
                if (curve as Line != null)
                {
                    newLines.Add(curve as Line);
                    continue;
                }
                else if (curve as Arc != null)
                {
                    srcArcs.Add(curve as Arc);
                }
                Curve2Lines(curve, newLines);
            }

            // The plane is built as for a list of lines (chords of arcs included).
            XYZ normal = PlaneNormal(newLines);
            // The plane passes through the first line's start, and the curves are drawn on it as
            // given, arcs included.
            XYZ point = newLines[0].GetEndPoint(0);
            Autodesk.Revit.DB.SketchPlane destSketchPlane = Autodesk.Revit.DB.SketchPlane.Create(doc, SybeZa.CommonFunction.Utils.ExUtils.CreatePlane(normal, point));
            foreach (Curve curve in curves)
            {
                doc.Create.NewModelCurve(curve, destSketchPlane);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPointOnSegment(XYZ point, TLine line, double tole = 1E-9)
        {
            XYZ pt1 = line.GetEndPoint(0);
            XYZ pt2 = line.GetEndPoint(1);
            double dis1 = point.DistanceTo(pt1);
            double dis2 = point.DistanceTo(pt2);
            double dis = pt1.DistanceTo(pt2);
            // The point is accepted when the path through it exceeds the segment length by at most
            // tole. Example: segment (0,0,0)–(2,0,0) and point (1,1e-4,0) give an excess of about
            // 1e-8, rejected at the default 1e-9, while (1,3e-5,0) gives 9e-10 and passes. Near
            // the middle of a segment of length L, the accepted distance off the line is about
            // √(tole·L/2). A point on the line beyond an end fails by twice its overshoot.
            if ((dis1 + dis2 - dis) > tole)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalcuArea(List<Curve> curves)
        {
            List<TLine> srcLines = new List<TLine>();
            TransForm3D transForm3 = null;
            TTransform transform;
            List<TLine> newLines = new List<TLine>();
            double area = 0.0;
            foreach (Curve p in curves)
            {
                if (p as TLine != null)
                {
                    newLines.Add(p as TLine);
                    continue;
                }
                Curve2Lines(p, newLines);
            }

            // RemoveCollinearLines runs outside the try, so an empty curve list throws to the
            // caller from its read of lines[0].
            RemoveCollinearLines(newLines, out srcLines);
            try
            {
                // Two or fewer merged lines enclose no area, and 0.0 is returned.
                if (srcLines.Count > 2)
                {
                    transForm3 = new TransForm3D(srcLines[0].GetEndPoint(1) - srcLines[0].GetEndPoint(0),
                    srcLines[0].GetEndPoint(0), HWUtils.m_doc);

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
                        // Each term is x0·y1 − y0·x1 of the line's mapped ends (shoelace formula).
                        // Example: a unit square traced counterclockwise, (0,0)→(1,0)→(1,1)→(0,1),
                        // gives terms 0, 1, 1, 0, a sum of 2, and half of that is 1.
                        transform = transForm3.getCoordinateTransForm(line.GetEndPoint(0));
                        area += transform.OfPoint(line.GetEndPoint(0)).X * transform.OfPoint(line.GetEndPoint(1)).Y - transform.OfPoint(line.GetEndPoint(0)).Y * transform.OfPoint(line.GetEndPoint(1)).X;
                    }
                    // Half the sum, converted from square feet. Its sign follows the winding of
                    // the loop.
                    area *= 0.5;
                    area = UnitConvertHelper.ToPoint(area, DisplayUnitType.DUT_SQUARE_FEET);
                }
            }
            catch (Exception ex)
            {
                string str = "";
                int index = 0;
                curves.ForEach(p =>
                {
                    str += "\r\n线" + index++ + ":\r\n " + p.GetType().ToString() + p.GetEndPoint(0).toStrTip_mm(",起点：") + p.GetEndPoint(1).toStrTip_mm(",终点：");
                });

                // A failure is only written to the console, and the area summed up to that point
                // is returned as it stands.
                Console.WriteLine(ex.Message);
            }
            return area;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<TLine> Tesselate2Lines(List<Curve> curves)
        {
            List<TLine> srcLines = new List<TLine>();
            List<TLine> lines = new List<TLine>();
            foreach (Curve curve in curves)
            {
                if (curve as TLine != null)
                {
                    lines.Add(curve as TLine);
                    continue;
                }
                Curve2Lines(curve, lines);

            }
            // Every line, copied or tessellated, comes back reversed (end to start), in the same
            // list order.
            foreach (TLine line in lines)
            {
                XYZ pt2 = line.GetEndPoint(0);
                XYZ pt1 = line.GetEndPoint(1);
                TLine l = TLine.CreateBound(pt1, pt2);

                srcLines.Add(l);
            }
            return srcLines;
        }

        /// <summary>
        /// Appends the chords between consecutive tessellation points, and for a closed curve (a
        /// circle, unbound) the chord back to its start. Coincident points and chords
        /// shorter than 1e-9 are skipped because Line.CreateBound throws on curves that are too
        /// short.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Curve2Lines(Curve curve, List<TLine> lines)
        {
            List<XYZ> xyzArray = curve.Tessellate();
            if (!curve.IsBound) xyzArray.Add(xyzArray[0]);
            for (int k = 0; k < xyzArray.Count - 1; ++k)
            {
                XYZ pt1 = xyzArray[k];
                XYZ pt2 = xyzArray[k + 1];
                if (!pt1.IsAlmostEqualTo(pt2))
                {
                    TLine l = TLine.CreateBound(pt1, pt2);
                    if (!l.Length.IsAlmostEquals(0.0, 1E-09))
                    {
                        lines.Add(l);
                    }
                }
            }
            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsAlmostNearZero(double val, double tolerance = 1E-09)
        {
            return val.IsAlmostEquals(0.0, tolerance);
        }

        /// <summary>
        /// Keeps one representative per run of collinear pieces in outLines. Lines in the same or
        /// opposite direction as a kept line (EqualDir) that touch it or its group are gathered with
        /// it in lineX and later merged into one line over their extreme ends, in its place. lines must not be
        /// empty, because the do-while reads lines[0] first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveCollinearLines(List<Line> lines, out List<TLine> outLines)
        {
            outLines = new List<TLine>();
            List<List<TLine>> lineX = new List<List<TLine>>();
            // i walks lines once, passing over lines shorter than 1e-9 and lines whose end vector
            // is almost zero.
            int i = 0;
            do
            {
                TLine l = lines[i];
                if (l.Length.IsAlmostEquals(0.0, 1E-09))
                {
                    ++i;
                    continue;
                }
                // The first usable line is kept as it is, since there is nothing to compare it
                // with.
                if (outLines.Count == 0)
                {
                    outLines.Add(lines[i++]);
                    continue;
                }
                if (((l.GetEndPoint(1) - l.GetEndPoint(0)).IsAlmostEqualTo(XYZ.Zero)))
                {
                    ++i;
                    continue;
                }
                // A kept line matches when it has the same or opposite direction and l touches it,
                // or touches any member of the group it already leads, so a group can grow from
                // either end.
                int j = outLines.FindIndex(p =>
                {
                    if ((p.EqualDir(l) || p.EqualDir(l.CreateReversed() as TLine)) && (lineX.FirstOrDefault(g => g.Contains(p)) ?? new List<TLine> { p })
                        .Any(q => IsPointOnSegment(l.GetEndPoint(0), q) || IsPointOnSegment(l.GetEndPoint(1), q)))
                    {
                        return true;
                    }
                    return false;
                });
                // A collinear line is not added to outLines. It joins the lineX group that already
                // holds its matching kept line, or it starts a new group with that line.
                if (j != -1)
                {
                    TLine lj = outLines[j];
                    if (lineX.FindIndex(p => p.Contains(lj)) != -1)
                    {
                        lineX[lineX.FindIndex(p => p.Contains(lj))].Add(l);
                    }
                    else
                    {
                        lineX.Add(new List<Line>() { outLines[j], l });
                    }
                    ++i;
                    continue;
                }
                outLines.Add(lines[i]);
                ++i;
            } while (i < lines.Count);
            outLines.Sort((s, v) =>
            {
                return (v.GetEndPoint(0) - v.GetEndPoint(1)).Normalize().CrossProduct((s.GetEndPoint(1) - v.GetEndPoint(1)).Normalize()).GetLength().CompareTo(0.0);
            });
            foreach (List<TLine> group in lineX)
            {
                group.Sort((s, v) =>
                {
                    return (v.GetEndPoint(0) - v.GetEndPoint(1)).Normalize().CrossProduct((s.GetEndPoint(1) - v.GetEndPoint(1)).Normalize()).GetLength().CompareTo(0.0);
                });
                // si is the position of the group's kept line, the only member of the group placed
                // in outLines.
                int si = outLines.FindIndex(p => group.Contains(p));
                int ei = si;
                XYZ dir = outLines[si].Direction;
                // Ends are ordered by their projection on the kept line's direction, so the merged
                // line runs from lowest to highest and keeps that direction. Example: kept
                // (0,0,0)–(2,0,0) with (2,0,0)–(5,0,0) and (7,0,0)–(5,0,0) gives projections 0, 2,
                // 2, 5, 5, 7 and the merged line (0,0,0)–(7,0,0).
                List<XYZ> ends = group.SelectMany(p => new[] { p.GetEndPoint(0), p.GetEndPoint(1) }).OrderBy(p => p.DotProduct(dir)).ToList();
                // The range is removed from the top index down so the lower indexes stay valid,
                // then the merged line is inserted at si.
                for (int k = ei; k >= si; --k)
                {
                    outLines.RemoveAt(k);
                }
                outLines.Insert(si, TLine.CreateBound(ends.First(), ends.Last()));
            }
        }

        /// <summary>
        /// Each loop is taken first, with the loops it contains after it, and the inner loops of
        /// that group are returned (RootInnerLoop).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<TopoEdge>> GetMaxLoopInnerEdges(List<List<TopoEdge>> loops)
        {
            LoopEntity entity;
            List<List<TopoEdge>> outLoops = new List<List<TopoEdge>>();
            foreach (List<TopoEdge> edges in loops)
            {
                // The entity gets the loop first, then every other loop that
                // OutLoopContainsInnerLoop reports inside it; the s != edges test compares
                // references.
                entity = new LoopEntity(new List<List<TopoEdge>> { edges }.Concat(loops.FindAll(s => s != edges && TopoCommon.OutLoopContainsInnerLoop(edges, s))).ToList());
                entity.CalculateEntityBlock();
                if (entity.RootInnerLoop != null)
                {
                    outLoops.AddRange(entity.RootInnerLoop);
                }
                else
                {
                    // A loop without a RootInnerLoop stops the whole call with
                    // ApplicationException, and the loops gathered so far are lost.
                    throw new ApplicationException();
                }
            }
            return outLoops;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<Line>> MakeStructureMinLoop(List<Curve> curves, XYZ point3)
        {
            // Only the line loops are returned, and MinProfile is built with its default of no
            // fitting.
            MinProfile profile = new MinProfile(curves, point3);
            return profile.WLineLoops;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<Curve>> MakeStructureMinLoopFit(List<Curve> curves, XYZ point3)
        {
            // Lines and arcs alike: the closed loop keeps the arcs.
            MinProfile profile = new MinProfile(curves, point3, true);
            return profile.WCurveLoops;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<Line>> MakeStructureMaxLoop(List<Curve> curves, XYZ point3)
        {
            MaxProfile profile = new MaxProfile(curves, point3);
            return profile.WLineLoops;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<Curve>> MakeStructureMaxLoopFit(List<Curve> curves, XYZ point3)
        {
            // The curve loops are copies of the line loops as bound lines (see
            // MaxProfile.Fit2ArcCurve), so they hold no arcs.
            MaxProfile profile = new MaxProfile(curves, point3);
            return profile.WCurveLoops;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Line> MakeSrcMaxLoop(List<Curve> curves)
        {
            // Null when the constructor kept fewer than two lines.
            MaxProfile profile = new MaxProfile(curves);
            return profile.WLoop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Curve> MakeSrcMaxLoopFit(List<Curve> curves)
        {
            // The first curve loop, or null when none was built.
            MaxProfile profile = new MaxProfile(curves);
            return profile.WCurveloop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool MakeValidFaceProfile(List<Curve> curves, out List<List<List<Line>>> entitys)
        {
            // LoopRelation runs before the check, so entitys is filled even when DoPreValid
            // returns false, and callers must test the result before using it. A profile with
            // fewer than two lines makes LoopRelation throw before validation.
            FaceProfile profile = new FaceProfile(curves);
            entitys = profile.LoopRelation();
            return profile.DoPreValid();
        }
    }
}
