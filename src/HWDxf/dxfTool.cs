/*
 * Collects Revit geometry into a netDxf DxfDocument held in memory and writes it to DxfFilePath
 * only when Save is called. Each Add overload handles one kind of Revit object. Composite inputs
 * such as faces, edge arrays, curve loops, solids and elements are broken into curves or lines and
 * passed to the Line overload, which writes a two-vertex polyline. Arcs, points, text and circles
 * map to their own DXF entities. Every coordinate passes through ToMM before reaching the
 * document, and entities given no color take the shared default_color. The static helpers turn an
 * element's or solid's faces into a deduplicated list of short lines, which the Element and Solid
 * overloads then draw.
 */
using JALLATIX.Geo;
using netDxf;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using netDxf.Entities;
using netDxf.Tables;
using netDxf.Objects;
using Autodesk.Revit.UI;
using Solid = Autodesk.Revit.DB.Solid;

namespace HWDxf
{
    public class dxfTool
    {
        /// <summary>
        /// Fallback color for every entity whose caller passes no color; the text overload and the
        /// centre-and-radius circle overload always use it.
        /// </summary>
        netDxf.AciColor default_color;
        /// <summary>
        /// In-memory drawing that every Add appends to; nothing reaches disk until Save.
        /// </summary>
        DxfDocument _doc;
        public string DxfFilePath;
        public dxfTool(string FilePath)
        {
            DxfFilePath = FilePath;

            // RGB 255, 0, 0, which is red.
            default_color = new netDxf.AciColor(255, 0, 0);

            _doc = new DxfDocument();

        }
        /// <summary>
        /// Draws a DXF point at the ToMM-scaled position, keeping Z.
        /// </summary>
        public void Add(XYZ point, AciColor color = null)
        {
            double x = ToMM(point.X);
            double y = ToMM(point.Y);
            double z = ToMM(point.Z);
            netDxf.Entities.Point my_point = new netDxf.Entities.Point(x, y, z);
            if (color == null)
            {
                my_point.Color = default_color;
            }
            else
            {
                my_point.Color = color;
            }
            _doc.Entities.Add(my_point);
        }
        /// <summary>
        /// 根据一个点，在CAD图上生成一个文本
        /// </summary>
        /// <param name="point"></param>
        /// <param name="text">文本内容</param>
        /// <param name="height">文本高度，mm单位</param>
        public void Add(XYZ point, string text, double height)
        {
            double x = ToMM(point.X);
            double y = ToMM(point.Y);
            // Only X and Y are scaled and used, so the text sits in the XY plane at Z 0, while
            // height goes in unscaled, unlike the position.
            netDxf.Entities.Text my_text = new netDxf.Entities.Text(text, new Vector2(x, y), height);
            my_text.Color = default_color;
            _doc.Entities.Add(my_text);
        }
        public void AddVector(XYZ vector, AciColor color = null)
        {
            // The vector is drawn as a segment from the model origin to its tip. Line.CreateBound
            // rejects endpoints closer than Revit's short-curve tolerance, so a near-zero vector
            // throws here.
            XYZ p0 = new XYZ(0, 0, 0);
            XYZ p = p0.Add(vector);
            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(p0, p);
            Add(line, color);
        }
        public void Add(Edge dg, AciColor Color = null)
        {
            // Segments are collected first and drawn afterwards, each through the Line overload
            // and its default-color handling.
            List<Autodesk.Revit.DB.Line> list = new List<Autodesk.Revit.DB.Line>();
            Curve curve = dg.AsCurve();

            IList<XYZ> xyzs = curve.Tessellate();
            // A bound curve with n tessellated points gives n-1 segments (a bound arc is cyclic too,
            // so IsCyclic would close it with a chord); a closed unbound one also gets a closing
            // segment from the last point back to the first, giving n.
            if (curve.IsBound)
            {
                // Example: five tessellated points give segments 0-1, 1-2, 2-3 and 3-4.
                for (int i = 0; i < xyzs.Count - 1; i++)
                {
                    XYZ xyz1 = xyzs[i];
                    XYZ xyz2 = xyzs[i + 1];
                    Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                    list.Add(line);
                }
            }
            else
            {
                for (int i = 0; i < xyzs.Count; i++)
                {
                    XYZ xyz1 = xyzs[i];
                    XYZ xyz2;
                    // On the last index the partner wraps back to point 0, which closes the loop.
                    if (i + 1 == xyzs.Count)
                    {
                        xyz2 = xyzs[0];
                    }
                    else
                    {
                        xyz2 = xyzs[i + 1];
                    }
                    Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                    list.Add(line);
                }
            }

            list.ForEach(x => Add(x, Color));
        }

