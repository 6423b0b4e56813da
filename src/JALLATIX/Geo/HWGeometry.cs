/*
 * Serializable geometry types store Revit points and curves as coordinates relative to a chosen
 * origin, so a shape captured in one place can be rebuilt in another. HWCurveLoop takes a
 * CurveLoop apart into HWLine and HWArc items. GetCurveLoop later maps each stored point through
 * the inverse of a given transform, adds a new origin and rebuilds the Revit curves. XmlInclude on
 * HWCurve lets XmlSerializer write and read the derived types inside a List<HWCurve>. HWTransform
 * keeps a transform's origin and basis but compares two transforms by their basis vectors only.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace JALLATIX.Geo
{
    //两个相同形态的板 放置不同位置，坐标系统也不同，通过设置转换矩阵将一个坐标系统转化为另一个坐标系统，进而比较形状特征是否一致,以此类比 可以应用于不同的图形，图元 比较形状是否一致
    public class HWXYZ
    {
        public HWXYZ()
        {
        }

        public HWXYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public HWXYZ(HWXYZ otherPt)
        {
            X = otherPt.X;
            Y = otherPt.Y;
            Z = otherPt.Z;
        }

        /// 返回点的新坐标系表达形式
        /// 拿到的都是相对于世界坐标系的坐标点
        /// 在项目的摸索中明确，无需手动变化坐标系，有十足的把握，选择【指定初始坐标系，连同坐标点】序列化，然后返序列化，接下来使用新的渲染/摆放坐标系渲染即可
        public HWXYZ(XYZ destPt, XYZ CoordinateSystemOrgion)
        {
            // Stores the offset from the origin; for example, point (12,5,0) with origin (10,5,0)
            // becomes (2,0,0).
            var xyz = destPt.Subtract(CoordinateSystemOrgion);
            this.X = xyz.X;
            this.Y = xyz.Y;
            this.Z = xyz.Z;
        }
        public HWXYZ(XYZ vec)
        {
            X = vec.X;
            Y = vec.Y;
            Z = vec.Z;
        }

        /// 坐标
        [System.Xml.Serialization.XmlAttribute("X")]
        public Double X { get; set; }
        [System.Xml.Serialization.XmlAttribute("Y")]
        public Double Y { get; set; }
        [System.Xml.Serialization.XmlAttribute("Z")]
        public Double Z { get; set; }

        /// <summary>
        /// Built fresh on each read. Being get-only, it is left out by XmlSerializer, so only X, Y
        /// and Z are stored.
        /// </summary>
        public XYZ XYZ { get => new XYZ(X, Y, Z); }

        public override string ToString()
        {
            // HWTransform's Equals and GetHashCode compare this text, so its formatting decides
            // equality.
            return $"({X},{Y},{Z})";
        }
    }

    //JALLATIX. 简化命名空间表达

    [System.Xml.Serialization.XmlInclude(typeof(HWLine))]
    [System.Xml.Serialization.XmlInclude(typeof(HWArc))]
    public class HWCurve //实体类 v2023 不可为抽象类
    {
        public HWCurve()
        {
        }
        public HWCurve(ECurve eCurve)
        {
            this.eCurve = eCurve;
        }
        public ECurve eCurve { get; set; }
        //后来是继承的作用 分别写具体的序列化、反序列化方法 ， 使用时使用从base继承来的函数进行转换 
        //改变基类中定义的 abstract 或 virtual方法在派生类中实现的方式，称为方法覆盖 (为什么有好几层的继承，每一层继承都要实现具体方法呢，为的就是通过基类中的虚方法返序列化时指定具体的子类型)
        public virtual Autodesk.Revit.DB.Curve GetCurve(XYZ CoordinateSystemOrgion, Transform CoordinateSystemTrans)
        {
            // The base returns null; only HWLine and HWArc rebuild a curve.
            return null;
        }
    }

    /// <summary>
    /// 直线
    /// </summary>
    public class HWLine : HWCurve
    {
        public HWLine()
        {
        }
        public HWLine(XYZ spt, XYZ ept)
        {
            this.spt = new HWXYZ(spt);
            this.ept = new HWXYZ(ept);
        }
        public HWXYZ spt { get; set; }
        public HWXYZ ept { get; set; }

        public override Autodesk.Revit.DB.Curve GetCurve(XYZ CoordinateSystemOrgion, Transform CoordinateSystemTrans)
        {
            // The inverse undoes the stored transform, then the origin shifts the point into
            // place. Example: stored (1,0,0) with an identity transform and origin (10,0,0) gives
            // (11,0,0).
            var spt = CoordinateSystemTrans.Inverse.OfPoint(this.spt.XYZ);
            var ept = CoordinateSystemTrans.Inverse.OfPoint(this.ept.XYZ);

            return Line.CreateBound(
                spt.Add(CoordinateSystemOrgion), ept.Add(CoordinateSystemOrgion)//经多次测试 建模的xyz点坐标都是世界坐标
                );
        }
    }

    /// <summary>
    /// 曲线  涉及 弧形、样条曲线
    /// </summary>
    public class HWArc : HWCurve
    {
        public HWArc()
        {
        }

        /// <summary>
        /// 圆弧，三点确定
        /// </summary>
        /// <param name="spt"></param>
        /// <param name="ept"></param>
        public HWArc(XYZ spt, XYZ ept, XYZ midPt) : base(ECurve.eArc)
        {
            this.spt = new HWXYZ(spt);
            this.ept = new HWXYZ(ept);
            this.midPt = new HWXYZ(midPt);
        }
        public HWArc(HWXYZ spt, HWXYZ ept, HWXYZ midPt) : base(ECurve.eArc)
        {
            this.spt = new HWXYZ(spt);
            this.ept = new HWXYZ(ept);
            this.midPt = new HWXYZ(midPt);
        }
        public HWXYZ spt { get; set; }
        public HWXYZ ept { get; set; }
        public HWXYZ midPt { get; set; }
        public override Autodesk.Revit.DB.Curve GetCurve(XYZ CoordinateSystemOrgion, Transform CoordinateSystemTrans)
        {
            var spt = CoordinateSystemTrans.Inverse.OfPoint(this.spt.XYZ);
            var ept = CoordinateSystemTrans.Inverse.OfPoint(this.ept.XYZ);
            var midPt = CoordinateSystemTrans.Inverse.OfPoint(this.midPt.XYZ);

            // Arc.Create takes a start point, an end point and a point on the arc, here the three
            // stored points.
            return Arc.Create(
                spt.Add(CoordinateSystemOrgion), ept.Add(CoordinateSystemOrgion), midPt.Add(CoordinateSystemOrgion)//经多次测试 建模的xyz点坐标都是世界坐标
                );
        }
    }

    /// <summary>
    /// JALLATIX.CurveLoop
    /// </summary>
    public class HWCurveLoop
    {
        public HWCurveLoop()
        {
        }
        public HWCurveLoop(CurveLoop loop, XYZ CoordinateSystemOrgion)
        {
            foreach (Autodesk.Revit.DB.Curve i in loop)
            {
                //多次尝试 发现Curve建模的坐标点都是世界坐标
                HWCurve hWCurve;
                if (i is Line)
                    hWCurve = new HWLine(i.GetEndPoint(0).Subtract(CoordinateSystemOrgion), i.GetEndPoint(1).Subtract(CoordinateSystemOrgion));
                else if (i is Arc && !i.IsBound)
                {
                    // A drawn circle has one point for both ends: it is stored as two half arcs.
                    XYZ At(double angle) => i.Evaluate(angle, false).Subtract(CoordinateSystemOrgion);
                    // On an unbound arc, Evaluate with normalized false takes the angle in
                    // radians. The first half runs 0 to π through π/2, the second from π back to 0
                    // through 3π/2, so the halves join end to end.
                    curves.Add(new HWArc(At(0), At(Math.PI), At(Math.PI / 2)));
                    hWCurve = new HWArc(At(Math.PI), At(0), At(Math.PI * 1.5));
                }
                else if (i is Arc)
                    hWCurve = new HWArc(i.GetEndPoint(0).Subtract(CoordinateSystemOrgion), i.GetEndPoint(1).Subtract(CoordinateSystemOrgion), (i as Arc).Evaluate(.5, true).Subtract(CoordinateSystemOrgion));
                else
                    continue;
                curves.Add(hWCurve);
            }
        }

        public List<HWCurve> curves { get; set; } = new List<HWCurve>();
        public CurveLoop GetCurveLoop(XYZ CoordinateSystemOrgion, Transform CoordinateSystemTrans)
        {
            try
            {
                var curvess = new List<Autodesk.Revit.DB.Curve>();
                curves.ForEach(p => curvess.Add(p.GetCurve(CoordinateSystemOrgion, CoordinateSystemTrans)));
                // CurveLoop.Create needs contiguous curves. If it or any GetCurve throws, null is
                // returned instead of the exception.
                return CurveLoop.Create(curvess);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 可转化HW.Transform坐标系
    /// </summary>
    public class HWTransform
    {
        public HWXYZ Origin { get; set; }
        public HWXYZ BasisZ { get; set; }
        public HWXYZ BasisY { get; set; }
        public HWXYZ BasisX { get; set; }

        public HWTransform(Transform transform)
        {
            Origin = new HWXYZ(transform.Origin);
            BasisZ = new HWXYZ(transform.BasisZ);
            BasisY = new HWXYZ(transform.BasisY);
            BasisX = new HWXYZ(transform.BasisX);
        }

        public HWTransform()
        {
        }

        public override int GetHashCode()
        {
            // Origin is left out of both the hash and Equals, so two transforms with the same axes
            // at different positions count as equal. The hash stays consistent with Equals because
            // both use the same strings.
            return BasisX.ToString().GetHashCode() + BasisY.ToString().GetHashCode() + BasisZ.ToString().GetHashCode();
        }
        public override bool Equals(object obj)
        {
            HWTransform other = obj as HWTransform;
            if (other == null) return false;

            bool cond1 = other.BasisX.ToString() == BasisX.ToString();
            bool cond2 = other.BasisY.ToString() == BasisY.ToString();
            bool cond3 = other.BasisZ.ToString() == BasisZ.ToString();
            // The non-short-circuit & evaluates all three comparisons; the result is the same as
            // with &&.
            return cond1 & cond2 & cond3;
        }
    }
}
