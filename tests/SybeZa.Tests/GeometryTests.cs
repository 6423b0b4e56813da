/*
 * xUnit tests that run the geometry helpers on small hand-built shapes and check the numbers that
 * come back. Static helpers build points, closed rectangles, extruded boxes and polygons, so each
 * test starts from fresh geometry and no state passes between tests. Each test method covers one
 * area: curve extension and splitting, loop merging and extents, vector and line extensions, the
 * XML round trip of loops, planar-face regions, transforms into the XY plane, loop building, face
 * normals and DXF export. Expected values are worked out from the input coordinates and compared
 * within a tolerance, either with IsAlmostEqualTo or by rounding to a number of digits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using HWDxf;
using JALLATIX.Geo;
using SybeZa.CommonFunction;
using SybeZa.CommonFunction.Utils;
using SybeZa.ExtensionsSet;
using SybeZa.GeometricTool;
using SybeZa.RevitTool;
using Xunit;

namespace SybeZa.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Z defaults to 0, so most shapes lie in the XY plane unless a height is passed.
        /// </summary>
        static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        /// <summary>
        /// Builds four counter-clockwise lines from (x0,y0), each ending where the next starts, so
        /// CurveLoop.Create accepts them. Tests that replace or insert by index (curves[1],
        /// Insert(1)) depend on this order: index 1 is always the right-hand side.
        /// </summary>
        static List<Curve> Rect(double x0, double y0, double x1, double y1, double z = 0) => new List<Curve>
        {
            Line.CreateBound(P(x0, y0, z), P(x1, y0, z)), Line.CreateBound(P(x1, y0, z), P(x1, y1, z)),
            Line.CreateBound(P(x1, y1, z), P(x0, y1, z)), Line.CreateBound(P(x0, y1, z), P(x0, y0, z)),
        };

        /// <summary>
        /// Extrudes a size-by-size square up by 1. A positive hole adds an inner square from (1,1)
        /// to (1+hole,1+hole), so Box(10, 2) has a bottom area of 100 - 4 = 96. The inner square
        /// must fit, so 1 + hole must stay below size.
        /// </summary>
        static Solid Box(double size, double hole = 0)
        {
            var loops = new List<CurveLoop> { CurveLoop.Create(Rect(0, 0, size, size)) };
            if (hole > 0) loops.Add(CurveLoop.Create(Rect(1, 1, 1 + hole, 1 + hole)));
            return GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, 1);
        }

        /// <summary>
        /// A point on the circle of radius r about the origin at the given angle in degrees; for
        /// example Deg(90, 10) is (0, 10).
        /// </summary>
        static XYZ Deg(double degrees, double r = 1) => P(r * Math.Cos(degrees * Math.PI / 180), r * Math.Sin(degrees * Math.PI / 180));

        /// <summary>
        /// The modulo joins the last point back to the first, so n points give n lines and a closed
        /// polygon.
        /// </summary>
        static List<Curve> Poly(params XYZ[] pts) => pts.Select((p, i) => (Curve)Line.CreateBound(p, pts[(i + 1) % pts.Length])).ToList();

        /// <summary>
        /// Picks the face pointing straight down; First throws if the solid has no such planar
        /// face.
        /// </summary>
        static PlanarFace Bottom(Solid solid) => solid.Faces.Cast<Face>().OfType<PlanarFace>().First(f => f.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ));

        [Fact]
        public void B1_CurveExtend()
        {
            var line = Line.CreateBound(P(0, 0), P(10, 0));
            // The three pieces span x = -1 to 5. Adding (-1,0) to the result must give (1,0), so
            // the expected midpoint is (2,0), the middle of that span.
            Assert.True(P(1, 0).IsAlmostEqualTo(CurveExtend.GetMidPt(new List<Curve> { Line.CreateBound(P(-1, 0), P(1, 0)), Line.CreateBound(P(1, 0), P(3, 0)), Line.CreateBound(P(3, 0), P(5, 0)) }).Add(P(-1, 0))));
            Assert.Equal(3, CurveExtend.MoveCurve2Zval(line, 3).GetEndPoint(1).Z);
            Assert.Equal(0, CurveExtend.Get2DCurveAtXOY(Line.CreateBound(P(0, 0, 5), P(1, 0, 5))).GetEndPoint(0).Z);
            // A 10-long line extended by 2 at one end and 3 at the other gives 15.
            Assert.Equal(15, line.GetExtensionLine(2, 3).Length, 9);
            Arc arc = Arc.Create(P(2, 0), P(-2, 0), P(0, 2));
            // The semicircle (radius 2) grows by 0.5 at each end, so its length is expected to
            // rise by exactly 1; the arguments act as lengths along the arc.
            Assert.Equal(arc.Length + 1, arc.GetExtensionArc(0.5, 0.5).Length, 6);
            // Only the two points on the line split it, giving pieces of 3, 4 and 3; the point
            // (5,1) lies off the line and is ignored.
            Assert.Equal(new[] { 3.0, 4, 3 }, CurveExtend.SplitCurveByListPts(line, new List<XYZ> { P(3, 0), P(7, 0), P(5, 1) }).Select(c => Math.Round(c.Length, 6)));
            // The joined lines run from y = 5 to y = 15, so the merged line is 10 long.
            Assert.Equal(10, CurveExtend.GetMargeLine(new List<Line> { Line.CreateBound(P(0, 5), P(0, 8)), Line.CreateBound(P(0, 8), P(0, 15)) }).Length, 9);
            Line overlap = CurveExtend.GetOverlopLine(line, Line.CreateBound(P(5, 0), P(15, 0)));
            Assert.Equal(5, overlap.Length, 9);
            // Against a line from -5 to 5, the shared stretch ends at (5,0).
            Assert.True(P(5, 0).IsAlmostEqualTo(CurveExtend.GetOverlopLine(line, Line.CreateBound(P(-5, 0), P(5, 0))).GetEndPoint(1)));
            Line a = line, b = Line.CreateBound(P(5, 0), P(15, 0));
            CurveExtend.MakeIndependent(ref a, ref b);
            // The two lines overlap on 5..10. After the call, a is expected to be 15 long and b 5
            // long.
            Assert.Equal((15.0, 5.0), (Math.Round(a.Length, 9), Math.Round(b.Length, 9)));
            // A 350° arc of radius 1; the test expects IsCircle to count it as a circle even
            // though it is not closed.
            Arc nearCircle = Arc.Create(P(0, 0), 1, 0, 350.0 / 180 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            Assert.True(nearCircle.IsCircle());
            Assert.True(nearCircle.GetCircle2Arc(out Arc half1, out Arc half2));
            // Each half of a unit circle is π long, and the first half must end where the second
            // begins.
            Assert.Equal(Math.PI, half1.Length, 6);
            Assert.True(half1.GetEndPoint(1).IsAlmostEqualTo(half2.GetEndPoint(0)));
            var drawn = new List<Curve> { Arc.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero), 1, 0, 2 * Math.PI) };
            Assert.True(drawn[0].IsCircle());
            // The one full-circle arc in the list is replaced by two arcs, each π long.
            CurveExtend.ProcessCircle(ref drawn);
            Assert.Equal(new[] { 1.0, 1 }, drawn.Select(c => Math.Round(c.Length / Math.PI, 6)));

            Curve merged = CurveExtend.GetMarge(new List<Curve> { Arc.Create(XYZ.Zero, 1, 0, Math.PI / 2, XYZ.BasisX, XYZ.BasisY), Arc.Create(XYZ.Zero, 1, Math.PI / 2, Math.PI, XYZ.BasisX, XYZ.BasisY) });
            // Two quarter arcs of the unit circle join into a half circle π long whose middle
            // (normalized parameter 0.5) is (0,1).
            Assert.Equal(Math.PI, merged.Length, 6);
            Assert.True(P(0, 1).IsAlmostEqualTo(merged.Evaluate(0.5, true)));
            // A gap from x = 6 to 7 means the lines cannot be merged, so null comes back; the same
            // holds for arcs with a gap from 1 to 2 radians.
            Assert.Null(CurveExtend.GetMarge(new List<Curve> { Line.CreateBound(P(0, 5), P(6, 5)), Line.CreateBound(P(7, 5), P(9, 5)) }));
            Assert.Null(CurveExtend.GetMarge(new List<Curve> { Arc.Create(XYZ.Zero, 1, 0, 1, XYZ.BasisX, XYZ.BasisY), Arc.Create(XYZ.Zero, 1, 2, 3, XYZ.BasisX, XYZ.BasisY) }));
            Arc other = Arc.Create(Deg(45, 10), Deg(135, 10), Deg(100, 10));
            // The arc through three points computes a radius that is not exactly 10, while the
            // overlap below is expected to have radius 10 to nine places.
            Assert.NotEqual(10, other.Radius);
            Arc shared = CurveExtend.GetOverlopArc(Arc.Create(Deg(0, 10), Deg(90, 10), Deg(45, 10)), other).Single();
            // The arcs from 0° to 90° and from 45° to 135° share the stretch from 45° to 90°.
            Assert.True(Deg(45, 10).IsAlmostEqualTo(shared.GetEndPoint(0)) && Deg(90, 10).IsAlmostEqualTo(shared.GetEndPoint(1)));
            Assert.Equal(10, shared.Radius, 9);
            Arc backwards = Arc.Create(Deg(143, 3), Deg(0, 3), Deg(70, 3));
            // The second arc runs backwards from 143° to 0° (through 70°) on radius 3. The first
            // arc covers 0 to 2 rad and lies wholly inside it, so the overlap is 3 × 2 = 6 long.
            Assert.Equal(6, CurveExtend.GetOverlopArc(Arc.Create(XYZ.Zero, 3, 0, 2, XYZ.BasisX, XYZ.BasisY), backwards).Single().Length, 6);
            Arc arc270 = Arc.Create(XYZ.Zero, 1, 0, 1.5 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            Arc.Create(Deg(0, 5), Deg(60, 5), Deg(30, 5)).GetExCurve(Deg(70, 5), out bool toStart);
            // The point at 70° lies past the end of the 0°–60° arc, not before its start, so
            // toStart is false.
            Assert.False(toStart);
            // Splitting the 270° arc at 250° leaves pieces of 250° and 20°.
            Assert.Equal(new[] { 250.0, 20 }, CurveExtend.SplitCurveByListPts(arc270, new List<XYZ> { Deg(250) }).Select(c => Math.Round(c.Length * 180 / Math.PI, 6)));
            Arc ring = Arc.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, P(0, 0, 3)), 1, 0, 2 * Math.PI);
            // The ring starts at angle 0, so splitting at 90° and 180° gives 0–90, 90–180 and
            // 180–360. The third piece's middle is at 270°, which is (0,-1,3).
            Assert.True(P(0, -1, 3).IsAlmostEqualTo(CurveExtend.SplitCurveByListPts(ring, new List<XYZ> { P(0, 1, 3), P(-1, 0, 3) })[2].Evaluate(0.5, true)));
            Assert.Equal(2 * Math.PI, CurveExtend.Get2DCurveAtXOY(ring).Length, 6);
            // The ring is moved to z = 1 and checked at the end of its raw parameter range.
            Assert.Equal(1, CurveExtend.MoveCurve2Zval(ring, 1).Evaluate(1, false).Z, 9);
            // A half arc compared with a full unbound circle overlaps along the whole half, π
            // long.
            Assert.Equal(Math.PI, CurveExtend.GetOverlopArc(Arc.Create(Deg(0), Deg(180), Deg(90)), Arc.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero), 1, 0, 2 * Math.PI)).Single().Length, 6);
        }

        [Fact]
        public void B2_CurveLoopExtend()
        {
            var curves = Rect(0, 0, 3, 5);
            curves.Insert(1, Line.CreateBound(P(3, 0), P(3, 2)));
            curves[2] = Line.CreateBound(P(3, 2), P(3, 5));
            CurveLoop loop = CurveLoop.Create(curves);
            // The right side is split at (3,2) into two lines, giving five edges; merging the two
            // collinear ones brings the count back to 4.
            Assert.Equal(4, loop.MergeCollinear().Count());
            // Seven edges, where the last, (0,0)-(2,0), and the first, (2,0)-(4,0), are collinear
            // across the seam of the loop. Merging them as well gives 6.
            Assert.Equal(6, CurveLoop.Create(Poly(P(2, 0), P(4, 0), P(4, 2), P(2, 2), P(2, 4), P(0, 4), P(0, 0))).MergeCollinear().Count());
            var halfDisc = CurveLoop.Create(new List<Curve> { Arc.Create(Deg(45, 2), Deg(180, 2), Deg(90, 2)), Line.CreateBound(P(-2, 0), P(2, 0)), Arc.Create(P(2, 0), Deg(45, 2), Deg(20, 2)) });
            // The two arcs share their centre and radius and meet across the seam, so they merge
            // into one arc and leave arc plus line.
            Assert.Equal(2, halfDisc.MergeCollinear().Count());
            // The average of the five vertices would be (5, 0.8); the expected (5, 1) is the
            // centre of the 10-by-2 extent.
            Assert.True(P(5, 1).IsAlmostEqualTo(CurveLoop.Create(Poly(P(0, 0), P(5, 0), P(10, 0), P(10, 2), P(0, 2))).GetMidPt()));
            loop.GetXLenAndYWidth(out double x, out double y);
            Assert.Equal((3.0, 5.0), (x, y));
            loop.GetMinAndMaxPt(Line.CreateBound(P(0, 0), P(1, 0)), Line.CreateBound(P(0, 0), P(0, 1)), out XYZ min, out XYZ max);
            // Measured along the X and Y direction lines, the 3-by-5 rectangle runs from (0,0) to
            // (3,5).
            Assert.True(min.IsAlmostEqualTo(P(0, 0)) && max.IsAlmostEqualTo(P(3, 5)));
            // Read either way, the first two rectangles share only the corner point (2,2), and the
            // test expects that touch to count as intersecting. The third starts at 3 and stays
            // apart.
            Assert.True(MyRectData.IntersectsWith(new MyRectData(2, 2, 0, 0), new MyRectData(3, 3, 2, 2)));
            Assert.False(MyRectData.IntersectsWith(new MyRectData(2, 2, 0, 0), new MyRectData(4, 4, 3, 3)));
            // The comparer treats (0,0) and (0.001,0) as the same point, so Distinct keeps two of
            // the three points.
            var points = new List<XYZ> { P(0, 0), P(0.001, 0), P(1, 0) }.Distinct(new HWXYZCompare()).ToList();
            Assert.Equal(2, points.Count);
        }

        [Fact]
        public void B3_Extensions()
        {
            // Opposite directions count as parallel.
            Assert.True(XYZ.BasisX.IsParallel(-XYZ.BasisX));
            // For (0,0,1) the expected text is just (304.8): one internal unit of length written
            // in millimetres.
            Assert.Equal("(304.8)", P(0, 0, 1).toStrTip_mm());
            Assert.True(P(2, 0).IsColinearTo(P(5, 0)));
            // The two diagonal corners (1,2) and (4,7) expand to all four corners in a fixed
            // order. The points are compared as strings, so that order is checked too.
            Assert.Equal(new[] { P(1, 2), P(1, 7), P(4, 7), P(4, 2) }.Select(p => p.ToString()), new List<XYZ> { P(1, 2), P(4, 7) }.GetRect(XYZ.BasisX, XYZ.BasisY).Select(p => p.ToString()));
            var xAxis = Line.CreateBound(P(-1, 0), P(1, 0));
            Assert.True(P(0, 0).IsAlmostEqualTo(xAxis.IntersectWith(Line.CreateBound(P(0, -1), P(0, 1)))));
            // Parallel lines one apart are not colinear.
            Assert.False(xAxis.IsColinearTo(Line.CreateBound(P(-1, 1), P(1, 1)), 1e-6));
            Assert.True(xAxis.IsOn(P(0.5, 0), 1e-9));
            // A segment lying on the axis from 0.2 to 0.6 gives back XYZ.Zero under the default
            // tolerance.
            Assert.True(XYZ.Zero.IsAlmostEqualTo(xAxis.ProjectIntersect(Line.CreateBound(P(0.2, 0), P(0.6, 0)), new ExtensionTol())));
            Assert.Equal(1, xAxis.GetOffsetLine(XYZ.BasisY).GetEndPoint(0).Y, 9);
            Assert.Equal(3, xAxis.Distance(Line.CreateBound(P(-1, 3), P(1, 3))), 9);
            Assert.Equal(0, xAxis.Distance(Line.CreateBound(P(0, -1), P(0, 1))), 9);
            // The expected 2 is the gap between the two infinite lines; the bounded segments are
            // about 4.47 apart, so Distance measures unbounded lines.
            Assert.Equal(2, xAxis.Distance(Line.CreateBound(P(5, -3, 2), P(5, 3, 2))), 9);
            Assert.True(P(0, 0, 2).IsAlmostEqualTo(Line.CreateBound(XYZ.Zero, P(0, 0, 10)).Project(P(3, 4, 2), 1e-6)));
            // The foot (3,0) lies past the segment's end at x = 1, so the projection is onto the
            // unbounded line.
            Assert.True(P(3, 0).IsAlmostEqualTo(xAxis.Project(P(3, 4, 2), 1e-6)));
            Outline box = xAxis.CreateOutline(2, 4);
            // A horizontal line from -1 to 1 gives a box 2 wide in plan and 4 high, centred on the
            // line.
            Assert.True((box.MaximumPoint - box.MinimumPoint).IsAlmostEqualTo(P(2, 2, 4)));
            box = Line.CreateBound(P(0, 0, 1), P(10, 10, 1)).CreateOutline(2, 4);
            // For the 45° line, the half-width of 1 at right angles to it adds √0.5 on X and Y,
            // and the height of 4 spans z = 1 - 2 to 1 + 2.
            Assert.True(box.MinimumPoint.IsAlmostEqualTo(P(-Math.Sqrt(0.5), -Math.Sqrt(0.5), -1)) && box.MaximumPoint.IsAlmostEqualTo(P(10 + Math.Sqrt(0.5), 10 + Math.Sqrt(0.5), 3)));
            box = Line.CreateBound(XYZ.Zero, P(0, 0, 10)).CreateOutline(2, 4);
            // For a vertical line the second argument sets the X size and the first the Y size:
            // (2, 4) gives 4 by 2, and (1, 2) below gives 2 by 1.
            Assert.True((box.MaximumPoint - box.MinimumPoint).IsAlmostEqualTo(P(4, 2, 10)));
            box = Line.CreateBound(XYZ.Zero, P(0, 0, 10)).CreateOutline(1, 2);
            Assert.True((box.MaximumPoint - box.MinimumPoint).IsAlmostEqualTo(P(2, 1, 10)));
            Arc arc = Arc.Create(P(1, 0), P(-1, 0), P(0, 1));
            Assert.True(P(0, 1).IsAlmostEqualTo(arc.MidPoint()));
            Line moved = Transform.CreateTranslation(P(0, 0, 2)).OfLine(xAxis);
            Assert.Equal(2, moved.GetEndPoint(0).Z, 9);
            // Clone keeps all four edges of the square.
            Assert.Equal(4, CurveLoop.Create(Rect(0, 0, 1, 1)).Clone().Count());
        }

        [Fact]
        public void B4_JallatixGeoRoundTrip()
        {
            // The curves are stored relative to this origin.
            var origin = P(10, 10);
            var loop = CurveLoop.Create(new List<Curve> { Line.CreateBound(P(10, 10), P(12, 10)), Arc.Create(P(12, 10), P(10, 10), P(11, 11)) });
            var serializer = new XmlSerializer(typeof(HWCurveLoop));
            var writer = new StringWriter();
            serializer.Serialize(writer, new HWCurveLoop(loop, origin));
            var stored = (HWCurveLoop)serializer.Deserialize(new StringReader(writer.ToString()));
            CurveLoop rebuilt = stored.GetCurveLoop(XYZ.Zero, Transform.Identity);
            // Rebuilt against XYZ.Zero, the stored offsets come back as they are, so the first
            // line ends at (12,10) - (10,10) = (2,0).
            Assert.True(P(2, 0).IsAlmostEqualTo(rebuilt.First().GetEndPoint(1)));
            Assert.IsType<Arc>(rebuilt.Last());
            Assert.Equal(ECurve.eArc, stored.curves.Last().eCurve);
            // The expected equality shows that these wrappers compare equal despite the
            // translation by (5,0).
            Assert.Equal(new HWTransform(Transform.CreateTranslation(P(5, 0))), new HWTransform(Transform.Identity));
            var circle = CurveLoop.Create(new List<Curve> { Arc.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, P(12, 10)), 2, 0, 2 * Math.PI) });
            // A circle of radius 2 rebuilt against the same origin keeps its length 4π.
            Assert.Equal(4 * Math.PI, new HWCurveLoop(circle, origin).GetCurveLoop(origin, Transform.Identity).GetExactLength(), 6);
        }

        [Fact]
        public void B5_LoopsData()
        {
            List<Loop_LoopsData> regions = Loop_LoopsData.FormPlanarFace(Bottom(Box(10, 2)));
            Assert.Single(regions);
            Assert.Single(regions[0].inLoops);
            // Box(10, 2) gives one region with one inner loop; its area is 100 minus the 2-by-2
            // hole, 96.
            Assert.Equal(96, Loop_LoopsData.GetArea(regions[0]), 6);
            var sliver = Rect(0, 0, 10, 10);
            sliver[1] = Line.CreateBound(P(10, 0), P(10, 0.005));
            sliver.Insert(2, Line.CreateBound(P(10, 0.005), P(10, 10)));
            // The right side is split so that one piece is only 0.005 long. Against the first
            // threshold of 0.01 that makes the loop invalid.
            Assert.False(Loop_LoopsData.CheckCurveLoopIsValid(CurveLoop.Create(sliver), 0.01, 0.5));
            Assert.True(Loop_LoopsData.CheckCurveLoopIsValid(CurveLoop.Create(Rect(0, 0, 1, 1)), 0.01, 0.5));
            Assert.Equal(4, Loop_LoopsData.MakeCurveListContinue(Rect(0, 0, 10, 10)).Count);
            var gap = Rect(0, 0, 10, 10);
            gap[0] = Line.CreateBound(P(0, 0), P(9.5, 0));
            // The first edge stops 0.5 short of (10,0); joining must close that gap without adding
            // a curve.
            List<Curve> joined = Loop_LoopsData.MakeCurveListContinue(gap);
            Assert.Equal(4, joined.Count);
            Assert.False(CurveLoop.Create(joined).IsOpen());
            var sliverLoop = CurveLoop.Create(Poly(P(0, 0), P(5, 0), P(5, 0.006), P(5, 5), P(0, 5)));
            // The 0.006 jog at (5,0) is below the 0.01 distance, so the five edges fit down to
            // four.
            Assert.Equal(4, Loop_LoopsData.FitCurveLoopByMinDistance(sliverLoop, 0.01).Count());
        }

        [Fact]
        public void B6_TransformToXoy()
        {
            // The plane's Y axis is tilted 45° up between Y and Z.
            var plane = Plane.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisX, P(0, 1, 1).Normalize());
            var slope = Line.CreateBound(XYZ.Zero, P(0, 1, 1).Normalize());
            List<Curve> flat = TransformTool.GetCurveListDataInPlane(new[] { slope }, plane);
            // A unit line along the plane's Y axis maps to (0,1) in plane coordinates.
            Assert.True(P(0, 1).IsAlmostEqualTo(flat.Single().GetEndPoint(1)));
            var ring = Arc.Create(plane, 2, 0, 2 * Math.PI);
            Assert.Equal(4 * Math.PI, TransformTool.GetCurveListDataInPlane(new[] { ring }, plane).Single().Length, 6);
            // A circle of radius 2 keeps its 4π length through both routes into the XY plane.
            Assert.Equal(4 * Math.PI, TransformTool.GetCurveListData2XOYPlane(new List<Curve> { ring }, TransformTool.GetTransformByPlane(plane)).Single().Length, 6);
            var wall = Plane.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisZ, XYZ.BasisY);
            // A plane spanned by Z and Y is vertical, so its transform cannot be the identity.
            Assert.False(TransformTool.GetTransformByPlane(wall).IsIdentity);
            Assert.True(XYZ.BasisZ.IsAlmostEqualTo(ExUtils.CreatePlane(XYZ.BasisX, XYZ.BasisY, XYZ.Zero).Normal));
            // The box's bottom face points down, so its negated normal is +Z.
            Assert.True(XYZ.BasisZ.IsAlmostEqualTo(-Bottom(Box(1)).GetFaceNormal()));
            Assert.Equal(5, CurveLoop.Create(Rect(0, 0, 1, 1)).CreateViaTransform(Transform.CreateTranslation(P(0, 0, 5))).First().GetEndPoint(0).Z);
            var rule = new List<Tuple<XYZ, XYZ>> { Tuple.Create(XYZ.Zero, P(0, 3)) };
            // The single pair sends (0,0) to (0,3), and the result's start point is expected
            // there.
            Assert.True(P(0, 3).IsAlmostEqualTo(TransformTool.GetCurveDataByTransform(Line.CreateBound(XYZ.Zero, P(1, 0)), Transform.Identity, rule).Single().GetEndPoint(0)));
        }

        [Fact]
        public void B7_UtilityToolLoops()
        {
            var curves = Rect(0, 0, 2, 2);
            curves[1] = curves[1].CreateReversed();
            // The second edge is reversed, yet the result is still a closed loop of four.
            CurveLoop loop = UtilityTool.CreateCurveLoop(curves);
            Assert.Equal(4, loop.Count());
            Assert.False(loop.IsOpen());
            // Two squares far apart come back as two separate loops.
            List<CurveLoop> loops = UtilityTool.CreateCurveLoopList(Rect(0, 0, 1, 1).Concat(Rect(5, 5, 6, 6)).ToList());
            Assert.Equal(2, loops.Count);
            curves = Rect(0, 0, 2, 2);
            // Here the first edge is reversed, which must be handled as well.
            curves[0] = curves[0].CreateReversed();
            loop = UtilityTool.CreateCurveLoop(curves);
            Assert.Equal(4, loop.Count());
            Assert.False(loop.IsOpen());
            Assert.Equal(4, UtilityTool.CreateCurveLoopList(curves).Single().Count());
            XYZ foot = null;
            // foot starts as null and is set through ref; the method returns true and the foot on
            // the X axis is (3,0).
            Assert.True(UtilityTool.Project(P(3, 4), Line.CreateUnbound(XYZ.Zero, XYZ.BasisX), ref foot));
            Assert.True(P(3, 0).IsAlmostEqualTo(foot));
            Assert.True(XYZ.BasisZ.IsAlmostEqualTo(UtilityTool.CreatePlane(XYZ.Zero, XYZ.BasisX).Normal));
            // The direction need not be a unit vector: both (1,0,0) and (0,3,0) give a plane with
            // normal +Z.
            Assert.True(XYZ.BasisZ.IsAlmostEqualTo(UtilityTool.CreatePlane(XYZ.Zero, P(0, 3)).Normal));
        }

        [Fact]
        public void B8_FaceNormals()
        {
            // Of the unit box's planar faces, the one whose origin is above z = 0.5 is the top.
            Face top = Box(1).Faces.Cast<Face>().OfType<PlanarFace>().First(f => f.Origin.Z > 0.5);
            Assert.True(XYZ.BasisZ.IsAlmostEqualTo(((PlanarFace)top).GetPlanarFaceNormal()));
            // GetNormal on the base Face type is expected to agree with the planar-face helper.
            Assert.True(XYZ.BasisZ.IsAlmostEqualTo(top.GetNormal()));
        }

        [Fact]
        public void B9_DxfExport()
        {
            // Each export writes to a new temporary file with a GUID name, so runs do not share
            // files.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");
            var dxf = new dxfTool(path);
            dxf.Add(Line.CreateBound(XYZ.Zero, P(1, 0)));
            dxf.Add(Arc.Create(P(1, 0), P(-1, 0), P(0, 1)));
            dxf.Add(P(0, 0), "A", 100);
            dxf.Save();
            // Lines are trimmed so that DXF group codes such as 10 and 40 compare as plain text.
            string[] lines = File.ReadAllLines(path).Select(l => l.Trim()).ToArray();

            string planePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");
            var planeDxf = new dxfTool(planePath);
            planeDxf.Add(Plane.CreateByOriginAndBasis(P(10, 0, 0), XYZ.BasisX, XYZ.BasisY));
            planeDxf.Save();
            string[] planeLines = File.ReadAllLines(planePath).Select(l => l.Trim()).ToArray();
            // The plane sits at x = 10; the first VERTEX's X value (group 10) is 10 × 304.8 =
            // 3048. It is parsed with the invariant culture because DXF writes '.' decimals.
            Assert.Equal(3048, double.Parse(planeLines[Array.IndexOf(planeLines, "10", Array.IndexOf(planeLines, "VERTEX")) + 1], System.Globalization.CultureInfo.InvariantCulture), 6);
            Assert.Equal("EOF", lines.Last());
            int vertex = Array.LastIndexOf(lines, "VERTEX");
            // The last VERTEX's X is expected to be 304.8, one unit in millimetres.
            Assert.Equal("304.8", lines[Array.IndexOf(lines, "10", vertex) + 1]);
            int arc = Array.IndexOf(lines, "ARC");
            // Group 40 after ARC holds the radius: radius 1 is written as 304.8.
            Assert.Equal("304.8", lines[Array.IndexOf(lines, "40", arc) + 1]);
            // Three lines after TEXT, group 62 (colour number) is expected to be 1.
            Assert.Equal(new[] { "62", "1" }, lines.Skip(Array.IndexOf(lines, "TEXT") + 3).Take(2));
            var cylinder = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(new List<Curve> { Arc.Create(P(1, 0), P(-1, 0), P(0, 1)), Arc.Create(P(-1, 0), P(1, 0), P(0, -1)) }) }, XYZ.BasisZ, 1);
            // A cylinder of radius 1 made from two semicircles; its curved edges are expected to
            // come out only as pieces under 1.5 long.
            Assert.DoesNotContain(dxfTool.ExcactGeometryFromSolid(cylinder), l => l.Length > 1.5);
            Face lid = cylinder.Faces.Cast<Face>().First(f => f is PlanarFace pf && pf.FaceNormal.Z > 0.5);
            EdgeArray rim = lid.EdgeLoops.get_Item(0);
            string rimPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");
            var rimDxf = new dxfTool(rimPath);
            rimDxf.Add(lid);
            rimDxf.Add(rim);
            rimDxf.Add(rim.get_Item(0));
            rimDxf.Save();
            int pieces = rim.Cast<Edge>().Sum(e => e.AsCurve().Tessellate().Count - 1);
            // The face and the edge array are each expected to write one POLYLINE per tessellation
            // segment of the rim, and the single edge adds its own segments, giving 2 × pieces +
            // segments of the first edge.
            Assert.Equal(2 * pieces + rim.get_Item(0).AsCurve().Tessellate().Count - 1, File.ReadAllLines(rimPath).Count(l => l.Trim() == "POLYLINE"));
            var doc = new Document();
            var boxType = new FamilySymbol(new Family(doc) { Name = "Box", FamilyCategory = new Category(BuiltInCategory.OST_GenericModel, "Generic Models") });
            FamilyInstance placed;
            // The family type must be activated and given its shape, and the instance placed,
            // between Start and Commit.
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                boxType.Activate();
                boxType.SetShape(new GeometryObject[] { Box(1) });
                placed = doc.Create.NewFamilyInstance(P(20, 0), boxType, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }
            // The smallest exported X is 20, so the instance's geometry comes out at its placed
            // position, not at the family origin.
            Assert.Equal(20, dxfTool.ExcactGeometryFromSolid(doc, placed).Min(l => Math.Min(l.GetEndPoint(0).X, l.GetEndPoint(1).X)), 9);
        }
    }
}