        /// <summary>
        /// Uses the same tessellation rule as the single-Edge overload, applied to every edge in
        /// the array before any segment is drawn.
        /// </summary>
        public void Add(EdgeArray ea, AciColor Color = null)
        {
            List<Autodesk.Revit.DB.Line> list = new List<Autodesk.Revit.DB.Line>();
            foreach (Edge item in ea)
            {
                Curve curve = item.AsCurve();

                IList<XYZ> xyzs = curve.Tessellate();
                if (curve.IsBound)
                {
                    for (int i = 0; i < xyzs.Count - 1; i++)
                    {
                        XYZ xyz1 = xyzs[i];
                        XYZ xyz2 = xyzs[i + 1];
                        Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                        list.Add(line);
                    }
                }
                else
                {
                    for (int i = 0; i < xyzs.Count; i++)
                    {
                        XYZ xyz1 = xyzs[i];
                        XYZ xyz2;
                        if (i + 1 == xyzs.Count)
                        {
                            xyz2 = xyzs[0];
                        }
                        else
                        {
                            xyz2 = xyzs[i + 1];
                        }
                        Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                        list.Add(line);
                    }
                }
            }

            list.ForEach(x => Add(x, Color));
        }

        /// <summary>
        /// Only the origin point and the three basis vectors are drawn, each from the plane origin.
        /// </summary>
        public void Add(Plane ol, AciColor Color = null)
        {
            XYZ lt = ol.Origin;
            // Each basis vector is drawn at its own length from the origin, so unit basis vectors
            // appear as one-unit ticks after ToMM scaling.
            XYZ rt = ol.Origin.Add(ol.XVec);
            XYZ ld = lt.Add(ol.YVec);
            XYZ lt_ = lt.Add(ol.Normal);
            Add(lt, Color);
            Add(Autodesk.Revit.DB.Line.CreateBound(lt, rt), Color);
            Add(Autodesk.Revit.DB.Line.CreateBound(lt, ld), Color);
            Add(Autodesk.Revit.DB.Line.CreateBound(lt, lt_), Color);
        }
        /// <summary>
        /// Walks every edge of every loop of the face, outer and inner, with the same bound/unbound
        /// rule as the Edge overload. Nothing is deduplicated here, unlike ExcactLines.
        /// </summary>
        public void Add(Face face, AciColor Color = null)
        {
            List<Autodesk.Revit.DB.Line> list = new List<Autodesk.Revit.DB.Line>();
            foreach (EdgeArray ea in face.EdgeLoops)
            {
                foreach (Edge item in ea)
                {
                    Curve curve = item.AsCurve();

                    IList<XYZ> xyzs = curve.Tessellate();
                    if (curve.IsBound)
                    {
                        for (int i = 0; i < xyzs.Count - 1; i++)
                        {
                            XYZ xyz1 = xyzs[i];
                            XYZ xyz2 = xyzs[i + 1];
                            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                            list.Add(line);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < xyzs.Count; i++)
                        {
                            XYZ xyz1 = xyzs[i];
                            XYZ xyz2;
                            if (i + 1 == xyzs.Count)
                            {
                                xyz2 = xyzs[0];
                            }
                            else
                            {
                                xyz2 = xyzs[i + 1];
                            }
                            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                            list.Add(line);
                        }
                    }
                }
            }

            list.ForEach(x => Add(x, Color));
        }
        public void Add(Autodesk.Revit.DB.Line ln, AciColor Color = null)
        {
            // Two vertices give a straight 3D segment whose endpoints ToPlyVtx scales with ToMM.
            netDxf.Entities.Polyline polyline = new netDxf.Entities.Polyline();
            if (Color == null)
            {
                polyline.Color = default_color;
            }
            else
            {
                polyline.Color = Color;
            }
            polyline.Vertexes.Add(ToPlyVtx(ln.GetEndPoint(0)));
            polyline.Vertexes.Add(ToPlyVtx(ln.GetEndPoint(1)));

            _doc.Entities.Add(polyline);
        }
        public void Add(Curve cv, AciColor Color = null)
        {
            // Lines and arcs keep their exact shape. Any other curve type falls through to
            // tessellation and is drawn as straight segments.
            if (cv is Autodesk.Revit.DB.Line)
            {
                Autodesk.Revit.DB.Line line = (Autodesk.Revit.DB.Line)cv;
                Add(line, Color);
            }
            else if (cv is Autodesk.Revit.DB.Arc)
            {
                Autodesk.Revit.DB.Arc arc = (Autodesk.Revit.DB.Arc)cv;
                Add(arc, Color);
            }
            else
            {
                // Example: a bound spline tessellated to four points writes three polylines, each
                // as soon as it is built.
                IList<XYZ> xyzs = cv.Tessellate();
                if (cv.IsBound)
                {
                    for (int i = 0; i < xyzs.Count - 1; i++)
                    {
                        XYZ xyz1 = xyzs[i];
                        XYZ xyz2 = xyzs[i + 1];
                        Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                        Add(line, Color);
                    }
                }
                else
                {
                    for (int i = 0; i < xyzs.Count; i++)
                    {
                        XYZ xyz1 = xyzs[i];
                        XYZ xyz2;
                        if (i + 1 == xyzs.Count)
                        {
                            xyz2 = xyzs[0];
                        }
                        else
                        {
                            xyz2 = xyzs[i + 1];
                        }
                        Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                        Add(line, Color);
                    }
                }
            }

        }
        public void Add(Autodesk.Revit.DB.Arc arc, AciColor Color = null)
        {
            XYZ center = arc.Center;
            double centerx = ToMM(center.X);
            double centery = ToMM(center.Y);
            double centerz = ToMM(center.Z);
            netDxf.Vector3 centerpt = new Vector3(centerx, centery, centerz);
            double radius = ToMM(arc.Radius);
            if (arc.IsBound)
            {
                XYZ xyz1 = arc.GetEndPoint(0);
                XYZ xyz2 = arc.GetEndPoint(1);
                XYZ normal = arc.Normal;
                // Angles come from the unscaled XY offsets of each endpoint from the centre, in
                // degrees from -180 to 180. Scaling would not change them, and Z offsets are
                // ignored, so the arc is taken in plan.
                double startAngle = Math.Atan2(xyz1.Y - center.Y, xyz1.X - center.X) * 180 / Math.PI;
                double endAngle = Math.Atan2(xyz2.Y - center.Y, xyz2.X - center.X) * 180 / Math.PI;
                // netDxf arcs run counterclockwise from the start to the end angle. Take centre
                // (0,0) with ends (1,0) and (0,1). A +Z normal gives 0° to 90°, the quarter arc. A
                // -Z normal means Revit runs clockwise, so the angles swap to 90° then 0°, drawn
                // counterclockwise through 180° and 270°, which is the same three-quarter path.
                netDxf.Entities.Arc my_geoarc = normal.Z >= 0
                    ? new netDxf.Entities.Arc(centerpt, radius, startAngle, endAngle)
                    : new netDxf.Entities.Arc(centerpt, radius, endAngle, startAngle);
                if (Color == null)
                {
                    my_geoarc.Color = default_color;
                }
                else
                {
                    my_geoarc.Color = Color;
                }
                _doc.Entities.Add(my_geoarc);
            }
            else
            {
                // An unbound arc is a full circle, so it is written as a DXF circle with no
                // angles.
                netDxf.Entities.Circle circle = new netDxf.Entities.Circle();
                circle.Center = centerpt;
                circle.Radius = radius;
                if (Color == null)
                {
                    circle.Color = default_color;
                }
                else
                {
                    circle.Color = Color;
                }
                _doc.Entities.Add(circle);
            }

        }
        /// <summary>
        /// Draws a circle at the given centre. r is in the same units as the point and is scaled by
        /// ToMM as well, and the default color is always used.
        /// </summary>
        public void Add(XYZ arccenter, double r)
        {
            double centerx = ToMM(arccenter.X);
            double centery = ToMM(arccenter.Y);
            double centerz = ToMM(arccenter.Z);
            netDxf.Vector3 centerpt = new Vector3(centerx, centery, centerz);
            double radius = ToMM(r);

            netDxf.Entities.Circle circle = new netDxf.Entities.Circle();
            circle.Center = centerpt;
            circle.Radius = radius;
            circle.Color = default_color;
            _doc.Entities.Add(circle);

        }
        public void Add(List<Autodesk.Revit.DB.Curve> cv_list, AciColor Color = null)
        {
            // Each curve goes through the Curve overload, so lines and arcs stay exact.
            cv_list.ForEach(x => Add(x, Color));
        }
        public void Add(CurveLoop cl, AciColor Color = null)
        {
            // The loop's curves are drawn in loop order through the Curve overload.
            cl.ToList().ForEach(x => Add(x, Color));
        }
        public void Add(List<CurveLoop> cl_list, AciColor Color = null)
        {
            cl_list.ForEach(x => Add(x, Color));
        }
        public void Add(List<Autodesk.Revit.DB.Line> input, AciColor Color = null)
        {
            input.ForEach(x => Add(x, Color));
        }
        public void Add(Document doc, Element element, AciColor Color = null)
        {
            // The lines come from the element's solid faces, already filtered by AddLineToList, so
            // an edge shared by two faces is drawn once when both tessellate it to the same
            // points.
            List<Autodesk.Revit.DB.Line> input = ExcactGeometryFromSolid(doc, element);
            foreach (Autodesk.Revit.DB.Line ln in input)
            {
                Add(ln, Color);

            }
        }
        public void Add(Solid solid, AciColor Color = null)
        {
            // Same path for a single solid; a null solid, or one with no faces or near-zero
            // volume, yields no lines.
            List<Autodesk.Revit.DB.Line> input = ExcactGeometryFromSolid(solid);
            foreach (Autodesk.Revit.DB.Line ln in input)
            {
                Add(ln, Color);

            }
        }



