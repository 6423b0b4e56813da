/*
 * Checks FaceIntersectTool, CurveLoopOverlapData, OffsetCurveLoop2 and CurveLoopTool against small
 * shapes whose answers can be worked out by hand. Small helpers build points, closed polygons and
 * planar faces. Each test builds loops, passes them to the algorithm, and checks endpoints,
 * counts, lengths, radii or areas. The intersection tests cover a wall crossing a floor loop or
 * face, the line where two planes meet, arcs, holes and vertex hits. The offset tests run
 * OffsetCurveLoop2.Run and OffsetWithLength on the same input and expect the same outline from
 * both.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SybeZa.Algorithm;
using Xunit;

namespace SybeZa.Tests
{
    public class OffsetAndFaceTests
    {
        static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        /// <summary>
        /// Closes the outline by joining each point to the next, and the modulo index makes the
        /// last segment run back to the first point.
        /// </summary>
        static List<Curve> Polygon(params XYZ[] pts) => pts.Select((p, i) => (Curve)Line.CreateBound(p, pts[(i + 1) % pts.Length])).ToList();

        /// <summary>
        /// Extrudes the loops by 1 against normal, so the cap lying in the loops' own plane is the
        /// face whose outward normal equals normal, and First picks that cap.
        /// </summary>
        static PlanarFace Face(XYZ normal, params CurveLoop[] loops) => GeometryCreationUtilities.CreateExtrusionGeometry(loops, -normal, 1)
            .Faces.Cast<Face>().OfType<PlanarFace>().First(f => f.FaceNormal.IsAlmostEqualTo(normal));

        /// <summary>
        /// Accepts the segment in either direction, and on failure the message shows the actual
        /// endpoints.
        /// </summary>
        static void AssertSegment(Curve c, XYZ a, XYZ b) => Assert.True(c.GetEndPoint(0).IsAlmostEqualTo(a) && c.GetEndPoint(1).IsAlmostEqualTo(b)
            || c.GetEndPoint(0).IsAlmostEqualTo(b) && c.GetEndPoint(1).IsAlmostEqualTo(a), $"{c.GetEndPoint(0)} {c.GetEndPoint(1)}");

        [Fact]
        public void C10_FaceIntersectTool()
        {
            CurveLoop floor = CurveLoop.Create(Polygon(P(0, 0), P(10, 0), P(10, 10), P(0, 10)));
            CurveLoop wall = CurveLoop.Create(Polygon(P(5, -5, -5), P(5, 5, -5), P(5, 5, 5), P(5, -5, 5)));
            // The wall plane x = 5 spans y from -5 to 5 and the floor spans y from 0 to 10, so
            // they overlap on x = 5 with y from 0 to 5 at z = 0, and the loop and face versions
            // must agree.
            AssertSegment(FaceIntersectTool.PlanarCurveLoopIntersectPlanarCurveLoop(floor, wall).Single(), P(5, 0), P(5, 5));
            AssertSegment(FaceIntersectTool.PlanarFaceIntersectPlanarFace(Face(XYZ.BasisZ, floor), Face(XYZ.BasisX, wall)).Single(), P(5, 0), P(5, 5));

            Line axis = FaceIntersectTool.PlaneIntersect(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, P(0, 0, 2)), Plane.CreateByNormalAndOrigin(XYZ.BasisX, P(3, 0, 0)));
            // Planes z = 2 and x = 3 meet in the line x = 3, z = 2, which runs along Y, so (3, 7,
            // 2) must lie on it and its direction must be parallel to BasisY.
            Assert.True(axis.Distance(P(3, 7, 2)) < 1e-9 && axis.Direction.CrossProduct(XYZ.BasisY).IsZeroLength());
            // Parallel planes share no line, so null is expected.
            Assert.Null(FaceIntersectTool.PlaneIntersect(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, P(0, 0, 0)), Plane.CreateByNormalAndOrigin(XYZ.BasisZ, P(0, 0, 1))));

            // A half-ring floor: a wall crossing each of its arcs twice meets it in two pieces.
            var ring = CurveLoop.Create(new List<Curve> { Line.CreateBound(P(3, 0), P(5, 0)), Arc.Create(P(5, 0), P(-5, 0), P(0, 5)), Line.CreateBound(P(-5, 0), P(-3, 0)), Arc.Create(P(-3, 0), P(3, 0), P(0, 3)) });
            // The wall at y = 1 cuts the outer radius-5 arc at x = ±√24 and the inner radius-3 arc
            // at x = ±√8, so each piece spans |x| from √8 to √24.
            List<Curve> ringPieces = FaceIntersectTool.PlanarFaceIntersectPlanarFace(Face(XYZ.BasisZ, ring), Face(-XYZ.BasisY, CurveLoop.Create(Polygon(P(-20, 1, -5), P(20, 1, -5), P(20, 1, 5), P(-20, 1, 5)))));
            Assert.Equal(2 * (System.Math.Sqrt(24) - System.Math.Sqrt(8)), ringPieces.Sum(c => c.Length), 9);
            // The line y = 1 meets each arc twice and misses both straight edges, which lie on y =
            // 0, so four points are expected.
            Assert.Equal(4, FaceIntersectTool.CurveLoopIntersectCurve(ring, Line.CreateBound(P(-10, 1), P(10, 1))).Count);
            // An arc crossing the floor's bottom edge twice meets it at both points.
            Assert.Equal(2, FaceIntersectTool.CurveLoopIntersectCurve(floor, Arc.Create(P(5, -1), 3, 0, System.Math.PI, XYZ.BasisX, XYZ.BasisY)).Count);
            // An arc 5 ft above the floor, over its left edge: the half over the floor is in it.
            var over = new CurveLoopOverlapData(floor, Arc.Create(P(0, 2, 5), 1, 0, System.Math.PI, XYZ.BasisX, XYZ.BasisY), XYZ.BasisZ);
            // Projected down Z, the arc's points have x = cos θ, so only θ from 0 to π/2 lies on
            // the floor's side of x = 0, and the test expects OverlapType 1 with a single range
            // ending at π/2.
            Assert.Equal(1, over.OverlapType);
            Assert.Equal(System.Math.PI / 2, over.SingleLineOverlapRanges.Single().Item2, 9);
            // A wall along the step of a notched room: along the step and across the far arm, not over the notch.
            CurveLoop stepped = CurveLoop.Create(Polygon(P(0, 0), P(40, 0), P(40, 10), P(30, 10), P(30, 3), P(20, 3), P(20, 5), P(10, 5), P(10, 10), P(0, 10)));
            // Along y = 5 the region covers x from 0 to 10 in the left arm and x from 10 to 20 on
            // the step edge, so these merge into one piece. It covers nothing from 20 to 30, where
            // the notch drops to y = 3, and x from 30 to 40 in the right arm.
            List<Curve> stepPieces = FaceIntersectTool.PlanarCurveLoopIntersectPlanarCurveLoop(stepped, CurveLoop.Create(Polygon(P(-5, 5, -5), P(45, 5, -5), P(45, 5, 5), P(-5, 5, 5))));
            Assert.Equal(2, stepPieces.Count);
            // Pieces are expected in increasing x order.
            AssertSegment(stepPieces[0], P(0, 5), P(20, 5));
            AssertSegment(stepPieces[1], P(30, 5), P(40, 5));
        }

        [Fact]
        public void FaceIntersect_HoleAndVertexCrossing()
        {
            CurveLoop floor = CurveLoop.Create(Polygon(P(0, 0), P(10, 0), P(10, 10), P(0, 10)));
            CurveLoop hole = CurveLoop.Create(Polygon(P(4, 2), P(6, 2), P(6, 4), P(4, 4)));
            CurveLoop wall = CurveLoop.Create(Polygon(P(5, -5, -5), P(5, 15, -5), P(5, 15, 5), P(5, -5, 5)));
            // Passing two loops to Face makes the second a hole in the cap.
            List<Curve> pieces = FaceIntersectTool.PlanarFaceIntersectPlanarFace(Face(XYZ.BasisZ, floor, hole), Face(XYZ.BasisX, wall));
            // The wall crosses the hole between y = 2 and y = 4, which splits the floor span from
            // 0 to 10 into two pieces.
            Assert.Equal(2, pieces.Count);
            AssertSegment(pieces[0], P(5, 0), P(5, 2));
            AssertSegment(pieces[1], P(5, 4), P(5, 10));

            // The unbound diagonal passes exactly through corners (0,0) and (10,10), and each
            // corner is shared by two edges. A count of 2 therefore means each vertex hit is
            // reported once, not once per edge.
            Line diagonal = Line.CreateUnbound(P(0, 0), P(1, 1, 0));
            Assert.Equal(2, FaceIntersectTool.CurveLoopIntersectCurve(floor, diagonal).Count);
        }

        [Fact]
        public void C11_OffsetCurveLoop()
        {
            List<Curve> square = Polygon(P(0, 0), P(1, 0), P(1, 1), P(0, 1));
            // Offsets pair with curves by index, one per curve.
            var offsets = new List<double> { 1, 1, 1, 1 };
            string error = null;
            var result = new CurveLoop();
            // Run fills result through ref and returns whether it succeeded, and with these
            // arguments the square grows outward by 1 on every side.
            Assert.True(OffsetCurveLoop2.Run(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero), XYZ.BasisZ, square, offsets, true, ref error, ref result));
            List<Curve> curves = OffsetCurveLoop2.OffsetWithLength(null, XYZ.BasisZ, square, offsets, true);
            foreach (IEnumerable<Curve> loop in new IEnumerable<Curve>[] { result, curves })
            {
                // Start points are compared as strings, so each must format exactly like the
                // expected corner.
                Assert.Equal(new[] { P(-1, -1), P(2, -1), P(2, 2), P(-1, 2) }.Select(p => p.ToString()), loop.Select(c => c.GetEndPoint(0).ToString()));
                Assert.False(CurveLoop.Create(loop.ToList()).IsOpen());
            }

            // A half disc: its line–arc corners are joined, a line at y = -1 and a radius-6 arc.
            var halfDisc = new List<Curve> { Line.CreateBound(P(-5, 0), P(5, 0)), Arc.Create(P(5, 0), P(-5, 0), P(0, 5)) };
            result = new CurveLoop();
            // Run is given a null plane here, unlike in the square case.
            Assert.True(OffsetCurveLoop2.Run(null, XYZ.BasisZ, halfDisc, new List<double> { 1, 1 }, true, ref error, ref result));
            curves = OffsetCurveLoop2.OffsetWithLength(null, XYZ.BasisZ, halfDisc, new List<double> { 1, 1 }, true);
            foreach (IEnumerable<Curve> loop in new IEnumerable<Curve>[] { result, curves })
            {
                Assert.Equal(-1, loop.First().GetEndPoint(0).Y, 9);
                Assert.Equal(6, ((Arc)loop.Last()).Radius, 9);
                // The line y = -1 meets the radius-6 circle at x = ±√35, so the area is the circle
                // minus its segment below y = -1: 36π − (36·acos(1/6) − √35) ≈ 68.49.
                Assert.Equal(68.49, CurveLoopTool.CalCulateArea(CurveLoop.Create(loop.ToList())), 2);
            }
            // A negative argument is expected to give -1.
            Assert.Equal(-1, OffsetCurveLoop2.doubleCmp(-5));

            // A side drawn in two pieces (the loop's first and last curves): the offset stays closed, 4×4.
            var split = Polygon(P(1, 0), P(2, 0), P(2, 2), P(0, 2), P(0, 0));
            result = new CurveLoop();
            // The bottom side is split between the last curve, (0,0)–(1,0), and the first,
            // (1,0)–(2,0), so the offset must join the two pieces across the loop's start.
            Assert.True(OffsetCurveLoop2.Run(null, XYZ.BasisZ, split, Enumerable.Repeat(1.0, 5).ToList(), true, ref error, ref result) && !result.IsOpen());
            // A 2×2 square grown by 1 on each side is 4×4, which gives area 16.
            Assert.Equal(16, CurveLoopTool.CalCulateArea(CurveLoop.Create(OffsetCurveLoop2.OffsetWithLength(null, XYZ.BasisZ, split, Enumerable.Repeat(1.0, 5).ToList(), true))), 9);
            // With the left piece set back 2, the offset still closes: the right piece starts where the left one ends.
            var setBack = new List<double> { 1, 1, 1, 1, 2 };
            result = new CurveLoop();
            // Index 4 of setBack is the last curve, (0,0)–(1,0), so only that piece moves by 2
            // while its neighbour moves by 1.
            Assert.True(OffsetCurveLoop2.Run(null, XYZ.BasisZ, split, setBack, true, ref error, ref result) && !result.IsOpen());
            Assert.False(CurveLoop.Create(OffsetCurveLoop2.OffsetWithLength(null, XYZ.BasisZ, split, setBack, true)).IsOpen());
        }

        [Fact]
        public void OffsetCurveLoop_RoundedLoop()
        {
            // The two half-circle arcs of radius 5, centred at (10,5) and (0,5), meet the straight
            // sides tangentially, so their offsets meet the offset lines end to end.
            var stadium = new List<Curve> { Line.CreateBound(P(0, 0), P(10, 0)), Arc.Create(P(10, 0), P(10, 10), P(15, 5)), Line.CreateBound(P(10, 10), P(0, 10)), Arc.Create(P(0, 10), P(0, 0), P(-5, 5)) };
            string error = null;
            var result = new CurveLoop();
            Assert.True(OffsetCurveLoop2.Run(null, XYZ.BasisZ, stadium, new List<double> { 1, 1, 1, 1 }, true, ref error, ref result));
            // Radii are rounded to 9 places so that tiny floating error cannot fail the exact
            // comparison with 6.0.
            Assert.Equal(new[] { 6.0, 6.0 }, result.OfType<Arc>().Select(a => System.Math.Round(a.Radius, 9)));
            // The first curve, the bottom line, is offset straight down, so it starts at (0,-1).
            Assert.True(result.First().GetEndPoint(0).IsAlmostEqualTo(P(0, -1)) && !result.IsOpen());
        }
    }
}
