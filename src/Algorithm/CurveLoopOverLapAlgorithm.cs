/*
 * Finds where the boundary curves of planar faces overlap the boundary curves of neighbouring
 * faces, and returns the curves that are not shared. MergeConnectedPlanarFaceListByOutLoop wraps
 * each non-null PlanarFace in an AnalysePlanarFace. That class splits the face into curve loops
 * and wraps each loop in a CurveLoopOverlapData, which holds one CurveOverLapData per curve. Each
 * adjacent pair from AnalyseUtil.GetRelativeRelations is compared in both directions, so overlap
 * records build up inside the per-curve objects of both faces. The whole-loop IsFull flags change
 * only when UpdateData runs, so they must be refreshed after processing. Faces that own a group of
 * related faces are then dropped, and the rest give their unshared curves.
 */
using Autodesk.Revit.DB;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// 曲线环的重叠数据
    /// 作为该曲线环与其他曲线环的重叠数据的管理类
    /// </summary>
    public partial class CurveLoopOverlapData
    {
        /// <summary>
        /// 是否正反重叠
        /// 认为两个曲线环方向相反，正反套的部分，谁为主方向，谁为处理方向都重叠
        /// </summary>
        public bool IsCareResverseOverLap { get; set; }
        /// <summary>
        /// 整个曲线环是否全部重叠
        /// </summary>
        public bool IsFull { get; set; }
        /// <summary>
        /// 当前判断的主曲线环，后续的重叠判断都基于该曲线环
        /// </summary>
        public CurveLoop MainCurveLoop { get; set; }
        /// <summary>
        /// 曲线环的每条线的重叠情况列表
        /// </summary>
        public List<CurveOverLapData> CurveOverLapDataList { get; set; } = new List<CurveOverLapData>();
        /// <summary>
        /// 构造函数，传入主曲线环，传入是否考虑反向重叠
        /// </summary>
        /// <param name="mainCurveLoop"></param>
        public CurveLoopOverlapData(CurveLoop mainCurveLoop, bool isCareResverseOverLap = true)
        {
            // A null or near-zero-length loop (under 0.01) leaves every property at its default:
            // no curves, so nothing of it is covered or reported.
            if (mainCurveLoop is null || mainCurveLoop.GetExactLength() < 0.01)
            {
                return;
            }

            MainCurveLoop = mainCurveLoop;
            IsCareResverseOverLap = isCareResverseOverLap;

            // MainCurveLoop and IsCareResverseOverLap must be set before this call, because every
            // per-curve record is built from them.
            InitCurveOverLapDataList();
        }

        /// <summary>
        /// 初始化曲线环的重叠数据列表
        /// </summary>
        private void InitCurveOverLapDataList()
        {
            // A new list replaces the old one, so calling this again would discard every overlap
            // record gathered so far.
            var curveOverLapList = new List<CurveOverLapData>();

            foreach (Curve item in MainCurveLoop)
            {
                // Each curve of the loop gets its own record, and all of them share the loop's
                // reverse-overlap setting.
                var curveOverLapData = new CurveOverLapData(item, IsCareResverseOverLap);
                curveOverLapList.Add(curveOverLapData);
            }

            CurveOverLapDataList = curveOverLapList;
        }
        /// <summary>
        /// 获取另一曲线环与本曲线环的重叠信息
        /// 如果有的话，重叠的线会放置在各个曲线的内部成员里
        /// </summary>
        /// <param name="otherCurveLoop"></param>
        /// <returns></returns>
        public bool TryProcessCurveLoop(CurveLoop otherCurveLoop)
        {
            // A null loop, or one shorter than 1e-5, reports no overlap and leaves every per-curve
            // record as it was.
            if (otherCurveLoop is null || otherCurveLoop.GetExactLength() < 1e-5)
            {
                return false;
            }

            bool isOverLap = false;

            // There is no early exit: every curve is offered the other loop so each one stores its
            // own overlapping parts. The result is true if any single curve reported overlap.
            foreach (var item in CurveOverLapDataList)
            {
                if (item.TryProcessCurveLoop(otherCurveLoop))
                {
                    isOverLap = true;
                }
            }

            return isOverLap;
        }

        /// <summary>
        /// 获取另一曲线与本曲线环的重叠信息，如果有的话，重叠的线会放置在各个曲线的内部成员里
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public bool TryProcessCurve(Curve curve)
        {
            // This works like TryProcessCurveLoop but for a single curve: a null or near-zero
            // curve returns false, and otherwise every curve record is tried.
            if(curve is null || curve.Length < 1e-5)
            {
                return false;
            }

            bool isOverLap = false;

            foreach (var item in CurveOverLapDataList)
            {
                if (item.TryProcessCurve(curve))
                {
                    isOverLap = true;
                }
            }

            return isOverLap;
        }

        /// <summary>
        /// 重新计算是否全部重合
        /// </summary>
        public void ReCalculateOverlapLength()
        {
            // This only delegates to each curve record; the loop's own IsFull changes only when
            // UpdateData runs afterwards.
            CurveOverLapDataList.ForEach(a => a.ReCalculateOverlapLength());
        }


        /// <summary>
        /// 获取重叠的曲线
        /// 普通的曲线依然按照普通的曲线返回，合并会使用本类其他函数的
        /// </summary>
        /// <returns></returns>
        public List<Curve> GetOverLapCurveList()
        {
            var overLapCurveList = new List<Curve>();

            foreach (var item in CurveOverLapDataList)
            {
                // Overlapping pieces are concatenated curve by curve in loop order, so the result
                // follows the loop's traversal.
                overLapCurveList.AddRange(item.GetOverLapCurveList());
            }

            return overLapCurveList;
        }

        /// <summary>
        /// 获取未重叠的曲线
        /// </summary>
        /// <returns></returns>
        public List<Curve> GetNotOverLapCurveList()
        {
            var notOverLapCurveList = new List<Curve>();

            foreach (var item in CurveOverLapDataList)
            {
                // The unshared pieces of every curve are gathered in loop order; this is what the
                // face-level result is built from.
                notOverLapCurveList.AddRange(item.GetNotOverLapCurveList());
            }

            return notOverLapCurveList;
        }

        /// <summary>
        /// 获取重叠的曲线（在另一个曲线上的，另一个曲线方向转化成与该曲线一致，以方便计算）
        /// </summary>
        /// <returns></returns>
        public List<Curve> GetOverLapCurveListOnAnotherCurve()
        {
            var overLapCurveOnAnotherCurveList = new List<Curve>();

            foreach (var item in CurveOverLapDataList)
            {
                // Each entry is the matching piece taken from the other curve, in the direction of
                // this loop's curve, as reported by each curve record.
                overLapCurveOnAnotherCurveList.AddRange(item.GetOverLapCurveListOnAnotherCurve());
            }

            return overLapCurveOnAnotherCurveList;
        }

        /// <summary>
        /// 更新整个曲线环是否全部重叠
        /// </summary>
        public void UpdateData()
        {
            // IsFull is true when no curve record is un-full. An empty list, as left by a null or
            // very short loop, also gives true because Exists finds nothing. For example, four
            // edges that are all full give true, but one partial edge gives false.
            IsFull = !CurveOverLapDataList.Exists(a => !a.IsFull);
        }

        /// <summary>
        /// 判断两个曲线环，在相同法向量情况下，是否为一个线
        /// </summary>
        /// <param name="loopA"></param>
        /// <param name="loopB"></param>
        /// <returns></returns>
        public static bool IsSameCurveLoop(CurveLoop loopA, CurveLoop loopB)
        {
            // 曲线个数不同
            if (loopA.Count() != loopB.Count()) { return false; }

            // The wrapper over loopA is built with reverse overlap passed as false, so loopB's
            // curves are matched under that setting.
            CurveLoopOverlapData curveLoopOverlapData = new CurveLoopOverlapData(loopA, false);

            // Every curve of loopB must overlap some curve of loopA, and the first one that
            // doesn't returns false. For example, two squares with the same four edges pass both
            // the count check and this loop.
            foreach (Curve curve in loopB)
            {
                if(curveLoopOverlapData.TryProcessCurve(curve) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// 将平面拆分为曲线环（带洞或者不带洞），并记录曲线环的重叠信息
    /// </summary>
    class AnalysePlanarFace
    {
        /// <summary>
        /// 面在所属元素的第几个
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 存储曲线环，将面拆成一系列曲线环，只返回平面（曲线）
        /// </summary>
        public List<Loop_LoopsData> TupleLoops { get; set; }
        /// <summary>
        /// 分析的结果
        /// 记录当前曲线环的每个曲线与另一外平面的所有线是否是重叠的
        /// 如果有重叠的线，会存储在重叠的线的OverLapCurves列表里
        /// </summary>
        public List<CurveLoopOverlapData> OverlapDatas { get; set; }

        /// <summary>
        /// 给某个平面赋值，所有与该平面重复的曲线都会记录在里面
        /// </summary>
        /// <param name="planarFace"></param>
        public AnalysePlanarFace(PlanarFace planarFace, int index)
        {
            // A null face leaves TupleLoops and OverlapDatas null and Index at 0.
            if (planarFace is null)
            {
                return;
            }

            // 平面的曲线环是从大到小的，第一个是外部平面，可能不止一个，解决沙发可能不是封闭的
            TupleLoops = GetFaceCurveLoopTupleList(planarFace);

            // 初始化变量
            var loopList = TupleLoops.Select(a => CurveLoopTool.ConvertComplexCurveLoopToSimple(a.outLoop)).Concat(TupleLoops.SelectMany(a => a.inLoops))
                .Select(a => CurveLoopTool.ConvertComplexCurveLoopToSimple(a)).ToList();

            // Reverse overlap is on: a shared edge runs opposite ways in two neighbouring faces.
            OverlapDatas = loopList.Select(a => new CurveLoopOverlapData(a, true)).ToList();

            // 判断每个线环 - 曲线 状态（重叠状态或者在板另外的端）
            OverlapDatas.ForEach(a => a.UpdateData());

            // Index is the face's position in the caller's list, and later steps use it to match
            // adjacency-pair indices to faces.
            Index = index;

            return;
        }

        /// <summary>
        /// 将另一个平面的曲线环与此张平面的曲线环比较
        /// 此函数作为后续曲线环重叠检测的核心算法，修改时要非常小心！！！
        /// </summary>
        /// <param name="other"></param>
        public bool TryProcessCurveLoop(AnalysePlanarFace other)
        {
            bool isOverLap = false;

            // Every loop of this face, holes included, is checked against every loop of the other
            // face. Only this face's records change; the other face is just read through its
            // MainCurveLoop, so callers run it both ways.
            foreach (var item in OverlapDatas)
            {
                foreach (var otherItem in other.OverlapDatas)
                {
                    if (item.TryProcessCurveLoop(otherItem.MainCurveLoop))
                    {
                        isOverLap = true;
                    }
                }
            }

            return isOverLap;
        }

        /// <summary>
        /// 更新每个曲线环是否全部重叠
        /// </summary>
        public void UpdateData()
        {
            // Run this after the TryProcessCurveLoop calls so that each loop's IsFull reflects the
            // overlaps found.
            OverlapDatas.ForEach(a => a.UpdateData());
        }

        /// <summary>
        /// 获取当前平面的独立曲线
        /// </summary>
        /// <returns></returns>
        public List<Curve> GetNotOverLapCurveList()
        {
            // Unshared curves come from every loop of the face, outer loops and hole loops alike.
            var notOverLapList = new List<Curve>();

            foreach (var item in OverlapDatas)
            {
                notOverLapList.AddRange(item.GetNotOverLapCurveList());
            }

            return notOverLapList;
        }

        /// <summary>
        /// 获取平面曲线环列表
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        private static List<Loop_LoopsData> GetFaceCurveLoopTupleList(PlanarFace face)
        {
            List<Loop_LoopsData> _loopsDataList = new List<Loop_LoopsData>();

            IList<CurveLoop> _CurveLoops_outLoop = null;
            IList<IList<Autodesk.Revit.DB.CurveLoop>> _inCurveLoops = null;

            // 通过face.EdgeLoops获取平面曲线环CurveLoop
            EdgeArrayArray _EdgeArrays = face.EdgeLoops;
            // When the face reports no edge loops, the loops are taken from the face's curve-loop
            // methods instead, with the holes fetched separately.
            if (_EdgeArrays.Size == 0)
            {
                _CurveLoops_outLoop = face.GetEdgesAsCurveLoops();
                _inCurveLoops = face.GetHoleCurveLoops();
                // The flag is true only if every outer loop winds counterclockwise about +Z.
                bool _CurveLoops_outLoop_NoInit = _CurveLoops_outLoop.All(cl => cl.IsCounterclockwise(new XYZ(0, 0, 1)));
                foreach (var _CurveLoop_outLoop_NoInit in _CurveLoops_outLoop)
                {
                    // When the windings are mixed, each counterclockwise loop is flipped so that
                    // all of them run clockwise about +Z. For example, if A is counterclockwise
                    // and B is clockwise, the flag is false, so A is flipped and B is kept. When
                    // all loops are counterclockwise, none is flipped.
                    if (_CurveLoops_outLoop_NoInit == false &&
                        _CurveLoop_outLoop_NoInit.IsCounterclockwise(new XYZ(0, 0, 1)) == true)
                    {
                        //绕法错乱时倒置曲线环 会影响到最外层带洞曲线环绕法修正
                        _CurveLoop_outLoop_NoInit.Flip();
                    }
                    // Every outer loop is paired with the full flattened list of the face's hole
                    // loops, so each entry carries the same holes.
                    List<CurveLoop> _inCurveLoops_NoInit = new List<CurveLoop>();
                    foreach (var _inCurveLoop_NoInit in _inCurveLoops)
                    {
                        _inCurveLoops_NoInit.AddRange(_inCurveLoop_NoInit);
                    }
                    _loopsDataList.Add(new Loop_LoopsData(_CurveLoop_outLoop_NoInit, _inCurveLoops_NoInit));
                }
                return _loopsDataList;
            }
            else
            {
                // Each edge array becomes its own entry, holes included.
                foreach (EdgeArray _EdgeArray in _EdgeArrays)
                {
                    CurveLoop _outCurveLoop_HaveInit_Temp = _EdgeArray.ToCurveLoop();
                    // The winding is recorded before merging so it can be restored if merging
                    // reverses it.
                    bool _outCurveLoop_NoInit = _outCurveLoop_HaveInit_Temp.IsCounterclockwise(new XYZ(0, 0, 1));
                    try
                    {
                        // If either merge or the winding check throws, the exception is dropped
                        // and the loop is added in whatever state it reached.
                        _outCurveLoop_HaveInit_Temp.MergeCurveListToCurveLoop(face.AsMergedCurveLoop());
                        _outCurveLoop_HaveInit_Temp.MergeCurveListToCurveLoop(face.AsMergedCurveLoopCompareRigorously());
                        // This restores the pre-merge winding, so the merge never changes a loop's
                        // direction.
                        if (_outCurveLoop_HaveInit_Temp.IsCounterclockwise(new XYZ(0, 0, 1)) != _outCurveLoop_NoInit)
                        {
                            _outCurveLoop_HaveInit_Temp.Flip();
                        }
                    }
                    catch
                    {
                    }
                    // The edge arrays hold the holes too, so no hole list is added to them.
                    _loopsDataList.Add(new Loop_LoopsData(_outCurveLoop_HaveInit_Temp, new List<CurveLoop>()));
                }
                return _loopsDataList;
            }
        }
    }
    /// <summary>
    /// 曲线环重叠算法
    /// </summary>
    public class CurveLoopOverLapAlgorithm
    {
        /// <summary>
        /// 计算出每一个平面项目内的相邻的平面在重叠曲线环上的关系
        /// </summary>
        /// <param name="analysePlanarFaceList"></param>
        /// <param name="relativeIndexPairList"></param>
        private static void CalculateOverlapInfoByCurveLoops(ref List<AnalysePlanarFace> analysePlanarFaceList,
            ref List<Tuple<int, int>> relativeIndexPairList)
        {
            // Pairs are processed in list order, and each one adds to records left by earlier
            // pairs.
            for (int i = 0; i < relativeIndexPairList.Count; i++)
            {
                // i为平面相邻数据的索引
                int index0 = relativeIndexPairList[i].Item1;
                int index1 = relativeIndexPairList[i].Item2;

                // Only the upper bound is tested, so an index is "found" whenever it is below the
                // list count.
                bool findIndex0 = index0 < analysePlanarFaceList.Count;
                bool findIndex1 = index1 < analysePlanarFaceList.Count;
                // A pair is skipped when either index is out of range.
                bool cannotFindIndex = !(findIndex0 && findIndex1);

                if (cannotFindIndex)
                {
                    continue;
                }

                AnalysePlanarFace analyseFace0 = findIndex0 ? analysePlanarFaceList[index0] : new AnalysePlanarFace(null, index0);
                AnalysePlanarFace analyseFace1 = findIndex1 ? analysePlanarFaceList[index1] : new AnalysePlanarFace(null, index1);

                // Both faces of the pair record the edges they share.
                analyseFace0.TryProcessCurveLoop(analyseFace1);
                // The second call is needed because each call updates only its own face's records.
                analyseFace1.TryProcessCurveLoop(analyseFace0);
            }
        }

        /// <summary>
        /// 通过曲线环的线计算出合并轮廓上的线
        /// </summary>
        /// <param name="mainFace"></param>
        /// <param name="elementPlanarFaceTuples"></param>
        /// <returns></returns>
        public static List<Curve> MergeConnectedPlanarFaceListByOutLoop(PlanarFace mainFace, List<Tuple<Element, List<PlanarFace>>> elementPlanarFaceTuples, 
            ref List<Tuple<Element, List<PlanarFace>>> validelementPlanarFaceTuples)
        {
            //  创建有曲线环重叠关联的数组 记录每个元素有哪些平面能和对面平面一起参与重叠算法
            List<Tuple<int, List<int>>> hideRefIndexList = new List<Tuple<int, List<int>>>();

            // A null list passed in is replaced with a new one. An existing list is appended to
            // and not cleared.
            validelementPlanarFaceTuples = validelementPlanarFaceTuples ?? new List<Tuple<Element, List<PlanarFace>>>();

            // 所有平面整理成分析平面（每个安装物件的相关联面）
            List<AnalysePlanarFace> originAnalysePlanarFaceList = new List<AnalysePlanarFace>();
            foreach (var analysePlanaTuple in elementPlanarFaceTuples)
            {
                foreach (PlanarFace planarFace in analysePlanaTuple.Item2)
                {
                    // Null faces are skipped without taking up an index, so each Index equals the
                    // face's position in originAnalysePlanarFaceList. For example, [f0, null, f2]
                    // gives indices 0 and 1.
                    if(planarFace == null)
                    {
                        continue;
                    }
                    // Count is read before Add, which is what makes Index equal to the face's
                    // position in the list.
                    originAnalysePlanarFaceList.Add(new AnalysePlanarFace(planarFace, originAnalysePlanarFaceList.Count));
                }
            }

            // 计算出相邻面的关系，得到下标（非重复关系）
            List<Tuple<int, int>> relativeIndexPairList = AnalyseUtil.GetRelativeRelations(originAnalysePlanarFaceList);

            // 计算出每一个面（有限个）平面上相邻的平面（无限）在重叠曲线环上的关系
            CalculateOverlapInfoByCurveLoops(ref originAnalysePlanarFaceList, ref relativeIndexPairList);

            // 过滤掉被重叠的曲线列表
            List<AnalysePlanarFace> validAnalysePlanarFaces = new List<AnalysePlanarFace>();
            // Because Index equals position, this copies the faces in their original order.
            for (int i = 0; i < originAnalysePlanarFaceList.Count; i++)
            {
                validAnalysePlanarFaces.AddRange(originAnalysePlanarFaceList.Where(a => a.Index == i));
            }

            //  创建有曲线环重叠关联的数组 记录每个元素有哪些平面能和对面平面一起参与重叠算法
            for (int i = 0; i < relativeIndexPairList.Count; i++)
            {
                // Since Index equals position, these lookups return the pair's own indices for any
                // index in range, and -1 otherwise.
                int resultIndex0 = originAnalysePlanarFaceList.FindIndex(a => a.Index == relativeIndexPairList[i].Item1);
                int resultIndex1 = originAnalysePlanarFaceList.FindIndex(a => a.Index == relativeIndexPairList[i].Item2);

                // This searches for a group owned by either face of the pair that already holds
                // the other face.
                int hideRefIndex0 = hideRefIndexList.FindIndex(a => a.Item2.Exists(b => b == resultIndex1) && a.Item1 == resultIndex0);
                int hideRefIndex1 = hideRefIndexList.FindIndex(a => a.Item2.Exists(b => b == resultIndex0) && a.Item1 == resultIndex1);

                bool bFoundOwner = hideRefIndex0 >= 0 || hideRefIndex1 >= 0;

                if (bFoundOwner)
                {
                    // When a matching group exists, the one owned by the second face is preferred,
                    // and the second face is added to it if absent. The second face is then also
                    // appended to the group owned by the first face, and that group is created if
                    // missing.
                    List<int> tuples = hideRefIndexList[hideRefIndex1 >= 0 ? hideRefIndex1 : hideRefIndex0].Item2;
                    if (bFoundOwner && tuples.TrueForAll(b => b != resultIndex1))
                    {
                        tuples.Add(resultIndex1);
                    }

                    int ownerElementIndex = originAnalysePlanarFaceList.FindIndex(a => a.Index == relativeIndexPairList[i].Item1);
                    if (hideRefIndexList.TrueForAll(a => a.Item1 != ownerElementIndex))
                    {
                        var newPair = new Tuple<int, List<int>>(ownerElementIndex, new List<int>());
                        hideRefIndexList.Add(newPair);
                    }

                    hideRefIndexList.Find(a => a.Item1 == ownerElementIndex).Item2.Add(resultIndex1);
                }
                else
                {
                    // If no group matched, a new group is owned by the first face with the second
                    // as its member. For example, pairs (0,1) and (1,2) give the groups (0,[1])
                    // and then (1,[2]).
                    var newTuple = new Tuple<int, List<int>>(relativeIndexPairList[i].Item1, new List<int>());
                    newTuple.Item2.Add(relativeIndexPairList[i].Item2);
                    hideRefIndexList.Add(newTuple);
                }
            }

            //  移除掉会被认为不存在的面
            for (int i = 0; i < validAnalysePlanarFaces.Count; i++)
            {
                Tuple < Element, List<PlanarFace>> tuple = elementPlanarFaceTuples.Find(a => a.Item2.Exists(b => b.Equals(validAnalysePlanarFaces[i])));

                if (null == tuple || null == tuple.Item1)
                {
                    continue;
                }

                // The group this face owns.
                Tuple<int, List<int>> hideRefTuple = hideRefIndexList.Find(b => b.Item1 == validAnalysePlanarFaces[i].Index);
                // A face that owns no group stays in the result.
                if(hideRefTuple == null)
                {
                    continue;
                }

                // A face owning a non-empty group is removed from the result, every pair that
                // touches a member is dropped, and the face's element tuple is added to the output
                // list.
                if (hideRefTuple.Item2?.Count > 0)
                {
                    // 相应的曲线环会被隐藏掉，即那些闭合的面，闭合的（头尾相连的）
                    relativeIndexPairList.RemoveAll(b => hideRefTuple.Item2.Exists(c => c == b.Item1 || c == b.Item2));
                    // i steps back, so the face that moves into slot i is checked too.
                    validAnalysePlanarFaces.RemoveAt(i--);

                    validelementPlanarFaceTuples.Add(tuple);
                }
            }
            // The curves left over are those of the remaining faces that no adjacent face
            // overlapped.
            return validAnalysePlanarFaces.SelectMany(a => a.GetNotOverLapCurveList()).ToList();
        }

        /// <summary>
        /// 获取Face外边曲线（绕法与平面法向一致的曲线环）
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<CurveLoop> GetPlanarFaceOutLoops(PlanarFace face)
        {
            // Only loops that wind counterclockwise about the face's normal are kept.
            return face.GetEdgesAsCurveLoops().Where(a => a.IsCounterclockwise(face.GetPlanarFaceNormal())).ToList();
        }
    }
}
