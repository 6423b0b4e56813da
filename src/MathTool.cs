/*
 * Converts numbers and Revit geometry between millimetres and the internal foot unit, and holds
 * tolerance, angle, rounding and range helpers plus a single-precision vector class. Lengths are
 * divided or multiplied by Config.ft2mm and areas by its square, while the metre-based area and
 * volume helpers use 0.3048 squared or cubed. The XYZ, Line, Arc, UV and Plane overloads push each
 * position through the scalar conversion and rebuild the object. The Curve overloads pick Line or
 * Arc by runtime type, and Vector4 stands apart, working on float components.
 */
using Autodesk.Revit.DB;
using System;
using System.Reflection;

namespace SybeZa
{
    #region 方法扩展
 
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class MathTool
    {
        /// <summary>
        /// Tolerance of length comparisons.
        /// </summary>
        public const double Epsilon = 1e-6;

        /// <summary>
        /// The test is strict: a difference of exactly 1e-6 counts as unequal, while 0.9e-6 counts
        /// as equal.
        /// </summary>
        public static bool isEqualWithPrecision(double a, double b)
        {
            return Math.Abs(a - b) < Epsilon;
        }

        /// <summary>
        /// Distance below which two points count as one: the host's short-curve tolerance.
        /// </summary>
        public static double GetTol2()
        {
            // 1 / 256 is 0.00390625 ft, about 1.19 mm.
            return 1.0 / 256;
        }

        /// <summary>
        /// The double arrives as a copy, so dividing value changes only the local; the caller's
        /// variable keeps its old value.
        /// </summary>
        public static double mmToRevit(this double value)
        {
            value /= Config.ft2mm;
            return value;
        }
        /// <summary>
        /// The int value is converted to double before dividing, so fractions survive: 1000 → 3.2808…,
        /// not 3.
        /// </summary>
        public static double mmToRevit(this int value)
        {
            double result= value;
            result /= Config.ft2mm;
            return result;
        }
        /// <summary>
        /// Multiplies by the same Config.ft2mm that mmToRevit divides by, so a round trip returns
        /// the input up to rounding.
        /// </summary>
        public static double RevitTomm(this double value)
        {
            value *= Config.ft2mm;
            return value;
        }
        /// <summary>
        /// Scales all three coordinates, so it suits positions; a unit direction passed here loses
        /// its unit length.
        /// </summary>
        public static XYZ mmToRevit(XYZ input)
        {
            return new XYZ(input.X.mmToRevit(), input.Y.mmToRevit(), input.Z.mmToRevit());
        }

        public static XYZ RevitTomm(XYZ input)
        {
            return new XYZ(input.X.RevitTomm(), input.Y.RevitTomm(), input.Z.RevitTomm());
        }

        /// <summary>
        /// Unit vector from this point towards the other.
        /// </summary>
        public static XYZ DirectionTo(this XYZ from, XYZ to)
        {
            return (to - from).Normalize();
        }

        public static Line mmToRevit(Line input)
        {
            // A bound line is rebuilt from its scaled end points; a result shorter than the host's
            // short-curve tolerance makes Line.CreateBound throw.
            if (input.IsBound)
            {
                XYZ startPoint = new XYZ(input.GetEndPoint(0).X.mmToRevit(), input.GetEndPoint(0).Y.mmToRevit(), input.GetEndPoint(0).Z.mmToRevit());
                XYZ endPoint = new XYZ(input.GetEndPoint(1).X.mmToRevit(), input.GetEndPoint(1).Y.mmToRevit(), input.GetEndPoint(1).Z.mmToRevit());
                Line res = Line.CreateBound(startPoint, endPoint);
                return res;
            }
            else
            {
                XYZ direction = input.Direction;
                XYZ direction_local = new XYZ(direction.X.mmToRevit(), direction.Y.mmToRevit(), direction.Z.mmToRevit());
                XYZ origin_orig = input.Origin;
                XYZ origin_mm = new XYZ(origin_orig.X.mmToRevit(), origin_orig.Y.mmToRevit(), origin_orig.Z.mmToRevit());
                Line res = Line.CreateUnbound(origin_mm, direction_local);
                return res;
            }
        }

        public static Line RevitTomm(Line input)
        {
            if (input.IsBound)
            {
                XYZ startPoint = new XYZ(input.GetEndPoint(0).X.RevitTomm(), input.GetEndPoint(0).Y.RevitTomm(), input.GetEndPoint(0).Z.RevitTomm());
                XYZ endPoint = new XYZ(input.GetEndPoint(1).X.RevitTomm(), input.GetEndPoint(1).Y.RevitTomm(), input.GetEndPoint(1).Z.RevitTomm());
                Line res = Line.CreateBound(startPoint, endPoint);
                return res;
            }
            else
            {
                XYZ direction = input.Direction;
                XYZ direction_local = new XYZ(direction.X.RevitTomm(), direction.Y.RevitTomm(), direction.Z.RevitTomm());
                XYZ origin_orig = input.Origin;
                XYZ origin_mm = new XYZ(origin_orig.X.RevitTomm(), origin_orig.Y.RevitTomm(), origin_orig.Z.RevitTomm());
                Line res = Line.CreateUnbound(origin_mm, direction_local);
                return res;
            }
        }

        public static Arc mmToRevit(Arc input)
        {
            XYZ center = new XYZ(input.Center.X.mmToRevit(), input.Center.Y.mmToRevit(), input.Center.Z.mmToRevit());
            double rad = input.Radius.mmToRevit();

            if (input.IsBound)
            {
                XYZ sPt = new XYZ(input.GetEndPoint(0).X.mmToRevit(), input.GetEndPoint(0).Y.mmToRevit(), input.GetEndPoint(0).Z.mmToRevit());
                // Bound arcs are rebuilt through the start point, the normalized mid-parameter
                // point and the end point. This keeps their extent and side.
                XYZ mPt = new XYZ(input.Evaluate(0.5, true).X.mmToRevit(), input.Evaluate(0.5, true).Y.mmToRevit(), input.Evaluate(0.5, true).Z.mmToRevit());
                XYZ ePt = new XYZ(input.GetEndPoint(1).X.mmToRevit(), input.GetEndPoint(1).Y.mmToRevit(), input.GetEndPoint(1).Z.mmToRevit());
                // Arc.Create takes the two ends first and the point on the arc last, hence ePt
                // before mPt.
                Arc res = Arc.Create(sPt, ePt, mPt);
                return res;
            }
            else
            {
                // The axes are directions and keep their unit length.
                XYZ xAxis = input.XDirection;
                XYZ yAxis = input.YDirection;

                // An unbound arc becomes a full circle from 0 to 2π.
                Arc res = Arc.Create(center, rad, 0, 2 * Math.PI, xAxis, yAxis);
                return res;
            }
        }

        /// <summary>
        /// Mirrors mmToRevit(Arc), multiplying lengths instead: the same three-point rebuild for
        /// bound arcs and a full circle for unbound ones.
        /// </summary>
        public static Arc RevitTomm(Arc input)
        {
            XYZ center = new XYZ(input.Center.X.RevitTomm(), input.Center.Y.RevitTomm(), input.Center.Z.RevitTomm());
            double rad = input.Radius.RevitTomm();
            
            if (input.IsBound)
            {
                XYZ sPt = new XYZ(input.GetEndPoint(0).X.RevitTomm(), input.GetEndPoint(0).Y.RevitTomm(), input.GetEndPoint(0).Z.RevitTomm());
                XYZ mPt = new XYZ(input.Evaluate(0.5, true).X.RevitTomm(), input.Evaluate(0.5, true).Y.RevitTomm(), input.Evaluate(0.5, true).Z.RevitTomm());
                XYZ ePt = new XYZ(input.GetEndPoint(1).X.RevitTomm(), input.GetEndPoint(1).Y.RevitTomm(), input.GetEndPoint(1).Z.RevitTomm());
                Arc res = Arc.Create(sPt, ePt, mPt);
                return res;
            }
            else
            {
                XYZ xAxis = input.XDirection;
                XYZ yAxis = input.YDirection;

                Arc res = Arc.Create(center, rad, 0, 2 * Math.PI, xAxis, yAxis);
                return res;
            }
        }
     
        /// <summary>
        /// Only Line and Arc are converted. Every other curve type returns null, so callers must
        /// check.
        /// </summary>
        public static Curve mmToRevit(Curve input)
        {
            // The runtime type picks the overload: a Line or an Arc goes to its own converter, and
            // other subclasses such as ellipses or splines fall through to null.
            if (input is Line)
                return mmToRevit(input as Line);
            else if (input is Arc)
                return mmToRevit(input as Arc);
            else
                return null;
        }

        public static Curve RevitTomm(Curve input)
        {
            if (input is Line)
                return RevitTomm(input as Line);
            else if (input is Arc)
                return RevitTomm(input as Arc);
            else
                return null;
        }

        /// <summary>
        /// U and V are both treated as lengths.
        /// </summary>
        public static UV mmToRevit(UV input)
        {
            return new UV(input.U.mmToRevit(), input.V.mmToRevit());
        }

        public static UV RevitTomm(UV input)
        {
            return new UV(input.U.RevitTomm(), input.V.RevitTomm());
        }

        /// <summary>
        /// Only the origin is scaled. The basis vectors are directions and are reused as they are.
        /// </summary>
        static Plane mmToRevit(Plane input)
        {
            XYZ origin = new XYZ(input.Origin.X.mmToRevit(), input.Origin.Y.mmToRevit(), input.Origin.Z.mmToRevit());
            // CreateByOriginAndBasis keeps the input's X and Y vectors, so the normal stays that
            // of the input plane.
            Plane res = Plane.CreateByOriginAndBasis(origin, input.XVec, input.YVec);
            return res;
        }
        static Plane RevitTomm(Plane input)
        {
            XYZ origin = new XYZ(input.Origin.X.RevitTomm(), input.Origin.Y.RevitTomm(), input.Origin.Z.RevitTomm());
            Plane res = Plane.CreateByOriginAndBasis(origin, input.XVec, input.YVec);
            return res;
        }
 
        /// <summary>
        /// Divides by 0.3048² = 0.09290304, so 1 m² becomes about 10.7639 ft².
        /// </summary>
        public static double m2ToRevit(this double value)
        {
            value /= 0.3048 * 0.3048;
            return value;
        }
        public static double RevitTom2(this double value)
        {
            value *= 0.3048 * 0.3048;
            return value;
        }
        /// <summary>
        /// 92903.04 mm² (304.8²) → 1.0 square foot.
        /// </summary>
        public static double mm2ToRevit(this double value)
        {
            // Divides by the square of Config.ft2mm, the same factor mmToRevit uses for lengths,
            // so converted areas match converted lengths.
            value /= Config.ft2mm * Config.ft2mm;
            return value;
        }
        public static double RevitTomm2(this double value)
        {
            value *= Config.ft2mm * Config.ft2mm;
            return value;
        }
        /// <summary>
        /// Divides by 0.3048³ = 0.028316846592, so 1 m³ becomes about 35.3147 ft³.
        /// </summary>
        public static double m3ToRevit(this double value)
        {
            value /= 0.3048 * 0.3048 * 0.3048;
            return value;
        }
        public static double RevitTom3(this double value)
        {
            value *= 0.3048 * 0.3048 * 0.3048;
            return value;
        }
        /// <summary>
        /// 角度值转换成弧度值
        /// </summary>
        public static double ToRadian(this double angle)
        {
            // 180 → π.
            return angle / 180 * Math.PI;
        }

        /// <summary>
        /// 弧度值转换角度值
        /// </summary>
        public static double ToAngle(this double dRadian)
        {
            // π gives 180, and 1 gives about 57.2958.
            return dRadian * 180 / Math.PI;
        }

        /// <summary>
        /// 留长度n位小数
        /// </summary>
        /// <param name="dValue"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static double Round(this double dValue, int n)
        {
            // Math.Round defaults to banker's rounding: 2.5.Round(0) → 2 and 3.5.Round(0) → 4.
            return Math.Round(dValue, n);
        }

        /// <summary>
        /// Touching ends count as overlap: [0,1] and [1,2] → true. Each pair is expected to have
        /// min ≤ max.
        /// </summary>
        public static bool IsDoubleRangeOverLap(double dMin1,double dMax1,double dMin2,double dMax2)
        {
            // The four tests ask whether either range has an end inside the other, which also
            // covers containment: [0,10] and [2,3] give true through the first test, while [0,1]
            // and [2,3] give false.
            if ((dMin1 <= dMin2 && dMin2 <= dMax1) ||
               (dMin1 <= dMax2 && dMax2 <= dMax1) ||
               (dMin2 <= dMin1 && dMin1 <= dMax2) ||
               (dMin2 <= dMax1 && dMax1 <= dMax2))
                return true;
            else
                return false;
        }
    }