        public void Save()
        {
            // Writes every entity added so far. The document stays in memory, so later Adds
            // followed by another Save write a file holding both batches.
            _doc.Save(DxfFilePath);
        }

        private double ToMM(double value)
        {
            // Multiplies by Config.ft2mm. Every coordinate, radius and vector length goes through
            // this before entering the DXF.
            return value * Config.ft2mm;
        }
        private XYZ ToMM(XYZ xyz)
        {
            double x = ToMM(xyz.X);
            double y = ToMM(xyz.Y);
            double z = ToMM(xyz.Z);
            return new XYZ(x, y, z);
        }




        /// <summary>
        /// 将Line放置到对应的列表中，判断是否有效
        /// </summary>
        /// <param name="x"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public static bool AddLineToList(Autodesk.Revit.DB.Line x, List<Autodesk.Revit.DB.Line> output)
        {
            if (x == null) return false;
            // Length is in Revit internal units, before any ToMM scaling.
            if (x.Length <= 1E-3) return false;

            double Eps = 1E-6;
            // A line counts as a duplicate when both endpoints match an existing line within 1E-6,
            // in the same or the reversed direction; with A→B stored, B→A is refused. The scan is
            // linear, so filling a list of n lines costs on the order of n² comparisons.
            if (output.Where(y =>
            {
                XYZ v1 = y.GetEndPoint(0);
                XYZ v2 = y.GetEndPoint(1);
                XYZ p1 = x.GetEndPoint(0);
                XYZ p2 = x.GetEndPoint(1);
                if (v1.DistanceTo(p1) < Eps && v2.DistanceTo(p2) < Eps)
                    return true;
                else if (v1.DistanceTo(p2) < Eps && v2.DistanceTo(p1) < Eps)
                    return true;
                else
                    return false;

            }).Count() > 0)
                return false;
            // The return value tells the caller whether the line was appended, false meaning null,
            // too short or a duplicate.
            output.Add(x);
            return true;
        }

