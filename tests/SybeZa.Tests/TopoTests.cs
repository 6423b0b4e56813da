using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SybeZa.Algorithm.Topo;
using SybeZa.GeometricTool;
using Xunit;

namespace SybeZa.Tests
{
    public class TopoTests
    {
        static XYZ P(double x, double y) => new XYZ(x, y, 0);

        static List<Curve> Poly(params XYZ[] p) => p.Select((q, i) => (Curve)Line.CreateBound(q, p[(i + 1) % p.Length])).ToList();

        static List<TopoEdge> Edges(List<Curve> curves) => curves.Select(c => new TopoEdge(c.GetEndPoint(0), c.GetEndPoint(1))).ToList();

        static int Draw(System.Action<Document> draw)
        {
            var doc = new Document();
            var t = new Transaction(doc, "draw");
            t.Start();
            draw(doc);
            t.Commit();
            return new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).Count();
        }

        [Fact]
        public void C12_HWUtils()
        {
            var square = Poly(P(0, 0), P(1, 0), P(1, 1), P(0, 1));
            Assert.True(HWUtils.TranslationCurves(square, P(2, 0))[1].GetEndPoint(1).IsAlmostEqualTo(P(3, 1)));
            Assert.True(HWUtils.IsPointOnSegment(P(1, 0), Line.CreateBound(P(0, 0), P(4, 0))));
            Assert.True(HWUtils.Tesselate2Lines(square)[0].GetEndPoint(0).IsAlmostEqualTo(P(1, 0)));
            HWUtils.RemoveCollinearLines(square.Cast<Line>().ToList(), out List<Line> lines);
            Assert.Equal(4, lines.Count);
            // Area in square feet, signed by the winding.
            Assert.Equal(1, HWUtils.CalcuArea(square), 6);
            Assert.Equal(-1, HWUtils.CalcuArea(Poly(P(0, 0), P(0, 1), P(1, 1), P(1, 0))), 6);
            Assert.Equal(4, HWUtils.CalcuArea(Poly(P(0, 0), P(2, 0), P(2, 2), P(0, 2))), 6);
            // A drawn circle (one closed arc, r 2): the chords close back to its start.
            Assert.InRange(HWUtils.CalcuArea(new List<Curve> { Arc.Create(P(5, 5), 2, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY) }), 12.4, 4 * System.Math.PI);
            Assert.True(HWUtils.MakeValidFaceProfile(square, out _));
            // Two lines that do not close, or a triangle listed with a stray line, are no outline; a
            // line closed by an arc is.
            Assert.False(HWUtils.MakeValidFaceProfile(square.Take(2).ToList(), out _));
            var tri = Poly(P(0, 0), P(1, 0), P(1, 1));
            Assert.False(HWUtils.MakeValidFaceProfile(new List<Curve> { tri[0], tri[1], Line.CreateBound(P(5, 5), P(6, 6)), tri[2] }, out _));
            Assert.True(HWUtils.MakeValidFaceProfile(new List<Curve> { Line.CreateBound(P(-5, 0), P(5, 0)), Arc.Create(P(5, 0), P(-5, 0), P(0, 5)) }, out _));
            Assert.Equal(4, HWUtils.MakeSrcMaxLoop(square).Count);
            Assert.Equal(4, HWUtils.MakeSrcMaxLoopFit(square).Count);
            // Two rectangles crossing as a plus: the outline of both, 12 edges.
            Assert.Equal(12, HWUtils.MakeSrcMaxLoop(Poly(P(0, 2), P(6, 2), P(6, 4), P(0, 4)).Concat(Poly(P(2, 0), P(4, 0), P(4, 6), P(2, 6))).ToList()).Count);
            // An open chain is closed by MinProfile in the frame of its first line and point3.
            var loop = HWUtils.MakeStructureMinLoop(square.Take(3).ToList(), P(0, 1)).Single();
            Assert.True(loop.Last().GetEndPoint(0).IsAlmostEqualTo(P(0, 1)) && loop.Last().GetEndPoint(1).IsAlmostEqualTo(P(0, 0)));
            // A chain in a vertical plane (a wall's elevation) is closed in that plane.
            loop = HWUtils.MakeStructureMinLoop(Poly(P(0, 0), P(10, 0), new XYZ(10, 0, 5), new XYZ(0, 0, 5)).Take(3).ToList(), new XYZ(0, 0, 5)).Single();
            Assert.True(loop.Last().GetEndPoint(0).IsAlmostEqualTo(new XYZ(0, 0, 5)) && loop.Last().GetEndPoint(1).IsAlmostEqualTo(P(0, 0)));
            var hole = Edges(Poly(P(0.4, 0.4), P(0.6, 0.4), P(0.6, 0.6), P(0.4, 0.6)));
            Assert.Same(hole, HWUtils.GetMaxLoopInnerEdges(new List<List<TopoEdge>> { Edges(square), hole }).Single());
            Assert.Same(hole, HWUtils.GetMaxLoopInnerEdges(new List<List<TopoEdge>> { hole, Edges(square) }).Single());
            // Three nested loops: the innermost is the inner loop of the outline (in place of the
            // loop that holds it) and of that loop, once each.
            var ring = Edges(Poly(P(0.2, 0.2), P(0.8, 0.2), P(0.8, 0.8), P(0.2, 0.8)));
            Assert.Equal(new[] { hole, hole }, HWUtils.GetMaxLoopInnerEdges(new List<List<TopoEdge>> { Edges(square), ring, hole }));
            // An L-shaped outline with an opening level with its inner corner.
            var opening = Edges(Poly(P(1, 5), P(2, 5), P(2, 6), P(1, 6)));
            Assert.Same(opening, HWUtils.GetMaxLoopInnerEdges(new List<List<TopoEdge>> { Edges(Poly(P(0, 0), P(10, 0), P(10, 5), P(5, 5), P(5, 10), P(0, 10))), opening }).Single());
            Assert.Equal(4, Draw(doc => HWUtils.DrawModelCurve(square.Cast<Line>().ToList(), doc)));
            Assert.Equal(4, Draw(doc => HWUtils.DrawModelCurve(square, doc)));
            // A profile whose first side is drawn in two pieces is drawn whole.
            Assert.Equal(5, Draw(doc => HWUtils.DrawModelCurve(Poly(P(0, 0), P(1, 0), P(2, 0), P(2, 2), P(0, 2)), doc)));
            // So it is as lines, where the first side drawn again (reversed) is drawn once.
            Assert.Equal(5, Draw(doc => HWUtils.DrawModelCurve(Poly(P(0, 0), P(1, 0), P(2, 0), P(2, 2), P(0, 2)).Append(Line.CreateBound(P(1, 0), P(0, 0))).Cast<Line>().ToList(), doc)));

            // FitArc and InnerLoopProfile, which no public call reaches yet. A D (a side, a half
            // circle of r 5 in 16 chords, two sides) is fitted as side, arc, side, side; a square
            // keeps its lines.
            var assembly = typeof(HWUtils).Assembly;
            System.Func<XYZ[], List<Curve>> fitArc = p => (List<Curve>)assembly.GetType("SybeZa.Algorithm.Topo.FitArc").GetMethod("MakeFitArc")
                .Invoke(null, new object[] { Poly(p).Cast<Line>().ToList(), 0.0 });
            var halfCircle = Enumerable.Range(0, 17).Select(i => P(10 + 5 * System.Math.Sin(i * System.Math.PI / 16), 5 - 5 * System.Math.Cos(i * System.Math.PI / 16)));
            var fitted = fitArc(halfCircle.Prepend(P(0, 0)).Append(P(0, 10)).ToArray());
            Assert.Equal(new[] { "Line", "Arc", "Line", "Line" }, fitted.Select(c => c.GetType().Name));
            Assert.True(((Arc)fitted[1]).Center.IsAlmostEqualTo(P(10, 5)) && fitted[1].GetEndPoint(1).IsAlmostEqualTo(P(10, 10)));
            Assert.Equal(4, fitArc(new[] { P(0, 0), P(1, 0), P(1, 1), P(0, 1) }).OfType<Line>().Count());
            // Loops 10 ft apart with parallel sides are not related: each is its own, smaller first.
            var far = Edges(Poly(P(0, 10), P(2, 10), P(2, 12), P(0, 12)));
            object inner = System.Activator.CreateInstance(assembly.GetType("SybeZa.Algorithm.Topo.InnerLoopProfile"), new List<List<TopoEdge>> { far, Edges(square) });
            inner.GetType().GetMethod("Do").Invoke(inner, null);
            Assert.NotSame(far, ((List<List<TopoEdge>>)inner.GetType().GetProperty("OutLoops").GetValue(inner))[0]);
        }