    /// <summary>
    /// Single-precision 3D vector. Every constructor and operator sets W to 0, and no operation
    /// reads it.
    /// </summary>
    public class Vector4
    {
        /// <summary>
        /// Components are stored as float, so values read back through X, Y, Z or ToXYZ carry
        /// single precision.
        /// </summary>
        float m_x;
        float m_y;
        float m_z;
        float m_w;
        public float X { get { return m_x; } set { m_x = value; } }
        public float Y { get { return m_y; } set { m_y = value; } }
        public float Z { get { return m_z; } set { m_z = value; } }
        public float W { get { return m_w; } set { m_w = value; } }

        public Vector4(float x, float y, float z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
            m_w = 0;
        }
        public Vector4(XYZ v)
        {
            // Narrowing to float keeps about 7 significant digits.
            m_x = (float)v.X;
            m_y = (float)v.Y;
            m_z = (float)v.Z;
            m_w = 0;
        }
        /// <summary>
        /// The operators allocate a new vector and never change their operands, unlike Normalize.
        /// </summary>
        public static Vector4 operator +(Vector4 va, Vector4 vb)
        {
            return new Vector4((va.m_x + vb.m_x), (va.m_y + vb.m_y), (va.m_z + vb.m_z));

        }
        public static Vector4 operator -(Vector4 va, Vector4 vb)
        {
            return new Vector4((va.m_x - vb.m_x), (va.m_y - vb.m_y), (va.m_z - vb.m_z));
        }

