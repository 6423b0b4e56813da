/*
 * Finds the parameter ranges over which a curve lies inside a closed loop. The constructor moves
 * the curve onto the loop's plane. It collects cut parameters at the curve's ends, at edge
 * crossings and at loop vertices the curve touches. It then keeps each piece whose midpoint tests
 * inside the loop, merging neighbours that share a cut, and OverlapType summarizes the shape of
 * the result.
 */
using Autodesk.Revit.DB;
using SybeZa.CommonFunction;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 曲线与曲线环的重叠数据
    /// 曲线落在曲线环内（含边上）的参数范围
    /// </summary>
    public partial class CurveLoopOverlapData
    {
        /// <summary>
        /// 投影到曲线环平面上的输入曲线，与环的边在其上求交
        /// </summary>
        public Curve ProinputAs { get; set; }
        /// <summary>
        /// 输入曲线在曲线环内的参数范围（原始参数），沿曲线排列
        /// </summary>
        public List<Tuple<double, double>> SingleLineOverlapRanges { get; set; }
        /// <summary>
        /// 0: no part of the curve lies in the loop; 1: the ranges lie in the loop; 2: a bound curve
        /// lies in the loop at both ends only, given as one range from where it comes back in, past
        /// its end, to where it leaves (Item1 &gt; Item2); 12: the whole bound curve lies in the loop.
        /// </summary>
        public int OverlapType { get; set; }

        /// <summary>
        /// 构造函数，传入曲线环（平面）、曲线及曲线环的法向量
        /// </summary>
        public CurveLoopOverlapData(CurveLoop mainCurveLoop, Curve curve, XYZ normal)
        {
            MainCurveLoop = mainCurveLoop;
            // The plane passes through the loop's first start point, so the loop is taken as
            // planar and non-empty; First throws on an empty loop.
            Plane plane = Plane.CreateByNormalAndOrigin(normal, mainCurveLoop.First().GetEndPoint(0));
            Line line = curve as Line;
            // A curve that is not a line is only translated until its start point lies on the
            // plane, so it lies wholly in the plane only when it is already parallel to it.
            ProinputAs = line == null ? curve.CreateTransformed(Transform.CreateTranslation(plane.ProjectOnto(curve.GetEndPoint(0)) - curve.GetEndPoint(0))) : line.IsBound
                ? Line.CreateBound(plane.ProjectOnto(line.GetEndPoint(0)), plane.ProjectOnto(line.GetEndPoint(1)))
                : Line.CreateUnbound(plane.ProjectOnto(line.Origin), plane.ProjectOnto(line.Origin + line.Direction) - plane.ProjectOnto(line.Origin));

            // 曲线在两端、与边的交点及经过的顶点处分段
            List<double> cuts = new List<double>();
            // Unbound curves get no end cuts, so only crossings and touched vertices bound their
            // pieces.
            if (curve.IsBound)
            {
                cuts.Add(curve.GetEndParameter(0));
                cuts.Add(curve.GetEndParameter(1));
            }
            foreach (Curve edge in mainCurveLoop)
            {
                if (ProinputAs.Intersect(edge, out IntersectionResultArray results) == SetComparisonResult.Overlap)
                {
                    // Crossings found on the projected curve are projected back onto the input
                    // curve, so every cut is in the input curve's own parameters.
                    cuts.AddRange(results.Cast<IntersectionResult>().Select(a => curve.Project(a.XYZPoint).Parameter));
                }
                if (ProinputAs.Distance(edge.GetEndPoint(0)) < MathTool.Epsilon)
                {
                    cuts.Add(curve.Project(edge.GetEndPoint(0)).Parameter);
                }
            }
            cuts.Sort();

            // 中点在环内（含边上）的分段为环内范围，相接的分段合并
            Transform toPlane = TransformTool.GetTransformByPlane(plane);
            CurveLoop planeLoop = CurveLoop.CreateViaTransform(mainCurveLoop, toPlane);
            List<Tuple<double, double>> ranges = new List<Tuple<double, double>>();
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                XYZ middle = plane.ProjectOnto(curve.Evaluate((cuts[i] + cuts[i + 1]) / 2, false));
                if (!CurveLoopTool.PointIsInLoop(toPlane.OfPoint(middle), planeLoop))
                {
                    continue;
                }
                // Exact equality is enough because both values come from the same cuts entry:
                // pieces [0,3] and [3,5] merge into [0,5].
                if (ranges.Any() && ranges.Last().Item2 == cuts[i])
                {
                    ranges[ranges.Count - 1] = new Tuple<double, double>(ranges.Last().Item1, cuts[i + 1]);
                }
                else
                {
                    ranges.Add(new Tuple<double, double>(cuts[i], cuts[i + 1]));
                }
            }

            bool isEndsIn = curve.IsBound && ranges.Any() && ranges.First().Item1 == cuts.First() && ranges.Last().Item2 == cuts.Last();
            // Example with a bound line over 0..10: inside at 0..3 and 7..10 gives type 2; all of
            // 0..10 inside gives 12; only 3..7 inside gives 1; nothing inside gives 0.
            OverlapType = ranges.Count == 0 ? 0 : isEndsIn && ranges.Count == 1 ? 12 : isEndsIn && ranges.Count == 2 ? 2 : 1;
            // For type 2 the two ranges become one wrapped range, here (7, 3).
            SingleLineOverlapRanges = OverlapType == 2
                ? new List<Tuple<double, double>> { new Tuple<double, double>(ranges[1].Item1, ranges[0].Item2) }
                : ranges;
        }
    }
}
