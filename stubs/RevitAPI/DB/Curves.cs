// Stand-in for the host's API (Revit): curves (Line, Arc), curve loops and curve arrays, written from
// the library's calls. Parameters: a line's raw parameter is the distance from its origin along
// Direction; an arc's raw parameter is the angle in radians from XDirection towards YDirection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RvtArg = Autodesk.Revit.Exceptions.ArgumentException;
using RvtInconsistent = Autodesk.Revit.Exceptions.ArgumentsInconsistentException;
using RvtRange = Autodesk.Revit.Exceptions.ArgumentOutOfRangeException;
using RvtInvalidOp = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Autodesk.Revit.DB
{
    public abstract partial class GeometryObject
    {
        internal virtual GeometryObject TransformedBy(Transform t) => this;
    }

    public partial class Point : GeometryObject
    {
        private Point(XYZ coord) { Coord = coord; }

        public XYZ Coord { get; }

        public static Point Create(XYZ coord)
        {
            GeomTol.NotNull(coord, "coord");
            return new Point(coord);
        }

        internal override GeometryObject TransformedBy(Transform t) => new Point(t.OfPoint(Coord));
    }

    public abstract partial class Curve : GeometryObject
    {
        internal double t0, t1;
        internal bool bound;

        internal abstract XYZ At(double t);
        internal abstract XYZ D1(double t);
        internal abstract XYZ D2(double t);
        internal abstract double Scale { get; }                  // length per unit of raw parameter
        internal abstract double ClosestParam(XYZ p);           // on the unbound curve
        internal abstract Curve Transformed(Transform t);
        internal abstract Curve Reversed();
        internal virtual bool Periodic => false;
        internal bool HasEnds => bound || Periodic;

        public bool IsBound => bound;
        public bool IsCyclic => Periodic;

        public double Length => HasEnds ? Scale * (t1 - t0) : double.PositiveInfinity;
        public double ApproximateLength => Length;

        private void CheckEnds()
        {
            if (!HasEnds) throw new RvtInvalidOp("The curve is unbound.");
        }

        public XYZ GetEndPoint(int index)
        {
            if (index != 0 && index != 1) throw new RvtRange("index");
            CheckEnds();
            return At(index == 0 ? t0 : t1);
        }

        public double GetEndParameter(int index)
        {
            if (index != 0 && index != 1) throw new RvtRange("index");
            CheckEnds();
            return index == 0 ? t0 : t1;
        }

        public double ComputeRawParameter(double normalizedParameter)
        {
            CheckEnds();
            return t0 + normalizedParameter * (t1 - t0);
        }

        public double ComputeNormalizedParameter(double rawParameter)
        {
            CheckEnds();
            return (rawParameter - t0) / (t1 - t0);
        }

        public XYZ Evaluate(double parameter, bool normalized) => At(normalized ? ComputeRawParameter(parameter) : parameter);

        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double t = normalized ? ComputeRawParameter(parameter) : parameter;
            var tr = Transform.Identity;
            XYZ d1 = D1(t), d2 = D2(t);
            tr.Origin = At(t);
            tr.BasisX = d1;
            tr.BasisY = d2;
            tr.BasisZ = d1.CrossProduct(d2).Normalize();
            return tr;
        }

        internal virtual int Segments(double chordTol) => 1;

        public List<XYZ> Tessellate()
        {
            CheckEnds();
            return Sample(Segments(GeomTol.ShortCurve));
        }

        // n+1 points from start to end; a closed (unbound periodic) curve leaves out the repeated start.
        internal List<XYZ> Sample(int n)
        {
            var pts = new List<XYZ>();
            int last = bound ? n : n - 1;
            for (int i = 0; i <= last; i++) pts.Add(At(i == n ? t1 : t0 + (t1 - t0) * i / n));
            return pts;
        }

        public Curve Clone() => (Curve)MemberwiseClone();
        public Curve CreateReversed() => Reversed();

        public Curve CreateTransformed(Transform transform)
        {
            GeomTol.NotNull(transform, "transform");
            return Transformed(transform);
        }

        internal override GeometryObject TransformedBy(Transform t) => Transformed(t);

        public void MakeUnbound()
        {
            bound = false;
            if (Periodic) t1 = t0 + 2 * Math.PI;
        }

        public void MakeBound(double startParameter, double endParameter)
        {
            if (!(endParameter > startParameter)) throw new RvtInconsistent("The end parameter is not greater than the start parameter.");
            if (Scale * (endParameter - startParameter) < GeomTol.ShortCurve)
                throw new RvtInconsistent("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            t0 = startParameter;
            t1 = endParameter;
            bound = true;
            if (Periodic && endParameter - startParameter >= 2 * Math.PI - GeomTol.Angle)
            {
                t1 = t0 + 2 * Math.PI;
                bound = false;
            }
        }

        // Raw parameter of the nearest point of the curve (clamped to its ends when it has them).
        internal double NearestParam(XYZ p)
        {
            double t = ClosestParam(p);
            if (!HasEnds) return t;
            if (Periodic)
            {
                t = CurveMath.Wrap(t, t0);
                if (t <= t1) return t;
                return At(t0).DistanceTo(p) <= At(t1).DistanceTo(p) ? t0 : t1;
            }
            return Math.Max(t0, Math.Min(t1, t));
        }

        public IntersectionResult Project(XYZ point)
        {
            GeomTol.NotNull(point, "point");
            double t = NearestParam(point);
            XYZ q = At(t);
            return new IntersectionResult(q, new UV(t, 0), t, q.DistanceTo(point));
        }

        public double Distance(XYZ point) => Project(point).Distance;

        public SetComparisonResult Intersect(Curve curve)
        {
            return Intersect(curve, out IntersectionResultArray _);
        }

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            GeomTol.NotNull(curve, "curve");
            var hits = new List<double[]>();                      // {param on this, param on other}
            SetComparisonResult res = CurveMath.Intersect(this, curve, hits);
            resultArray = null;
            if (res == SetComparisonResult.Overlap)
            {
                resultArray = new IntersectionResultArray();
                foreach (var h in hits.OrderBy(h => h[0]))
                    resultArray.Append(new IntersectionResult(At(h[0]), new UV(h[0], h[1]), h[0], 0));
            }
            return res;
        }
    }

    public partial class Line : Curve
    {
        private XYZ origin, dir;

        private Line(XYZ origin, XYZ dir, double t0, double t1, bool bound)
        {
            this.origin = origin; this.dir = dir; this.t0 = t0; this.t1 = t1; this.bound = bound;
        }

        public XYZ Origin => origin;
        public XYZ Direction => dir;

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            GeomTol.NotNull(endpoint1, "endpoint1");
            GeomTol.NotNull(endpoint2, "endpoint2");
            double len = endpoint1.DistanceTo(endpoint2);
            if (len < GeomTol.ShortCurve)
                throw new RvtInconsistent("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            return Seg(endpoint1, endpoint2);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            GeomTol.NotNull(origin, "origin");
            GeomTol.NotNull(direction, "direction");
            if (direction.IsZeroLength()) throw new RvtArg("The direction is zero length.", "direction");
            return new Line(origin, direction.Normalize(), 0, 0, false);
        }

        // A bound line without the short-curve check (edges made by the stand-in itself).
        internal static Line Seg(XYZ a, XYZ b)
        {
            double len = a.DistanceTo(b);
            return new Line(a, (b - a) / len, 0, len, true);
        }

        internal override XYZ At(double t) => origin + dir * t;
        internal override XYZ D1(double t) => dir;
        internal override XYZ D2(double t) => XYZ.Zero;
        internal override double Scale => 1;
        internal override double ClosestParam(XYZ p) => (p - origin).DotProduct(dir);

        internal override Curve Transformed(Transform t)
        {
            XYZ d = t.OfVector(dir);
            double s = d.GetLength();
            if (s < 1e-12) throw new RvtArg("The transform is degenerate.", "transform");
            return new Line(t.OfPoint(origin), d / s, t0 * s, t1 * s, bound);
        }

        internal override Curve Reversed()
        {
            if (!bound) return new Line(origin, -dir, 0, 0, false);
            return new Line(At(t1), -dir, 0, t1 - t0, true);
        }
    }

    public partial class Arc : Curve
    {
        private XYZ center, xDir, yDir;
        private double radius;

        private Arc(XYZ center, double radius, XYZ xDir, XYZ yDir, double a0, double a1)
        {
            this.center = center; this.radius = radius; this.xDir = xDir; this.yDir = yDir;
            t0 = a0; t1 = a1; bound = true;
            if (a1 - a0 >= 2 * Math.PI - GeomTol.Angle) { t1 = a0 + 2 * Math.PI; bound = false; }
        }

        public XYZ Center => center;
        public double Radius => radius;
        public XYZ XDirection => xDir;
        public XYZ YDirection => yDir;
        public XYZ Normal => xDir.CrossProduct(yDir).Normalize();

        private static void CheckLength(double radius, double sweep)
        {
            if (radius * sweep < GeomTol.ShortCurve)
                throw new RvtInconsistent("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
        }

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            GeomTol.NotNull(end0, "end0");
            GeomTol.NotNull(end1, "end1");
            GeomTol.NotNull(pointOnArc, "pointOnArc");
            XYZ a = pointOnArc - end0, b = end1 - end0;
            XYZ n = a.CrossProduct(b);
            double n2 = n.DotProduct(n);
            if (end0.DistanceTo(end1) < GeomTol.ShortCurve || n.GetLength() <= 1e-9 * Math.Max(1e-12, a.GetLength() * b.GetLength()))
                throw new RvtInconsistent("The points are coincident or collinear.");
            // Circumcentre of the triangle end0, pointOnArc, end1.
            XYZ c = end0 + (b.CrossProduct(n) * a.DotProduct(a) + n.CrossProduct(a) * b.DotProduct(b)) / (2 * n2);
            double r = c.DistanceTo(end0);
            XYZ normal = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            XYZ x = (end0 - c).Normalize();
            XYZ y = normal.CrossProduct(x).Normalize();
            XYZ e = end1 - c;
            double sweep = Math.Atan2(e.DotProduct(y), e.DotProduct(x));
            if (sweep <= 0) sweep += 2 * Math.PI;
            CheckLength(r, sweep);
            return new Arc(c, r, x, y, 0, Math.Min(sweep, 2 * Math.PI - 2 * GeomTol.Angle));
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            GeomTol.NotNull(center, "center");
            GeomTol.NotNull(xAxis, "xAxis");
            GeomTol.NotNull(yAxis, "yAxis");
            if (!(radius > 0)) throw new RvtArg("The radius is not positive.", "radius");
            if (!xAxis.IsUnitLength()) throw new RvtArg("xAxis is not of unit length.", "xAxis");
            if (!yAxis.IsUnitLength()) throw new RvtArg("yAxis is not of unit length.", "yAxis");
            if (Math.Abs(xAxis.DotProduct(yAxis)) > GeomTol.Eps) throw new RvtArg("xAxis and yAxis are not orthogonal.", "yAxis");
            if (!(endAngle > startAngle)) throw new RvtInconsistent("The start angle is not less than the end angle.");
            CheckLength(radius, Math.Min(endAngle - startAngle, 2 * Math.PI));
            return new Arc(center, radius, xAxis, yAxis, startAngle, endAngle);
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            GeomTol.NotNull(plane, "plane");
            return Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        }

        internal override bool Periodic => true;
        internal override XYZ At(double t) => center + (xDir * Math.Cos(t) + yDir * Math.Sin(t)) * radius;
        internal override XYZ D1(double t) => (xDir * -Math.Sin(t) + yDir * Math.Cos(t)) * radius;
        internal override XYZ D2(double t) => (xDir * Math.Cos(t) + yDir * Math.Sin(t)) * -radius;
        internal override double Scale => radius;

        internal override double ClosestParam(XYZ p)
        {
            XYZ v = p - center;
            double u = v.DotProduct(xDir), w = v.DotProduct(yDir);
            if (Math.Abs(u) + Math.Abs(w) < 1e-15) return t0;
            return CurveMath.Wrap(Math.Atan2(w, u), t0);
        }

        internal override int Segments(double chordTol)
        {
            double step = Math.PI / 8;
            if (radius > chordTol / 2) step = Math.Min(step, 2 * Math.Acos(1 - chordTol / radius));
            return Math.Max(2, Math.Min(4096, (int)Math.Ceiling((t1 - t0) / step - 1e-9)));
        }

        internal override Curve Transformed(Transform t)
        {
            XYZ x = t.OfVector(xDir), y = t.OfVector(yDir);
            double s = x.GetLength();
            if (s < 1e-12 || Math.Abs(y.GetLength() - s) > 1e-9 * s || Math.Abs(x.DotProduct(y)) > 1e-9 * s * s)
                throw new RvtArg("The transform is not conformal.", "transform");
            return new Arc(t.OfPoint(center), radius * s, x / s, y / s, t0, t1) { bound = bound };
        }

        internal override Curve Reversed() => new Arc(center, radius, xDir, -yDir, -t1, -t0) { bound = bound };
    }

    public partial class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        public CurveLoop() { }

        public static CurveLoop Create(IList<Curve> curves)
        {
            GeomTol.NotNull(curves, "curves");
            var loop = new CurveLoop();
            foreach (var c in curves) loop.Append(c);
            return loop;
        }

        public static CurveLoop CreateViaCopy(CurveLoop original)
        {
            GeomTol.NotNull(original, "original");
            var loop = new CurveLoop();
            loop.curves.AddRange(original.curves.Select(c => c.Clone()));
            return loop;
        }

        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform)
        {
            GeomTol.NotNull(loop, "loop");
            GeomTol.NotNull(transform, "transform");
            var res = new CurveLoop();
            res.curves.AddRange(loop.curves.Select(c => c.Transformed(transform)));
            return res;
        }

        public void Append(Curve curve)
        {
            GeomTol.NotNull(curve, "curve");
            if (!curve.HasEnds) throw new RvtArg("The curve is unbound.", "curve");
            if (curves.Count > 0 && curves[curves.Count - 1].GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) > GeomTol.Vertex)
                throw new RvtArg("The curve is not contiguous with the existing curves of the loop.", "curve");
            curves.Add(curve.Clone());
        }

        public void Flip()
        {
            var rev = curves.Select(c => c.Reversed()).Reverse().ToList();
            curves.Clear();
            curves.AddRange(rev);
        }

        public bool IsOpen()
        {
            if (curves.Count == 0) return false;
            return curves[curves.Count - 1].GetEndPoint(1).DistanceTo(curves[0].GetEndPoint(0)) > GeomTol.Vertex;
        }

        public double GetExactLength() => curves.Sum(c => c.Length);

        public bool IsCounterclockwise(XYZ normal)
        {
            GeomTol.NotNull(normal, "normal");
            return CurveMath.AreaVector(curves).DotProduct(normal) > 0;
        }

        public Plane GetPlane()
        {
            if (curves.Count == 0) throw new RvtInvalidOp("The curve loop is empty.");
            XYZ r = curves[0].GetEndPoint(0);
            var pts = curves.SelectMany(c => c.Sample(Math.Max(2, c.Segments(1e-3)))).Concat(curves.Select(c => c.GetEndPoint(1))).ToList();
            double ext = Math.Max(1, pts.Max(p => p.DistanceTo(r)));
            XYZ n = CurveMath.AreaVector(curves);
            if (n.GetLength() <= 1e-12 * ext * ext) n = null;
            if (n == null) n = curves.OfType<Arc>().Select(a => a.Normal).FirstOrDefault();
            if (n == null)
            {
                XYZ d0 = null;
                foreach (var p in pts)
                {
                    XYZ d = p - r;
                    if (d.GetLength() <= 1e-9 * ext) continue;
                    if (d0 == null) { d0 = d.Normalize(); continue; }
                    XYZ c = d0.CrossProduct(d.Normalize());
                    if (c.GetLength() > 1e-9) { n = c; break; }
                }
            }
            if (n == null) throw new RvtInvalidOp("The curve loop does not define a plane.");
            n = n.Normalize();
            if (pts.Any(p => Math.Abs((p - r).DotProduct(n)) > 1e-6 * ext)
                || curves.OfType<Arc>().Any(a => a.Normal.CrossProduct(n).GetLength() > 1e-6))
                throw new RvtInvalidOp("The curve loop is not planar.");
            XYZ x = curves[0].D1(curves[0].t0);
            x = (x - n * x.DotProduct(n)).Normalize();
            if (x.IsZeroLength()) x = GeomTol.XFor(n);
            return Plane.CreateByOriginAndBasis(r, x, n.CrossProduct(x).Normalize());
        }

        public CurveLoopIterator GetCurveLoopIterator() => new CurveLoopIterator(curves);
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal IList<Curve> Curves => curves;
    }

    public partial class CurveLoopIterator : IEnumerator<Curve>
    {
        private readonly List<Curve> curves;
        private int pos = -1;

        internal CurveLoopIterator(List<Curve> curves) { this.curves = curves; }

        public Curve Current => pos >= 0 && pos < curves.Count ? curves[pos] : throw new RvtInvalidOp("The iterator is not on a curve.");
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++pos < curves.Count;
        public void Reset() => pos = -1;
        public void Dispose() { }
    }

    public partial class CurveArray : ApiArray<Curve>
    {
        public void Append(Curve item) { GeomTol.NotNull(item, "item"); items.Add(item); }
    }

    internal static class CurveMath
    {
        // Angle moved into [start, start + 2π).
        public static double Wrap(double a, double start)
        {
            double tw = 2 * Math.PI;
            a = start + ((a - start) % tw);
            if (a < start) a += tw;
            if (a >= start + tw) a -= tw;
            return a;
        }

        // Vector area of the (implicitly closed) chain: its direction is the normal about which the
        // chain runs counterclockwise, its length the enclosed area for a planar simple loop.
        public static XYZ AreaVector(IEnumerable<Curve> curves)
        {
            XYZ r = null, sum = XYZ.Zero;
            foreach (var c in curves)
            {
                XYZ p0 = c.GetEndPoint(0), p1 = c.GetEndPoint(1);
                if (r == null) r = p0;
                if (c is Arc a)
                    sum += ((a.Center - r).CrossProduct(p1 - p0) + a.Normal * (a.Radius * a.Radius * (a.t1 - a.t0))) * 0.5;
                else if (c is Line)
                    sum += (p0 - r).CrossProduct(p1 - r) * 0.5;
                else
                {
                    var pts = c.Sample(64);
                    for (int i = 0; i + 1 < pts.Count; i++) sum += (pts[i] - r).CrossProduct(pts[i + 1] - r) * 0.5;
                }
            }
            return sum;
        }

        public static double Tol(Curve a, Curve b)
        {
            var pts = new List<XYZ>();
            foreach (var c in new[] { a, b })
            {
                if (c is Line l) pts.Add(l.Origin);
                if (c is Arc r) { pts.Add(r.Center); pts.Add(new XYZ(r.Radius, 0, 0)); }
                if (c.HasEnds) { pts.Add(c.GetEndPoint(0)); pts.Add(c.GetEndPoint(1)); }
            }
            return GeomTol.Scaled(pts.ToArray());
        }

        public static SetComparisonResult Intersect(Curve a, Curve b, List<double[]> hits)
        {
            double tol = Tol(a, b);
            if (a is Line la && b is Line lb) return LineLine(la, lb, tol, hits);
            if (a is Line l1 && b is Arc c1) return LineArc(l1, c1, tol, hits, false);
            if (a is Arc c2 && b is Line l2) return LineArc(l2, c2, tol, hits, true);
            if (a is Arc a1 && b is Arc a2) return ArcArc(a1, a2, tol, hits);
            // This stub intersects only lines and arcs and throws for any other pair of curve
            // types, unlike Revit, whose Curve.Intersect accepts every curve type.
            throw new RvtInvalidOp("Intersection of these curve types is not supported.");
        }

        private static double Lo(Curve c) => c.HasEnds ? c.t0 : double.NegativeInfinity;
        private static double Hi(Curve c) => c.HasEnds ? c.t1 : double.PositiveInfinity;

        // Parameter within the curve's range (snapped to an end within tol), or NaN when outside.
        private static double InRange(Curve c, double t, double ptol)
        {
            if (!c.HasEnds) return t;
            if (c.Periodic)
            {
                t = Wrap(t, c.t0);
                if (t <= c.t1 + ptol) return Math.Min(t, c.t1);
                if (t >= c.t0 + 2 * Math.PI - ptol) return c.t0;
                return double.NaN;
            }
            if (t < c.t0 - ptol || t > c.t1 + ptol) return double.NaN;
            return Math.Max(c.t0, Math.Min(c.t1, t));
        }

        private static void AddHit(Curve a, List<double[]> hits, double ta, double tb, double tol)
        {
            XYZ p = a.At(ta);
            if (hits.Any(h => a.At(h[0]).DistanceTo(p) <= 10 * tol)) return;
            hits.Add(new[] { ta, tb });
        }

        private static SetComparisonResult Classify(double lenA, double lenB, double common, double tol)
        {
            bool aIn = common >= lenA - tol, bIn = common >= lenB - tol;
            if (aIn && bIn) return SetComparisonResult.Equal;
            if (aIn) return SetComparisonResult.Subset;
            if (bIn) return SetComparisonResult.Superset;
            return SetComparisonResult.Overlap;
        }

        private static SetComparisonResult LineLine(Line a, Line b, double tol, List<double[]> hits)
        {
            XYZ d1 = a.Direction, d2 = b.Direction, w = b.Origin - a.Origin;
            double dd = d1.DotProduct(d2);
            if (d1.CrossProduct(d2).GetLength() <= 1e-9)
            {
                if ((w - d1 * w.DotProduct(d1)).GetLength() > tol) return SetComparisonResult.Disjoint;
                double k = dd > 0 ? 1 : -1, off = w.DotProduct(d1);
                double bl = b.HasEnds ? Math.Min(off + k * b.t0, off + k * b.t1) : double.NegativeInfinity;
                double bh = b.HasEnds ? Math.Max(off + k * b.t0, off + k * b.t1) : double.PositiveInfinity;
                double lo = Math.Max(Lo(a), bl), hi = Math.Min(Hi(a), bh);
                if (hi < lo - tol) return SetComparisonResult.Disjoint;
                Func<double, double> onB = s => (a.At(s) - b.Origin).DotProduct(d2);
                if (hi - lo <= tol)
                {
                    double s = double.IsInfinity(lo) ? hi : lo;
                    hits.Add(new[] { s, onB(s) });
                    return SetComparisonResult.Overlap;
                }
                bool aIn = Lo(a) >= bl - tol && Hi(a) <= bh + tol, bIn = bl >= Lo(a) - tol && bh <= Hi(a) + tol;
                if (aIn && bIn) return SetComparisonResult.Equal;
                if (aIn) return SetComparisonResult.Subset;
                if (bIn) return SetComparisonResult.Superset;
                hits.Add(new[] { lo, onB(lo) });
                hits.Add(new[] { hi, onB(hi) });
                return SetComparisonResult.Overlap;
            }
            double den = 1 - dd * dd;
            double sA = (w.DotProduct(d1) - dd * w.DotProduct(d2)) / den;
            double uB = (dd * w.DotProduct(d1) - w.DotProduct(d2)) / den;
            if (a.At(sA).DistanceTo(b.At(uB)) > tol) return SetComparisonResult.Disjoint;
            sA = InRange(a, sA, tol);
            uB = InRange(b, uB, tol);
            if (double.IsNaN(sA) || double.IsNaN(uB)) return SetComparisonResult.Disjoint;
            hits.Add(new[] { sA, uB });
            return SetComparisonResult.Overlap;
        }

        private static SetComparisonResult LineArc(Line l, Arc c, double tol, List<double[]> hits, bool arcFirst)
        {
            XYZ n = c.Normal, d = l.Direction, o = l.Origin;
            double r = c.Radius;
            var cand = new List<double>();
            double dn = d.DotProduct(n);
            if (Math.Abs(dn) > 1e-9)
            {
                double s = (c.Center - o).DotProduct(n) / dn;
                if (Math.Abs(l.At(s).DistanceTo(c.Center) - r) <= tol) cand.Add(s);
            }
            else
            {
                if (Math.Abs((o - c.Center).DotProduct(n)) > tol) return SetComparisonResult.Disjoint;
                double sf = (c.Center - o).DotProduct(d);
                double h = l.At(sf).DistanceTo(c.Center);
                if (h > r + tol) return SetComparisonResult.Disjoint;
                double q = r * r - h * h;
                if (q <= 2 * r * tol) cand.Add(sf);
                else { cand.Add(sf - Math.Sqrt(q)); cand.Add(sf + Math.Sqrt(q)); }
            }
            foreach (double s0 in cand)
            {
                double s = InRange(l, s0, tol);
                if (double.IsNaN(s)) continue;
                double t = InRange(c, c.ClosestParam(l.At(s)), tol / r);
                if (double.IsNaN(t)) continue;
                if (arcFirst) AddHit(c, hits, t, s, tol); else AddHit(l, hits, s, t, tol);
            }
            return hits.Count > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        private static SetComparisonResult ArcArc(Arc a, Arc b, double tol, List<double[]> hits)
        {
            XYZ n1 = a.Normal, n2 = b.Normal, c1 = a.Center, c2 = b.Center;
            double r1 = a.Radius, r2 = b.Radius;
            var pts = new List<XYZ>();
            if (n1.CrossProduct(n2).GetLength() <= 1e-9)
            {
                if (Math.Abs((c2 - c1).DotProduct(n1)) > tol) return SetComparisonResult.Disjoint;
                double dist = c1.DistanceTo(c2);
                if (dist <= tol && Math.Abs(r1 - r2) <= tol) return SameCircle(a, b, tol, hits);
                if (dist <= tol || dist > r1 + r2 + tol || dist < Math.Abs(r1 - r2) - tol) return SetComparisonResult.Disjoint;
                XYZ e = (c2 - c1) / dist, f = n1.CrossProduct(e);
                double m = (dist * dist + r1 * r1 - r2 * r2) / (2 * dist), h2 = r1 * r1 - m * m;
                if (h2 <= 2 * r1 * tol) pts.Add(c1 + e * m);
                else { double h = Math.Sqrt(h2); pts.Add(c1 + e * m + f * h); pts.Add(c1 + e * m - f * h); }
            }
            else
            {
                // Points of circle a on the plane of b: A cos t + B sin t = -D.
                double A = r1 * a.XDirection.DotProduct(n2), B = r1 * a.YDirection.DotProduct(n2), D = (c1 - c2).DotProduct(n2);
                double R = Math.Sqrt(A * A + B * B);
                if (Math.Abs(D) > R + tol) return SetComparisonResult.Disjoint;
                double phi = Math.Atan2(B, A), ac = Math.Acos(Math.Max(-1, Math.Min(1, -D / R)));
                foreach (double t in ac < 1e-9 ? new[] { phi } : new[] { phi - ac, phi + ac })
                {
                    XYZ p = a.At(t);
                    if (Math.Abs(p.DistanceTo(c2) - r2) <= tol) pts.Add(p);
                }
            }
            foreach (var p in pts)
            {
                double ta = InRange(a, a.ClosestParam(p), tol / r1), tb = InRange(b, b.ClosestParam(p), tol / r2);
                if (!double.IsNaN(ta) && !double.IsNaN(tb)) AddHit(a, hits, ta, tb, tol);
            }
            return hits.Count > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        private static SetComparisonResult SameCircle(Arc a, Arc b, double tol, List<double[]> hits)
        {
            double atol = tol / a.Radius, tw = 2 * Math.PI;
            double la = a.t1 - a.t0, lb = b.t1 - b.t0;
            bool same = a.Normal.DotProduct(b.Normal) > 0;
            double start = Wrap(a.ClosestParam(same ? b.GetEndPoint(0) : b.GetEndPoint(1)), a.t0) - a.t0;
            var pieces = new List<double[]>();
            foreach (double s in new[] { start, start - tw })
            {
                double lo = Math.Max(0, s), hi = Math.Min(la, s + lb);
                if (hi >= lo - atol) pieces.Add(new[] { lo, Math.Max(lo, hi) });
            }
            if (pieces.Count == 0) return SetComparisonResult.Disjoint;
            double common = pieces.Sum(p => p[1] - p[0]);
            var cls = Classify(la, lb, common, atol);
            if (cls != SetComparisonResult.Overlap) return cls;
            foreach (var p in pieces)
                foreach (double t in p[1] - p[0] <= atol ? new[] { p[0] } : new[] { p[0], p[1] })
                {
                    double ta = a.t0 + t;
                    double tb = InRange(b, b.ClosestParam(a.At(ta)), atol);
                    AddHit(a, hits, ta, double.IsNaN(tb) ? b.ClosestParam(a.At(ta)) : tb, tol);
                }
            return SetComparisonResult.Overlap;
        }

        // Points of a closed planar loop in the plane's (u, v) coordinates, finely tessellated.
        public static List<UV> Polygon(IEnumerable<Curve> loop, Plane pl)
        {
            var pts = new List<UV>();
            foreach (var c in loop)
            {
                var s = c.Sample(c.Segments(1e-6));
                for (int i = 0; i < s.Count - (c.bound ? 1 : 0); i++) pts.Add(pl.ToUV(s[i]));
            }
            return pts;
        }

        // 1 inside, 0 on the boundary (within tol), -1 outside.
        public static int Classify(List<UV> poly, UV p, double tol)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                UV a = poly[j], b = poly[i];
                double du = b.U - a.U, dv = b.V - a.V, l2 = du * du + dv * dv;
                double t = l2 > 0 ? Math.Max(0, Math.Min(1, ((p.U - a.U) * du + (p.V - a.V) * dv) / l2)) : 0;
                double eu = a.U + t * du - p.U, ev = a.V + t * dv - p.V;
                if (eu * eu + ev * ev <= tol * tol) return 0;
                if ((a.V > p.V) != (b.V > p.V) && p.U < a.U + (p.V - a.V) / dv * du) inside = !inside;
            }
            return inside ? 1 : -1;
        }

        public static double PolyArea(List<UV> poly)
        {
            double s = 0;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++) s += poly[j].U * poly[i].V - poly[i].U * poly[j].V;
            return s / 2;
        }

        // Groups coplanar closed loops into outer loops with their holes: copies, outer loops
        // counterclockwise about the normal, holes clockwise; nested islands start new groups.
        public static List<List<CurveLoop>> SortLoops(IList<CurveLoop> loops, XYZ normal)
        {
            var list = loops.Where(l => l != null && l.Curves.Count > 0).ToList();
            var res = new List<List<CurveLoop>>();
            if (list.Count == 0) return res;
            XYZ r = list[0].Curves[0].GetEndPoint(0);
            var pl = Plane.CreateByNormalAndOrigin(normal, r);
            var polys = list.Select(l => Polygon(l, pl)).ToList();
            var areas = polys.Select(p => Math.Abs(PolyArea(p))).ToList();
            int n = list.Count;
            var inside = new bool[n, n];                          // inside[i, j]: loop i lies in loop j
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    if (i == j || areas[j] <= areas[i]) continue;
                    int cls = 0;
                    foreach (var q in polys[i]) { cls = Classify(polys[j], q, 1e-7); if (cls != 0) break; }
                    if (cls == 0)
                    {
                        UV a = polys[i][0], b = polys[i][1 % polys[i].Count];
                        cls = Classify(polys[j], new UV((a.U + b.U) / 2, (a.V + b.V) / 2), 1e-7);
                    }
                    inside[i, j] = cls >= 0;
                }
            var depth = Enumerable.Range(0, n).Select(i => Enumerable.Range(0, n).Count(j => inside[i, j])).ToList();
            var groupOf = new Dictionary<int, List<CurveLoop>>();
            for (int i = 0; i < n; i++)
            {
                if (depth[i] % 2 != 0) continue;
                var c = CurveLoop.CreateViaCopy(list[i]);
                if (!c.IsCounterclockwise(normal)) c.Flip();
                groupOf[i] = new List<CurveLoop> { c };
                res.Add(groupOf[i]);
            }
            for (int i = 0; i < n; i++)
            {
                if (depth[i] % 2 == 0) continue;
                int parent = Enumerable.Range(0, n).Where(j => inside[i, j] && depth[j] == depth[i] - 1)
                    .OrderBy(j => areas[j]).DefaultIfEmpty(-1).First();
                var c = CurveLoop.CreateViaCopy(list[i]);
                if (c.IsCounterclockwise(normal)) c.Flip();
                if (parent >= 0 && groupOf.ContainsKey(parent)) groupOf[parent].Add(c);
                else res.Add(new List<CurveLoop> { c });
            }
            return res;
        }

        // Normal of a set of coplanar loops, made to point to the positive side (Z first, then Y, X).
        public static XYZ CommonNormal(IList<CurveLoop> loops)
        {
            XYZ n = loops.First(l => l != null && l.Curves.Count > 0).GetPlane().Normal;
            double k = Math.Abs(n.Z) > 1e-9 ? n.Z : Math.Abs(n.Y) > 1e-9 ? n.Y : n.X;
            return k < 0 ? -n : n;
        }
    }
}
