// Stand-in for the host's API (Revit): faces, edges, meshes, solids and geometry containers,
// written from the library's calls. Solids are boundary representations made of planar faces
// (and ruled faces where arcs are extruded or lofted); faces keep their edge loops oriented as
// the host does: outer loop counterclockwise about the outward normal, holes clockwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RvtArg = Autodesk.Revit.Exceptions.ArgumentException;
using RvtInconsistent = Autodesk.Revit.Exceptions.ArgumentsInconsistentException;
using RvtRange = Autodesk.Revit.Exceptions.ArgumentOutOfRangeException;

namespace Autodesk.Revit.DB
{
    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3
    }

    public partial class Options
    {
        public Options() { }

        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Undefined;
    }

    public partial class SolidOptions
    {
        public SolidOptions() { }
    }

    public partial class Edge : GeometryObject
    {
        internal readonly Curve curve;                           // oriented as in the loop of face0
        internal Face face0, face1;

        internal Edge(Curve curve, Face face) { this.curve = curve; face0 = face; }

        public Curve AsCurve() => curve.Clone();

        public Curve AsCurveFollowingFace(Face faceForDir)
        {
            GeomTol.NotNull(faceForDir, "faceForDir");
            if (faceForDir == face0) return curve.Clone();
            if (faceForDir == face1) return curve.CreateReversed();
            throw new RvtArg("The face is not one of the faces of this edge.", "faceForDir");
        }
    }

    public partial class EdgeArray : ApiArray<Edge> { }

    public partial class EdgeArrayArray : ApiArray<EdgeArray> { }

    public partial class FaceArray : ApiArray<Face> { }

    public partial class MeshTriangle
    {
        private readonly Mesh mesh;
        private readonly int[] idx;

        internal MeshTriangle(Mesh mesh, int[] idx) { this.mesh = mesh; this.idx = idx; }

        public XYZ get_Vertex(int idx)
        {
            if (idx < 0 || idx > 2) throw new RvtRange("idx");
            return mesh.vertices[this.idx[idx]];
        }
    }

    public partial class Mesh : GeometryObject
    {
        internal readonly List<XYZ> vertices;
        internal readonly List<int[]> triangles;

        internal Mesh(List<XYZ> vertices, List<int[]> triangles) { this.vertices = vertices; this.triangles = triangles; }

        public int NumTriangles => triangles.Count;

        public MeshTriangle get_Triangle(int idx)
        {
            if (idx < 0 || idx >= triangles.Count) throw new RvtRange("idx");
            return new MeshTriangle(this, triangles[idx]);
        }

        internal override GeometryObject TransformedBy(Transform t)
        {
            bool flip = t.HasReflection;
            return new Mesh(vertices.Select(t.OfPoint).ToList(),
                triangles.Select(x => flip ? new[] { x[0], x[2], x[1] } : x.ToArray()).ToList());
        }
    }

    public abstract partial class Face : GeometryObject
    {
        internal readonly List<CurveLoop> loops;
        internal readonly EdgeArrayArray edgeLoops = new EdgeArrayArray();

        internal Face(IEnumerable<CurveLoop> loops)
        {
            this.loops = loops.ToList();
            foreach (var l in this.loops)
            {
                var ea = new EdgeArray();
                foreach (var c in l) ea.items.Add(new Edge(c, this));
                edgeLoops.items.Add(ea);
            }
        }

        public EdgeArrayArray EdgeLoops => edgeLoops;
        public IList<CurveLoop> GetEdgesAsCurveLoops() => loops.Select(CurveLoop.CreateViaCopy).ToList();

        public abstract double Area { get; }
        public abstract XYZ Evaluate(UV point);
        public abstract Transform ComputeDerivatives(UV point);
        public abstract XYZ ComputeNormal(UV point);
        public abstract BoundingBoxUV GetBoundingBox();
        public abstract IntersectionResult Project(XYZ point);
        public abstract Surface GetSurface();

        public Mesh Triangulate(double levelOfDetail)
        {
            if (levelOfDetail < 0 || levelOfDetail > 1) throw new RvtRange("levelOfDetail");
            return MakeMesh(levelOfDetail);
        }

        internal abstract Mesh MakeMesh(double level);
        internal abstract Face TransformedFace(Transform t);
        internal abstract double VolumeTerm { get; }
    }

    public partial class PlanarFace : Face
    {
        private readonly Plane plane;

        // loops[0] is the outer loop, counterclockwise about the face normal; the rest are holes.
        internal PlanarFace(IEnumerable<CurveLoop> loops) : base(loops)
        {
            XYZ n = CurveMath.AreaVector(this.loops[0]).Normalize();
            XYZ o = this.loops[0].First().GetEndPoint(0);
            XYZ x = GeomTol.XFor(n);
            plane = Plane.CreateByOriginAndBasis(o, x, n.CrossProduct(x).Normalize());
        }

        public XYZ FaceNormal => plane.Normal;
        public XYZ Origin => plane.Origin;

        public override double Area => Math.Abs(loops.Sum(l => CurveMath.AreaVector(l).DotProduct(plane.Normal)));
        public override XYZ Evaluate(UV point) => plane.FromUV(point.U, point.V);
        public override XYZ ComputeNormal(UV point) => plane.Normal;
        public override Surface GetSurface() => Plane.CreateByOriginAndBasis(plane.Origin, plane.XVec, plane.YVec);

        public override Transform ComputeDerivatives(UV point)
        {
            GeomTol.NotNull(point, "point");
            var t = Transform.Identity;
            t.Origin = Evaluate(point);
            t.BasisX = plane.XVec;
            t.BasisY = plane.YVec;
            t.BasisZ = plane.Normal;
            return t;
        }

        private List<List<UV>> Polygons() => loops.Select(l => CurveMath.Polygon(l, plane)).ToList();

        public override BoundingBoxUV GetBoundingBox()
        {
            var pts = Polygons().SelectMany(p => p).ToList();
            return new BoundingBoxUV(pts.Min(p => p.U), pts.Min(p => p.V), pts.Max(p => p.U), pts.Max(p => p.V));
        }

        public override IntersectionResult Project(XYZ point)
        {
            GeomTol.NotNull(point, "point");
            double d = plane.SignedDistance(point);
            XYZ foot = point - plane.Normal * d;
            UV uv = plane.ToUV(foot);
            double tol = Math.Max(GeomTol.Scaled(point, plane.Origin) * 10, 1e-9);
            bool inside = false;
            foreach (var poly in Polygons())
            {
                int c = CurveMath.Classify(poly, uv, tol);
                if (c == 0) { inside = true; break; }
                if (c > 0) inside = !inside;
            }
            return inside ? new IntersectionResult(foot, uv, 0, Math.Abs(d)) : null;
        }

        internal override Mesh MakeMesh(double level)
        {
            var polys = loops.Select(l => l.SelectMany(c =>
            {
                var s = c.Sample(c.Segments(GeomTol.ShortCurve * (1.5 - level)));
                return c.IsBound ? s.Take(s.Count - 1) : s;
            }).Select(plane.ToUV).ToList()).ToList();
            var tris = Triangulator.Run(polys, out List<UV> verts);
            return new Mesh(verts.Select(v => plane.FromUV(v.U, v.V)).ToList(), tris);
        }

        internal override Face TransformedFace(Transform t)
        {
            var ls = loops.Select(l => CurveLoop.CreateViaTransform(l, t)).ToList();
            if (t.HasReflection) ls.ForEach(l => l.Flip());
            return new PlanarFace(ls);
        }

        internal override double VolumeTerm => Area * plane.Origin.DotProduct(plane.Normal) / 3;
    }

    // Surface swept by the straight segments joining c0(u) to c1(u), u the normalized parameter.
    // Its edge loop runs along c0, up to c1, back along c1 and down again.
    public partial class RuledFace : Face
    {
        private readonly Curve c0, c1;

        internal RuledFace(Curve c0, Curve c1) : base(new[] { Boundary(c0, c1) })
        {
            this.c0 = c0; this.c1 = c1;
        }

        private static CurveLoop Boundary(Curve c0, Curve c1)
        {
            var l = new CurveLoop();
            var list = new List<Curve> { c0 };
            if (c0.GetEndPoint(1).DistanceTo(c1.GetEndPoint(1)) > GeomTol.Vertex) list.Add(Line.Seg(c0.GetEndPoint(1), c1.GetEndPoint(1)));
            list.Add(c1.CreateReversed());
            if (c1.GetEndPoint(0).DistanceTo(c0.GetEndPoint(0)) > GeomTol.Vertex) list.Add(Line.Seg(c1.GetEndPoint(0), c0.GetEndPoint(0)));
            foreach (var c in list) l.Curves.Add(c);
            return l;
        }

        private int Segments(double tol) => Math.Max(c0.Segments(tol), c1.Segments(tol));

        public override XYZ Evaluate(UV point) => c0.Evaluate(point.U, true) * (1 - point.V) + c1.Evaluate(point.U, true) * point.V;

        public override Transform ComputeDerivatives(UV point)
        {
            GeomTol.NotNull(point, "point");
            double u = point.U, v = point.V;
            XYZ du = c0.ComputeDerivatives(u, true).BasisX * ((1 - v) * (c0.t1 - c0.t0)) + c1.ComputeDerivatives(u, true).BasisX * (v * (c1.t1 - c1.t0));
            XYZ dv = c1.Evaluate(u, true) - c0.Evaluate(u, true);
            var t = Transform.Identity;
            t.Origin = Evaluate(point);
            t.BasisX = du;
            t.BasisY = dv;
            t.BasisZ = du.CrossProduct(dv).Normalize();
            return t;
        }

        public override XYZ ComputeNormal(UV point) => ComputeDerivatives(point).BasisZ;
        public override BoundingBoxUV GetBoundingBox() => new BoundingBoxUV(0, 0, 1, 1);
        /// <summary>
        /// Null in this stub, unlike Revit, which returns the face's RuledSurface.
        /// </summary>
        public override Surface GetSurface() => null;
        public override double Area => Integrate(d => d.BasisX.CrossProduct(d.BasisY).GetLength());

        // Composite 5-point Gauss-Legendre over (u, v) in [0,1]² of f(derivatives at u, v).
        private double Integrate(Func<Transform, double> f)
        {
            double[] gx = { -0.9061798459386640, -0.5384693101056831, 0, 0.5384693101056831, 0.9061798459386640 };
            double[] gw = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };
            int n = Math.Max(8, Segments(1e-3));
            double sum = 0;
            for (int i = 0; i < n; i++)
                for (int a = 0; a < 5; a++)
                    for (int b = 0; b < 5; b++)
                    {
                        var d = ComputeDerivatives(new UV((i + (gx[a] + 1) / 2) / n, (gx[b] + 1) / 2));
                        d.BasisZ = d.BasisX.CrossProduct(d.BasisY);
                        sum += gw[a] * gw[b] * f(d) / (4.0 * n);
                    }
            return sum;
        }

        private Mesh Grid(int n, out List<UV> uvs)
        {
            var verts = new List<XYZ>();
            uvs = new List<UV>();
            var tris = new List<int[]>();
            for (int i = 0; i <= n; i++)
            {
                UV a = new UV((double)i / n, 0), b = new UV((double)i / n, 1);
                verts.Add(Evaluate(a)); uvs.Add(a);
                verts.Add(Evaluate(b)); uvs.Add(b);
            }
            for (int i = 0; i < n; i++)
            {
                int a0 = 2 * i, b0 = 2 * i + 1, a1 = 2 * i + 2, b1 = 2 * i + 3;
                foreach (var t in new[] { new[] { a0, a1, b1 }, new[] { a0, b1, b0 } })
                    if ((verts[t[1]] - verts[t[0]]).CrossProduct(verts[t[2]] - verts[t[0]]).GetLength() > 1e-12) tris.Add(t);
            }
            return new Mesh(verts, tris);
        }

        internal override Mesh MakeMesh(double level) => Grid(Segments(1e-5 + GeomTol.ShortCurve * (1 - level)), out _);

        public override IntersectionResult Project(XYZ point)
        {
            GeomTol.NotNull(point, "point");
            // The closest point is taken from a triangle grid spanning the face, so for curved
            // rulings the returned point and UV lie near the surface rather than on it, unlike
            // Revit's projection onto the face itself.
            var m = Grid(Segments(1e-5), out List<UV> uvs);
            double best = double.MaxValue;
            XYZ bp = null; UV buv = null;
            foreach (var t in m.triangles)
            {
                XYZ q = Triangulator.Closest(point, m.vertices[t[0]], m.vertices[t[1]], m.vertices[t[2]], out double w1, out double w2);
                double d = q.DistanceTo(point);
                if (d >= best) continue;
                best = d; bp = q;
                double w0 = 1 - w1 - w2;
                buv = new UV(w0 * uvs[t[0]].U + w1 * uvs[t[1]].U + w2 * uvs[t[2]].U, w0 * uvs[t[0]].V + w1 * uvs[t[1]].V + w2 * uvs[t[2]].V);
            }
            if (bp == null) return null;
            const double e = 1e-9;
            bool onBorder = buv.U < e || buv.U > 1 - e || buv.V < e || buv.V > 1 - e;
            if (onBorder && best > 1e-6 && Math.Abs((point - bp).Normalize().DotProduct(ComputeNormal(buv))) < 1 - 1e-6) return null;
            return new IntersectionResult(bp, buv, 0, best);
        }

        internal override Face TransformedFace(Transform t)
        {
            Curve a = c0.CreateTransformed(t), b = c1.CreateTransformed(t);
            return t.HasReflection ? new RuledFace(a.CreateReversed(), b.CreateReversed()) : new RuledFace(a, b);
        }

        internal override double VolumeTerm => Integrate(d => d.Origin.DotProduct(d.BasisZ) / 3);
    }

    public partial class Solid : GeometryObject
    {
        private readonly FaceArray faces = new FaceArray();

        internal Solid(IEnumerable<Face> faceList)
        {
            faces.items.AddRange(faceList);
            // Each edge shared by two faces becomes one Edge object known to both faces.
            var open = new List<Tuple<EdgeArray, int>>();
            foreach (var f in faces.items)
                foreach (EdgeArray ea in f.edgeLoops.items)
                    for (int i = 0; i < ea.items.Count; i++)
                    {
                        Edge e = ea.items[i];
                        int k = open.FindIndex(o => Twin(o.Item1.items[o.Item2], e));
                        if (k < 0) { open.Add(Tuple.Create(ea, i)); continue; }
                        Edge first = open[k].Item1.items[open[k].Item2];
                        first.face1 = f;
                        ea.items[i] = first;
                        open.RemoveAt(k);
                    }
        }

        private static bool Twin(Edge a, Edge b)
        {
            if (a.face0 == b.face0 || a.face1 != null) return false;
            Curve p = a.curve, q = b.curve;
            double tol = GeomTol.Vertex;
            return p.GetEndPoint(0).DistanceTo(q.GetEndPoint(1)) <= tol && p.GetEndPoint(1).DistanceTo(q.GetEndPoint(0)) <= tol
                && p.Evaluate(0.5, true).DistanceTo(q.Evaluate(0.5, true)) <= tol;
        }

        public FaceArray Faces => faces;

        public double Volume => faces.items.Sum(f => f.VolumeTerm);

        internal override GeometryObject TransformedBy(Transform t) => new Solid(faces.items.Select(f => f.TransformedFace(t)).ToList());
    }

    public static partial class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform)
        {
            GeomTol.NotNull(solid, "solid");
            GeomTol.NotNull(transform, "transform");
            if (!transform.IsConformal) throw new RvtArg("The transform is not conformal.", "transform");
            return (Solid)solid.TransformedBy(transform);
        }
    }

    public static partial class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
            => CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist, new SolidOptions());

        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions options)
        {
            GeomTol.NotNull(profileLoops, "profileLoops");
            GeomTol.NotNull(extrusionDir, "extrusionDir");
            // The options are only checked for null here; Revit gives the solid the material and
            // graphics style they name.
            GeomTol.NotNull(options, "options");
            if (profileLoops.Count == 0 || profileLoops.Any(l => l == null || !l.Any() || l.IsOpen()))
                throw new RvtArg("The profile loops must be closed and not empty.", "profileLoops");
            if (extrusionDir.IsZeroLength()) throw new RvtArg("The extrusion direction is zero length.", "extrusionDir");
            if (!(extrusionDist >= GeomTol.ShortCurve)) throw new RvtRange("extrusionDist");
            XYZ n = CurveMath.CommonNormal(profileLoops);
            foreach (var l in profileLoops)
            {
                Plane p = l.GetPlane();
                if (p.Normal.CrossProduct(n).GetLength() > 1e-6 || Math.Abs((p.Origin - profileLoops[0].First().GetEndPoint(0)).DotProduct(n)) > 1e-6)
                    throw new RvtArg("The profile loops are not coplanar.", "profileLoops");
            }
            XYZ dir = extrusionDir.Normalize();
            if (Math.Abs(dir.DotProduct(n)) < 1e-6) throw new RvtInconsistent("The extrusion direction lies in the profile plane.");
            var groups = CurveMath.SortLoops(profileLoops, n);
            if (dir.DotProduct(n) < 0) groups.ForEach(g => g.ForEach(l => l.Flip()));
            Transform move = Transform.CreateTranslation(dir * extrusionDist);
            var faces = new List<Face>();
            foreach (var g in groups)
            {
                faces.Add(new PlanarFace(g.Select(l => { var c = CurveLoop.CreateViaCopy(l); c.Flip(); return c; })));
                faces.Add(new PlanarFace(g.Select(l => CurveLoop.CreateViaTransform(l, move))));
                foreach (var l in g)
                    foreach (var c in l)
                        faces.Add(Side(c, c.CreateTransformed(move)));
            }
            return new Solid(faces);
        }

        public static Solid CreateLoftGeometry(IList<CurveLoop> profileLoops, SolidOptions solidOptions)
        {
            GeomTol.NotNull(profileLoops, "profileLoops");
            // As in the extrusion, the options are only checked for null.
            GeomTol.NotNull(solidOptions, "solidOptions");
            if (profileLoops.Count < 2 || profileLoops.Any(l => l == null || !l.Any() || l.IsOpen()))
                throw new RvtArg("At least two closed profile loops are needed.", "profileLoops");
            int n = profileLoops[0].Count();
            if (profileLoops.Any(l => l.Count() != n))
                throw new RvtArg("The profile loops must have the same number of curves.", "profileLoops");
            var loops = profileLoops.Select(CurveLoop.CreateViaCopy).ToList();
            foreach (var l in loops) l.GetPlane();
            XYZ n0 = CurveMath.AreaVector(loops[0]);
            Func<CurveLoop, XYZ> mid = l => l.Select(c => c.GetEndPoint(0)).Aggregate(XYZ.Zero, (s, p) => s + p) / l.Count();
            if ((mid(loops[loops.Count - 1]) - mid(loops[0])).DotProduct(n0) < 0) { n0 = -n0; loops[0].Flip(); }
            for (int i = 1; i < loops.Count; i++)
            {
                if (CurveMath.AreaVector(loops[i]).DotProduct(n0) < 0) loops[i].Flip();
                // Rotate the curve order so that corresponding curves start at nearest points.
                var prev = loops[i - 1].ToList();
                var cur = loops[i].ToList();
                int best = Enumerable.Range(0, n).OrderBy(m => Enumerable.Range(0, n)
                    .Sum(j => prev[j].GetEndPoint(0).DistanceTo(cur[(j + m) % n].GetEndPoint(0)))).First();
                var rotated = new CurveLoop();
                for (int j = 0; j < n; j++) rotated.Curves.Add(cur[(j + best) % n]);
                loops[i] = rotated;
            }
            var faces = new List<Face>();
            var bottom = CurveLoop.CreateViaCopy(loops[0]);
            bottom.Flip();
            faces.Add(new PlanarFace(new[] { bottom }));
            faces.Add(new PlanarFace(new[] { CurveLoop.CreateViaCopy(loops[loops.Count - 1]) }));
            for (int i = 0; i + 1 < loops.Count; i++)
            {
                var a = loops[i].ToList();
                var b = loops[i + 1].ToList();
                for (int j = 0; j < n; j++) faces.Add(Side(a[j], b[j]));
            }
            return new Solid(faces);
        }

        // Face between curve a and curve b (same direction): planar when both are lines in one plane.
        private static Face Side(Curve a, Curve b)
        {
            if (a is Line && b is Line)
            {
                XYZ p0 = a.GetEndPoint(0), p1 = a.GetEndPoint(1), q1 = b.GetEndPoint(1), q0 = b.GetEndPoint(0);
                XYZ nrm = (p1 - p0).CrossProduct(q0 - p0);
                if (nrm.GetLength() < 1e-12) nrm = (p1 - p0).CrossProduct(q1 - p0);
                if (nrm.GetLength() > 1e-12 && Math.Abs((q1 - p0).DotProduct(nrm.Normalize())) <= 1e-6 && Math.Abs((q0 - p0).DotProduct(nrm.Normalize())) <= 1e-6)
                {
                    var l = new CurveLoop();
                    var pts = new List<XYZ> { p0, p1, q1, q0 };
                    for (int i = 0; i < 4; i++)
                        if (pts[i].DistanceTo(pts[(i + 1) % 4]) > GeomTol.Vertex) l.Curves.Add(Line.Seg(pts[i], pts[(i + 1) % 4]));
                    return new PlanarFace(new[] { l });
                }
            }
            return new RuledFace(a, b);
        }
    }

    public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal GeometryElement GetTransformed(Transform transform) => new GeometryElement(objects.Select(o => o.TransformedBy(transform)));

        internal override GeometryObject TransformedBy(Transform t) => GetTransformed(t);
    }

    public partial class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement symbol;
        private readonly Transform transform;

        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            symbol = symbolGeometry;
            this.transform = new Transform(transform);
        }

        public GeometryElement GetInstanceGeometry() => symbol.GetTransformed(transform);

        internal override GeometryObject TransformedBy(Transform t) => new GeometryInstance(symbol, t.Multiply(transform));
    }

    internal static class Triangulator
    {
        private static double Cross(UV a, UV b, UV c) => (b.U - a.U) * (c.V - a.V) - (b.V - a.V) * (c.U - a.U);

        private static bool Same(UV a, UV b) => Math.Abs(a.U - b.U) < 1e-12 && Math.Abs(a.V - b.V) < 1e-12;

        // Triangles (counterclockwise) of a polygon given as outer loop (counterclockwise) plus holes
        // (clockwise); holes are joined to the outer loop by bridges, then ears are clipped.
        public static List<int[]> Run(List<List<UV>> loops, out List<UV> verts)
        {
            verts = new List<UV>();
            var rings = new List<List<int>>();
            foreach (var l in loops)
            {
                var r = new List<int>();
                foreach (var p in l)
                {
                    if (r.Count > 0 && Same(verts[r[r.Count - 1]], p)) continue;
                    verts.Add(p); r.Add(verts.Count - 1);
                }
                if (r.Count > 1 && Same(verts[r[0]], verts[r[r.Count - 1]])) r.RemoveAt(r.Count - 1);
                if (r.Count >= 3) rings.Add(r);
            }
            var tris = new List<int[]>();
            if (rings.Count == 0) return tris;
            var v = verts;
            var poly = rings[0];
            var holes = rings.Skip(1).OrderByDescending(h => h.Max(i => v[i].U)).ToList();
            foreach (var hole in holes)
            {
                // Bridge from the hole's rightmost vertex M to a vertex of the polygon it sees
                // (ray towards +U, then the reflex vertex nearest in angle inside the triangle).
                int mi = hole.OrderByDescending(i => v[i].U).First();
                UV m = v[mi];
                int edge = -1;
                double bx = double.MaxValue;
                for (int k = 0; k < poly.Count; k++)
                {
                    UV a = v[poly[k]], b = v[poly[(k + 1) % poly.Count]];
                    if ((a.V > m.V) == (b.V > m.V) && a.V != m.V && b.V != m.V) continue;
                    if (a.V == b.V) continue;
                    double x = a.U + (m.V - a.V) / (b.V - a.V) * (b.U - a.U);
                    if (x >= m.U && x < bx) { bx = x; edge = k; }
                }
                int pv = 0;
                if (edge >= 0)
                {
                    int ka = edge, kb = (edge + 1) % poly.Count;
                    pv = v[poly[ka]].U >= v[poly[kb]].U ? ka : kb;
                    UV ip = new UV(bx, m.V), pp = v[poly[pv]];
                    if (Same(v[poly[ka]], ip)) pv = ka;
                    else if (Same(v[poly[kb]], ip)) pv = kb;
                    else
                    {
                        double bestAng = double.MaxValue;
                        var tri = new[] { m, ip, pp };
                        if (Cross(tri[0], tri[1], tri[2]) < 0) tri = new[] { m, pp, ip };
                        for (int k = 0; k < poly.Count; k++)
                        {
                            UV r = v[poly[k]];
                            if (Same(r, pp)) continue;
                            bool reflex = Cross(v[poly[(k + poly.Count - 1) % poly.Count]], r, v[poly[(k + 1) % poly.Count]]) <= 0;
                            if (!reflex || Cross(tri[0], tri[1], r) < 0 || Cross(tri[1], tri[2], r) < 0 || Cross(tri[2], tri[0], r) < 0) continue;
                            double ang = Math.Atan2(Math.Abs(r.V - m.V), r.U - m.U);
                            if (ang < bestAng) { bestAng = ang; pv = k; }
                        }
                    }
                    // A vertex used twice by earlier bridges: take the occurrence whose corner opens towards M.
                    for (int k = 0; k < poly.Count; k++)
                    {
                        if (poly[k] != poly[pv] && !Same(v[poly[k]], v[poly[pv]])) continue;
                        UV pr = v[poly[(k + poly.Count - 1) % poly.Count]], c = v[poly[k]], nx = v[poly[(k + 1) % poly.Count]];
                        bool convex = Cross(pr, c, nx) > 0;
                        bool opens = convex ? Cross(pr, c, m) >= 0 && Cross(c, nx, m) >= 0 : Cross(pr, c, m) >= 0 || Cross(c, nx, m) >= 0;
                        if (opens) { pv = k; break; }
                    }
                }
                int hs = hole.IndexOf(mi);
                var splice = new List<int>();
                for (int k = 0; k <= hole.Count; k++) splice.Add(hole[(hs + k) % hole.Count]);
                splice.Add(poly[pv]);
                poly.InsertRange(pv + 1, splice);
            }
            var idx = new List<int>(poly);
            double scale = idx.Max(i => Math.Max(Math.Abs(v[i].U), Math.Abs(v[i].V))) + 1;
            double eps = 1e-14 * scale * scale;
            while (idx.Count > 3)
            {
                int n = idx.Count, ear = -1;
                for (int i = 0; i < n && ear < 0; i++)
                {
                    UV a = v[idx[(i + n - 1) % n]], b = v[idx[i]], c = v[idx[(i + 1) % n]];
                    if (Cross(a, b, c) <= eps) continue;
                    bool blocked = false;
                    for (int k = 0; k < n && !blocked; k++)
                    {
                        UV p = v[idx[k]];
                        if (Same(p, a) || Same(p, b) || Same(p, c)) continue;
                        blocked = Cross(a, b, p) >= -eps && Cross(b, c, p) >= -eps && Cross(c, a, p) >= -eps;
                    }
                    if (!blocked) ear = i;
                }
                if (ear < 0)
                {
                    // No clean ear: drop a degenerate vertex, or clip the first convex one.
                    int flat = -1;
                    for (int i = 0; i < n && flat < 0; i++)
                        if (Math.Abs(Cross(v[idx[(i + n - 1) % n]], v[idx[i]], v[idx[(i + 1) % n]])) <= eps) flat = i;
                    if (flat >= 0) { idx.RemoveAt(flat); continue; }
                    ear = Enumerable.Range(0, n).FirstOrDefault(i => Cross(v[idx[(i + n - 1) % n]], v[idx[i]], v[idx[(i + 1) % n]]) > 0);
                }
                tris.Add(new[] { idx[(ear + n - 1) % n], idx[ear], idx[(ear + 1) % n] });
                idx.RemoveAt(ear);
            }
            if (idx.Count == 3 && Cross(v[idx[0]], v[idx[1]], v[idx[2]]) > eps) tris.Add(idx.ToArray());
            return tris;
        }

        // Closest point of triangle abc to p, with barycentric weights of b and c.
        public static XYZ Closest(XYZ p, XYZ a, XYZ b, XYZ c, out double wb, out double wc)
        {
            XYZ ab = b - a, ac = c - a, ap = p - a;
            double d1 = ab.DotProduct(ap), d2 = ac.DotProduct(ap);
            if (d1 <= 0 && d2 <= 0) { wb = 0; wc = 0; return a; }
            XYZ bp = p - b;
            double d3 = ab.DotProduct(bp), d4 = ac.DotProduct(bp);
            if (d3 >= 0 && d4 <= d3) { wb = 1; wc = 0; return b; }
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) { wb = d1 / (d1 - d3); wc = 0; return a + ab * wb; }
            XYZ cp = p - c;
            double d5 = ab.DotProduct(cp), d6 = ac.DotProduct(cp);
            if (d6 >= 0 && d5 <= d6) { wb = 0; wc = 1; return c; }
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) { wb = 0; wc = d2 / (d2 - d6); return a + ac * wc; }
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0)
            {
                double w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
                wb = 1 - w; wc = w;
                return b + (c - b) * w;
            }
            double den = 1 / (va + vb + vc);
            wb = vb * den; wc = vc * den;
            return a + ab * wb + ac * wc;
        }
    }
}
