/*
 * Draws Revit model lines into a document for curve lists, curve loops, face and solid edges,
 * single lines, arcs and horizontal curves, each placed on a sketch plane built to contain it.
 * Several methods gather the created model curves' ids into one Group, either always or when a
 * flag is set. Every call changes the document, so callers must hold an open transaction, as Revit
 * requires. PrintModelText is marked for DEBUG builds only.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SybeZa;
using SybeZa.RevitTool;

namespace SybeZa
{
    public class Test_PrintModelCurveTool
    {
        #region PrintModelCurves 绘制模型线
        /// <summary>
        /// 绘制面线框，并生成Group。
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="normal">指定绘制面的方向向量，如果其位XYZ(0, 0, 0)会触发异常。</param>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static Group PrintFaceModelline(Document curDoc, XYZ normal, List<Curve> curves, bool bCreateGroup = false)
        {
            // Curves are appended in input order; with a null normal nothing is created and null
            // is returned.
            CurveArray curveArray = new CurveArray();
            CurveLoop curvLoop;
            XYZ origin;

            Plane geomPlane;
            SketchPlane skplane;
            ModelCurveArray mca;
            bool bHasCCC = false;
            Group group = null;

            if (normal != null)
            {
                foreach (var item in curves)
                {
                    curveArray.Append(item);

                    if (bHasCCC == false)
                    {
                        if (item is CurveCollection)
                            bHasCCC = true;
                    }
                }

                // In this branch the loop's own plane gives the origin and the given normal the
                // orientation; CurveLoop.Create throws when the curves are not contiguous, and
                // GetPlane throws when they are not planar.
                if (bHasCCC == false)
                {
                    curvLoop = CurveLoop.Create(curves);
                    origin = curvLoop.GetPlane().Origin;
                    geomPlane = Plane.CreateByNormalAndOrigin(normal, origin);

                    skplane = SketchPlane.Create(curDoc, geomPlane);
                    mca = curDoc.Create.NewModelCurveArray(curveArray, skplane);

                    // Without the flag the model curves are still created, but null is returned.
                    if (bCreateGroup == true)
                    {
                        group = curDoc.Create.NewGroup(mca.Cast<ModelCurve>().Select(m => m.Id).ToList());
                    }
                }
                else
                {
                    // Here the plane passes through the first curve's start point, and each curve
                    // is created on its own against that one plane.
                    var startPoint = curves[0].GetEndPoint(0);
                    geomPlane = Plane.CreateByNormalAndOrigin(normal, startPoint);

                    skplane = SketchPlane.Create(curDoc, geomPlane);

                    List<ElementId> GroupModelCurveIds = new List<ElementId>();

                    foreach (Curve curveItem in curves)
                    {
                        ModelCurve modelCurve = curDoc.Create.NewModelCurve(curveItem, skplane);
                        GroupModelCurveIds.Add(modelCurve.Id);
                    }

                    if (bCreateGroup == true)
                    {
                        group = curDoc.Create.NewGroup(GroupModelCurveIds);
                    }
                }
            }

            return group;
        }
        #endregion

        #region PrintModelCurves 绘制模型线
        /// <summary>
        /// 绘制面线框，并生成Group。
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="curveLoop"></param>
        /// <returns></returns>
        public static Group PrintFaceModelline(Document curDoc, CurveLoop curveLoop)
        {
            // This overload always creates a group, and the loop must be planar for GetPlane.
            CurveArray curveArray = new CurveArray();
            SketchPlane skplane;
            ModelCurveArray mca;

            foreach (var item in curveLoop)
            {
                curveArray.Append(item);
            }

            // The loop's own plane is used directly as the sketch plane.
            skplane = SketchPlane.Create(curDoc, curveLoop.GetPlane());
            mca = curDoc.Create.NewModelCurveArray(curveArray, skplane);

            List<ElementId> GroupModelCurveIds = new List<ElementId>();

            foreach (ModelCurve modelCurveItem in mca)
            {
                GroupModelCurveIds.Add(modelCurveItem.Id);
            }

            return curDoc.Create.NewGroup(GroupModelCurveIds);
        }

        /// <summary>
        /// 绘制solid的线框并生成Group。
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="solid"></param>
        /// <param name="bCreateGroup"></param>
        /// <returns></returns>
        public static Group PrintSolidModelLines(Document curDoc, Solid solid, bool bCreateGroup = true)
        {
            CurveLoop curvLoop;
            XYZ origin;

            Plane geomPlane;
            SketchPlane skplane;
            ModelCurveArray mca;

            List<ElementId> GroupModelCurveIds = new List<ElementId>();

            // Each edge loop of each face gets its own sketch plane, and the model curves of all
            // faces go into one list; in a closed solid an edge bounds two faces, so it is drawn
            // once for each.
            foreach (Face face in solid.Faces)
            {
                EdgeArrayArray loops = face.EdgeLoops;
                foreach (EdgeArray ea in loops)
                {
                    CurveArray curveArray = new CurveArray();
                    foreach (Edge edge in ea)
                    {
                        // Edge curves, run as the face runs them, are cloned before being appended to a new array.
                        Curve curve = edge.AsCurveFollowingFace(face).Clone();
                        curveArray.Append(curve);
                    }

                    // The loop is built only to get its plane; the model curves come from
                    // curveArray.
                    curvLoop = CurveLoop.Create(curveArray.Cast<Curve>().ToList());
                    origin = curvLoop.GetPlane().Origin;
                    // Normal and origin both come from the loop's plane, so this plane is that
                    // plane rebuilt.
                    geomPlane = Plane.CreateByNormalAndOrigin(curvLoop.GetPlane().Normal, origin);

                    skplane = SketchPlane.Create(curDoc, geomPlane);
                    mca = curDoc.Create.NewModelCurveArray(curveArray, skplane);

                    foreach (ModelCurve modelCurveItem in mca)
                    {
                        GroupModelCurveIds.Add(modelCurveItem.Id);
                    }
                }
            }

            if (bCreateGroup == true)
            {
                return curDoc.Create.NewGroup(GroupModelCurveIds);
            }

            return null;
        }

        public static Group PrintFaceModelline(Document curDoc, Face face, bool bCreateGroup = false)
        {
            CurveLoop curvLoop;
            XYZ origin;

            Plane geomPlane;
            SketchPlane skplane;
            ModelCurveArray mca;

            List<ElementId> GroupModelCurveIds = new List<ElementId>();

            EdgeArrayArray loops = face.EdgeLoops;
            // Inner loops, such as the outlines of holes, are drawn on sketch planes of their own
            // as well.
            foreach (EdgeArray ea in loops)
            {
                CurveArray curveArray = new CurveArray();
                foreach (Edge edge in ea)
                {
                    Curve curve = edge.AsCurveFollowingFace(face).Clone();
                    curveArray.Append(curve);
                }

                curvLoop = CurveLoop.Create(curveArray.Cast<Curve>().ToList());
                origin = curvLoop.GetPlane().Origin;
                // The normal is evaluated at UV (0,0) of the face and the origin is taken from the
                // loop's plane; on a planar face the normal is the same everywhere.
                geomPlane = Plane.CreateByNormalAndOrigin(face.ComputeNormal(new UV()), origin);

                skplane = SketchPlane.Create(curDoc, geomPlane);
                mca = curDoc.Create.NewModelCurveArray(curveArray, skplane);

                foreach (ModelCurve modelCurveItem in mca)
                {
                    GroupModelCurveIds.Add(modelCurveItem.Id);
                }
            }

            if (bCreateGroup == true)
            {
                return curDoc.Create.NewGroup(GroupModelCurveIds);
            }

            return null;
        }
        #endregion

        #region PrintModelline 绘制线条
        /// <summary>
        /// 输出模型线
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="line"></param>
        /// <param name="printDir"></param>
        /// <returns></returns>
        public static ModelCurve PrintModelline(Document curDoc, Line line, bool printDir = false)
        {
            // Any exception returns null, so a null result can still leave arrow lines already
            // created.
            try
            {
                XYZ startPoint = line.GetEndPoint(0);
                XYZ endPoint = line.GetEndPoint(1);
                // The sketch plane is vertical and contains the line, taken through the start
                // point and a point 1 unit above it (beside it, for a vertical line).
                Plane plane = Plane.CreateByThreePoints(startPoint, endPoint, startPoint + (line.Direction.CrossProduct(XYZ.BasisZ).IsZeroLength() ? XYZ.BasisX : new XYZ(0, 0, 1)));

                //建立方向显示线
                SketchPlane skplane = SketchPlane.Create(curDoc, plane);

                if (printDir == true)
                {
                    // A translation transform keeps the identity basis, so Basis(2) is (0,0,1) and
                    // the arrow offsets are vertical. Example: line (0,0,0)-(10,0,0) gives dLength
                    // 2, the point at 80% is (8,0,0), and the arrow ends are (8,0,2) and (8,0,-2),
                    // both joined to the start point.
                    Transform trans = Transform.CreateTranslation(line.ComputeDerivatives(0.5, true).BasisZ);
                    double dLength = line.Length * 0.2;
                    XYZ direction = dLength * trans.get_Basis(2);
                    XYZ pointArrowfinger = line.GetEndPoint(0) + line.Direction.Multiply(line.Length * 0.8) + direction;
                    XYZ pointArrowtail = line.GetEndPoint(0) + line.Direction.Multiply(line.Length * 0.8) - direction;

                    Line lineArrowfinger = Line.CreateBound(line.GetEndPoint(0), pointArrowfinger);
                    Line lineArrowtail = Line.CreateBound(line.GetEndPoint(0), pointArrowtail);

                    // The arrows get a sketch plane of their own, built from the same plane as the
                    // line.
                    SketchPlane skArrowplane = SketchPlane.Create(curDoc, plane);

                    curDoc.Create.NewModelCurve(lineArrowfinger, skArrowplane);
                    curDoc.Create.NewModelCurve(lineArrowtail, skArrowplane);

                }

                return curDoc.Create.NewModelCurve(line, skplane); //建立面板轮廓线
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建模型圆弧
        /// </summary>
        public static ModelCurve PrintModelArc(Document curDoc, Arc arc, bool printDir = false)
        {
            try
            {
                XYZ startPoint = arc.GetEndPoint(0);
                XYZ endPoint = arc.GetEndPoint(1);
                // A plane through the center with the arc's normal contains the whole arc.
                Plane plane = Plane.CreateByNormalAndOrigin(arc.Normal, arc.Center);

                //建立方向显示线
                SketchPlane skplane = SketchPlane.Create(curDoc, plane);

                if (printDir == true)
                {
                    // As with lines, Basis(2) of a translation is (0,0,1), so the offset is along
                    // world Z whatever the arc's normal; an arc of length 5 gives an offset of 1.
                    Transform trans = Transform.CreateTranslation(arc.Normal);
                    double dLength = arc.Length * 0.2;
                    XYZ direction = dLength * trans.get_Basis(2);
                    // Evaluate with normalized true takes the point at 80% of the arc's parameter
                    // range.
                    XYZ pointArrowfinger = arc.Evaluate(0.8, true) + direction;
                    XYZ pointArrowtail = arc.Evaluate(0.8, true) - direction;

                    Line lineArrowfinger = Line.CreateBound(arc.GetEndPoint(0), pointArrowfinger);
                    Line lineArrowtail = Line.CreateBound(arc.GetEndPoint(0), pointArrowtail);

                    SketchPlane skArrowplane = SketchPlane.Create(curDoc, plane);

                    curDoc.Create.NewModelCurve(lineArrowfinger, skArrowplane);
                    curDoc.Create.NewModelCurve(lineArrowtail, skArrowplane);

                }

                return curDoc.Create.NewModelCurve(arc, skplane); //建立面板轮廓线
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// 输出模型文字
        /// </summary>
        [Conditional("DEBUG")]
        public static void PrintModelText(Document Doc, XYZ position, string textContent, double textSize)
        { //建立文本框
            // The type is looked up by family name through HWRevitTool; if none is found, nothing
            // is created.
            FamilySymbol familySym = HWRevitTool.GetFamilySymbol(Doc, "公制常规模型", "");
            if (familySym == null)
                return;
            bool isActive = familySym.IsActive;
            // A family symbol must be active before an instance of it can be placed.
            if (!isActive)
                familySym.Activate();

            FamilyInstance instance = Doc.Create.NewFamilyInstance(position, familySym, StructuralType.NonStructural);
            instance.LookupParameter("说明").Set(textContent);
            // The size is set on the type, so it applies to every instance of that type; textSize
            // is divided by Config.ft2mm before being stored.
            familySym.LookupParameter("大小").Set(textSize / Config.ft2mm);
        }

        /// <summary>
        /// 打印模型curve线
        /// </summary>
        public static ModelCurve PrintModelCurve(Document curDoc, Curve curve)
        {
            // Unbound curves have no end points to build a plane from, so they are not drawn.
            if (curve.IsBound == false)
                return null;
            if (curve is Arc)
            {
                Arc arc = (Arc)curve;
                // The comparison is exact: only a normal of exactly (0,0,1) or (0,0,-1) takes this
                // branch, with the plane through the arc's start point.
                if (arc.Normal.X == 0 && arc.Normal.Y == 0 && Math.Abs(arc.Normal.Z) == 1)
                {
                    Plane plane = Plane.CreateByNormalAndOrigin(arc.Normal, arc.GetEndPoint(0));
                    SketchPlane sketchplane = SketchPlane.Create(curDoc, plane);
                    return curDoc.Create.NewModelCurve(curve, sketchplane);
                }
                // Level ends do not put an arc in XOY: one in a tilted or vertical plane is not drawn.
                if (!arc.Normal.CrossProduct(XYZ.BasisZ).IsZeroLength())
                    return null;
            }
            //如果输入线是在XOY平面里
            if (curve.GetEndPoint(0).Z == curve.GetEndPoint(1).Z || curve.GetEndPoint(0).IsAlmostEqualTo(curve.GetEndPoint(1)))
            {
                // Ends with exactly equal Z, or ends that coincide within tolerance, take a
                // horizontal plane through the start point; e.g. (0,0,3)-(5,2,3) goes on the plane
                // z=3. NewModelCurve throws if the curve does not lie in that plane, and nothing
                // here catches it.
                SketchPlane sketchplane2 = SketchPlane.Create(curDoc, Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), curve.GetEndPoint(0)));
                return curDoc.Create.NewModelCurve(curve, sketchplane2);
            }
            else
            {

                // Curves whose ends differ in height are not drawn, and null is returned.
                return null;
            }
        }

        #endregion
    }
}
