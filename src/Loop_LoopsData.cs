/*
 * Turns a planar face's edges into regions, each an outer loop with its holes, and tidies loops by
 * length. FormPlanarFace gets the edge loops, SortFaceCurveLoopListByNormal groups and orients
 * them, and an optional transform moves the result. FitCurveLoopTupleLoopListByMinDistance runs
 * each loop through FitCurveLoopByMinDistance. That method keeps a loop that passes
 * CheckCurveLoopIsValid, and otherwise drops short curves and closes the gaps with
 * MakeCurveListContinue. GetArea gives the net area of a region, the outer loop minus its holes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa
{
    /// <summary>
    /// Holds one region: a single outer boundary and the loops of its holes.
    /// </summary>
    public class Loop_LoopsData
    {
        /// <summary>
        /// Stores the given references; the list is not copied, so later changes the caller makes
        /// to it show here.
        /// </summary>
        public Loop_LoopsData(CurveLoop outLoop, List<CurveLoop> inLoops)
        {
            this.outLoop = outLoop;
            this.inLoops = inLoops;
        }

        public CurveLoop outLoop { set; get; }
        public List<CurveLoop> inLoops { set; get; }

        /// <summary>
        /// 将平面拉伸为体得到的实例中花费时间较久，改为用此直接获取切面得到内外边界线
        /// </summary>
        /// <param name="planceFace"></param>
        /// <returns></returns>
        public static List<Loop_LoopsData> FormPlanarFace(PlanarFace planceFace, Transform transform = null)
        {
            var loops = planceFace.GetEdgesAsCurveLoops().ToList();
            List<Loop_LoopsData> result = new List<Loop_LoopsData>();
            // IsAdjust is passed as true, so every returned loop is oriented and no group is
            // dropped for a small area.
            var SortFaceByNormal = SortFaceCurveLoopListByNormal(loops, planceFace.GetSurface() as Plane, true);
            foreach (var item in SortFaceByNormal)
            {
                if (transform != null)
                {
                    // The outer loop and each non-null hole are replaced by transformed copies;
                    // null holes are dropped.
                    item.outLoop = CurveLoop.CreateViaTransform(item.outLoop, transform);
                    item.inLoops = item.inLoops.Where(a => a != null).Select(a => CurveLoop.CreateViaTransform(a, transform)).ToList();
                }
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// SortFaceCurveLoopListByNormal
        /// </summary>
        /// <param name="curveLoops"></param>
        /// <param name="face"></param>
        /// <param name="IsAdjust"></param>
        /// <returns></returns>
        public static List<Loop_LoopsData> SortFaceCurveLoopListByNormal(List<CurveLoop> curveLoops, Plane face, bool IsAdjust)
        {
            List<Loop_LoopsData> result = new List<Loop_LoopsData>();
            // SortCurveLoops returns groups of loops; the code takes the first loop in each group
            // as the outer boundary and the rest as its holes.
            foreach (var varCurveLoops in ExporterIFCUtils.SortCurveLoops(curveLoops))
            {
                CurveLoop outData = null;
                List<CurveLoop> inData = new List<CurveLoop>();
                foreach (var component in varCurveLoops.ToList())
                {
                    // Orientation is measured about the plane's normal.
                    bool isCounterclockwise = component.IsCounterclockwise(face.Normal);
                    if (outData == null)
                    {
                        // With IsAdjust, the outer loop is flipped in place to run
                        // counterclockwise about the normal, and each hole is flipped to run
                        // clockwise. Flip changes the loop object that was passed in.
                        if (IsAdjust && !isCounterclockwise)
                        {
                            component.Flip();
                        }
                        outData = component;
                        continue;
                    }
                    if (IsAdjust && isCounterclockwise)
                    {
                        component.Flip();
                    }
                    inData.Add(component);
                }
                // A group with no loops yields no region.
                if (outData == null)
                {
                    continue;
                }
                Loop_LoopsData newModel = new Loop_LoopsData(outData, inData);
                // Only unadjusted groups are filtered by area: a net area under 1E-06 drops the
                // group. For example, an outer area of 0.5 minus a hole of 0.5 gives 0, so the
                // group is dropped.
                if (!IsAdjust)
                {
                    var area = GetArea(newModel);
                    if (area < 1E-06)
                    {
                        continue;
                    }
                }
                result.Add(newModel);
            }
            return result;
        }

        /// <summary>
        /// An entry whose outer loop can't be fitted is dropped entirely; a hole that can't be
        /// fitted is dropped alone, and its outer loop is kept.
        /// </summary>
        public static List<Loop_LoopsData> FitCurveLoopTupleLoopListByMinDistance(List<Loop_LoopsData> originLoops, double minDistance)
        {
            List<Loop_LoopsData> newLoops = new List<Loop_LoopsData>();
            foreach (var item in originLoops)
            {
                var outCurveLoop = FitCurveLoopByMinDistance(item.outLoop, minDistance);
                if (outCurveLoop is null)
                {
                    continue;
                }
                List<CurveLoop> inList = new List<CurveLoop>();
                foreach (var inItem in item.inLoops)
                {
                    var curveLoop = FitCurveLoopByMinDistance(inItem, minDistance);
                    if (curveLoop is null)
                    {
                        continue;
                    }
                    inList.Add(curveLoop);
                }
                newLoops.Add(new Loop_LoopsData(outCurveLoop, inList));
            }
            return newLoops;
        }

        /// <summary>
        /// Any exception, including one from the Revit calls below, makes the check return false.
        /// </summary>
        public static bool CheckCurveLoopIsValid(CurveLoop inputCurveLoop, double minDistance, double minArea, bool isOpenValid = false)
        {
            try
            {
                int curveCnt = inputCurveLoop.Count();
                bool ret = true;
                if (curveCnt == 0) return false;
                // Only curves longer than minDistance count. With fewer than three such curves the
                // loop can't bound an area, so it fails.
                List<Curve> curves = inputCurveLoop.Where(a => a.Length > minDistance).ToList();
                if (curves.Count < 3)
                {
                    return false;
                }
                // If this throws, the catch returns false.
                inputCurveLoop.GetPlane();
                // An open curve list fails unless isOpenValid is set.
                if (!curves.IsClosed(false) && !isOpenValid)
                {
                    return false;
                }
                else
                {
                    ret = true;
                }
                int cnt = curves.Count;
                if (cnt == 0) return false;
                for (int i = 0; i < cnt; i++)
                {
                    if (i == cnt - 1 && cnt > 1)
                    {
                        if (isOpenValid)
                        {
                            continue;
                        }
                        Line line = Line.CreateBound(curves[i].GetEndPoint(0), curves[0].GetEndPoint(1));
                        if (line.Length < minDistance)
                        {
                            continue;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    if (curves[i].Length < minDistance)
                    {
                        continue;
                    }

                    ret = true;
                    break;
                }
                bool facAreaNotLessThanMin = false;
                // A minArea below 0.001 turns the area test off. FitCurveLoopByMinDistance passes
                // 1E-08, so there only the curve-count and closure tests apply.
                if (minArea < 0.001)
                {
                    facAreaNotLessThanMin = true;
                }
                else
                {
                    // The area comes from a new loop built from the kept curves only, so if
                    // CurveLoop.Create throws on them, the check also ends in false.
                    facAreaNotLessThanMin = CurveLoop.Create(curves).GetExactArea() > minArea;
                }
                return facAreaNotLessThanMin && ret;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the input unchanged when it already passes the check (minArea 1E-08). Otherwise
        /// it rebuilds the loop from the longer curves, each end moved onto the next start, or
        /// returns null if that fails.
        /// </summary>
        public static CurveLoop FitCurveLoopByMinDistance(CurveLoop inputLoop, double minDistance)
        {
            List<Curve> outList = new List<Curve>();
            bool isValid = CheckCurveLoopIsValid(inputLoop, minDistance, 1E-08);
            if (isValid)
            {
                return inputLoop;
            }
            else
            {
                foreach (var curve in inputLoop)
                {
                    // The tessellated point count sorts out degenerate curves: with zero or one
                    // point the curve is dropped, with two points (a straight piece) it is kept
                    // only if at least minDistance long, and with more points it is kept.
                    IList<XYZ> pointList = curve.Tessellate();
                    int Count = pointList.Count;
                    if (Count == 0)
                    {
                        continue;
                    }
                    else if (Count == 1)
                    {
                        continue;
                    }
                    else if (Count == 2)
                    {
                        if (curve.Length < minDistance)
                        {
                            continue;
                        }
                        outList.Add(curve);
                    }
                    else
                    {
                        outList.Add(curve);
                    }
                }
                // This filter removes every curve shorter than minDistance whatever its point
                // count, so curved pieces obey the same limit.
                outList.RemoveAll(a => a.Length < minDistance);
                try
                {
                    // If the joined curves still don't form a valid loop, Create throws; the
                    // message is logged and null is returned.
                    return CurveLoop.Create(MakeCurveListContinue(outList));
                }
                catch (Exception ex)
                {
                    Log(ex.Message, "Loop_LoopsData", "FitCurveLoopByMinDistance");
                    return null;
                }
            }
        }

        /// <summary>
        /// Log
        /// </summary>
        /// <param name="message"></param>
        /// <param name="className"></param>
        /// <param name="functionName"></param>
        public static void Log(string message, string className = "", string functionName = "")
        {
            // Example: Log("x", "A", "") gives "Remark:x Class 【 A 】"; an empty class or function
            // name adds nothing.
            string txt = "Remark:" + message;
            if (className != "")
            {
                txt = txt + " Class 【 " + className + " 】";
            }
            if (functionName != "")
            {
                txt = txt + " Funtion 【 " + functionName + " 】";
            }
            CommonFunction.Log.log4netTool.Info(txt);
        }

        /// <summary>
        /// MakeCurveListContinue
        /// </summary>
        /// <param name="inputCurveList"></param>
        /// <returns></returns>
        public static List<Curve> MakeCurveListContinue(List<Curve> inputCurveList, bool isOpen = false)
        {
            List<Curve> outList = new List<Curve>();
            // Index (i + 1) % Count pairs the last curve with the first, so the loop closes
            // around; with three curves, index 2 pairs with index 0. Empty input returns an empty
            // list.
            for (int i = 0; i < inputCurveList.Count; i++)
            {
                Curve curve1 = inputCurveList[i];
                Curve curve2 = inputCurveList[(i + 1) % inputCurveList.Count];
                // With isOpen set, every curve is copied unchanged and no gaps are closed.
                if (isOpen)
                {
                    outList.Add(curve1);
                    continue;
                }
                XYZ curveEnd_2 = curve2.GetEndPoint(0);
                XYZ curveEnd_1 = curve1.GetEndPoint(1);
                // Only curve1 is rebuilt; curve2 keeps its start and is matched to the following
                // curve on its own turn. Curves other than lines and arcs keep their gap.
                if (!curveEnd_2.IsAlmostEqualTo(curveEnd_1))
                {
                    // A gap is closed by moving curve1's end onto curve2's start; an arc keeps its
                    // mid point.
                    curve1 = curve1 is Line ? Line.CreateBound(curve1.GetEndPoint(0), curveEnd_2)
                        : curve1 is Arc ? Arc.Create(curve1.GetEndPoint(0), curveEnd_2, curve1.Evaluate(0.5, true)) : curve1;
                }
                outList.Add(curve1);
            }
            return outList;
        }

        public static double GetArea(Loop_LoopsData a)
        {
            // Net area is the outer loop's exact area minus each hole's. For example, an outer
            // area of 10 with holes of 2 and 3 gives 5.
            double area = a.outLoop.GetExactArea();
            foreach (var inLoop in a.inLoops)
            {
                area -= inLoop.GetExactArea();
            }
            return area;
        }
    }
}
