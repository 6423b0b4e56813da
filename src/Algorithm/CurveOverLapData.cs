using Autodesk.Revit.DB;
using HWCommonTool4ZK;
using HWUITask;
using HWUITask.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// curveloop的交集和并集合
    /// </summary>
    public class ParameterRegion
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public Curve OverLapCurve { get; set; }
        public ParameterRegion(double parameter0, double parameter1, Curve overLap)
        {
            // The constructor sorts its arguments, so MinValue is never greater than MaxValue.
            if (parameter0 < parameter1)
            {
                MinValue = parameter0;
                MaxValue = parameter1;
            }
            else
            {
                MinValue = parameter1;
                MaxValue = parameter0;
            }
            OverLapCurve = overLap;
        }
    }
    /// <summary>
    /// 跟踪当前曲线的OverLap数据
    /// </summary>
    public class CurveOverLapData
    {

        public bool IsCareResverseOverLap { get; set; }
        public bool IsFull { get; set; }
        public Curve MainCurve { get; set; }
        public List<ParameterRegion> ParameterRegionList { get; set; }
        public double Length { get; set; }
        public double MaxParameter { get; set; }
        public double MinParameter { get; set; }

        public CurveOverLapData(Curve mainCurve, bool isCareResverseOverLap = true)
        {
            MainCurve = mainCurve;
            IsCareResverseOverLap = isCareResverseOverLap;
            ParameterRegionList = new List<ParameterRegion>();
            // Upper bound of the parameter range. For a curve starting at 0 this is the end
            // parameter.
            MaxParameter = MainCurve.GetEndParameter(1) + MainCurve.GetEndParameter(0);
            MinParameter = 0;
            IsFull = false;
        }

        public bool TryProcessCurveLoop(CurveLoop otherCurveLoop)
        {
            var isChange = false;
            foreach (var otherCurve in otherCurveLoop)
            {
                var isOverLap = TryProcessCurve(otherCurve);
                if (isOverLap)
                {
                    isChange = true;
                }
            }
            return isChange;
        }

        public bool TryProcessCurve(Curve otherCurve)
        {
            //绘制常规的曲线
            if (MainCurve is Line && otherCurve is Line)
            {
                try
                {
                    {
                        var tryStartToStart = TransFunctions.IsEqual_XYZ(MainCurve.GetEndPoint(0), otherCurve.GetEndPoint(0), 1e-4);
                        var tryStartToEnd = TransFunctions.IsEqual_XYZ(MainCurve.GetEndPoint(0), otherCurve.GetEndPoint(1), 1e-4);

                        var tryEndToStart = TransFunctions.IsEqual_XYZ(MainCurve.GetEndPoint(1), otherCurve.GetEndPoint(0), 1e-4);
                        var tryEndToEnd = TransFunctions.IsEqual_XYZ(MainCurve.GetEndPoint(1), otherCurve.GetEndPoint(1), 1e-4);

                        // Both ends match within 1e-4, so the other line covers this one exactly and
                        // the whole curve counts as overlapped; a reversed copy only when reverse
                        // overlap counts.
                        if ((tryStartToStart && tryEndToEnd) || (IsCareResverseOverLap && tryStartToEnd && tryEndToStart))
                        {
                            ParameterRegionList.Add(new ParameterRegion(MainCurve.GetEndParameter(0), MainCurve.GetEndParameter(1), otherCurve));
                            MaxParameter = MinParameter;
                            IsFull = true;
                            return true;
                        }
                    }
                }
                catch
                {

                }

                var curveLine0 = MainCurve as Line;
                var curveLine1 = otherCurve as Line;
                var isSameDirection = CurveLoopFittingTool.IsSameDirection(curveLine0.Direction, curveLine1.Direction);
                if (isSameDirection == false)
                {
                    return false;
                }
                var result0 = CurveLoopFittingTool.IsSameDirection(curveLine0.Direction, curveLine1.Direction, 1);
                if (result0 == false) return false;

                var direction = curveLine1.Evaluate(0, true) - curveLine0.Evaluate(0, false);
                // Collinear means the other line's start lies within 0.0001 of this line.
                var projectDistance = curveLine0.Direction.CrossProduct(direction).GetLength();
                if (projectDistance < 0.0001)
                {
                    // The other line's ends projected onto this bound line, so clamped to [0, Length].
                    var tmpParameters = new double[2];
                    var tmpCounter = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        var intersectionResult = curveLine0.Project(curveLine1.GetEndPoint(i));
                        if (intersectionResult != null)
                        {
                            tmpParameters[i] = intersectionResult.Parameter;
                            tmpCounter++;
                        }
                    }

                    if (tmpCounter == 2 && Math.Abs(tmpParameters[1] - tmpParameters[0]) > 1e-6)
                    {
                        if (IsCareResverseOverLap == false && TransFunctions.IsEqual_double(-1, curveLine0.Direction.DotProduct(curveLine1.Direction)))
                        {
                            return false;
                        }
                        ParameterRegionList.Add(new ParameterRegion(tmpParameters[0], tmpParameters[1], otherCurve));
                        return true;
                    }
                }
            }
            else if (MainCurve is Arc && otherCurve is Arc)
            {
                var arc0 = MainCurve as Arc;
                var arc1 = otherCurve as Arc;
                var center0 = arc0.Center;
                var center1 = arc1.Center;
                var distance = center0.DistanceTo(center1);
                if (distance < 1e-4)
                {
                    // The other arc must lie on the same circle: same plane and radius within 1e-3.
                    if (arc0.Normal.CrossProduct(arc1.Normal).GetLength() > 1e-3 ||
                        Math.Abs(arc0.Radius - arc1.Radius) > 1e-3)
                    {
                        return false;
                    }

                    // An arc running the other way counts only when reverse overlap counts.
                    if (IsCareResverseOverLap == false &&
                        arc0.Normal.DotProduct(arc1.Normal).IsEqual_double(1) == false)
                    {
                        return false;
                    }
                    //完全覆盖 (this arc's ends, middle and quarter points all lie on the other arc; a
                    // circle's two ends are one point)
                    if (new[] { arc0.GetEndPoint(0), arc0.Evaluate(0.25, true), arc0.Evaluate(0.5, true), arc0.Evaluate(0.75, true), arc0.GetEndPoint(1) }.All(p => arc1.Distance(p) < 1e-4))
                    {
                        ParameterRegionList.Add(new ParameterRegion(MainCurve.GetEndParameter(0), MainCurve.GetEndParameter(1), otherCurve));
                        this.MaxParameter = this.MinParameter;
                        this.IsFull = true;
                        return true;
                    }
                    {
                        // The shared stretch runs between the ends of either arc that lie on both
                        // arcs, taken as this arc's parameters; its middle lies on both arcs (two
                        // halves of a circle meet only at their ends).
                        var shared = new[] { arc1.GetEndPoint(0), arc1.GetEndPoint(1), arc0.GetEndPoint(0), arc0.GetEndPoint(1) }
                            .Where(p => arc0.Distance(p) < 1e-4 && arc1.Distance(p) < 1e-4).Select(p => arc0.Project(p).Parameter).ToList();
                        if (shared.Count < 2 || shared.Max() - shared.Min() < 1e-6 || arc1.Distance(arc0.Evaluate((shared.Max() + shared.Min()) / 2, false)) > 1e-4)
                        {
                            return false;
                        }
                        ParameterRegionList.Add(new ParameterRegion(shared.Min(), shared.Max(), otherCurve));
                        return true;
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// 计算出结果
        /// </summary>
        public void ReCalculateOverlapLength()
        {
            // Length is what the recorded regions leave uncovered: the whole curve when there are
            // none, zero when together they cover it, and then the curve is full too.
            var notOverLapCurveList = GetNotOverLapCurveList();
            this.Length = notOverLapCurveList.Sum(a => a.Length);
            IsFull = IsFull || notOverLapCurveList.Count == 0;
        }

        public List<Curve> GetOverLapCurveList()
        {
            var paramterList = this.ParameterRegionList.Select(a => new Tuple<double, double>(a.MinValue, a.MaxValue)).ToList();

            var curveList = new List<Curve>();

            // One curve per recorded region (a fully covered curve records its whole range).
            {
                foreach (var tmpParameter in paramterList)
                {
                    var OverCurve0 = MainCurve.Clone();
                    OverCurve0.MakeBound(tmpParameter.Item1, tmpParameter.Item2);
                    curveList.Add(OverCurve0);
                }
            }
            return curveList;
        }

        /// <summary>
        /// 获取没有覆盖的线段
        /// </summary>
        /// <returns></returns>
        public List<Curve> GetNotOverLapCurveList()
        {
            var paramterList = this.ParameterRegionList.Select(a => new Tuple<double, double>(a.MinValue, a.MaxValue)).ToList();
            var curveList = new List<Curve>();
            // A closed curve (a circle, unbound) with nothing over it comes back whole; its ends are
            // one point, so the walk below would take it for a sliver.
            if (!MainCurve.IsBound && paramterList.Count == 0)
            {
                return new List<Curve> { MainCurve.Clone() };
            }

            var initMin = MainCurve.GetEndParameter(0);
            var initMax = 0 + MainCurve.GetEndParameter(1);
            // Zero-width sentinels at both ends let the loop find uncovered pieces at the start
            // and the end of the curve.
            paramterList.Add(new Tuple<double, double>(initMin, initMin));
            paramterList.Add(new Tuple<double, double>(initMax, initMax));
            // Regions are sorted by start; overlapping ones are merged as the loop walks them.
            paramterList = paramterList.OrderBy(a => a.Item1).ToList();

            {
                for (int i = 0; i < paramterList.Count - 1; i++)
                {
                    if (paramterList[i + 1].Item1 <= paramterList[i].Item2)
                    {
                        // The covered stretch carries on to the farther of the two ends.
                        paramterList[i + 1] = new Tuple<double, double>(paramterList[i + 1].Item1, Math.Max(paramterList[i + 1].Item2, paramterList[i].Item2));
                        continue; //没有覆盖范围的情况
                    }

                    try
                    {
                        var p0 = MainCurve.Evaluate(paramterList[i].Item2, false);
                        var p2 = MainCurve.Evaluate(paramterList[i + 1].Item1, false);
                        // Gaps shorter than 1e-3 are skipped, so tiny slivers do not become
                        // curves.
                        if (p0.DistanceTo(p2) < 1e-3)
                        {
                            continue;
                        }

                        if (MainCurve is Line)
                        {
                            var NotOverCurve0 = MainCurve.Clone();
                            NotOverCurve0.MakeBound(paramterList[i].Item2, paramterList[i + 1].Item1);
                            curveList.Add(NotOverCurve0);
                        }

                        if (MainCurve is Arc)
                        {
                            // Angles are measured about the arc centre in its own X/Y directions.
                            var arc0 = MainCurve as Arc;
                            var startAngle = Math.Atan2((p0 - arc0.Center).DotProduct(arc0.YDirection), (p0 - arc0.Center).DotProduct(arc0.XDirection));
                            var endAngle = Math.Atan2((p2 - arc0.Center).DotProduct(arc0.YDirection), (p2 - arc0.Center).DotProduct(arc0.XDirection));
                            var NotOverCurve0 = Arc.Create(arc0.Center, (arc0.Radius), startAngle, endAngle, arc0.XDirection, arc0.YDirection);
                            curveList.Add(NotOverCurve0);
                        }
                    }
                    catch
                    {
                        // If evaluation or arc creation fails, the piece is cut from the main
                        // curve by parameter instead.
                        var NotOverCurve0 = MainCurve.Clone();
                        NotOverCurve0.MakeBound(paramterList[i].Item2, paramterList[i + 1].Item1);
                        curveList.Add(NotOverCurve0);
                    }
                }
            }

            return curveList;
        }

        /// <summary>
        /// 获取同另外一个线交过的线段列表
        /// </summary>
        /// <returns></returns>
        public List<Curve> GetOverLapCurveListOnAnotherCurve()
        {
            var curveList = new List<Curve>();
            foreach (var tmpParameter in ParameterRegionList)
            {
                // The shared piece, in this curve's direction: the region is the other curve's
                // projection onto this one, so both bounds are clamped to this curve's end.
                {
                    var OverCurve0 = MainCurve.Clone();
                    OverCurve0.MakeBound(Math.Min(tmpParameter.MinValue, OverCurve0.GetEndParameter(1)), Math.Min(tmpParameter.MaxValue, OverCurve0.GetEndParameter(1)));
                    curveList.Add(OverCurve0);
                }
            }

            return curveList;
        }



    }  //end of class
}   //end of namespace
