/*
 * xUnit tests for the loop algorithms: finding closed regions, closing small gaps, comparing
 * shapes, intersecting curves, testing points against loops, nesting loops with holes, and fitting
 * curves into loops. Local helpers build polygons from flat coordinate pairs, plus a rectangle and
 * an L-shape, so every test works from fresh loops. Areas are measured with
 * CurveLoopTool.CalCulateArea, and results are checked against numbers worked out from the inputs.
 * Some tests also check side effects: the connecting methods are expected to remove the curves
 * they use from the input list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SybeZa.Algorithm;
using Xunit;

namespace SybeZa.Tests
{
    public class LoopAlgorithmTests
    {
        static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        /// <summary>
        /// Reads x,y pairs; line i runs from pair i to pair i+1, and the modulo joins the last pair
        /// back to the first. An odd-length array drops its last value, because Length / 2 rounds
        /// down.
        /// </summary>
        static List<Curve> Polygon(params double[] xy) => Enumerable.Range(0, xy.Length / 2)
            .Select(i => (Curve)Line.CreateBound(P(xy[2 * i], xy[2 * i + 1]), P(xy[(2 * i + 2) % xy.Length], xy[(2 * i + 3) % xy.Length]))).ToList();

        /// <summary>
        /// Corners are listed counter-clockwise from (x0,y0).
        /// </summary>
        static CurveLoop Rect(double x0, double y0, double x1, double y1) => CurveLoop.Create(Polygon(x0, y0, x1, y0, x1, y1, x0, y1));

        /// <summary>
        /// A 10-by-10 square missing its top-right 5-by-5 quarter, so the notch spans (5,5) to
        /// (10,10) and the area is 75.
        /// </summary>
        static CurveLoop LShape() => CurveLoop.Create(Polygon(0, 0, 10, 0, 10, 5, 5, 5, 5, 10, 0, 10));

        static double Area(CurveLoop loop) => CurveLoopTool.CalCulateArea(loop);

        [Fact]
        public void C1_GetClosedRegions()
        {
            // The square is raised to z = 3 before its diagonal is added.
            var curves = Polygon(0, 0, 10, 0, 10, 10, 0, 10).Select(c => c.CreateTransformed(Transform.CreateTranslation(P(0, 0, 3)))).ToList();
            curves.Add(Line.CreateBound(P(0, 0, 3), P(10, 10, 3)));
            foreach (List<CurveLoop> loops in new[] { CloseLoopAlgorithm.GetClosedRegions_Max(curves), CloseLoopAlgorithm.GetClosedRegions_Min(curves) })
            {
                // The diagonal cuts the 100-area square into two 50-area triangles, and both
                // variants are expected to find exactly those.
                Assert.Equal(new[] { 50.0, 50.0 }, loops.Select(l => System.Math.Round(Area(l), 6)));
                // Each triangle has three edges, is closed and starts at z = 0 although the input
                // lay at z = 3.
                Assert.All(loops, l => Assert.True(l.Count() == 3 && !l.IsOpen() && l.First().GetEndPoint(0).Z == 0));
            }
            // Lines overshooting each corner by 0.5 bound the square as drawn, gaps closed or not.
            var overshoot = Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(P(-0.5, 0), P(10.5, 0)).CreateTransformed(Transform.CreateRotationAtPoint(XYZ.BasisZ, i * System.Math.PI / 2, P(5, 5)))).ToList();
            // The four sides are the bottom line turned by 0°, 90°, 180° and 270° about the centre
            // (5,5).
            Assert.Equal(100, Area(CloseLoopAlgorithm.GetClosedRegions_Max(overshoot, true).Single()), 6);
            var fromPoints = CloseLoopAlgorithm.GetClosedRegions_Max(new List<List<XYZ>> { new List<XYZ> { P(0, 0), P(4, 0), P(4, 3) } });
            // The three points close into a right triangle with legs 4 and 3, area 4 × 3 / 2 = 6.
            Assert.Equal(6, Area(fromPoints.Single()), 6);
            // A drawn circle (one closed arc) bounds one region.
            var circle = CloseLoopAlgorithm.GetClosedRegions_Max(new List<Curve> { Arc.Create(P(0, 0), 5, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY) });
            // The upper bound is the exact 25π (about 78.54); the lower bound 78.4 lets the found
            // region fall slightly short of the true circle.
            Assert.InRange(Area(circle.Single()), 78.4, 25 * System.Math.PI);
        }

        [Fact]
        public void C2_AdjustCloseProfilesPrecision()
        {
            // The joints are open by 0.01 at (10,0) and by 0.02 at (10,10); the closing joint at
            // (0,10)→(0,0) is already exact.
            var profile = new List<Curve>
            {
                Line.CreateBound(P(0, 0), P(10, 0)),
                Arc.Create(P(10.01, 0), P(10, 10), P(15, 5)),
                Line.CreateBound(P(10, 10.02), P(0, 10)),
            };
            List<Curve> result = CloseLoopAlgorithm.AdjustCloseProfilesPrecision(profile);
            Assert.Equal(3, result.Count);
            Assert.IsType<Arc>(result[1]);
            Assert.True(result[0].GetEndPoint(1).IsAlmostEqualTo(result[1].GetEndPoint(0)));
            Assert.True(result[1].GetEndPoint(1).IsAlmostEqualTo(result[2].GetEndPoint(0)));
            // The arc stays an arc and still passes within 0.01 of its original middle point
            // (15,5).
            Assert.True(result[1].Distance(P(15, 5)) < 0.01);
            // Every joint of a square 0.02 open, the closing one (last to first) included, is met.
            result = CloseLoopAlgorithm.AdjustCloseProfilesPrecision(new List<Curve> { Line.CreateBound(P(0, 0), P(10, 0)),
                Line.CreateBound(P(10, 0.02), P(10, 10)), Line.CreateBound(P(9.98, 10), P(0, 10)), Line.CreateBound(P(0, 9.98), P(0, 0.02)) });
            // Index 3 wraps to 0 through the modulo, so the closing joint is checked too.
            Assert.All(Enumerable.Range(0, 4), i => Assert.True(result[i].GetEndPoint(1).IsAlmostEqualTo(result[(i + 1) % 4].GetEndPoint(0))));
        }

        [Fact]
        public void C3_CompareCurveLoopShape()
        {
            CurveLoop rect = Rect(0, 0, 2, 1);
            // A straight copy of the loop matches.
            Assert.True(CompareCurveLoopAlgorithm.CompareCurveLoopShape(rect, CurveLoop.CreateViaCopy(rect)));
            // With the third argument false, a 1.9-by-1.1 rectangle shifted by 0.1 still matches
            // the 2-by-1 one.
            Assert.True(CompareCurveLoopAlgorithm.CompareCurveLoopShape(rect, Rect(0.1, 0, 2, 1.1), false));
            // The same square listed clockwise matches, so the direction of travel does not
            // matter.
            Assert.True(CompareCurveLoopAlgorithm.CompareCurveLoopShape(Rect(0, 0, 1, 1), CurveLoop.Create(Polygon(0, 1, 1, 1, 1, 0, 0, 0))));
            // The same rectangle turned a quarter turn, 1 by 2, is expected not to match.
            Assert.False(CompareCurveLoopAlgorithm.CompareCurveLoopShape(rect, Rect(0, 0, 1, 2)));
            // Two corners of a square 0.01 off (well within the comparison's tolerance) change which comes first.
            Assert.True(CompareCurveLoopAlgorithm.CompareCurveLoopShape(Rect(0, 0, 2, 2), CurveLoop.Create(Polygon(0, 0, 1.99, 0, 2, 2, 0, 2.01))));
            // The same shape moved to (5,5) is expected not to match.
            Assert.False(CompareCurveLoopAlgorithm.CompareCurveLoopShape(rect, Rect(5, 5, 7, 6)));
            // A right triangle with its top corner cut off (4 corners, each near one of the square's) is not the square.
            Assert.False(CompareCurveLoopAlgorithm.CompareCurveLoopShape(CurveLoop.Create(Polygon(0, 0, 20, 0, 20, 19.8, 19.8, 19.8)), Rect(0, 0, 20, 20)));
            // A triangle and its mirror image in the line through its corners (2,2) and (0,3) match when mirrors count.
            Assert.True(CompareCurveLoopAlgorithm.CompareCurveLoopShape(CurveLoop.Create(Polygon(4, 0, 0, 3, 2, 2)), CurveLoop.Create(Polygon(4.8, 1.6, 0, 3, 2, 2))));
        }

        [Fact]
        public void C4_CurveIntersectTool()
        {
            Assert.Equal(LineIntersectState.Intersecting, CurveIntersectTool.LineIntersectLine(Line.CreateBound(P(0, 0), P(10, 10)), Line.CreateBound(P(0, 10), P(10, 0)), 1e-6, out XYZ cross));
            // The two diagonals of the 10-by-10 square cross at (5,5).
            Assert.True(cross.IsAlmostEqualTo(P(5, 5)));
            Line baseLine = Line.CreateBound(P(0, 0), P(10, 0));
            // Running the other way along the X axis, the second line overlaps 5..10, and the
            // state reports them lying along each other.
            Assert.Equal(LineIntersectState.LineAlapLine, CurveIntersectTool.LineIntersectLine(baseLine, Line.CreateBound(P(15, 0), P(5, 0)), 1e-6, out _));
            // This line rises from y = 1 to y = 2 and never reaches the base line, so there is no
            // crossing.
            Assert.Equal(LineIntersectState.NoIntersecting, CurveIntersectTool.LineIntersectLine(baseLine, Line.CreateBound(P(0, 1), P(10, 2)), 1e-6, out _));
            Line overlap = CurveIntersectTool.GetOverlopLine(baseLine, Line.CreateBound(P(5, 0), P(15, 0)), 1e-3);
            // Lines from 0 to 10 and from 5 to 15 share the stretch from 5 to 10.
            Assert.True(overlap.GetEndPoint(0).IsAlmostEqualTo(P(5, 0)) && overlap.GetEndPoint(1).IsAlmostEqualTo(P(10, 0)));
            // Lines meeting in a T, at a corner or end to end share no stretch.
            Assert.All(new[] { Line.CreateBound(P(5, 0), P(5, 5)), Line.CreateBound(P(0, 5), P(0, 0)), Line.CreateBound(P(10, 0), P(20, 0)) },
                l => Assert.Null(CurveIntersectTool.GetOverlopLine(baseLine, l, 1e-3)));
            // A line lying along another has no single crossing point: no points come back.
            Assert.Null(CurveIntersectTool.CurveIntersectCurve_Origin(baseLine, Line.CreateBound(P(2, 0), P(5, 0))));
            Assert.Null(CurveIntersectTool.LineIntersectLine_Origin(Line.CreateBound(P(2, 0), P(5, 0)), baseLine));
            // A curve lying along the line meets it at the ends of their overlap.
            Assert.Equal(new[] { 2.0, 5.0 }, CurveIntersectTool.LineIntersectCurve(baseLine, Line.CreateBound(P(2, 0), P(5, 0)), 1e-6).Select(p => p.X).OrderBy(x => x));
            // Only the part inside the base line counts, so the points are at 5 and at its end,
            // 10.
            Assert.Equal(new[] { 5.0, 10.0 }, CurveIntersectTool.LineIntersectCurve(baseLine, Line.CreateBound(P(5, 0), P(15, 0)), 1e-6).Select(p => p.X).OrderBy(x => x));

            Line ray = Line.CreateUnbound(P(0, 0), XYZ.BasisX);
            // The segment at x = -5 lies behind the ray's start, so there is no hit.
            Assert.False(CurveIntersectTool.RayIntersectLineseg(ray, Line.CreateBound(P(-5, -1), P(-5, 1)), out _));
            Assert.True(CurveIntersectTool.RayIntersectLineseg(ray, Line.CreateBound(P(5, -1), P(5, 1)), out XYZ hit));
            Assert.True(hit.IsAlmostEqualTo(P(5, 0)));

            List<XYZ> points = CurveIntersectTool.LineIntersectCurve(Line.CreateBound(P(0, 3), P(10, 3)), Arc.Create(P(10, 0), P(0, 0), P(5, 5)), 1e-6);
            // The line y = 3 meets the semicircle of radius 5 about (5,0) at x = 5 ± √(25 - 9) = 5
            // ± 4, that is 1 and 9.
            Assert.Equal(new[] { 1.0, 9.0 }, points.Select(p => System.Math.Round(p.X, 2)).OrderBy(x => x));
            // A line crossing a drawn circle (one unbound arc) just inside its start point meets it twice.
            points = CurveIntersectTool.LineIntersectCurve(Line.CreateBound(P(4.99, -10), P(4.99, 10)), Arc.Create(P(0, 0), 5, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY), 1e-6);
            // At x = 4.99, y = ±√(25 - 24.9001) ≈ ±0.316, which rounds to ±0.3.
            Assert.Equal(new[] { -0.3, 0.3 }, points.Select(p => System.Math.Round(p.Y, 1)).OrderBy(y => y));
        }

        [Fact]
        public void C5_PointIsInLoop()
        {
            CurveLoop lShape = LShape();
            Assert.True(CurveLoopTool.PointIsInLoop(P(2, 7), lShape));
            // (2,5) lies on the line of the notch's floor but inside the left arm, so it is
            // inside.
            Assert.True(CurveLoopTool.PointIsInLoop(P(2, 5), lShape));
            // (10,2) lies on the right edge and is expected to count as inside.
            Assert.True(CurveLoopTool.PointIsInLoop(P(10, 2), lShape));
            // (7,7) lies in the cut-away notch, so it is outside.
            Assert.False(CurveLoopTool.PointIsInLoop(P(7, 7), lShape));
            Assert.False(CurveLoopTool.PointIsInLoop(P(-1, 5), lShape));
            CurveLoop halfDisc = CurveLoop.Create(new List<Curve> { Line.CreateBound(P(-5, 0), P(5, 0)), Arc.Create(P(5, 0), P(-5, 0), P(0, 5)) });
            Assert.True(CurveLoopTool.PointIsInLoop(P(0, 4.9), halfDisc));
            // (4,4) is √32 ≈ 5.66 from the centre, beyond radius 5, so it is outside the half
            // disc.
            Assert.False(CurveLoopTool.PointIsInLoop(P(4, 4), halfDisc));
            Assert.False(CurveLoopTool.PointIsInLoop(P(0, -5), halfDisc));
        }

        [Fact]
        public void C6_LoopNesting()
        {
            CurveLoop outer = Rect(0, 0, 20, 20), hole = Rect(5, 5, 10, 10);
            List<CurveLoopHasHole> groups = CurveLoopCompareInOut.GroupCurveLoopHasHole(new List<CurveLoopHasConvexLoops> { new CurveLoopHasConvexLoops(hole, XYZ.BasisZ), new CurveLoopHasConvexLoops(outer, XYZ.BasisZ) });
            // The loops are passed hole first. groups[1] holds the 5-by-5 square as its only hole,
            // and groups[0] has none.
            Assert.Same(hole, groups[1].HoleList.Single().OutLoop.CurveLoop);
            Assert.Empty(groups[0].HoleList);
            // (1,1) is inside the outline but not in the hole, so the outline is picked together
            // with its one hole.
            CurveLoopHasHole picked = CurveLoopCompareInOut.GetCurveLoopHasHoleConstainsPoint(new List<CurveLoop> { outer, hole }, P(1, 1), XYZ.BasisZ);
            Assert.Same(outer, picked.OutLoop.CurveLoop);
            Assert.Single(picked.HoleList);
            Assert.True(picked.IsSub(new CurveLoopHasConvexLoops(hole, XYZ.BasisZ)));
            // The same on a roof pitched 40°, far off and raised: still the outline with its hole.
            Transform roof = Transform.CreateTranslation(P(30000, 30000, 12.5)).Multiply(Transform.CreateRotation(XYZ.BasisX, 0.7));
            List<CurveLoop> pitched = new[] { outer, hole }.Select(l => CurveLoopTool.TransformCurveLoop(l, roof)).ToList();
            // The point and the normal go through the same transform as the loops. The ?. turns a
            // null result into a failed Assert.Same instead of an exception.
            Assert.Same(pitched[0], CurveLoopCompareInOut.GetCurveLoopHasHoleConstainsPoint(pitched, roof.OfPoint(P(1, 1)), roof.OfVector(XYZ.BasisZ))?.OutLoop.CurveLoop);
            // An island in the hole, loops listed inside out: a point on the island picks the island, not the hole around it.
            CurveLoop island = Rect(6, 6, 9, 9);
            Assert.Same(island, CurveLoopCompareInOut.GetCurveLoopHasHoleConstainsPoint(new List<CurveLoop> { island, hole, outer }, P(7, 7), XYZ.BasisZ).OutLoop.CurveLoop);
            // Two squares side by side (a vertex of each on the shared edge): two outlines, no hole.
            groups = CurveLoopCompareInOut.GroupCurveLoopHasHole(new[] { Rect(0, 0, 2, 2), Rect(2, 0, 4, 2) }.Select(l => new CurveLoopHasConvexLoops(l, XYZ.BasisZ)).ToList());
            // The squares share the edge x = 2, so neither holds the other.
            Assert.Equal(2, groups.Count);
            Assert.All(groups, g => Assert.Empty(g.HoleList));
            // A square filling the notch of an L (three of its corners on the L's outline) lies beside it.
            groups = CurveLoopCompareInOut.GroupCurveLoopHasHole(new[] { LShape(), Rect(5, 5, 10, 10) }.Select(l => new CurveLoopHasConvexLoops(l, XYZ.BasisZ)).ToList());
            Assert.All(groups, g => Assert.Empty(g.HoleList));
        }

        [Fact]
        public void LoopNesting_ConcaveOutlineAndIsland()
        {
            var lShape = new CurveLoopHasConvexLoops(LShape(), XYZ.BasisZ);
            // The L has a reflex corner at (5,5), so it is not convex.
            Assert.False(lShape.IsConvex);
            // The L is split into two convex pieces, each with its own centre-point entry.
            Assert.Equal(2, lShape.ConvexLoopTupleCenterPointList.Count);
            // Three levels: the L holds the 2-by-2 square at (1,1), and that square holds the
            // 1-by-1 square at (1.5,1.5).
            var loops = new[] { LShape(), Rect(1, 1, 3, 3), Rect(1.5, 1.5, 2.5, 2.5) }.Select(l => new CurveLoopHasConvexLoops(l, XYZ.BasisZ)).ToList();
            List<CurveLoopHasHole> groups = CurveLoopCompareInOut.GroupCurveLoopHasHole(loops);
            Assert.Same(loops[1], groups[0].HoleList.Single().OutLoop);
            // Each level's only hole is the next loop in, not every loop inside it.
            Assert.Same(loops[2], groups[1].HoleList.Single().OutLoop);
        }

        [Fact]
        public void C7_CurveLoopFittingTool()
        {
            List<Curve> square = Polygon(0, 0, 10, 0, 10, 10, 0, 10);
            var shuffled = new List<Curve> { square[2], square[0].CreateReversed(), square[3], square[1] };
            CurveLoop loop = CurveLoopFittingTool.ConnectCurveListToCurveLoop(shuffled);
            // The edges are out of order and one is reversed, yet they form a closed loop of four.
            // The input list is expected to be emptied, because the method removes the curves it
            // uses.
            Assert.True(loop.Count() == 4 && !loop.IsOpen() && shuffled.Count == 0);
            var withStray = new List<Curve> { square[0], Line.CreateBound(P(50, 50), P(60, 50)), square[1] };
            Assert.Equal(2, CurveLoopFittingTool.ConnectCurveList(withStray).Count);
            // The two edges that meet come back connected, and the one curve left in the input
            // list is what was not used.
            Assert.Single(withStray);

            CurveLoop fromPoints = CurveLoopFittingTool.ConvertPointsToCurveLoop(new List<XYZ> { P(0, 0), P(10, 0), P(10, 10), P(0, 10) });
            Assert.True(fromPoints.Count() == 4 && !fromPoints.IsOpen());
            // Four corners become a closed four-edge loop that passes both 0.01 thresholds.
            Assert.True(CurveLoopFittingTool.CheckCurveLoopIsValid(fromPoints, 0.01, 0.01));
            // A strip only 0.005 high, and a square 0.005 on a side, both fail with a minimum of
            // 0.01.
            Assert.False(CurveLoopFittingTool.CheckCurveLoopIsValid(Rect(0, 0, 10, 0.005), 0.01, 0.1));
            Assert.False(CurveLoopFittingTool.CheckCurveLoopIsValid(Rect(0, 0, 0.005, 0.005), 0.01, 0.1));
            // A slot 0.05 wide (its floor near the bottom edge, within 10 x minDistance) is a near self-touch from any start.
            Assert.False(CurveLoopFittingTool.CheckCurveLoopIsValid(CurveLoop.Create(Polygon(0, 0, 10, 0, 10, 3, 6, 3, 6, 0.05, 4, 0.05, 4, 3, 0, 3)), 0.01, 1));

            var points = new List<XYZ> { P(0, 0), P(0.001, 0), P(5, 0), P(10, 0), P(10, 10) };
            CurveLoopFittingTool.FitPointList(ref points, true, 0.01, 1.0 / 180 * System.Math.PI);
            // (0,0) is dropped because (0.001,0) lies within 0.01 of it. (5,0) is dropped because
            // it sits on the straight run within the 1° tolerance. The points are compared as
            // strings, so their order is checked too.
            Assert.Equal(new[] { P(0.001, 0), P(10, 0), P(10, 10) }.Select(p => p.ToString()), points.Select(p => p.ToString()));
        }
    }
}