        private netDxf.Entities.PolylineVertex ToPlyVtx(XYZ pt)
        {
            double x = ToMM(pt.X);
            double y = ToMM(pt.Y);
            double z = ToMM(pt.Z);
            return new PolylineVertex(x, y, z);

        }


        /// <summary>
        /// 获取面域(用于内建模型)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static List<Face> GetFaces(Document doc, Element elem)
        {
            List<Face> result = new List<Face>();

            Autodesk.Revit.Creation.Application cApp = doc.Application.Create;
            // Fine detail gives the fullest geometry, and IncludeNonVisibleObjects also returns
            // objects not visible in a view.
            Options options = cApp.NewGeometryOptions();
            options.ComputeReferences = true;
            options.DetailLevel = ViewDetailLevel.Fine;
            options.IncludeNonVisibleObjects = true;
            GeometryElement geomElem = elem.get_Geometry(options);

            foreach (GeometryObject geomObj in geomElem)
            {
                // A GeometryInstance is unpacked one level deep, and only the solids inside it are
                // read.
                if (geomObj is GeometryInstance)
                {
                    GeometryInstance geomInst = geomObj as GeometryInstance;

                    // Instance geometry is placed where the instance sits in the model (symbol
                    // geometry would be in the family's own coordinates).
                    GeometryElement instGeomElem = geomInst.GetInstanceGeometry();
                    foreach (GeometryObject o in instGeomElem)
                    {
                        // We want to get back to the solid for our instance geometry; the Revit UI does not expose this to users.
                        if (o is Solid)
                        {
                            Solid fi = o as Solid;
                            // Solids with no faces or with volume below 0.0001 cubic internal
                            // units are skipped.
                            if (fi == null || fi.Faces.Size == 0 || fi.Volume < 0.0001)
                                continue;

                            FaceArray fas = fi.Faces;
                            foreach (Face item in fas)
                            {
                                result.Add(item);
                            }
                        }

                    }
                }
                else if (geomObj is Solid)
                {
                    Solid solid = geomObj as Solid;
                    if (solid == null || solid.Faces.Size == 0 || solid.Volume < 0.0001)
                        continue;

                    FaceArray solidFaces = solid.Faces;
                    foreach (Face item in solidFaces)
                    {
                        result.Add(item);
                    }
                }

            }
            return result;
        }
        /// <summary>
        /// 将实体转化为短直线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fi"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Line> ExcactGeometryFromSolid(Document doc, Element fi)
        {
            List<Autodesk.Revit.DB.Line> result = new List<Autodesk.Revit.DB.Line>();
            var FaceList = GetFaces(doc, fi);
            // An element with no usable solids yields an empty list rather than null.
            if (FaceList == null || FaceList.Count == 0) return result;

            ExcactLines(FaceList, result);




            return result;
        }
        /// <summary>
        /// Tessellates every edge of every face with the same bound/unbound rule as the Add
        /// overloads. Each segment is routed through AddLineToList, so very short segments and an
        /// edge repeated by a neighbouring face are dropped.
        /// </summary>
        private static void ExcactLines(List<Face> FaceList, List<Autodesk.Revit.DB.Line> output)
        {
            foreach (Face fe in FaceList)
            {
                foreach (EdgeArray ea in fe.EdgeLoops)
                {
                    foreach (Edge item in ea)
                    {
                        Curve curve = item.AsCurve();

                        IList<XYZ> xyzs = curve.Tessellate();
                        if (curve.IsBound)
                        {
                            for (int i = 0; i < xyzs.Count - 1; i++)
                            {
                                XYZ xyz1 = xyzs[i];
                                XYZ xyz2 = xyzs[i + 1];
                                Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                                AddLineToList(line, output);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < xyzs.Count; i++)
                            {
                                XYZ xyz1 = xyzs[i];
                                XYZ xyz2;
                                if (i + 1 == xyzs.Count)
                                {
                                    xyz2 = xyzs[0];
                                }
                                else
                                {
                                    xyz2 = xyzs[i + 1];
                                }
                                Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(xyz1, xyz2);
                                AddLineToList(line, output);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将实体转化为短直线
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Line> ExcactGeometryFromSolid(Solid fi)
        {
            List<Autodesk.Revit.DB.Line> result = new List<Autodesk.Revit.DB.Line>();
            var FaceList = GetFaces(fi);
            if (FaceList == null || FaceList.Count == 0) return result;

            ExcactLines(FaceList, result);

            return result;
        }
        /// <summary>
        /// Applies the same null, empty-face and volume filter as the element version and returns
        /// an empty list when it fails.
        /// </summary>
        private static List<Face> GetFaces(Solid fi)
        {
            List<Face> result = new List<Face>();
            if (fi == null || fi.Faces.Size == 0 || fi.Volume < 0.0001)
                return result;

            FaceArray fas = fi.Faces;
            foreach (Face item in fas)
            {
                result.Add(item);
            }
            return result;
        }

    }
}