        [Fact]
        public void Profiles_StayWhereGivenAndKeepArcs()
        {
            // A chain is closed where it was given, not moved by its first point.
            var rect = Poly(P(2, 1), P(5, 1), P(5, 3), P(2, 3));
            var loop = HWUtils.MakeStructureMinLoop(rect.Take(3).ToList(), P(2, 3)).Single();
            Assert.Equal(rect.Select(c => c.GetEndPoint(0).ToString()), loop.Select(c => c.GetEndPoint(0).ToString()));
            var chain = Poly(P(10, 0), P(20, 0), P(20, 5), P(10, 5)).Take(3).ToList();
            Assert.True(HWUtils.MakeStructureMinLoop(chain, P(10, 5)).Single()[0].GetEndPoint(0).IsAlmostEqualTo(P(10, 0)));

            // The Fit variant closes lines and arcs alike, arcs kept.
            Assert.Equal(4, HWUtils.MakeStructureMinLoopFit(rect.Take(3).ToList(), P(2, 3)).Single().Count);
            var rounded = new List<Curve> { Line.CreateBound(P(0, 0), P(4, 0)), Arc.Create(P(4, 0), P(4, 2), P(5, 1)), Line.CreateBound(P(4, 2), P(0, 2)) };
            var fit = HWUtils.MakeStructureMinLoopFit(rounded, P(0, 2)).Single();
            Assert.IsType<Arc>(fit[1]);
            Assert.True(fit.Last().GetEndPoint(0).IsAlmostEqualTo(P(0, 2)) && fit.Last().GetEndPoint(1).IsAlmostEqualTo(P(0, 0)));

            // Collinear pieces are merged; parallel sides stay apart.
            HWUtils.RemoveCollinearLines(Poly(P(0, 0), P(2, 0), P(4, 0), P(4, 2), P(0, 2)).Cast<Line>().ToList(), out List<Line> merged);
            Assert.Equal(4, merged.Count);
            Assert.Equal(12, merged.Sum(l => l.Length), 9);
            // Collinear sides apart (a U) stay apart: the area is kept.
            Assert.Equal(7, HWUtils.CalcuArea(Poly(P(0, 0), P(3, 0), P(3, 3), P(2, 3), P(2, 1), P(1, 1), P(1, 3), P(0, 3))), 6);

            // The outline of a rectangle with a diagonal: its 4 edges in order.
            var withDiagonal = Poly(P(10, 5), P(14, 5), P(14, 7), P(10, 7));
            withDiagonal.Add(Line.CreateBound(P(10, 5), P(14, 7)));
            foreach (IEnumerable<Curve> outline in new IEnumerable<Curve>[] { HWUtils.MakeSrcMaxLoop(withDiagonal), HWUtils.MakeSrcMaxLoopFit(withDiagonal) })
                Assert.Equal(new[] { P(10, 5), P(14, 5), P(14, 7), P(10, 7) }.Select(p => p.ToString()), outline.Select(c => c.GetEndPoint(0).ToString()));

            // An L drawn as two rectangles sharing a stretch: its outline, 6 edges.
            var twoRects = Poly(P(0, 0), P(10, 0), P(10, 5), P(0, 5)).Concat(Poly(P(0, 5), P(5, 5), P(5, 10), P(0, 10))).ToList();
            Assert.Equal(new[] { P(0, 0), P(10, 0), P(10, 5), P(5, 5), P(5, 10), P(0, 10) }.Select(p => p.ToString()), HWUtils.MakeSrcMaxLoop(twoRects).Select(c => c.GetEndPoint(0).ToString()));

            // With a third point in the plane or above it, the structure outline is the loop, in order.
            foreach (XYZ point3 in new[] { P(10, 7), new XYZ(12, 6, 3) })
            {
                Assert.Equal(new[] { P(10, 5), P(14, 5), P(14, 7), P(10, 7) }.Select(p => p.ToString()), HWUtils.MakeStructureMaxLoop(withDiagonal.Take(4).ToList(), point3).Single().Select(c => c.GetEndPoint(0).ToString()));
                Assert.Equal(4, HWUtils.MakeStructureMaxLoopFit(withDiagonal, point3).Single().Count);
            }

            // A rounded outline (arcs in chords) is walked once round.
            var stadium = new List<Curve> { Line.CreateBound(P(0, 0), P(10, 0)), Arc.Create(P(10, 0), P(10, 10), P(15, 5)), Line.CreateBound(P(10, 10), P(0, 10)), Arc.Create(P(0, 10), P(0, 0), P(-5, 5)) };
            List<Line> round = HWUtils.MakeSrcMaxLoop(stadium);
            Assert.True(round.Last().GetEndPoint(1).IsAlmostEqualTo(round[0].GetEndPoint(0)));
            Assert.Equal(20 + 10 * System.Math.PI, round.Sum(l => l.Length), 1);

            // A profile with one arc (no second arc to build the plane from) is drawn.
            var halfDisc = new List<Curve> { Line.CreateBound(P(-5, 0), P(5, 0)), Arc.Create(P(5, 0), P(-5, 0), P(0, 5)) };
            Assert.Equal(2, Draw(doc => HWUtils.DrawModelCurve(halfDisc, doc)));
        }

