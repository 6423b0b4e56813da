/*
 * Finds the elements reachable from a host element by repeated bounding-box searches, and keeps
 * each one's planar faces that lie in the selected face's plane. Run builds a one-use searcher;
 * its constructor fixes the face plane, categories, range and ignore callback.
 * GetAllFacesInOtherElement then starts a recursive box search from the host's box, with
 * SearchedIds shared across the recursion so each element is taken once. It then filters each
 * found element's faces for coplanarity. AnalyseConnectedFaceListAndGetCurveList splits that
 * result into elements and faces and merges it into outline curves.
 */
using Autodesk.Revit.DB;
using HWGeomToolKit.Geom;
using HWGeomToolKit.Test;
using SybeZa.GeometricTool;
using SybeZa.RevitTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using TransHWPlugin;
using Line = Autodesk.Revit.DB.Line;
using View = Autodesk.Revit.DB.View;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 选择与当前选择面在同一高程的所有墙梁板
    /// </summary>
    public class SearchNeighborFacesOnSamePlane
    {
        /// <summary>
        /// 从当前结果中查找元素所在的主体面信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AnalyseConnectedFaceListAndGetCurveList(Autodesk.Revit.DB.Document doc, Element selectedElement, PlanarFace planarFace,
            ref List<Curve> curveList, ref List<Element> connectedElements, ref List<PlanarFace> selectedFaceList,
            List<BuiltInCategory> categorys = null, Func<Element, bool> isIngoreElement = null)
        {
            // No view is passed, so visibility isn't checked, and double.MaxValue switches the
            // distance limit off; the host element itself is in the result when it has a face in
            // the plane.
            List<Tuple<Element, List<PlanarFace>>> infos =
                Run(doc, null, selectedElement, planarFace, double.MaxValue, categorys, isIngoreElement);

            connectedElements = infos.Select(a => a.Item1).ToList();

            // Faces that compare equal are kept once, so this list can be shorter than the sum of
            // the per-element face lists.
            selectedFaceList = infos.SelectMany(a => a.Item2).Distinct().ToList();

            // The outline of the connected faces: their edges that no other of them shares.
            List<Tuple<Element, List<PlanarFace>>> validInfos = null;
            curveList = CurveLoopOverLapAlgorithm.MergeConnectedPlanarFaceListByOutLoop(planarFace, infos, ref validInfos);
        }

        /// <summary>
        /// 查找c_SelectionReference选择面所在的主体, 同时查找出与主体面同平面的所有平面
        /// [行为要求] 墙族/梁族/板族的关联几何会相周围关联, 但是却不会影响周围元素
        /// 但具体问题具体分析, 已特殊说明:
        /// 涉及到立面图/剖面图的情况下, 关联图素的选择处理将会涉及到特殊处理
        /// </summary>
        /// <param name="face">选取的面, 用于给出平面信息</param>
        /// <param name="range">搜索范围的直径, 默认取最大值</param>
        /// <param name="isIngoreElement">用于决定是否忽略掉某个元素的查找, 返回false表示按正常逻辑执行</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Tuple<Element, List<PlanarFace>>> Run(Autodesk.Revit.DB.Document doc, View activeView, Element host, PlanarFace face, double range,
            List<BuiltInCategory> categorys, Func<Element, bool> isIngoreElement = null)
        {
            // A fresh searcher per call keeps SearchedIds and SearchedInfos of one search out of
            // the next.
            SearchNeighborFacesOnSamePlane searcher = new SearchNeighborFacesOnSamePlane(doc, activeView, host, face, range, categorys, isIngoreElement);
            searcher.GetAllFacesInOtherElement();
            // SearchedInfos is created empty in the constructor, so the result is never null.
            return searcher.SearchedInfos.Count == 0 ? new List<Tuple<Element, List<PlanarFace>>>() : searcher.SearchedInfos;
        }

        /// <summary>
        /// Ids of every element any box search has returned so far; lx rejects them, which stops
        /// the recursion from revisiting an element and keeps each element once in the result.
        /// </summary>
        private List<ElementId> SearchedIds { get; set; }
        private Plane FacePlane { get; set; }
        private Element HostElement { get; set; }
        private PlanarFace HostFace { get; set; }
        /// <summary>
        /// Largest distance, in model coordinate units, from HostFace.Origin to a box that may
        /// still be searched; double.MaxValue means no limit.
        /// </summary>
        private double Range { get; set; }
        private Autodesk.Revit.DB.Document m_Doc { get; set; } = null;
        private View m_ActiveView { get; set; } = null;
        private List<BuiltInCategory> Categorys { get; set; } = null;

        /// <summary>
        /// 当前查找到的结果(元素+与选择面物体同高程的面)
        /// </summary>
        private List<Tuple<Element, List<PlanarFace>>> SearchedInfos { get; set; } = null;

        /// <summary>
        /// 返回true: 代表这个编辑需要忽略掉搜索; 返回false: 代表沿用默认查找机制
        /// </summary>
        private Func<Element, bool> IsIngoreElement { get; set; } = null;

        /// <summary>
        /// 查找c_SelectionReference选择面所在的主体, 同时查找出与主体面同平面的所有平面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SearchNeighborFacesOnSamePlane(Autodesk.Revit.DB.Document doc, View activeView, Element host, PlanarFace face, double? range = null
            , List<BuiltInCategory> categorys = null, Func<Element, bool> isIngoreElement = null)
        {
            m_ActiveView = activeView;
            m_Doc = doc;
            HostElement = host;
            FacePlane = face.GetPlane();
            HostFace = face;
            SearchedIds = new List<ElementId>();
            SearchedInfos = new List<Tuple<Element, List<PlanarFace>>>();
            // Categorys is assigned inside this condition; a null list from the caller is replaced
            // by the default one below, covering walls, floors, columns, roofs, stairs and their
            // parts, among others.
            if ((HostElement is Autodesk.Revit.DB.Plane == false)
                && ((Categorys = categorys) == null))
            {
                //default
                BuiltInCategory[] defaultCategorys = new BuiltInCategory[]
                { BuiltInCategory.OST_Walls,
                  BuiltInCategory.OST_Floors,
                  BuiltInCategory.OST_Columns,
                  BuiltInCategory.OST_Roofs,
                  BuiltInCategory.OST_CLines,
                  BuiltInCategory.OST_CurtainWallMullions,
                  BuiltInCategory.OST_StructuralColumns,
                  BuiltInCategory.OST_Fascia,
                  BuiltInCategory.OST_Gutter,
                  BuiltInCategory.OST_Stairs,
                  BuiltInCategory.OST_StairsLandings,
                  BuiltInCategory.OST_StairsRailing,
                  BuiltInCategory.OST_StairsRailingBaluster,
                  BuiltInCategory.OST_StairsStringers,
                  BuiltInCategory.OST_StairsSupports,
                  BuiltInCategory.OST_StairsTreads,
                  BuiltInCategory.OST_StairsRuns
                };
                Categorys = defaultCategorys.ToList();
            }
            this.IsIngoreElement = isIngoreElement;
            // A null range, the constructor's default, means unlimited.
            this.Range = range == null ? double.MaxValue : range.Value;
        }

        /// <summary>
        /// 递归拾取
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SearchElementByBounddingBox(BoundingBoxXYZ boundingBox, Element currentElement, ref List<Element> neighborElements)
        {
            #region 检查范围

            // When Range equals double.MaxValue within MathTool's precision the distance test is
            // skipped and every box is searched.
            if (!MathTool.isEqualWithPrecision(Range, double.MaxValue))
            {
                // The box's point nearest the face origin is measured, so a box holding the origin
                // is at distance 0. For example, a box from (3,4,0) up, with the origin at (0,0,0),
                // is at distance 5.
                XYZ o = HostFace.Origin, n = boundingBox.Min, x = boundingBox.Max;
                XYZ l = new XYZ(Math.Min(Math.Max(o.X, n.X), x.X), Math.Min(Math.Max(o.Y, n.Y), x.Y), Math.Min(Math.Max(o.Z, n.Z), x.Z));
                if (Math.Sqrt((l.X - HostFace.Origin.X) * (l.X - HostFace.Origin.X) + (l.Y - HostFace.Origin.Y) * (l.Y - HostFace.Origin.Y) + (l.Z - HostFace.Origin.Z) * (l.Z - HostFace.Origin.Z)) > Range)
                {
                    // A box beyond Range is not searched, so elements reachable only through it
                    // are not found either.
                    return;
                }
            }

            #endregion

            // Any exception in this level's search or loop is swallowed: the search from this box
            // stops, and elements already added are kept.
            try
            {
                // Candidates are elements of Categorys found for this box; lx drops those already
                // found, import instances, elements without a category and, when a view is set,
                // those not visible in it.
                List<Element> elementsToSearch = NeighbourElementSearcher.SearchElementByBounddingBox(
                    m_Doc, boundingBox,
                    Abstract3_AutoDoorAddinBaseSettingsOfElevation.nrc,
                    false, Categorys).Where(lx).ToList();

                if (elementsToSearch.Count == 0) return;

                // Ids are recorded before recursing, so a later overlapping box cannot return
                // these elements again; this is what makes the recursion end.
                SearchedIds.AddRange(elementsToSearch.ConvertAll(a => a.Id));

                //1, 当前结果合并到结果集合
                neighborElements.AddRange(elementsToSearch);

                //2, 递归循环往下搜索: 以搜索到的每个元素作为主体递归
                foreach (Element curElement in elementsToSearch)
                {
                    // An ignored element stays in the result; only its own box is not used to
                    // search further.
                    if (IsIngoreElement != null && IsIngoreElement(curElement)) continue;
                    SearchElementByBounddingBox(curElement.GetBoundingBoxXYZ(), curElement, ref neighborElements);
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllFacesInOtherElement()
        {
            List<Element> elementsToSearch = new List<Element>();
            BoundingBoxXYZ hostBox = HostElement.GetBoundingBoxXYZ();
            // With no host bounding box nothing is searched and Run returns an empty list.
            if (hostBox == null) return;
            SearchElementByBounddingBox(hostBox, HostElement, ref elementsToSearch);

            foreach (Element element in elementsToSearch)
            {
                List<Face> faces = GeometricTool.FaceExtension.GetAllFacesInElement(element);
                if (faces == null) continue;

                // 与选择面共面的面
                List<PlanarFace> planarFaces = faces.Select(a => a as PlanarFace).Where(a => a != null)
                    .Where(a => GeometricTool.FaceExtension.GetPlanarFaceNormal(a).AngleTo(FacePlane.Normal) < Math.PI / 180
                        && GeometricTool.PlaneExtension.Project(FacePlane, a.Origin, false).DistanceTo(a.Origin) < MathTool.mmToRevit(1))
                    .ToList();
                // A face is kept when its normal is within one degree (PI/180) of the plane
                // normal, so faces pointing the opposite way are left out, and when its origin
                // lies under 1 mm from the plane; for example, a parallel face 0.5 mm off passes
                // and one 2 mm off does not. Elements with no such face get no entry.
                if (planarFaces.Count == 0) continue;

                // The host element is among them: its own box search finds it, as lx does not
                // leave its id out.
                SearchedInfos.Add(new Tuple<Element, List<PlanarFace>>(element, planarFaces));
            }
        }

        /// <summary>
        /// 检查是否为空, 是否被绘制显示, 是否为当前元素
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private bool lx(Element a)
        {
            // SearchedIds is scanned linearly, so each check costs time in proportion to the
            // number of elements found so far.
            return SearchedIds.Exists(b => b == a.Id) == false
                && (a is ImportInstance) != true
                && a.Category != null
                && (m_ActiveView == null || RevitViewTool.GetElementVisibilityInView(m_ActiveView, a));
        }
    }
}
