/*
 * Works out what part of a pipe a section covers, as two points in a work plane's coordinates,
 * plus the pipe's incline. GetPipeSectInfoInWorkPlaneCoord bounds the pipe with a box, maps it
 * into the plane and clips the pipe's flattened line against the box edges built by
 * GenerateCurveFromRect. It stores the result as a min and max point pair read by the Min and Max
 * properties.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;
using HWCommonTool;

namespace SybeZa.MEPTool
{
    public class PipeSectInfo
    {
        public Element _pipe;
        /// <summary>
        /// Both points are in work-plane coordinates; "min" is the end nearer the pipe start, not
        /// the smaller coordinate, so MinX can exceed MaxX.
        /// </summary>
        public XYZ _minPoint, _maxPoint;
        public PipeSectInfo(Element pipe)
        {
            _pipe = pipe;
        }
        /// <summary>
        /// These properties throw until one of the points is set, as after the constructor alone.
        /// </summary>
        public double MinX { get { return _minPoint.X; } }
        public double MaxX { get { return _maxPoint.X; } }
        public double MaxY { get { return _maxPoint.Y; } }
        public double MinY { get { return _minPoint.Y; } }

        /// <summary>
        /// 获取带坡度管道在工作平面中与水平面的夹角
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static double GetSlopePipeAngleToHorizontal(Element pipe)
        {
            // Returns 0 when the element has no curve location.
            double angel = 0;
            LocationCurve pipeLocation = pipe.Location as LocationCurve;
            if (null == pipeLocation)
            {
                return angel;
            }
            XYZ start = pipeLocation.Curve.GetEndPoint(0);
            XYZ end = pipeLocation.Curve.GetEndPoint(1);
            XYZ dir = (end - start).Normalize();
            // The asin of the absolute Z of the unit direction gives the incline whatever way the
            // pipe runs, e.g. a direction of (0.8, 0, 0.6) gives about 0.6435 rad before
            // conversion.
            var radian = Math.Asin(Math.Abs(dir.Z));
            angel = radian.ToAngle();
            // After conversion with ToAngle, any value from 33 to 40 inclusive is reported as 45.
            if (angel <= 40 && angel >= 33)
            {
                angel = 45;
            }
            return angel;
        }

        /// <summary>
        /// Expands the pipe's XY bounds by 5 ft on each side, moves the box into work-plane
        /// coordinates and intersects its edges with the flattened pipe line. With one hit, the
        /// side holding the picked point decides which pipe end is kept. With two hits, they are
        /// ordered by distance from the pipe start. With none, the pipe lies wholly inside the box
        /// and is kept whole.
        /// </summary>
        public static PipeSectInfo GetPipeSectInfoInWorkPlaneCoord(Element pipe, XYZ selectPt, Transform workPlaneTrans)
        {
            // A pipe whose location is not a straight line leaves pipeLine null, and the following
            // lines throw.
            Line pipeLine = (pipe.Location as LocationCurve).Curve as Line;

            double sminx = Math.Min(pipeLine.GetEndPoint(0).X, pipeLine.GetEndPoint(1).X);
            double smaxx = Math.Max(pipeLine.GetEndPoint(0).X, pipeLine.GetEndPoint(1).X);
            double sminy = Math.Min(pipeLine.GetEndPoint(0).Y, pipeLine.GetEndPoint(1).Y);
            double smaxy = Math.Max(pipeLine.GetEndPoint(0).Y, pipeLine.GetEndPoint(1).Y);

            // Revit lengths are in feet, so the box grows 5 ft on each side in X and Y, while Z
            // keeps the pipe's own range.
            sminx -= 5.0;
            sminy -= 5.0;
            smaxx += 5.0;
            smaxy += 5.0;
            var minPoint = new XYZ(sminx, sminy, CommonTools.ComputeMin(pipeLine.GetEndPoint(0).Z, pipeLine.GetEndPoint(1).Z));
            var maxpoint = new XYZ(smaxx, smaxy, CommonTools.ComputeMax(pipeLine.GetEndPoint(0).Z, pipeLine.GetEndPoint(1).Z));
            PipeSectInfo pipeSectInfo = new PipeSectInfo(pipe);
            // All eight corners of the box, moved into the plane, give its extent there.
            List<XYZ> corners = new[] { minPoint.X, maxpoint.X }.SelectMany(x => new[] { minPoint.Y, maxpoint.Y }.SelectMany(y => new[] { minPoint.Z, maxpoint.Z }
                .Select(z => workPlaneTrans.Inverse.OfPoint(new XYZ(x, y, z))))).ToList();
            // Z is dropped here; only the box's extent within the plane is used.
            minPoint = new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), 0);
            maxpoint = new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), 0);
            // The picked point is moved into the plane as well, so its distances can be compared
            // with the plane-space hits.
            selectPt = workPlaneTrans.Inverse.OfPoint(selectPt);

            XYZ pipeLineStart = workPlaneTrans.Inverse.OfPoint(pipeLine.GetEndPoint(0));
            XYZ pipeLineEnd = workPlaneTrans.Inverse.OfPoint(pipeLine.GetEndPoint(1));

            // The line is flattened to z = 0 to match the box edges; if both ends map to the same
            // XY, as for a pipe normal to the plane, CreateBound throws.
            Line pipeLine2d = Line.CreateBound(new XYZ(pipeLineStart.X, pipeLineStart.Y, 0),
                                                  new XYZ(pipeLineEnd.X, pipeLineEnd.Y, 0));

            var curveList = GenerateCurveFromRect(new XYZ(minPoint.X, minPoint.Y, 0), new XYZ(maxpoint.X, maxpoint.Y, 0));
            List<XYZ> allInterSection = new List<XYZ>();
            foreach (Curve curve in curveList)
            {
                IntersectionResultArray interSectonResult;
                SetComparisonResult results = curve.Intersect(pipeLine2d, out interSectonResult);
                // For Curve.Intersect, Overlap is the result that comes with crossing points, so
                // other results are skipped.
                if (results != SetComparisonResult.Overlap)
                {
                    continue;
                }
                if (interSectonResult == null) continue;
                for (int i = 0; i < interSectonResult.Size; i++)
                {
                    IntersectionResult result = interSectonResult.get_Item(i);

                    // A hit at a box corner lies on two edges and can be added twice.
                    allInterSection.Add(result.XYZPoint);
                }
            }

            if (allInterSection.Count == 1)
            {
                // E.g. a hit 3 ft from the start with the picked point 1 ft from the hit gives a
                // section from the hit to the pipe end; a picked point 4 ft away gives one from
                // the start to the hit.
                double selectdistancePoint1 = selectPt.DistanceTo(allInterSection[0]);
                double distancePoint1 = pipeLineStart.DistanceTo(allInterSection[0]);
                if (selectdistancePoint1 < distancePoint1) //说明选择的包含管线的起点。
                {
                    pipeSectInfo._minPoint = allInterSection[0];
                    pipeSectInfo._maxPoint = pipeLineEnd;
                    pipeSectInfo._pipe = pipe;
                    return pipeSectInfo;
                }

                pipeSectInfo._minPoint = pipeLineStart;
                pipeSectInfo._maxPoint = allInterSection[0];
                pipeSectInfo._pipe = pipe;
                return pipeSectInfo;
            }

            // No hit, as in a plan work plane: the whole pipe.
            if (allInterSection.Count == 0)
            {
                pipeSectInfo._minPoint = pipeLineStart;
                pipeSectInfo._maxPoint = pipeLineEnd;
                return pipeSectInfo;
            }

            // Otherwise there are at least two hits.
            double distancePoint0 = allInterSection[0].DistanceTo(pipeLineStart);
            double distancePoint01 = allInterSection[1].DistanceTo(pipeLineStart);
            // Only the first two hits are used, and the one nearer the start becomes the min; e.g.
            // hits at 4 ft and 9 ft from the start give min at 4 ft.
            pipeSectInfo._minPoint = distancePoint0 > distancePoint01 ? allInterSection[1] : allInterSection[0];
            pipeSectInfo._maxPoint = distancePoint0 > distancePoint01 ? allInterSection[0] : allInterSection[1];
            pipeSectInfo._pipe = pipe;
            return pipeSectInfo;
        }

        /// <summary>
        /// Returns the four edges counterclockwise from min at z = 0; CreateBound throws if min and
        /// max share an X or a Y, since an edge would then have zero length.
        /// </summary>
        public static List<Curve> GenerateCurveFromRect(XYZ min, XYZ max)
        {
            XYZ firstPt = new XYZ(min.X, min.Y, 0);
            XYZ secondPt = new XYZ(max.X, min.Y, 0);
            XYZ thirdPt = new XYZ(max.X, max.Y, 0);
            XYZ fourthPt = new XYZ(min.X, max.Y, 0);
            Line line1 = Line.CreateBound(firstPt, secondPt);
            Line line2 = Line.CreateBound(secondPt, thirdPt);
            Line line3 = Line.CreateBound(thirdPt, fourthPt);
            Line line4 = Line.CreateBound(fourthPt, firstPt);
            List<Curve> list = new List<Curve>();
            list.Add(line1);
            list.Add(line2);
            list.Add(line3);
            list.Add(line4);
            return list;
        }

    }

}