        [Fact]
        public void DrawModelCurve_ArcsKeepTheirPlane()
        {
            var ring = new List<Curve>
            {
                Arc.Create(P(2, 0), P(-2, 0), P(0, 2)), Line.CreateBound(P(-2, 0), P(-1, 0)),
                Arc.Create(P(-1, 0), P(1, 0), P(0, 1)), Line.CreateBound(P(1, 0), P(2, 0)),
            };
            Assert.Equal(4, Draw(doc => HWUtils.DrawModelCurve(ring, doc)));
        }

        [Fact]
        public void GetMaxLoopInnerEdges_OnlyLoopsInside()
        {
            var side = Edges(Poly(P(0, 0.2), P(1, 0.2), P(1, 0.8), P(0, 0.8)));
            var right = Edges(Poly(P(3, 0), P(4, 0), P(4, 1), P(3, 1)));
            Assert.Empty(HWUtils.GetMaxLoopInnerEdges(new List<List<TopoEdge>> { right, side }));
        }

        [Fact]
        public void MakeValidFaceProfile_NeedsClosedOrderedChain()
        {
            var sq = Poly(P(0, 0), P(1, 0), P(1, 1), P(0, 1));
            Assert.False(HWUtils.MakeValidFaceProfile(sq.Take(3).ToList(), out _));
            Assert.False(HWUtils.MakeValidFaceProfile(new List<Curve> { sq[0], sq[2], sq[1], sq[3] }, out _));
            Assert.True(HWUtils.MakeValidFaceProfile(Poly(P(0, 0), P(2, 0), P(0, 2)), out _));
        }
    }
}
