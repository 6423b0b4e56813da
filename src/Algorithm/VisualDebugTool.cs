/*
 * Debug-only helpers that turn Revit curves, curve loops and point lists into 2D polyline and text
 * shapes, mapping every point through a caller-supplied XYZ-to-point2 converter. Each method
 * carries Conditional("DEBUG"). Calls to them are dropped from code compiled without DEBUG, and
 * the argument expressions at those calls are not evaluated there.
 */
using Autodesk.Revit.DB;
using HWGeomToolKit.Geom;
using HWGeomToolKit.Test;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using static HWCommonTool.CommonTransForm.PrintTool.ConsoleExtension;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 用于规范Debug时输出的图片文件的路径
    /// </summary>
    public class VisualDebugTool
    {
        public static string OutputFileName;
        #region 显示图像
        /// <summary>
        /// 显示一个封闭边界
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowCurveLoopContainsNumber(IEnumerable<Curve> inputLoop, List<Tuple<XYZ, string>> numberList, Func<XYZ, point2> convertor, bool isClose = true)
        {
            // Each curve's tessellation includes its end points, so a point shared by two
            // consecutive curves appears twice in this list.
            List<XYZ> allPointList = inputLoop.SelectMany(a => a.Tessellate()).ToList();
            // Closing appends the first curve's start point; an empty inputLoop makes First throw.
            if (isClose) allPointList.Add(inputLoop.First().GetEndPoint(0));

            // 显示多边形
            xml_polyline2 polygon = new xml_polyline2();
            polygon.ps = allPointList.Select(convertor).ToList();
            // This polyline is flagged true here, while the other helpers set false.
            polygon.is_gram_isArea = true;

            // 显示编辑的内容
            foreach (Tuple<XYZ, string> value in numberList)
            {
                // One text shape per label, placed at the label's point mapped through convertor.
                xml_text2 nodeText = new xml_text2();
                nodeText.text = value.Item2;
                nodeText.txt_pos = convertor(value.Item1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowCurveLoopContainsNumber_Mode(IEnumerable<Curve> inputLoop, List<Tuple<XYZ, string>> numberList, int value, bool isClose = true)
        {
        }

        /// <summary>
        /// 显示一个连续的Curve表示的轮廓
        /// </summary>
        /// <param name="inputLoop">查找到的轮廓的集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowCurveLoop(CurveLoop inputLoop, Func<XYZ, point2> convertor)
        {
            // 显示多边形
            List<XYZ> allPointList = inputLoop.Tessellate().Take(inputLoop.Tessellate().Count() - 1).ToList();
            xml_polyline2 polygon = new xml_polyline2();
            // The points are the loop's tessellation without its last point, each mapped through
            // convertor.
            polygon.ps = allPointList.Select(a => convertor(a)).ToList();
            polygon.is_gram_isArea = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowCurveLoop_Mode(CurveLoop inputLoop, int value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowCurveList_Mode(List<Curve> curveList, int value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowPointList_Mode(List<XYZ> pointList, int value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowPointListList_Mode(List<List<XYZ>> pointListList, int value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowCurveList(List<Curve> curveList, Func<XYZ, point2> convertor)
        {
            // 显示多边形
            List<XYZ> allPointList = curveList.Select(a => a.GetEndPoint(0)).ToList();
            // Start points of the curves come first; the last curve's end point is appended unless
            // the last curve's start lies within tolerance of the first curve's start. For a
            // closed triangle A→B, B→C, C→A the starts are A, B, C, and A is appended to close it.
            // An empty list throws on the index.
            if (allPointList[allPointList.Count - 1].DistanceTo(allPointList[0]) > MathTool.GetTol2()) allPointList.Add(curveList.Last().GetEndPoint(1));

            xml_polyline2 polygon = new xml_polyline2();
            polygon.ps = allPointList.Select(a => convertor(a)).ToList();
            polygon.is_gram_isArea = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowPointList(List<XYZ> pointList, Func<XYZ, point2> convertor)
        {
            // The points are used in their given order, with no closing point added.
            xml_polyline2 polygon = new xml_polyline2();
            polygon.ps = pointList.Select(a => convertor(a)).ToList();
            polygon.is_gram_isArea = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public static void ShowPointListList(List<List<XYZ>> pointListList, Func<XYZ, point2> convertor)
        {
            // Each inner list becomes its own open polyline.
            foreach (List<XYZ> pointList in pointListList)
            {
                xml_polyline2 polygon = new xml_polyline2();
                polygon.ps = pointList.Select(a => convertor(a)).ToList();
                polygon.is_gram_isArea = false;
            }
        }
        #endregion
    }
}
