// Stand-in for the host's API (Revit): points, vectors, transforms, planes, boxes and intersection
// results, written from the library's calls. Units are the host's internal feet and radians.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using RvtArg = Autodesk.Revit.Exceptions.ArgumentException;
using RvtNull = Autodesk.Revit.Exceptions.ArgumentNullException;
using RvtRange = Autodesk.Revit.Exceptions.ArgumentOutOfRangeException;
using RvtInvalidOp = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Autodesk.Revit.DB
{
    internal static class GeomTol
    {
        public const double Eps = 1e-9;                                  // XYZ.IsAlmostEqualTo default
        public const double ShortCurve = 0.00256026455729167;            // Application.ShortCurveTolerance
        public const double Vertex = 0.0005233832795;                    // Application.VertexTolerance
        public const double Angle = 1e-9;

        public static double Scaled(params XYZ[] pts)
        {
            double m = 1;
            foreach (var p in pts)
                if (p != null) m = Math.Max(m, Math.Max(Math.Abs(p.X), Math.Max(Math.Abs(p.Y), Math.Abs(p.Z))));
            return Eps * m;
        }

        public static void NotNull(object o, string name)
        {
            if (o == null) throw new RvtNull(name);
        }

        // Arbitrary-axis choice of an in-plane X direction for a unit normal.
        public static XYZ XFor(XYZ n)
        {
            XYZ x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? XYZ.BasisY.CrossProduct(n) : XYZ.BasisZ.CrossProduct(n);
            return x.Normalize();
        }
    }

    public partial class XYZ
    {
        private readonly double x, y, z;

        public XYZ() { }
        public XYZ(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }

        public double X => x;
        public double Y => y;
        public double Z => z;

        public double this[int idx]
        {
            get
            {
                switch (idx)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new RvtRange("idx");
                }
            }
        }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Add(XYZ source) { GeomTol.NotNull(source, "source"); return new XYZ(x + source.x, y + source.y, z + source.z); }
        public XYZ Subtract(XYZ source) { GeomTol.NotNull(source, "source"); return new XYZ(x - source.x, y - source.y, z - source.z); }
        public XYZ Multiply(double value) => new XYZ(x * value, y * value, z * value);
        public XYZ Divide(double value)
        {
            if (Math.Abs(value) < double.Epsilon) throw new RvtArg("The value is zero.", "value");
            return new XYZ(x / value, y / value, z / value);
        }
        public XYZ Negate() => new XYZ(-x, -y, -z);
        public double GetLength() => Math.Sqrt(x * x + y * y + z * z);
        public XYZ Normalize()
        {
            double l = GetLength();
            return l == 0 ? new XYZ(0, 0, 0) : new XYZ(x / l, y / l, z / l);
        }
        public double DotProduct(XYZ source) { GeomTol.NotNull(source, "source"); return x * source.x + y * source.y + z * source.z; }
        public XYZ CrossProduct(XYZ source)
        {
            GeomTol.NotNull(source, "source");
            return new XYZ(y * source.z - z * source.y, z * source.x - x * source.z, x * source.y - y * source.x);
        }
        public double DistanceTo(XYZ source) { GeomTol.NotNull(source, "source"); return Subtract(source).GetLength(); }
        public bool IsZeroLength() => GetLength() <= GeomTol.Eps;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1) <= GeomTol.Eps;
        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, GeomTol.Eps);
        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            GeomTol.NotNull(source, "source");
            return Subtract(source).GetLength() <= tolerance;
        }

        public double AngleTo(XYZ source)
        {
            GeomTol.NotNull(source, "source");
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        // Counterclockwise angle about the normal from this vector to the other one, in [0, 2π).
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            GeomTol.NotNull(right, "right");
            GeomTol.NotNull(normal, "normal");
            XYZ n = normal.Normalize();
            XYZ a = Subtract(n * DotProduct(n));
            XYZ b = right - n * right.DotProduct(n);
            double ang = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            if (ang < 0) ang += 2 * Math.PI;
            if (ang >= 2 * Math.PI) ang = 0;
            return ang;
        }

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double v) => a.Multiply(v);
        public static XYZ operator *(double v, XYZ a) => a.Multiply(v);
        public static XYZ operator /(XYZ a, double v) => a.Divide(v);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", x, y, z);
    }

    public partial class UV
    {
        private readonly double u, v;

        public UV() { }
        public UV(double u, double v) { this.u = u; this.v = v; }

        public double U => u;
        public double V => v;

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9})", u, v);
    }

    public partial class Transform
    {
        private XYZ origin = XYZ.Zero, bx = XYZ.BasisX, by = XYZ.BasisY, bz = XYZ.BasisZ;

        public Transform(Transform source)
        {
            GeomTol.NotNull(source, "source");
            origin = source.origin; bx = source.bx; by = source.by; bz = source.bz;
        }

        private Transform() { }

        public static Transform Identity => new Transform();

        public static Transform CreateTranslation(XYZ vector)
        {
            GeomTol.NotNull(vector, "vector");
            return new Transform { origin = vector };
        }

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            GeomTol.NotNull(axis, "axis");
            GeomTol.NotNull(origin, "origin");
            if (axis.IsZeroLength()) throw new RvtArg("The axis is zero length.", "axis");
            XYZ k = axis.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle);
            Func<XYZ, XYZ> rot = v => v * c + k.CrossProduct(v) * s + k * (k.DotProduct(v) * (1 - c));
            var t = new Transform { bx = rot(XYZ.BasisX), by = rot(XYZ.BasisY), bz = rot(XYZ.BasisZ) };
            t.origin = origin - t.OfVector(origin);
            return t;
        }

        public XYZ Origin { get => origin; set { GeomTol.NotNull(value, "value"); origin = value; } }
        public XYZ BasisX { get => bx; set { GeomTol.NotNull(value, "value"); bx = value; } }
        public XYZ BasisY { get => by; set { GeomTol.NotNull(value, "value"); by = value; } }
        public XYZ BasisZ { get => bz; set { GeomTol.NotNull(value, "value"); bz = value; } }

        public XYZ get_Basis(int dimension)
        {
            switch (dimension)
            {
                case 0: return bx;
                case 1: return by;
                case 2: return bz;
                default: throw new RvtRange("dimension");
            }
        }

        public void set_Basis(int dimension, XYZ basis)
        {
            GeomTol.NotNull(basis, "basis");
            switch (dimension)
            {
                case 0: bx = basis; break;
                case 1: by = basis; break;
                case 2: bz = basis; break;
                default: throw new RvtRange("dimension");
            }
        }

        public double Determinant => bx.DotProduct(by.CrossProduct(bz));
        public bool HasReflection => Determinant < 0;
        public bool IsIdentity => AlmostEqual(Identity);

        public Transform Inverse
        {
            get
            {
                double det = Determinant;
                if (Math.Abs(det) < 1e-15) throw new RvtInvalidOp("The transform is not invertible.");
                // Rows of the inverse of the matrix whose columns are the basis vectors.
                XYZ r0 = by.CrossProduct(bz) / det, r1 = bz.CrossProduct(bx) / det, r2 = bx.CrossProduct(by) / det;
                var t = new Transform
                {
                    bx = new XYZ(r0.X, r1.X, r2.X),
                    by = new XYZ(r0.Y, r1.Y, r2.Y),
                    bz = new XYZ(r0.Z, r1.Z, r2.Z)
                };
                t.origin = -t.OfVector(origin);
                return t;
            }
        }

        public XYZ OfPoint(XYZ point)
        {
            GeomTol.NotNull(point, "point");
            return origin + OfVector(point);
        }

        public XYZ OfVector(XYZ vec)
        {
            GeomTol.NotNull(vec, "vec");
            return new XYZ(
                bx.X * vec.X + by.X * vec.Y + bz.X * vec.Z,
                bx.Y * vec.X + by.Y * vec.Y + bz.Y * vec.Z,
                bx.Z * vec.X + by.Z * vec.Y + bz.Z * vec.Z);
        }

        public Transform Multiply(Transform right)
        {
            GeomTol.NotNull(right, "right");
            return new Transform { origin = OfPoint(right.origin), bx = OfVector(right.bx), by = OfVector(right.by), bz = OfVector(right.bz) };
        }

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        public bool AlmostEqual(Transform right)
        {
            GeomTol.NotNull(right, "right");
            return origin.IsAlmostEqualTo(right.origin) && bx.IsAlmostEqualTo(right.bx)
                && by.IsAlmostEqualTo(right.by) && bz.IsAlmostEqualTo(right.bz);
        }

        // Uniform scale with orthogonal axes (rotations, reflections, translations, uniform scaling).
        internal bool IsConformal
        {
            get
            {
                double l = bx.GetLength(), tol = 1e-9 * Math.Max(1, l);
                return l > 1e-12 && Math.Abs(by.GetLength() - l) <= tol && Math.Abs(bz.GetLength() - l) <= tol
                    && Math.Abs(bx.DotProduct(by)) <= tol * l && Math.Abs(by.DotProduct(bz)) <= tol * l && Math.Abs(bz.DotProduct(bx)) <= tol * l;
            }
        }
    }

    public abstract partial class Surface
    {
    }

    public partial class Plane : Surface
    {
        private Plane(XYZ origin, XYZ x, XYZ y)
        {
            Origin = origin; XVec = x; YVec = y; Normal = x.CrossProduct(y).Normalize();
        }

        public XYZ Origin { get; }
        public XYZ Normal { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            GeomTol.NotNull(normal, "normal");
            GeomTol.NotNull(origin, "origin");
            if (normal.IsZeroLength()) throw new RvtArg("The input normal is zero length.", "normal");
            XYZ n = normal.Normalize();
            XYZ x = GeomTol.XFor(n);
            return new Plane(origin, x, n.CrossProduct(x).Normalize());
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            GeomTol.NotNull(origin, "origin");
            GeomTol.NotNull(basisX, "basisX");
            GeomTol.NotNull(basisY, "basisY");
            if (!basisX.IsUnitLength()) throw new RvtArg("basisX is not of unit length.", "basisX");
            if (!basisY.IsUnitLength()) throw new RvtArg("basisY is not of unit length.", "basisY");
            if (Math.Abs(basisX.DotProduct(basisY)) > GeomTol.Eps) throw new RvtArg("basisX and basisY are not orthogonal.", "basisY");
            return new Plane(origin, basisX, basisY);
        }

        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            GeomTol.NotNull(point1, "point1");
            GeomTol.NotNull(point2, "point2");
            GeomTol.NotNull(point3, "point3");
            XYZ n = (point2 - point1).CrossProduct(point3 - point1);
            if (n.GetLength() <= GeomTol.Scaled(point1, point2, point3))
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The points are collinear.");
            XYZ x = (point2 - point1).Normalize();
            XYZ nz = n.Normalize();
            return new Plane(point1, x, nz.CrossProduct(x).Normalize());
        }

        internal UV ToUV(XYZ p) { XYZ d = p - Origin; return new UV(d.DotProduct(XVec), d.DotProduct(YVec)); }
        internal XYZ FromUV(double u, double v) => Origin + XVec * u + YVec * v;
        internal double SignedDistance(XYZ p) => (p - Origin).DotProduct(Normal);
    }

    public partial class BoundingBoxXYZ
    {
        private Transform transform = Transform.Identity;

        public BoundingBoxXYZ() { Min = XYZ.Zero; Max = XYZ.Zero; }

        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform
        {
            get => new Transform(transform);
            set { GeomTol.NotNull(value, "value"); transform = new Transform(value); }
        }
    }

    public partial class BoundingBoxUV
    {
        public BoundingBoxUV() { Min = new UV(); Max = new UV(); }
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }

        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public partial class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            GeomTol.NotNull(minimumPoint, "minimumPoint");
            GeomTol.NotNull(maximumPoint, "maximumPoint");
            MinimumPoint = minimumPoint; MaximumPoint = maximumPoint;
        }

        public Outline(Outline other) : this(other.MinimumPoint, other.MaximumPoint) { }

        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }

        public void AddPoint(XYZ point)
        {
            GeomTol.NotNull(point, "point");
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }

        public bool Contains(XYZ point, double tolerance)
        {
            GeomTol.NotNull(point, "point");
            for (int i = 0; i < 3; i++)
                if (point[i] < MinimumPoint[i] - tolerance || point[i] > MaximumPoint[i] + tolerance) return false;
            return true;
        }

        public bool Intersects(Outline outline, double tolerance)
        {
            GeomTol.NotNull(outline, "outline");
            for (int i = 0; i < 3; i++)
                if (outline.MaximumPoint[i] < MinimumPoint[i] - tolerance || outline.MinimumPoint[i] > MaximumPoint[i] + tolerance) return false;
            return true;
        }
    }

    public enum SetComparisonResult
    {
        LeftEmpty = 1,
        RightEmpty = 2,
        Subset = 4,
        Superset = 8,
        Overlap = 16,
        Disjoint = 32,
        Equal = 64
    }

    public partial class IntersectionResult
    {
        internal IntersectionResult(XYZ point, UV uv, double parameter, double distance)
        {
            XYZPoint = point; UVPoint = uv; Parameter = parameter; Distance = distance;
        }

        public XYZ XYZPoint { get; }
        public UV UVPoint { get; }
        public double Parameter { get; }
        public double Distance { get; }
    }

    public partial class IntersectionResultArray : ApiArray<IntersectionResult>
    {
        public void Append(IntersectionResult item) { GeomTol.NotNull(item, "item"); items.Add(item); }
    }

    public abstract partial class ApiArray<T> : IEnumerable
    {
        internal readonly List<T> items = new List<T>();

        public int Size => items.Count;

        public T get_Item(int index)
        {
            if (index < 0 || index >= items.Count) throw new RvtRange("index");
            return items[index];
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
