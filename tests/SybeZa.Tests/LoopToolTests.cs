/*
 * These tests cover the loop-overlap trackers and the curve-loop helpers. Closed polygons are
 * built from point lists, then neighbour loops or single curves are fed to a tracker for one loop
 * or one edge, and the tests read back the covered and uncovered pieces by total length, by
 * endpoints and by direction. The intended call order is TryProcessCurveLoop or TryProcessCurve,
 * then ReCalculateOverlapLength and UpdateData, then IsFull. Some checks read the piece lists
 * straight after processing. The last test covers tessellating arcs, splitting a concave polygon,
 * orientation, transforms and area with holes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SybeZa.Algorithm;
using Xunit;

namespace SybeZa.Tests
{
    public class LoopToolTests
    {
        /// <summary>
        /// Z defaults to zero, so every loop built from these points lies in the plan plane.
        /// </summary>
        static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        /// <summary>
        /// The modulo joins the last point back to the first, so n points give n lines and a closed
        /// loop; for example, four points give four lines, the last from pts[3] to pts[0].
        /// </summary>
        static CurveLoop Poly(params XYZ[] pts) =>
            CurveLoop.Create(pts.Select((p, i) => (Curve)Line.CreateBound(p, pts[(i + 1) % pts.Length])).ToList());

        /// <summary>
        /// Both ends are compared in order, so a segment running the wrong way fails; the message
        /// prints the actual ends.
        /// </summary>
        static void AssertSegment(Curve c, XYZ a, XYZ b) => Assert.True(c.GetEndPoint(0).IsAlmostEqualTo(a) && c.GetEndPoint(1).IsAlmostEqualTo(b), $"{c.GetEndPoint(0)} {c.GetEndPoint(1)}");

        [Fact]
        public void C8_CurveLoopOverlapData()
        {
            // The 2 by 2 square has a perimeter of 8; the neighbour's left side shares only the
            // stretch from (2,0) to (2,1) with the square's right edge.
            CurveLoop square = Poly(P(0, 0), P(2, 0), P(2, 2), P(0, 2));
            var data = new CurveLoopOverlapData(square);
            Assert.True(data.TryProcessCurveLoop(Poly(P(2, 0), P(4, 0), P(4, 1), P(2, 1))));
            data.ReCalculateOverlapLength();
            data.UpdateData();
            Assert.False(data.IsFull);
            // 8 minus the 1 covered gives 7, and the square's right edge is split so that
            // (2,1)–(2,2) stays uncovered.
            Assert.Equal(7, data.GetNotOverLapCurveList().Sum(c => c.Length), 9);
            Assert.Contains(data.GetNotOverLapCurveList(), c => c.GetEndPoint(0).IsAlmostEqualTo(P(2, 1)) && c.GetEndPoint(1).IsAlmostEqualTo(P(2, 2)));

            var same = new CurveLoopOverlapData(square);
            same.TryProcessCurveLoop(Poly(P(0, 0), P(2, 0), P(2, 2), P(0, 2)));
            same.UpdateData();
            Assert.True(same.IsFull);
            Assert.Empty(same.GetNotOverLapCurveList());
            Assert.Equal(4, same.GetOverLapCurveList().Count);
            // Tracing the same square the other way still covers every edge, so edge direction
            // does not decide overlap here.
            var reversed = new CurveLoopOverlapData(square);
            reversed.TryProcessCurveLoop(Poly(P(0, 0), P(0, 2), P(2, 2), P(2, 0)));
            Assert.Empty(reversed.GetNotOverLapCurveList());
            // The covered piece follows the square's own edge direction, (2,0) to (2,1), not the
            // neighbour's edge, which runs from (4,1) down to (2,1).
            AssertSegment(data.GetOverLapCurveList().Single(), P(2, 0), P(2, 1));
            // Every edge covered by a longer edge of a neighbour: the loop is full.
            var middle = new CurveLoopOverlapData(square);
            // Each neighbour's shared side is 4 long, for example x = 2 from y = 3 to y = −1, so
            // it overhangs the square's side of 2 at both ends.
            foreach (CurveLoop neighbour in new[] { Poly(P(2, -1), P(4, -1), P(4, 3), P(2, 3)), Poly(P(-2, -1), P(0, -1), P(0, 3), P(-2, 3)), Poly(P(-1, 2), P(3, 2), P(3, 4), P(-1, 4)), Poly(P(-1, -2), P(3, -2), P(3, 0), P(-1, 0)) })
                middle.TryProcessCurveLoop(neighbour);
            middle.ReCalculateOverlapLength();
            middle.UpdateData();
            Assert.True(middle.IsFull && middle.GetNotOverLapCurveList().Count == 0);

            // The covered pieces, on this loop's edges and in their direction.
            var big = new CurveLoopOverlapData(Poly(P(0, 0), P(4, 0), P(4, 4), P(0, 4)));
            // The big loop's left edge runs from (0,4) to (0,0), and this neighbour covers y 1 to
            // 3 of it.
            big.TryProcessCurveLoop(Poly(P(-2, 1), P(0, 1), P(0, 3), P(-2, 3)));
            // This neighbour's side from (4,5) to (4,−1) overhangs the whole right edge, so the
            // covered piece is clipped to (4,0)–(4,4).
            big.TryProcessCurveLoop(Poly(P(4, -1), P(6, -1), P(6, 5), P(4, 5)));
            // Both lists give the same pieces in the order of the big loop's edges: the right
            // edge, which is the second edge, before the left edge, which is the fourth.
            foreach (List<Curve> pieces in new[] { big.GetOverLapCurveListOnAnotherCurve(), big.GetOverLapCurveList() })
            {
                Assert.Equal(2, pieces.Count);
                AssertSegment(pieces[0], P(4, 0), P(4, 4));
                AssertSegment(pieces[1], P(0, 3), P(0, 1));
            }
            // Left uncovered: the top and bottom edges and the two ends of the left one (4 + 4 + 1 + 1).
            big.ReCalculateOverlapLength();
            // After recalculation each per-edge entry's Length holds what is left uncovered on
            // that edge.
            Assert.Equal(10, big.CurveOverLapDataList.Sum(c => c.Length), 9);
            // Two halves of a round floor: their arcs meet only at their ends, nothing is covered.
            var upperHalf = new CurveLoopOverlapData(CurveLoop.Create(new List<Curve> { Line.CreateBound(P(-5, 0), P(5, 0)), Arc.Create(P(5, 0), P(-5, 0), P(0, 5)) }));
            // The lower arc shares only the endpoints (±5,0) with both the diameter line and the
            // upper arc, so it covers nothing.
            upperHalf.TryProcessCurve(Arc.Create(P(-5, 0), P(5, 0), P(0, -5)));
            // The diameter line is 10 long and the semicircle of radius 5 is 5π long, so both come
            // back whole.
            Assert.Equal(10 + 5 * Math.PI, upperHalf.GetNotOverLapCurveList().Sum(c => c.Length), 9);
        }

        [Fact]
        public void CurveOverLapData_CollinearAndDirectionRules()
        {
            var edge = new CurveOverLapData(Line.CreateBound(P(0, 0), P(4, 0)));
            // A parallel line offset by 1 is not collinear, so it is rejected.
            Assert.False(edge.TryProcessCurve(Line.CreateBound(P(1, 1), P(3, 1))));
            // This line is collinear but lies beyond x = 4, so there is no shared length and the
            // call returns false.
            Assert.False(edge.TryProcessCurve(Line.CreateBound(P(5, 0), P(6, 0))));
            Assert.True(edge.TryProcessCurve(Line.CreateBound(P(1, 0), P(3, 0))));
            // Covering x 1 to 3 of the 0 to 4 edge leaves two pieces, 0–1 and 3–4, each of length
            // 1.
            Assert.Equal(new[] { 1.0, 1.0 }, edge.GetNotOverLapCurveList().Select(c => Math.Round(c.Length, 9)));

            CurveLoop square = Poly(P(0, 0), P(2, 0), P(2, 2), P(0, 2));
            Assert.True(CurveLoopOverlapData.IsSameCurveLoop(square, Poly(P(0, 0), P(2, 0), P(2, 2), P(0, 2))));
            // The same four corners traced the other way make a different loop, so IsSameCurveLoop
            // compares direction as well as position.
            Assert.False(CurveLoopOverlapData.IsSameCurveLoop(square, Poly(P(0, 0), P(0, 2), P(2, 2), P(2, 0))));

            // Arcs: the same arc covers the whole arc; an uncovered arc comes back whole.
            System.Func<CurveLoop> quarterDisc = () => CurveLoop.Create(new List<Curve> { Line.CreateBound(P(0, 0), P(1, 0)),
                Arc.Create(P(1, 0), P(0, 1), P(Math.Sqrt(0.5), Math.Sqrt(0.5))), Line.CreateBound(P(0, 1), P(0, 0)) });
            // quarterDisc builds a new loop on every call, so the arcs compared are separate
            // objects with equal geometry.
            var arcData = new CurveOverLapData(quarterDisc().ElementAt(1));
            Assert.True(arcData.TryProcessCurve(quarterDisc().ElementAt(1)) && arcData.IsFull);
            Assert.True(CurveLoopOverlapData.IsSameCurveLoop(quarterDisc(), quarterDisc()));
            Arc upper = Arc.Create(P(1, 0), P(-1, 0), P(0, 1)), lower = Arc.Create(P(-1, 0), P(1, 0), P(0, -1));
            // Reversing both halves of a circle traces it the other way, so the loops are not the
            // same.
            Assert.False(CurveLoopOverlapData.IsSameCurveLoop(CurveLoop.Create(new List<Curve> { upper, lower }), CurveLoop.Create(new List<Curve> { lower.CreateReversed(), upper.CreateReversed() })));
            var lone = new CurveOverLapData(Arc.Create(P(11, 0), P(10, 1), P(10 + Math.Sqrt(0.5), Math.Sqrt(0.5))));
            Assert.Equal(Math.PI / 2, lone.GetNotOverLapCurveList().Single().Length, 6);
            // An arc of radius 2 from 1 to 2 radians has a length of 2 × (2 − 1) = 2.
            Assert.Equal(2, new CurveOverLapData(Arc.Create(P(0, 0), 2, 1, 2, XYZ.BasisX, XYZ.BasisY)).GetNotOverLapCurveList().Single().Length, 6);
            // A piece of an arc covers only that piece: 45°–69° of a 0°–90° arc, then 60°–120°.
            var quarter = new CurveOverLapData(quarterDisc().ElementAt(1));
            // The first cover runs from π/4 (about 0.785 rad) through 1 rad to 1.2 rad; the arc is
            // not yet full.
            Assert.True(quarter.TryProcessCurve(Arc.Create(P(Math.Sqrt(0.5), Math.Sqrt(0.5)), P(Math.Cos(1.2), Math.Sin(1.2)), P(Math.Cos(1), Math.Sin(1)))) && !quarter.IsFull);
            // The second cover runs from 60° through 90° to 120°; only 60°–90° lies on the quarter
            // arc, so together with the first cover 45°–90° is covered.
            Assert.True(quarter.TryProcessCurve(Arc.Create(P(0.5, Math.Sqrt(0.75)), P(-0.5, Math.Sqrt(0.75)), P(0, 1))));
            // What remains is 0°–45° as one piece: π/4 on the unit radius.
            Assert.Equal(Math.PI / 4, quarter.GetNotOverLapCurveList().Single().Length, 6);
            // A drawn circle (one closed arc) with its upper half over it: the lower half is left.
            var circle = new CurveOverLapData(Arc.Create(P(0, 0), 1, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY));
            // A closed circle has no endpoints to split at, yet the upper half still leaves one
            // uncovered piece, the lower half, of length π.
            Assert.True(circle.TryProcessCurve(Arc.Create(P(1, 0), P(-1, 0), P(0, 1))) && !circle.IsFull);
            Assert.Equal(Math.PI, circle.GetNotOverLapCurveList().Single().Length, 6);
            // With nothing over it, the whole circle is left.
            Assert.Equal(2 * Math.PI, new CurveOverLapData(Arc.Create(P(0, 0), 1, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY)).GetNotOverLapCurveList().Single().Length, 6);
        }

        [Fact]
        public void C9_CurveLoopTool()
        {
            Arc half = Arc.Create(P(1, 0), P(-1, 0), P(0, 1));
            // The arc is tessellated into lines that keep its order: the first line starts at the
            // arc's start and the last ends at its end.
            List<Line> lines = CurveLoopTool.ConvertComplexCurveToLines(half);
            Assert.True(lines.First().GetEndPoint(0).IsAlmostEqualTo(P(1, 0)) && lines.Last().GetEndPoint(1).IsAlmostEqualTo(P(-1, 0)));
            // A curve from the world origin keeps its start there.
            Assert.True(CurveLoopTool.ConvertComplexCurveToLines(Arc.Create(P(0, 0), P(2, 0), P(1, -1))).First().GetEndPoint(0).IsZeroLength());
            // A drawn circle (one closed arc): every point of its tessellation is a corner of the lines.
            Arc circle = Arc.Create(P(0, 0), 1, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY);
            // Every tessellation point is the start of some line, including where the closed
            // circle joins itself.
            Assert.All(circle.Tessellate(), p => Assert.Contains(CurveLoopTool.ConvertComplexCurveToLines(circle), l => l.GetEndPoint(0).IsAlmostEqualTo(p)));
            // The simplified loop keeps the arc as an Arc instead of replacing it with lines.
            Assert.IsType<Arc>(CurveLoopTool.ConvertComplexCurveLoopToSimple(CurveLoop.Create(new List<Curve> { half, Line.CreateBound(P(-1, 0), P(1, 0)) })).First());

            var lShape = new List<XYZ> { P(0, 0), P(2, 0), P(2, 1), P(1, 1), P(1, 2), P(0, 2) };
            // The L shape is concave at (1,1), so it cannot remain one piece.
            List<List<XYZ>> convex = CurveLoopTool.SplitConcavePolygonToConvexList(lShape, XYZ.BasisZ);
            Assert.True(convex.Count >= 2);
            // The area is 2 × 2 − 1 × 1 = 3, and the convex pieces must add up to it with no
            // overlap or gap.
            Assert.Equal(3, convex.Sum(p => CurveLoopTool.CalCulateArea(Poly(p.ToArray()))), 9);

            CurveLoop square = Poly(P(0, 0), P(2, 0), P(2, 2), P(0, 2));
            // The square is counterclockwise, as the next assertion confirms, and the conversion
            // returns it clockwise about +Z; it is run on a clone so the check below reads the
            // square itself.
            Assert.False(CurveLoopTool.ConvertLoopToTimeSequence(CurveLoopTool.CloneCurveLoop(square), XYZ.BasisZ).IsCounterclockwise(XYZ.BasisZ));
            Assert.True(square.IsCounterclockwise(XYZ.BasisZ));
            // The number lifts the square's first point from Z 0 to Z 3.
            Assert.Equal(3, CurveLoopTool.TransformCurveLoop(square, 3).First().GetEndPoint(0).Z);
            Assert.Equal(1, CurveLoopTool.TransformCurveLoop(square, Transform.CreateTranslation(P(1, 0))).First().GetEndPoint(0).X);
            var withHole = new Loop_LoopsData(square, new List<CurveLoop> { Poly(P(0.5, 0.5), P(1, 0.5), P(1, 1), P(0.5, 1)) });
            // The outer square of 4 minus the 0.5 by 0.5 hole of 0.25 gives 3.75.
            Assert.Equal(3.75, CurveLoopTool.CalculateTupleLoopsArea(new List<Loop_LoopsData> { withHole }), 9);
        }
    }
}