        public static Vector4 operator *(Vector4 v, float factor)
        {
            return new Vector4(v.X * factor, v.Y * factor, v.Z * factor);
        }
        public static Vector4 operator /(Vector4 v, float factor)
        {
            // A zero factor gives infinity or NaN components rather than an exception.
            return new Vector4((v.X / factor), (v.Y / factor), (v.Z / factor));

        }


        public XYZ ToXYZ()
        {
            // Widening back to double does not restore the digits lost when the vector was built.
            return new XYZ(m_x, m_y, m_z);
        }

        public float DotProduct(Vector4 v)
        {
            // The instance and static DotProduct give the same result, x·x' + y·y' + z·z'.
            return m_x * v.X + m_y * v.Y + m_z * v.Z;
        }

        public Vector4 CrossProduct(Vector4 v)
        {
            // (1,0,0) × (0,1,0) gives (0,0,1) by the right-hand rule; swapping the operands flips
            // the sign.
            float x = m_y * v.m_z - m_z * v.m_y;
            float y = m_z * v.m_x - m_x * v.m_z;
            float z = m_x * v.m_y - m_y * v.m_x;
            return new Vector4(x, y, z);
        }
        public static float DotProduct(Vector4 va, Vector4 vb)
        {
            return va.m_x * vb.X + va.m_y * vb.Y + va.m_z * vb.Z;
        }
        public static Vector4 CrossProduct(Vector4 va, Vector4 vb)
        {
            float x = va.m_y * vb.m_z - va.m_z * vb.m_y;
            float y = va.m_z * vb.m_x - va.m_x * vb.m_z;
            float z = va.m_x * vb.m_y - va.m_y * vb.m_x;
            return new Vector4(x, y, z);
        }
        /// <summary>
        /// Mutates this vector in place. Lengths below float.Epsilon are left unchanged instead of
        /// dividing by near zero.
        /// </summary>
        public void Normalize()
        {
            float length = Length();
            // float.Epsilon is the smallest positive float, about 1.4e-45, not a rounding
            // tolerance, so only a zero or subnormal length is left untouched; a tiny length such
            // as 1e-30 is still divided.
            if (length < float.Epsilon) return;
            // Division happens in place, so every holder of this instance sees the unit vector
            // afterwards.
            m_x /= length;
            m_y /= length;
            m_z /= length;
        }
        public float Length()
        {
            // The sum of squares is formed in float before widening for Math.Sqrt, so components
            // above about 1.8e19 overflow to infinity, and Normalize then gives zeros.
            return (float)Math.Sqrt(m_x * m_x + m_y * m_y + m_z * m_z);
        }
    }
    #endregion
}
