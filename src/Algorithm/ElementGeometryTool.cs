/*
 * Geometry helpers for Revit models. They find the elements inside a box that may be rotated, in
 * the host document and in each loaded link, build box solids, and work out wall top and bottom
 * elevations and bottom outlines. They also collect a wall's hosted doors, windows and openings,
 * measure doors, windows, openings and beams, and merge element bounding boxes. In a box search,
 * CreateBoundingBoxXYZSolid and GetBoundingBoxFilter feed
 * GetElementInfoListByBoundingBox_InCurDocument, which the linked variant calls once per link with
 * the box carried into link coordinates. Solids come from GetElementSolid(s), which switch to
 * instance geometry when there is any. Most failures are written through WriteToConfigSecure, and
 * the method then returns an empty list, null, 0 or -1000000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Events;
using System.Windows;
using Autodesk.Revit.UI.Events;
using SybeZa.CommonFunction;
using Autodesk.Revit.DB.Plumbing;
using SybeZa.DBAgent;
using Autodesk.Revit.DB.Mechanical;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// Every member is static and the class has no fields, so calls share no state; the only shared
    /// list touched is ElementEx.ExceptionAddElementId in GetMaxBoundingBoxAtView.
    /// </summary>
    public class ElementGeometryTool
    {
        /// <summary>
        /// 通过包围盒获取建模文档中实例集
        /// </summary>
        /// <param name="curDocument"></param>
        /// <param name="boundingBoxXYZ"></param>
        /// <returns></returns>
        public static List<SelectElementInfo> GetElementInfoListByBoundingBox_IncludeLinkDocument(Document curDocument, BoundingBoxXYZ boundingBoxXYZ, ElementFilter elementFilter)
        {
            // Output order: the host document's matches are inserted at index 0 after the loop, so
            // they come first, followed by each link's matches in collector order.
            List<SelectElementInfo> returnList = new();

            //关联文档的实例加入
            //筛选出当前文档存在的link关联实例
            var linkInstanceList = new FilteredElementCollector(curDocument)
                .WherePasses(new ElementClassFilter(typeof(RevitLinkInstance)))
                .Select(i => i as RevitLinkInstance).ToList();

            foreach (var curLinkInstance in linkInstanceList)
            {
                Document linkDoc = curLinkInstance.GetLinkDocument();
                // The inverse link transform maps host coordinates into the link's coordinates.
                // Multiplying it with the box's own transform sends a box-local point first into
                // host space, then into link space. Example: a link moved +100 along X has an
                // inverse that shifts by −100, so a host box spanning X 100..110 searches the link
                // at X 0..10.
                Transform transform = curLinkInstance.GetTransform().Inverse;

                // Each link is searched with boundingBoxXYZ carried into the link's coordinates.
                List<SelectElementInfo> elementInfo =
                    GetElementInfoListByBoundingBox_InCurDocument(linkDoc, new BoundingBoxXYZ { Min = boundingBoxXYZ.Min, Max = boundingBoxXYZ.Max, Transform = transform.Multiply(boundingBoxXYZ.Transform) },
                        elementFilter);
                foreach (var element in elementInfo)
                {
                    // Every result from one link gets this same inverse transform, replacing the
                    // Identity that the per-document search set.
                    element.ElementTransform=transform;
                }
                // Link results are appended per link, so matches from different links stay grouped
                // by link.
                returnList.AddRange(elementInfo);
            }

            //当前文档自身的实例加入
            returnList.InsertRange(0,
                GetElementInfoListByBoundingBox_InCurDocument(curDocument, boundingBoxXYZ, elementFilter));

            // Elements found in several links are not merged; each link contributes its own
            // entries.
            return returnList;
        }

        /// <summary>
        /// 根据包围盒生成包围盒体Solid
        /// </summary>
        /// <param name="boundingBoxXYZ"></param>
        /// <returns></returns>
        public static Solid CreateBoundingBoxXYZSolid(BoundingBoxXYZ boundingBoxXYZ)
        {
            //包围盒线框生成CAD转体
            Transform transform = boundingBoxXYZ.Transform;

            // Min and Max are read in the box's local frame. The corners are built there and only
            // then mapped through Transform, so a rotated box gives a rotated solid.
            double minX = boundingBoxXYZ.Min.X;
            double minY = boundingBoxXYZ.Min.Y;
            double minZ = boundingBoxXYZ.Min.Z;

            double maxX = boundingBoxXYZ.Max.X;
            double maxY = boundingBoxXYZ.Max.Y;
            double maxZ = boundingBoxXYZ.Max.Z;

            // Bottom corners run min/min, max/min, max/max, min/max in X/Y, which is
            // counter-clockwise seen from +Z in the local frame; the point?2 set repeats this at
            // maxZ.
            var point11 = new XYZ(minX, minY, minZ);
            var point21 = new XYZ(maxX, minY, minZ);
            var point31 = new XYZ(maxX, maxY, minZ);
            var point41 = new XYZ(minX, maxY, minZ);

            var point12 = new XYZ(minX, minY, maxZ);
            var point22 = new XYZ(maxX, minY, maxZ);
            var point32 = new XYZ(maxX, maxY, maxZ);
            var point42 = new XYZ(minX, maxY, maxZ);

            //所有生成构件取点都经过包围盒转化
            var trPoint11 = transform.OfPoint(point11);
            // Mapping every corner through the same transform keeps the two rectangles congruent
            // and stacked, which the loft needs.
            var trPoint21 = transform.OfPoint(point21);
            var trPoint31 = transform.OfPoint(point31);
            var trPoint41 = transform.OfPoint(point41);

            var trPoint12 = transform.OfPoint(point12);
            var trPoint22 = transform.OfPoint(point22);
            var trPoint32 = transform.OfPoint(point32);
            var trPoint42 = transform.OfPoint(point42);

            //生成包围盒体
            var profileLoop1 = new CurveLoop();
            // The bottom loop is closed by returning to trPoint11. A box with zero X or Y extent
            // makes Line.CreateBound throw here, outside the try below.
            profileLoop1.Append(Line.CreateBound(trPoint11, trPoint21));
            profileLoop1.Append(Line.CreateBound(trPoint21, trPoint31));
            profileLoop1.Append(Line.CreateBound(trPoint31, trPoint41));
            profileLoop1.Append(Line.CreateBound(trPoint41, trPoint11));

            // The top loop uses the same vertex order as the bottom one, so the loft joins corner
            // 1 to corner 1 and so on, giving straight vertical sides.
            var profileLoop2 = new CurveLoop();
            profileLoop2.Append(Line.CreateBound(trPoint12, trPoint22));
            profileLoop2.Append(Line.CreateBound(trPoint22, trPoint32));
            profileLoop2.Append(Line.CreateBound(trPoint32, trPoint42));
            profileLoop2.Append(Line.CreateBound(trPoint42, trPoint12));

            // The loft goes through the loops in list order, bottom first, then top.
            var myCloops = new List<CurveLoop>() { profileLoop1, profileLoop2 };

            // Only failures of the loft itself are caught; exceptions from building the edge lines
            // above reach the caller.
            try
            {
                // Invalid material and graphics style ids give a solid with no material, used only
                // for intersection tests.
                return GeometryCreationUtilities.CreateLoftGeometry(myCloops,
                    new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId));
            }
            catch (Exception e)
            {
                ("生成包围盒数据失败:" + e).WriteToConfigSecure();
                // A null solid tells GetElementInfoListByBoundingBox_InCurDocument to return an
                // empty list.
                return null;
            }
        }

        /// <summary>
        /// 通过包围盒获取当前文档的实例集
        /// </summary>
        /// <param name="curDocument"></param>
        /// <param name="boundingBoxXYZ"></param>
        /// <returns></returns>
        public static List<SelectElementInfo> GetElementInfoListByBoundingBox_InCurDocument(Document curDocument, BoundingBoxXYZ boundingBoxXYZ, ElementFilter elementFilter)
        {
            // The list is returned as built so far if anything below throws.
            List<SelectElementInfo> returnList = new List<SelectElementInfo>();
            // The solid carries the box transform, so it covers the exact, possibly rotated,
            // region, whereas the outline filter below covers its axis-aligned hull.
            Solid boundingBoxXYZSolid = CreateBoundingBoxXYZSolid(boundingBoxXYZ);
            if (boundingBoxXYZSolid == null)
            {
                // No solid means no search at all, even though the outline filter alone could
                // still run.
                return returnList;
            }

            // Failures from the collector or from reading element data are logged, and the partial
            // list is returned.
            try
            {
                // 不能根据boundingBoxXYZ创建Solid后对boundSolid求交，Solid只支持线性变换

                // 先根据boundingBoxXYZ的最大最小点过滤，范围扩大
                var filter = GetBoundingBoxFilter(boundingBoxXYZ);

                // 由于BoundingBox查询有限制，只能有非均匀缩放的2D图元不会查询出，所以增加一个solid相交查询
                var collector =
                    new FilteredElementCollector(curDocument).WherePasses(new ElementIntersectsSolidFilter(boundingBoxXYZSolid));

                // An element must pass all three tests: the exact solid intersection, the
                // axis-aligned outline, and the caller's elementFilter.
                var elements = collector.WherePasses(new LogicalAndFilter(filter, elementFilter));

                // LinkElementId = new ElementId(-1) 表示当前文档模型
                List<Element> finalResult = new List<Element>();
                // ToElements runs the collector once; the copy into finalResult means later reads
                // do not touch the collector again.
                foreach (Element element in elements.ToElements())
                {
                    finalResult.Add(element);
                }

                foreach (Element ele in finalResult)
                {
                    // Elements whose managed object is no longer valid are skipped rather than
                    // read.
                    if (ele.IsValidObject)
                    {
                        // An element with no Category throws here; the catch below then returns
                        // only the entries added before it. The family-and-type text is empty when
                        // the parameter '族与类型' is missing. Transform.Identity holds because these
                        // elements sit in this document's own coordinates; the linked-document
                        // caller replaces it.
                        returnList.Add(
                          new SelectElementInfo(ele.Id.IntegerValue,
                                ele.Category.Name.ToString(),
                                ele.Category.Id.IntegerValue,
                                ele.LookupParameter("族与类型")?.AsValueString()??"",
                                new ElementId(-1),
                                Transform.Identity, ele,curDocument
                            ));
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception text is logged; the caller cannot tell a partial result from
                // a complete one.
                e.ToString().WriteToConfigSecure();
            }

            // Order follows the collector's element order.
            return returnList;
        }

        /// <summary>
        /// 获取当前视图中的可视化元素
        /// </summary>
        /// <param name="curDocument"></param>
        /// <param name="view"></param>
        /// <param name="elementFilter"></param>
        /// <returns></returns>
        public static List<SelectElementInfo> GetVisiableElementInfoList_InView(Document curDocument, View view, ElementFilter elementFilter)
        {
            // Unlike the box search, this method has no try/catch, so any failure reaches the
            // caller.
            List<SelectElementInfo> returnList = new List<SelectElementInfo>();

            // The view-scoped collector returns elements that are visible in that view.
            // WhereElementIsViewIndependent drops view-specific elements, and element types are
            // excluded before the caller's filter runs.
            var elements = new FilteredElementCollector(curDocument, view.Id).WhereElementIsViewIndependent()
           .WhereElementIsNotElementType().WherePasses(elementFilter);

            // LinkElementId = new ElementId(-1) 表示当前文档模型
            List<Element> finalResult = new List<Element>();
            // The elements are materialised once and copied before the records are built.
            foreach (Element element in elements.ToElements())
            {
                finalResult.Add(element);
            }

            foreach (Element ele in finalResult)
            {
                // The record matches the box search's, with one more argument, an empty Element
                // list. No IsValidObject check is made, and an element without a Category throws
                // out of the method.
                returnList.Add(
                  new SelectElementInfo(ele.Id.IntegerValue,
                        ele.Category.Name.ToString(),
                        ele.Category.Id.IntegerValue,
                        ele.LookupParameter("族与类型")?.AsValueString()??"",
                        new ElementId(-1),
                        Transform.Identity,
                        ele,curDocument,
                        new List<Element>())
                    );
            }

            // The list is in collector order and is never null.
            return returnList;
        }

        /// <summary>
        /// 通过包围盒获取boundingBoxXYZ的boundingBoxFilter
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <returns></returns>
        private static BoundingBoxIntersectsFilter GetBoundingBoxFilter(BoundingBoxXYZ boundingBox)
        {
            // With an identity transform, Min and Max are already model coordinates and can form
            // the outline as they are.
            bool hasOutlineBoundingBox = boundingBox.Transform.AlmostEqualTo(Transform.Identity);

            // AlmostEqualTo lets tiny numeric noise in the transform still count as identity.
            if (hasOutlineBoundingBox)
            {
                // The Outline constructor takes min and max as given, so the box's Min must be the
                // lower corner on every axis.
                return new BoundingBoxIntersectsFilter(new Outline(boundingBox.Min, boundingBox.Max));
            }
            else
            {
                // All eight corners are transformed, and the outline spans them per axis.
                List<XYZ> corners = GetBoundingBoxConnerPointList(boundingBox);
                // For a rotated box, the outline is the axis-aligned hull of its eight model-space
                // corners, larger than the box itself. Example: a 10×10 square centred at the
                // origin and turned 45° has corners at (±7.07, 0) and (0, ±7.07), so the outline
                // is about 14.14 wide. The solid filter in the caller trims this back.
                Outline outline = new Outline(
                    new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z)),
                    new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z)));
                // Only a bounding-box intersection test is built here; exact containment is left
                // to the solid filter.
                return new BoundingBoxIntersectsFilter(outline);
            }
        }

        /// <summary>
        /// 输入一个平面，输出平面Face的法线向量
        /// </summary>
        /// <param name="planarFace"></param>
        /// <returns></returns>
        public static XYZ GetPlanarFaceNormal(PlanarFace planarFace)
        {
            // The point used is the centre of the face's UV bounding box. For a planar face the
            // normal is the same everywhere, so any point in range gives the same direction.
            UV uv = new((planarFace.GetBoundingBox().Min.U + planarFace.GetBoundingBox().Max.U) * 0.5,
                (planarFace.GetBoundingBox().Min.V + planarFace.GetBoundingBox().Max.V) * 0.5);
            // BasisZ of the derivatives at that point is the face normal, following the face's
            // orientation.
            return planarFace.ComputeDerivatives(uv).BasisZ;
        }

        /// <summary>
        /// 获取墙底部的真实Z坐标
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static double GetWallRealBottomZval(Wall wall)
        {
            // Any failure, such as a missing parameter or a base constraint that is not a Level,
            // makes the method return -1000000.
            try
            {
                Document doc = wall.Document;
                // The base constraint is cast to Level; a non-Level element makes the cast throw
                // into the catch.
                ElementId bottomLevelId = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                var bottomLevel = (Level)doc.GetElement(bottomLevelId);
                double levelElevation = bottomLevel.Elevation;

                wall.FindParameter(new Guid("F630D228-054A-467D-A9EE-C9C4856D55D7"))
                    .AsDouble();
                // This shared parameter is looked up by GUID through FindParameter and subtracted
                // from the base elevation.
                double baoWaiDownParameter = wall.FindParameter(new Guid("B8596E71-7F5C-4919-8151-5AA128B24622"))
                    .AsDouble();


                // The base offset, like the other values, is read in Revit internal units.
                double wallHeighOffsetBottom = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                // Bottom = base level elevation + base offset − GUID parameter. Example: level at
                // 10, offset 0.5, parameter 0.2 gives 10.3.
                return levelElevation + wallHeighOffsetBottom - baoWaiDownParameter;
            }
            catch (Exception e)
            {
                e.ToString().WriteToConfigSecure();
                // -1000000 is the only failure signal, so callers can only spot an error by this
                // value.
                return -1000000;
            }
        }

        /// <summary>
        /// 获取墙顶部的真实Z坐标
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static double GetWallRealTopZval(Wall wall)
        {
            // There are two paths: a top constrained to a level, or a top attached to another
            // element. Each failure returns -1000000.
            try
            {
                Document doc = wall.Document;
                // GetAttachElementId gives the element the wall top is attached to;
                // InvalidElementId takes the level branch.
                var topElev = wall.GetAttachElementId(AttachmentLocusType.Top);

                // heightOffset is the wall's base offset. It is read for both branches but is only
                // added in the attached branch.
                double heightOffset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDoubleX();

                // The level path uses the top constraint level plus WALL_TOP_OFFSET and ignores
                // the base offset.
                if (topElev == ElementId.InvalidElementId)
                {
                    // topElev ==-1 顶部约束为标高
                    ElementId topLevelId = wall.get_Parameter(BuiltInParameter.WALL_TOP_CONSTRAINT).AsElementId();
                    var topLevel = (Level)doc.GetElement(topLevelId);
                    // Example: top level at 13.1 with top offset 0.5 gives 13.6.
                    double levelElevation = topLevel.Elevation;

                    // 墙的真实标高   =  约束标高 + 顶部偏移
                    return levelElevation + wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).AsDoubleX();
                }
                else
                {
                    // topElev！=-1 顶部约束为一个墙或者屋顶等
                    var ele = doc.GetElement(topElev);
                    // The attached element must carry a parameter named '底部标高'. LookupParameter
                    // returns null when it is missing, and the AsElementId call then throws into
                    // the catch.
                    var levelId = ele.LookupParameter("底部标高").AsElementId();
                    if (levelId != null)
                    {
                        var topLevel = (Level)doc.GetElement(levelId);
                        // Both GUID shared parameters are read from the wall; only the first one
                        // enters the result below.
                        double baoWaiUpParameter =
                            wall.FindParameter(new Guid("F630D228-054A-467D-A9EE-C9C4856D55D7")).AsDouble();
                        double baoWaiDownParameter =
                            wall.FindParameter(new Guid("B8596E71-7F5C-4919-8151-5AA128B24622")).AsDouble();
                        // '无连接高度' is looked up on the wall by name, so a wall whose parameter has
                        // a different name throws into the catch.
                        double wallHeight = wall.LookupParameter("无连接高度").AsDouble();

                        // Top = attached element's base level + wall base offset + '无连接高度' − first
                        // GUID parameter. Example: 0 + 1 + 10 − 0.3 gives 10.7.
                        return topLevel.Elevation + heightOffset + wallHeight - baoWaiUpParameter;
                    }

                    return -1000000;
                }
            }
            catch (Exception e)
            {
                e.ToString().WriteToConfigSecure();
                // The same sentinel as the level lookup failure, so both cases look alike to the
                // caller.
                return -1000000;
            }
        }

        /// <summary>
        /// 获取墙底部轮廓点的集合
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<CurveLoop> GetWallBottomCurveLoops(Wall wall)
        {
            // GetSolid and get_BoundingBox run outside the try, so their failures reach the
            // caller.
            Solid geometrySolid = wall.GetSolid();
            BoundingBoxXYZ boundingBoxXYZ = wall.get_BoundingBox(null);
            // The lowest Z of the wall's model bounding box is the reference height for the
            // bottom.
            double dHeightMin = boundingBoxXYZ.Min.Z;

            var result = new List<CurveLoop>();
            try
            {
                // Every face is checked, but only planar ones can give loops.
                foreach (Face item in geometrySolid.Faces)
                {
                    if (item == null || !(item is PlanarFace planarFace))
                    {
                        continue;
                    }

                    // Each edge loop is tested on its own, so a bottom face's outer boundary and
                    // any inner loops can each become a separate CurveLoop.
                    foreach (EdgeArray edgeArray in planarFace.EdgeLoops)
                    {
                        var edgeLoopList = new List<Curve>();
                        // An edge passes when its start point lies within 0.002 of the reference
                        // Z.
                        foreach (Edge addEdge in edgeArray)
                        {
                            bool bOk = false;
                            // Only the start point at normalized parameter 0 is tested. In a
                            // closed loop each vertex starts exactly one edge, so every vertex of
                            // the loop gets tested.
                            XYZ xyz = addEdge.AsCurveFollowingFace(planarFace).Evaluate(0.0, true);
                            if (Math.Abs(xyz.Z - dHeightMin) < 0.002)
                            {
                                bOk = true;
                            }

                            if (!bOk)
                            {
                                // A single edge off the bottom drops the whole loop. Side faces,
                                // which reach the top, are rejected this way, so only loops lying
                                // entirely at the lowest Z remain.
                                edgeLoopList.Clear();
                                break;
                            }

                            // AsCurveFollowingFace orients each curve along the loop, so
                            // successive curves meet end to start as CurveLoop requires.
                            edgeLoopList.Add(addEdge.AsCurveFollowingFace(planarFace));
                        }

                        // An empty list here means the loop was rejected or had no edges.
                        if (edgeLoopList.Count <= 0)
                        {
                            continue;
                        }

                        // Append throws if the curves are not contiguous; the catch then returns
                        // the loops collected so far.
                        var tempCurveLoop = new CurveLoop();
                        foreach (Curve item3 in edgeLoopList)
                        {
                            tempCurveLoop.Append(item3);
                        }

                        // A wall with a stepped base keeps only the loops at its lowest level.
                        result.Add(tempCurveLoop);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the partial result is returned.
                ex.ToString().WriteToConfigSecure();
            }

            // The result may be empty; it is never null.
            return result;
        }

        /// <summary>
        /// 获取墙内的门窗实例
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetWallWindoors(Wall wall)
        {
            // The result holds doors, windows and qualifying other family instances hosted by the
            // wall, in host-id order.
            List<FamilyInstance> List_FamilyInstance = new List<FamilyInstance>();

            try
            {
                // The hosted ids come from InsertFilletHelp and are resolved in the wall's own
                // document.
                var hosts = InsertFilletHelp.GetWallHostedElements(wall);

                bool invalidObject;

                for (int i = 0; i < hosts.Count; i++)
                {
                    ElementId item = hosts[i];
                    FamilyInstance curInsertElem = wall.Document.GetElement(item) as FamilyInstance;
                    // Hosted elements that are not family instances, such as Opening elements, are
                    // skipped here.
                    if (curInsertElem == null)
                    {
                        continue;
                    }

                    // The exclusion test comes first, so a category listed in
                    // OpenManualCategoryIds is dropped even if it is also a door or window
                    // category.
                    if (OpenHostElement.OpenManualCategoryIds.Contains(curInsertElem.Category.Id) ||
                        curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                    {
                        invalidObject = true;
                    }
                    else if (curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
                             curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                    {
                        // Doors and windows are kept without further checks.
                        invalidObject = false;
                    }
                    else
                    {
                        try
                        {
                            // Any other category is kept only when its stored BasicInfo attribute
                            // reports StatusInDGN.EntityModify.
                            if (curInsertElem.ToDBInsert().InsertAttribute.GetEntityAttribute<BasicInfo>()
                                    .StatusInDGN == StatusInDGN.EntityModify)
                            {
                                invalidObject = false;
                            }
                            else
                            {
                                invalidObject = true;
                            }
                        }
                        catch (Exception )
                        {
                            // A failure to read the attribute excludes the instance without
                            // logging, unlike the two sibling methods.
                            invalidObject = true;
                        }
                    }

                    if (invalidObject)
                    {
                        //未匹配到类型认为是通用模型构件
                        continue;
                    }

                    List_FamilyInstance.Add(curInsertElem);
                }
            }
            catch (Exception e)
            {
                // A failure outside the per-element check ends the loop and returns the instances
                // gathered so far.
                e.ToString().WriteToConfigSecure();
            }

            return List_FamilyInstance;
        }

        /// <summary>
        /// 获取墙内的门窗、孔洞实例
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetWallWindoorsAndDoors(Wall wall)
        {
            // The filtering matches GetWallWindoors step for step; the only difference is that an
            // attribute read failure is logged before the instance is excluded.
            List<FamilyInstance> List_FamilyInstance = new List<FamilyInstance>();
            try
            {
                // Hosted ids are taken from InsertFilletHelp, as in GetWallWindoors.
                var hosts = InsertFilletHelp.GetWallHostedElements(wall);

                bool invalidObject;

                for (int i = 0; i < hosts.Count; i++)
                {
                    ElementId item = hosts[i];
                    FamilyInstance curInsertElem = wall.Document.GetElement(item) as FamilyInstance;
                    if (curInsertElem == null)
                    {
                        continue;
                    }

                    if (OpenHostElement.OpenManualCategoryIds.Contains(curInsertElem.Category.Id) ||
                        curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                    {
                        invalidObject = true;
                    }
                    else if (curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
                             curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                    {
                        invalidObject = false;
                    }
                    else
                    {
                        try
                        {
                            if (curInsertElem.ToDBInsert().InsertAttribute.GetEntityAttribute<BasicInfo>()
                                    .StatusInDGN == StatusInDGN.EntityModify)
                            {
                                invalidObject = false;
                            }
                            else
                            {
                                invalidObject = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged, and the instance is still treated as
                            // excluded.
                            ex.ToString().WriteToConfigSecure();
                            invalidObject = true;
                        }
                    }

                    if (invalidObject)
                    {
                        //未匹配到类型认为是通用模型构件
                        continue;
                    }

                    List_FamilyInstance.Add(curInsertElem);
                }
            }
            catch (Exception e)
            {
                // The instances gathered before the failure are returned.
                e.ToString().WriteToConfigSecure();
            }

            return List_FamilyInstance;
        }

        /// <summary>
        /// 获取墙内的门窗、孔洞实例
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public static List<Element> GetWallInserts(Wall wall)
        {
            // Family instances pass the same category and attribute rules as in GetWallWindoors;
            // Opening elements are added without any check; every other hosted element type is
            // dropped.
            List<Element> List_Element = new List<Element>();
            try
            {
                // The result keeps the order of these hosted ids.
                var hostIds = InsertFilletHelp.GetWallHostedElements(wall);

                bool invalidObject;

                for (int i = 0; i < hostIds.Count; i++)
                {
                    ElementId item = hostIds[i];
                    Element curInsertElem = wall.Document.GetElement(item);
                    // The pattern variable family is the same object as curInsertElem, narrowed to
                    // FamilyInstance.
                    if (curInsertElem is FamilyInstance family)
                    {
                        if (OpenHostElement.OpenManualCategoryIds.Contains(curInsertElem.Category.Id) ||
                            curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                        {
                            invalidObject = true;
                        }
                        else if (curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
                                 curInsertElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            invalidObject = false;
                        }
                        else
                        {
                            try
                            {
                                if (curInsertElem.ToDBInsert().InsertAttribute.GetEntityAttribute<BasicInfo>()
                                        .StatusInDGN == StatusInDGN.EntityModify)
                                {
                                    invalidObject = false;
                                }
                                else
                                {
                                    invalidObject = true;
                                }
                            }
                            catch (Exception e)
                            {
                                // Unlike GetWallWindoors, this attribute failure is logged before
                                // the instance is excluded.
                                e.ToString().WriteToConfigSecure();
                                invalidObject = true;
                            }
                        }

                        if (invalidObject)
                        {
                            //未匹配到类型认为是通用模型构件
                            continue;
                        }

                        List_Element.Add(family);
                    }
                    else if (curInsertElem is Opening opening)
                    {
                        // Openings skip the category and attribute checks entirely.
                        List_Element.Add(opening);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure outside the inner check returns the elements gathered so far.
                e.ToString().WriteToConfigSecure();
            }


            return List_Element;
        }


        /// <summary>
        /// 获取矩形门窗的宽度
        /// </summary>
        /// <param name="windoor"></param>
        /// <returns></returns>
        public static double GetWindowDoorWidth(FamilyInstance windoor)
        {
            // The value is taken from a chain of sources, and the first one above 0.001 wins: type
            // WINDOW_WIDTH, instance WINDOW_WIDTH, instance DOOR_WIDTH, type DOOR_WIDTH, then the
            // host's '宽度'. Example: a door whose type lacks WINDOW_WIDTH but whose instance
            // DOOR_WIDTH is 3 returns 3.
            double width;
            /////取宽度/////
            //试验1:取  type  width长度
            if (windoor.Symbol != null && windoor.Symbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH) != null)
            {
                width = windoor.Symbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
                // Zero or near-zero values are treated as unset and fall through to the next
                // source.
                if (width > 0.001)
                {
                    return width;
                }
            }

            //试验0:取  instrance开门宽度  WINDOW_WIDTH
            if (windoor.get_Parameter(BuiltInParameter.WINDOW_WIDTH) != null)
            {
                width = windoor.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
                if (width > 0.001)
                {
                    return width;
                }
            }

            //试验A:取 instrance开门宽度 
            if (windoor.get_Parameter(BuiltInParameter.DOOR_WIDTH) != null)
            {
                width = windoor.get_Parameter(BuiltInParameter.DOOR_WIDTH).AsDouble();
                if (width > 0.001)
                {
                    return width;
                }
            }

            //试验B:取  type 窗宽度长度 "宽度" WINDOW_WIDTH 
            if (windoor.Symbol != null && windoor.Symbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH) != null)
            {
                width = windoor.Symbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
                if (width > 0.001)
                {
                    return width;
                }
            }

            //试验C:取  type 门宽度长度 "宽度" DOOR_WIDTH 
            if (windoor.Symbol.get_Parameter(BuiltInParameter.DOOR_WIDTH) != null)
            {
                width = windoor.Symbol.get_Parameter(BuiltInParameter.DOOR_WIDTH).AsDouble();
                if (width > 0.001)
                {
                    return width;
                }
            }

            //试验D:取  宿主的宽度
            if (windoor.Host is { } host)
            {
                // A host without '宽度' gives 0 through the null-coalescing operator, which then
                // falls through to the final 0.
                width = host.LookupParameter("宽度")?.AsDouble() ?? 0;
                if (width > 0.001)
                {
                    return width;
                }
            }

            //未取到宽度
            return 0;
        }

        /// <summary>
        /// 获取矩形门窗的高度
        /// </summary>
        /// <param name="windoor"></param>
        /// <returns></returns>
        public static double GetWindowDoorHeight(FamilyInstance windoor)
        {
            // Sources are tried in order: type WINDOW_HEIGHT, instance GENERIC_DISTANCE, instance
            // DOOR_HEIGHT. The first above 0.001 wins; unlike the width lookup there is no host
            // fallback, and 0 means nothing was found.
            double height;
            /////取高度/////
            //试验1:取  type  WINDOW_HEIGHT
            if (windoor.Symbol != null && windoor.Symbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT) != null)
            {
                height = windoor.Symbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();
                if (height > 0.001)
                {
                    return height;
                }
            }

            //试验0:取  instrance  GENERIC_DISTANCE
            if (windoor.get_Parameter(BuiltInParameter.GENERIC_DISTANCE) != null)
            {
                height = windoor.get_Parameter(BuiltInParameter.GENERIC_DISTANCE).AsDouble();
                if (height > 0.001)
                {
                    return height;
                }
            }

            //试验A:取 instrance开门高度 
            if (windoor.get_Parameter(BuiltInParameter.DOOR_HEIGHT) != null)
            {
                height = windoor.get_Parameter(BuiltInParameter.DOOR_HEIGHT).AsDouble();
                if (height > 0.001)
                {
                    return height;
                }
            }

            //未取到高度
            return 0;
        }

        /// <summary>
        /// 获取门窗的宽度
        /// </summary>
        /// <param name="wallcurve">墙构件曲线</param>
        /// <param name="windoor">门窗实例构件</param>
        /// <returns></returns>
        public static double GetWindowDoorWidth(Curve wallcurve, Element windoor)
        {
            // The door or window's model bounding box is turned into a point list by
            // ConvertToXYZList.
            List<XYZ> doorPts = windoor.get_BoundingBox(null).ConvertToXYZList();
            var ptNodes = new List<Tuple<XYZ, double>>();

            //提取用墙曲线切割后三点并排序
            foreach (XYZ item in doorPts)
            {
                // Each point is projected onto the wall curve, and its distance along the curve
                // from the curve start is recorded.
                ptNodes.Add(new Tuple<XYZ, double>(item,
                    GetDistCurveSpt(wallcurve, wallcurve.Project(item).XYZPoint)));
            }

            // After sorting, the width is the largest distance minus the smallest. Example: a
            // straight wall starting at the origin along X and a door box spanning X 4..7 give 7 −
            // 4 = 3. A point whose projection falls off the curve counts as -0.1 and becomes the
            // minimum.
            ptNodes.Sort((x, y) => x.Item2.CompareTo(y.Item2));

            //宽度不合理——来自包围盒的相对分割,防止zero值的出现
            return ptNodes[ptNodes.Count - 1].Item2 - ptNodes[0].Item2;
        }

        /// <summary>
        /// 获取矩形开口的四个顶角点坐标（左下、右下、左上、右上）
        /// </summary>
        /// <param name="open">开口构件</param>
        /// <returns></returns>
        public static Tuple<XYZ, XYZ, XYZ, XYZ> GetRectOpeningShape(Opening open)
        {
            // Zero defaults mean a non-rectangular opening, or a BoundaryRect without exactly two
            // points, yields four zero points, so width and height are 0.
            XYZ leftBottom = XYZ.Zero;
            XYZ rightTop = XYZ.Zero;

            if (open.IsRectBoundary && open.BoundaryRect.Count == 2)
            {
                // BoundaryRect gives two opposite corners, read as lower-left and upper-right.
                leftBottom = open.BoundaryRect[0];
                rightTop = open.BoundaryRect[1];
            }

            // The other two corners are built in the vertical plane through the given corners.
            // Example: (0,0,1) and (3,0,4) give rightBottom (3,0,1) and leftTop (0,0,4).
            XYZ rightBottom = new XYZ(rightTop.X, rightTop.Y, leftBottom.Z);
            XYZ leftTop = new XYZ(leftBottom.X, leftBottom.Y, rightTop.Z);

            // The tuple order is leftBottom, rightBottom, leftTop, rightTop; GetRectOpeningWidth
            // and GetRectOpeningHeight index it as Item1 to Item4.
            return new Tuple<XYZ, XYZ, XYZ, XYZ>(leftBottom, rightBottom, leftTop, rightTop);
        }

        public static double GetRectOpeningWidth(Opening open)
        {
            var corners = GetRectOpeningShape(open);
            // Both points share a Z, so this is the horizontal span between the corners, rounded
            // to 5 decimals. In the example above it is 3.
            return Math.Round(corners.Item1.DistanceTo(corners.Item2), 5);
        }

        public static double GetRectOpeningHeight(Opening open)
        {
            var corners = GetRectOpeningShape(open);
            // The height is the signed Z difference, negative if BoundaryRect[1] lies below
            // BoundaryRect[0].
            return Math.Round(corners.Item3.Z - corners.Item1.Z, 5);
        }

        /// <summary>
        /// 获取门窗实例构件的bbx的行走点
        /// </summary>
        /// <param name="wallcurve">墙构件曲线</param>
        /// <param name="windoor">门窗实例构件</param>
        /// <param name="leftPt">门窗左侧点</param>
        /// <param name="rightPt">门窗右侧点</param>
        /// <returns></returns>
        public static bool GetWindowDoor2Pt(Curve wallcurve, Element windoor, out XYZ leftPt, out XYZ rightPt)
        {
            // The bounding-box points are measured along the wall curve as in GetWindowDoorWidth;
            // at least four points are needed for the indexing below.
            List<XYZ> doorPts = windoor.get_BoundingBox(null).ConvertToXYZList();
            var ptNodes = new List<Tuple<XYZ, double>>();

            foreach (XYZ item in doorPts)
            {
                ptNodes.Add(new Tuple<XYZ, double>(item,
                    GetDistCurveSpt(wallcurve, wallcurve.Project(item).XYZPoint)));
            }

            ptNodes.Sort((x, y) => x.Item2.CompareTo(y.Item2));

            bool result;
            // When the first and fourth sorted distances differ by at least 0.002, those two
            // points are returned with true; otherwise the second and third are returned with
            // false.
            if (ptNodes[3].Item2 - ptNodes[0].Item2 >= 0.002)
            {
                leftPt = ptNodes[0].Item1;
                rightPt = ptNodes[3].Item1;
                result = true;
            }
            else
            {
                leftPt = ptNodes[1].Item1;
                rightPt = ptNodes[2].Item1;
                result = false;
            }

            // The out points are original bounding-box corners, not their projections on the wall
            // curve.
            return result;
        }

        /// <summary>
        /// 获取点PtOnCurve到曲线wallcurve 起始点的距离
        /// </summary>
        /// <param name="wallcurve"></param>
        /// <param name="PtOnCurve"></param>
        /// <returns></returns>
        public static double GetDistCurveSpt(Curve wallcurve, XYZ PtOnCurve)
        {
            // The point is projected onto the curve, and its curve parameter must pass
            // IsInsideOnCurve against ToProtoCurve. For an arc the rounded length along the arc is
            // returned; for a line the result is the unrounded straight distance from the start
            // point.
            if (!wallcurve.Project(PtOnCurve).UVPoint.IsInsideOnCurve(wallcurve.ToProtoCurve()))
            {
                // -0.1 marks an off-curve point. It is negative, so it sorts below every real
                // distance in the width and two-point methods.
                return -0.1;
            }


            // For an arc, the length along it: the angle about the centre from its start, in the
            // arc's own sense (its parameter, also past 180°), times the radius, rounded to 5 decimals.
            if (wallcurve is Arc arc)
            {
                //弧
                return Math.Round((arc.Project(PtOnCurve).Parameter - arc.GetEndParameter(0)) * arc.Radius, 5);
            }

            //线
            return PtOnCurve.DistanceTo(wallcurve.GetEndPoint(0));
        }

        /// <summary>
        /// 返回门窗框union bbx的face面的取值范围
        /// </summary>
        /// <param name="face"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetFaceBoundingBox(Face face, double range)
        {
            // The face's edge loops are tessellated into points, and the axis extremes of those
            // points form the box.
            List<CurveLoop> curveLoops = face.GetEdgesAsCurveLoops().ToList();
            // The last tessellated point of each curve is dropped because it repeats the next
            // curve's first point in a closed loop, so the extremes are unchanged.
            List<XYZ> list = curveLoops.SelectMany(loop => loop.Select(curve => curve.Tessellate())
                .SelectMany(points => points.Take(points.Count - 1))).ToList();

            // A face with no points makes Min throw InvalidOperationException, which reaches the
            // caller.
            double minX = list.Select((a) => a.X).Min();
            double minY = list.Select((a) => a.Y).Min();
            double minZ = list.Select((a) => a.Z).Min();

            double maxX = list.Select((a) => a.X).Max();
            double maxY = list.Select((a) => a.Y).Max();
            double maxZ = list.Select((a) => a.Z).Max();

            // Every side is padded by range, and Transform stays identity. Example: a face
            // spanning X 0..2 with range 0.5 gives X −0.5..2.5.
            var result = new BoundingBoxXYZ { Max = new XYZ(maxX + range, maxY + range, maxZ + range) };
            result.Min = new XYZ(minX - range, minY - range, minZ - range);
            return result;
        }

        /// <summary>
        /// 根据整体范围获取
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="listIds"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetMaxBoundingBox(Document doc, List<ElementId> listIds, double xOffset = 0,
            double yOffset = 0, double zOffset = 0)
        {
            List<Element> elements = new();
            foreach (ElementId item in listIds)
            {
                Element element = doc.GetElement(item);
                // Ids that do not resolve in doc are skipped silently.
                if (element != null)
                {
                    elements.Add(element);
                }
            }

            // The union is built by the element-list overload from geometry-based boxes.
            var box = GetMaxBoundingBox(elements);
            if (box == null)
            {
                // With no usable elements, a new BoundingBoxXYZ is returned instead of null, and
                // the offsets are not applied.
                return new BoundingBoxXYZ();
            }

            // Each axis grows by its offset on both sides; negative offsets shrink the box.
            // Example: union X 0..10 with xOffset 1 gives −1..11.
            return new BoundingBoxXYZ
            {
                Min = new XYZ(box.Min.X - xOffset, box.Min.Y - yOffset, box.Min.Z - zOffset),
                Max = new XYZ(box.Max.X + xOffset, box.Max.Y + yOffset, box.Max.Z + zOffset)
            };
        }

        /// <summary>
        /// 根据一个包围盒bbx的xyz坐标转为一个存有八个点的集合
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <returns></returns>
        public static List<XYZ> GetBoundingBoxConnerPointList(BoundingBoxXYZ boundingBox)
        {
            // The eight corners come bottom first, starting at (min, min) and going
            // counter-clockwise seen from +Z in the box frame, then the top four in the same
            // order. Index i+4 sits directly above index i.
            List<XYZ> returnList = new List<XYZ>();

            // Each corner is mapped through the box transform, so the points are in model
            // coordinates even for a rotated box; GetBoundingBoxFilter and GetMaxBoundingBoxAtView
            // depend on this.
            Transform transform = boundingBox.Transform;
            double minX = boundingBox.Min.X;
            double minY = boundingBox.Min.Y;
            double minZ = boundingBox.Min.Z;
            double maxX = boundingBox.Max.X;
            double maxY = boundingBox.Max.Y;
            double maxZ = boundingBox.Max.Z;

            var xyz = new XYZ(minX, minY, minZ);
            XYZ oneToEight = transform.OfPoint(xyz);
            xyz = new XYZ(maxX, minY, minZ);
            XYZ twoToEight = transform.OfPoint(xyz);
            xyz = new XYZ(maxX, maxY, minZ);
            XYZ threeToEight = transform.OfPoint(xyz);
            xyz = new XYZ(minX, maxY, minZ);
            XYZ fourToEight = transform.OfPoint(xyz);

            // The four top corners are mapped through the box transform as well.
            XYZ upOfonetoeight = transform.OfPoint(new XYZ(minX, minY, maxZ));
            XYZ upOftwotoeight = transform.OfPoint(new XYZ(maxX, minY, maxZ));
            XYZ upOfthreetoeight = transform.OfPoint(new XYZ(maxX, maxY, maxZ));
            XYZ upOffourtoeight = transform.OfPoint(new XYZ(minX, maxY, maxZ));

            returnList.Add(oneToEight);
            returnList.Add(twoToEight);
            returnList.Add(threeToEight);
            returnList.Add(fourToEight);

            returnList.Add(upOfonetoeight);
            returnList.Add(upOftwotoeight);
            returnList.Add(upOfthreetoeight);
            returnList.Add(upOffourtoeight);

            return returnList;
        }

        /// <summary>
        /// 根据详细到单个的bbx包围盒范围
        /// </summary>
        /// <param name="listEles"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetMaxBoundingBox(List<Element> listEles)
        {
            // Elements whose id no longer resolves in their own document are dropped before
            // measuring.
            var list = listEles.Where(ele => ele.Document.GetElement(ele.Id) != null).ToList();
            if (!list.Any())
            {
                return null;
            }

            // Boxes come from HWRevitAlgorithm.GetBoundingBox_ByGeometry, and elements for which
            // it returns null are ignored.
            List<BoundingBoxXYZ> boundingBoxes = list.Select(ele => HWRevitAlgorithm.GetBoundingBox_ByGeometry(ele))
                .Where(bb => bb != null).ToList();
            if (!boundingBoxes.Any())
            {
                return null;
            }

            // Starting from the opposite extremes lets the first box set all six values.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double minZ = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            double maxZ = double.MinValue;

            foreach (BoundingBoxXYZ item in boundingBoxes)
            {
                minX = Math.Min(minX, item.Min.X);
                minY = Math.Min(minY, item.Min.Y);
                minZ = Math.Min(minZ, item.Min.Z);
                maxX = Math.Max(maxX, item.Max.X);
                maxY = Math.Max(maxY, item.Max.Y);
                maxZ = Math.Max(maxZ, item.Max.Z);
            }

            // The result is the axis-wise union with an identity transform. Example: boxes
            // spanning X 0..2 and 5..6 give 0..6.
            return new BoundingBoxXYZ
            {
                Min = new XYZ(minX, minY, minZ),
                Max = new XYZ(maxX, maxY, maxZ)
            };
        }

        /// <summary>
        /// 根据详细到单个的bbx包围盒范围
        /// </summary>
        /// <param name="elemnetList"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetMaxBoundingBoxAtView<T>(List<T> elemnetList, View view)
            where T : Element
        {
            // The inverse of this view transform maps model points into the view frame, and the
            // same transform is stored on the result so its Min and Max are read in that frame.
            Transform transform = view.GetTransform();
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            double minZ = double.MaxValue;
            double maxZ = double.MinValue;

            // Each side of the result is padded by range; Min and Max are then divided by
            // accuracy, which at 1 changes nothing.
            double range = 30;
            double accuracy = 1; //精度

            // Each element is measured on its own, so one failure does not stop the loop.
            for (int i = 0; i < elemnetList.Count(); i++)
            {
                var item = elemnetList[i];
                try
                {
                    // Only elements whose view overrides pass CheckElementValidOverride are
                    // counted.
                    if (view.GetElementOverrides(item.Id).CheckElementValidOverride())
                    {
                        var bb = item.get_BoundingBox(null);

                        // Boxes that fail IsConnectVaild are skipped without logging.
                        if (!bb.IsConnectVaild())
                        {
                            continue;
                        }

                        // All eight box corners are mapped into view coordinates through the
                        // inverse view transform before the extremes are updated.
                        foreach (var item2 in GetBoundingBoxConnerPointList(bb).Select(transform.Inverse.OfPoint))
                        {
                        minX = Math.Min(minX, item2.X);
                        minY = Math.Min(minY, item2.Y);
                        minZ = Math.Min(minZ, item2.Z);

                        maxX = Math.Max(maxX, item2.X);
                        maxY = Math.Max(maxY, item2.Y);
                        maxZ = Math.Max(maxZ, item2.Z);
                        }

                        var item3 = transform.Inverse.OfPoint(bb.Max);

                        minX = Math.Min(minX, item3.X);
                        minY = Math.Min(minY, item3.Y);
                        minZ = Math.Min(minZ, item3.Z);

                        maxX = Math.Max(maxX, item3.X);
                        maxY = Math.Max(maxY, item3.Y);
                        maxZ = Math.Max(maxZ, item3.Z);
                    }
                }
                catch (Exception e)
                {
                    // The failing element's id is recorded in the shared
                    // ElementEx.ExceptionAddElementId list and logged, and the loop goes on with
                    // the next element.
                    ElementEx.ExceptionAddElementId.Add(item.Id);

                    e.ToString().WriteToConfigSecure();
                }
            }

            // An empty box is returned when nothing was counted, so min still exceeds max, or when
            // the view-frame X span is under 1. Example: all elements within 0.5 in view X give an
            // empty box.
            if ((minX > maxX || minY > maxY || minZ > maxZ)|| ((maxX-minX)<1))
            {
                return new BoundingBoxXYZ();
            }

            // Example: view-frame X 0..10 gives Min.X −30 and Max.X 40 with range 30.
            return new BoundingBoxXYZ { Min = new XYZ(minX - range, minY - range, minZ - range) / accuracy, Max = new XYZ(maxX + range, maxY + range, maxZ + range) / accuracy, Transform = transform };
        }

        /// <summary>
        /// 获取梁截面的边界线
        /// </summary>
        /// <param name="beam"></param>
        /// <returns></returns>
        public static List<Curve> GetBeamSectProfile(FamilyInstance beam)
        {
            Profile sectbeam; //梁截面位置
            // The list stays empty for every case that does not reach the swept-profile branch.
            var beamProfile = new List<Curve>();
            // A beam whose location is a vertical line (drawn up or down) returns an empty profile immediately.
            if (beam.Location is LocationCurve beamLocation && beamLocation.Curve is Line line &&
                line.Direction.CrossProduct(XYZ.BasisZ).IsZeroLength() == true)
            {
                return beamProfile;
            }

            // Only a section profile that is a SweptProfile gives curves.
            if (beam.CanUseSectionProfile())
            {
                if (beam.GetSectionProfile() is SweptProfile beamSweptProfile)
                {
                    sectbeam = beamSweptProfile.GetSweptProfile();
                    for (int i = 0; i < sectbeam.GetCurves().Count(); i++)
                    {
                        Curve item = sectbeam.GetCurves()[i];

                        // Curves are taken in order while both ends lie exactly at Z 0 in the
                        // profile's own plane; the first curve off that plane stops collection,
                        // and later curves are ignored even if they are planar.
                        if (item.GetEndPoint(0).Z == 0 && item.GetEndPoint(1).Z == 0)
                        {
                            beamProfile.Add(item);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // An empty list is returned for vertical beams, unusable section profiles and
            // non-swept profiles.
            return beamProfile;
        }

        /// <summary>
        /// 获取梁截面的宽度和高度
        /// </summary>
        /// <param name="beam"></param>
        /// <param name="dWidth"></param>
        /// <param name="dHeight"></param>
        public static void GetBeamWidthHeight(FamilyInstance beam, out double dWidth, out double dHeight)
        {
            // The profile lies in its local XY plane, so X gives the width and Y the height.
            List<Curve> beamProfile = GetBeamSectProfile(beam);

            // With an empty profile these start values stay, and the width and height below become
            // MinValue − MaxValue, a huge negative number.
            double dMinX = double.MaxValue;
            double dMinY = double.MaxValue;
            double dMaxX = double.MinValue;
            double dMaxY = double.MinValue;
            // Every tessellated point counts, so a round or arched section counts by its bulge
            // (a drawn circle's two ends are one point).
            foreach (XYZ point in beamProfile.SelectMany(item => item.Tessellate()))
            {
                dMinX = Math.Min(dMinX, point.X);
                dMaxX = Math.Max(dMaxX, point.X);
                dMinY = Math.Min(dMinY, point.Y);
                dMaxY = Math.Max(dMaxY, point.Y);
            }

            // Example: a rectangle from (−0.5, −1) to (0.5, 1) gives width 1 and height 2.
            dWidth = dMaxX - dMinX;
            dHeight = dMaxY - dMinY;
        }

        /// <summary>
        /// 获取梁的侧边线与端部线
        /// </summary>
        /// <param name="beam"></param>
        /// <param name="sideLines"></param>
        /// <param name="duanLines"></param>
        public static Curve GetBeamSideLines(FamilyInstance beam, out List<Curve> sideLines, out List<Curve> duanLines)
        {
            sideLines = new List<Curve>();
            duanLines = new List<Curve>();
            // A beam without a curve location gives null, and the next line then throws to the
            // caller.
            LocationCurve beamLocation = beam.Location as LocationCurve;

            Curve beamaxisCurve = beamLocation.Curve;

            // The first solid with faces, from the instance geometry when there is no top-level one.
            Solid beamSolid = GetElementSolid(beam);
            // beamFace stays null when no face passes the test below, and the method then returns
            // null with both lists empty.
            Face beamFace = null;

            foreach (Face face in beamSolid.Faces)
            {
                // The axis midpoint (normalized parameter 0.5) is projected onto each face. The
                // first face whose projected point lies off the axis curve by more than 0.001 is taken.
                IntersectionResult faceProject = face.Project(beamaxisCurve.Evaluate(0.5, false));
                // A face that cannot take the projection is skipped.
                if (faceProject == null)
                {
                    continue;
                }

                // Faces through the axis itself project the midpoint onto the axis at distance 0
                // and are passed over.
                double depth = beamaxisCurve.Distance(faceProject.XYZPoint);
                if (depth > 0.001)
                {
                    beamFace = face;
                    break;
                }
            }

            if (beamFace == null)
            {
                return null;
            }

            // Every edge of every loop of the chosen face is sorted into one of the two lists.
            foreach (EdgeArray edgeArray in beamFace.EdgeLoops)
            {
                foreach (Edge addEdge in edgeArray)
                {
                    // An edge is kept only when its start point projects onto the chosen face
                    // within 0.002.
                    XYZ xyz = addEdge.AsCurveFollowingFace(beamFace).Evaluate(0.0, true);
                    var project = beamFace.Project(xyz);
                    bool isDepth = false;
                    if (project != null && project.Distance < 0.002)
                    {
                        isDepth = true;
                    }

                    if (!isDepth)
                    {
                        continue;
                    }

                    Curve line = addEdge.AsCurveFollowingFace(beamFace);

                    bool sideLinesParallAxisCurve = false;
                    // Only straight edges can be side lines; curved edges go to the end lines.
                    if (line is Line lin)
                    {
                        // The reference direction is the vector between the axis end points;
                        // IsParallelTo accepts either sense, and for a curved axis this is its
                        // chord.
                        if (lin.Direction.IsParallelTo(beamaxisCurve.GetEndPoint(0)
                                .SubtractionMethod(beamaxisCurve.GetEndPoint(1))))
                        {
                            sideLinesParallAxisCurve = true;
                        }
                    }

                    if (sideLinesParallAxisCurve)
                    {
                        sideLines.Add(line);
                    }
                    else
                    {
                        // Straight edges not parallel to the axis, and all curved edges, are end
                        // lines.
                        duanLines.Add(line);
                    }
                }
            }

            // The returned curve is the first side line in face edge-loop order.
            if (sideLines.Count != 0)
            {
                return sideLines[0];
            }

            return null;
        }

        #region 通过参考点参考包围盒缩放范围，获取周围图元

        #region 模型几何相关

        /// <summary>
        /// 通过参考点参考包围盒获取周围图元 
        /// </summary>
        /// <param name="searchElement">被检测图元</param>
        /// <param name="bbTransform">包围盒的变换</param>
        /// <param name="dXOffset">包围盒延长缩距,注意:此offset是参考当前视图关系,未做坐标系统转化</param>
        /// <param name="dYOffset">包围盒延长缩距,注意:此offset是参考当前视图关系,未做坐标系统转化</param>
        /// <param name="dZOffset">包围盒延长缩距,注意:此offset是参考当前视图关系,未做坐标系统转化</param>
        /// <param name="categorys"></param>
        /// <returns></returns>
        public static List<T> GetRelativeElements_ByBB<T>(Document doc, Element searchElement,
            Transform bbTransform = null, double dXOffset = 0, double dYOffset = 0, double dZOffset = 0,
            List<BuiltInCategory> categorys = null) where T : Element
        {
            //取缩放范围偏移量测试点
            BoundingBoxXYZ bb = searchElement.get_BoundingBox(null);
            // The element's own model bounding box is used, and the element's id is excluded from
            // the result. An element with no box makes the next overload throw at bb.Min.
            return GetRelativeElements_ByBB<T>(doc, bb, searchElement.Id, bbTransform, dXOffset, dYOffset, dZOffset,
                categorys);
        }

        /// <summary>
        /// 通过参考点参考包围盒获取周围图元 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc"></param>
        /// <param name="bb"></param>
        /// <param name="searchId"></param>
        /// <param name="dXOffset">包围盒延长缩距,注意:此offset是参考当前视图关系,未做坐标系统转化</param>
        /// <param name="dYOffset">包围盒延长缩距,注意:此offset是参考当前视图关系,未做坐标系统转化</param>
        /// <param name="dZOffset">包围盒延长缩距,注意:此offset是参考当前视图关系,未做坐标系统转化</param>
        /// <param name="categorys"></param>
        /// <returns></returns>
        public static List<T> GetRelativeElements_ByBB<T>(Document doc, BoundingBoxXYZ bb, ElementId searchId,
            Transform bbTransform = null, double dXOffset = 0, double dYOffset = 0, double dZOffset = 0,
            List<BuiltInCategory> categorys = null) where T : Element
        {
            // The result holds distinct elements of type T near the box, excluding searchId.
            List<T> returnList = new List<T>();

            // Offsets are applied along model axes to Min and Max as stored; bb.Transform is not
            // applied. Example: Min (0,0,0), Max (2,2,3) with offsets 1, 1, 0 give an outline from
            // (−1,−1,0) to (3,3,3).
            var min1 = bb.Min - new XYZ(dXOffset, dYOffset, dZOffset);
            var max1 = bb.Max + new XYZ(dXOffset, dYOffset, dZOffset);

            var outline = new Outline(min1, max1);

            var bbfilter = new BoundingBoxIntersectsFilter(outline);

            var collector = new FilteredElementCollector(doc);
            // The first pass covers the whole document with only the outline test; category
            // filtering comes later.
            ICollection<Element> intersectingElements = collector.WherePasses(bbfilter).ToElements();


            try
            {
                // With bbTransform, each candidate's box is also carried through TransformTo and
                // must still meet the outline.
                if (bbTransform != null)
                {
                    intersectingElements = intersectingElements.Where(i =>
                    {
                        if (i.get_BoundingBox(null) is { } elementBox)
                        {
                            return elementBox.TransformTo(bbTransform).IntersectOutLine(outline);
                        }

                        // Elements without a model bounding box drop out in this branch.
                        return false;
                    }).ToList();
                }

                foreach (Element item in intersectingElements)
                {
                    // IsElementinFace gives a further per-element test against the same outline.
                    if (item.IsElementinFace(outline))
                    {
                        // Categories are only compared when a non-empty list is given; an element
                        // without a Category then throws, and the catch returns the partial list.
                        if (categorys != null && categorys.Any() &&
                            categorys.All(i => item.Category.Id.IntegerValue != (int)i))
                        {
                            continue;
                        }

                        // Elements that are not of type T are dropped.
                        if (doc.GetElement(item.Id) is T element)
                        {
                            // Duplicates by id and the searched element itself are left out.
                            if (!returnList.Select(i => i.Id).Contains(element.Id) &&
                                element.Id != searchId)
                            {
                                returnList.Add(element);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure stops the scan; the elements found so far are returned.
                e.ToString().WriteToConfigSecure();
            }

            return returnList;
        }

        #endregion

        /// <summary>
        /// 获取构件实例的Solid体
        /// </summary>
        /// <param name="element"></param>
        /// <param name="trans"></param>
        /// <returns></returns>
        public static Solid GetElementSolid(Element element, Transform trans = null)
        {
            // Default Options mean no view and the default detail level; the GetElementSolids
            // overload that takes Options lets the caller choose.
            Options opt = new Options();

            GeometryElement geoEle = element.get_Geometry(opt);
            var geo_enum = geoEle.GetEnumerator();

            // Only the first GeometryInstance is used; top-level solids next to it are then
            // ignored.
            while (geo_enum.MoveNext())
            {
                // The first GeometryInstance replaces the whole geometry with its instance geometry,
                // placed where the instance stands.
                if (geo_enum.Current is GeometryInstance)
                {
                    geoEle = (geo_enum.Current as GeometryInstance).GetInstanceGeometry();
                    break;
                }
            }

            Solid outPutSolid = null;

            // The second pass scans either the instance geometry or the original top-level
            // geometry.
            geo_enum = geoEle.GetEnumerator();

            while (geo_enum.MoveNext())
            {
                if (geo_enum.Current is Solid solid)
                {
                    // outPutSolid takes each solid in turn, so when no solid has faces, the last
                    // faceless solid is returned untransformed, and null if there were no solids.
                    outPutSolid = solid;
                    FaceArray faceArray = outPutSolid.Faces;

                    // Example: geometry holding an empty solid and then a six-faced one returns
                    // the transformed six-faced solid.
                    if (faceArray.Size != 0)
                    {
                        if (trans == null)
                        {
                            trans = Transform.Identity;
                        }

                        // CreateTransformed returns a new solid; with Identity it sits where the
                        // source was, otherwise it is moved by trans.
                        outPutSolid = SolidUtils.CreateTransformed(solid, trans);
                        break;
                    }
                }
            }


            return outPutSolid;
        }

        /// <summary>
        /// 获取构件实例的Solid体-复数Solid
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<Solid> GetElementSolids(Element element, Transform trans = null)
        {
            // Unlike GetElementSolid, every solid with faces is kept, each moved by the same
            // transform.
            List<Solid> returnList = new List<Solid>();

            Options opt = new Options();

            GeometryElement geoEle = element.get_Geometry(opt);

            var geo_enum = geoEle.GetEnumerator();


            // As in GetElementSolid, the first GeometryInstance replaces the top-level geometry.
            while (geo_enum.MoveNext())
            {
                if (geo_enum.Current is GeometryInstance geometryInstance)
                {
                    geoEle = geometryInstance.GetInstanceGeometry();
                    break;
                }
            }

            geo_enum = geoEle.GetEnumerator();

            while (geo_enum.MoveNext())
            {
                if (geo_enum.Current is not Solid solid)
                {
                    continue;
                }

                FaceArray faceArray = solid.Faces;

                // Solids without faces are skipped, so the list can be empty but is never null.
                if (faceArray.Size == 0) continue;
                if (trans == null)
                {
                    trans = Transform.Identity;
                }

                Solid outPutSolid = SolidUtils.CreateTransformed(solid, trans);
                returnList.Add(outPutSolid);
            }


            return returnList;
        }

        /// <summary>
        /// 获取构件实例的Solid体-复数Solid
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<Solid> GetElementSolids(Element element, Options opt, Transform trans = null)
        {
            // This overload matches the one above except that the caller's Options control view
            // and detail level.
            List<Solid> returnList = new List<Solid>();

            GeometryElement geoEle = element.get_Geometry(opt);
            var geo_enum = geoEle.GetEnumerator();

            while (geo_enum.MoveNext())
            {
                if (geo_enum.Current is GeometryInstance geometryInstance)
                {
                    geoEle = geometryInstance.GetInstanceGeometry();
                    break;
                }
            }

            geo_enum = geoEle.GetEnumerator();

            while (geo_enum.MoveNext())
            {
                if (geo_enum.Current is not Solid solid)
                {
                    continue;
                }

                FaceArray faceArray = solid.Faces;

                if (faceArray.Size == 0) continue;
                if (trans == null)
                {
                    trans = Transform.Identity;
                }

                Solid outPutSolid = SolidUtils.CreateTransformed(solid, trans);
                returnList.Add(outPutSolid);
            }

            return returnList;
        }


        /// <summary>
        /// 获取房间Soild体
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="room"></param>
        /// <param name="option">房间边界选项：不计算墙饰面Top ，计算墙饰面CenterLine</param>
        /// <returns></returns>
        public static Solid GetRoomSolid(Document doc, Room room, SpatialElementBoundaryOptions option)
        {
            SpatialElementGeometryCalculator calculator = new(doc, option);
            // The calculation runs outside the try, so its exceptions reach the caller.
            SpatialElementGeometryResults results = calculator.CalculateSpatialElementGeometry(room);
            // The returned solid comes from the geometry calculator, bounded as the option says.
            Solid roomSolid = results.GetGeometry();
            try
            {
                //房间边界的轮廓线
                IList<IList<BoundarySegment>> roomSegments = room.GetBoundarySegments(option);

                // The boundary segments are fetched with the same option as the solid and passed
                // to InstanceExtension.GetExtrusionAndBaseZ.
                if (roomSegments != null)
                {
                    InstanceExtension.GetExtrusionAndBaseZ(roomSegments);
                }


                return roomSolid;
            }
            catch (Exception e)
            {
                // A boundary failure is logged, and the already computed solid is still returned.
                e.ToString().WriteToConfigSecure();
            }

            return roomSolid;
        }

        #endregion
    }
}
