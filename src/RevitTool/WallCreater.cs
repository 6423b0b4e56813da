/*
 * Creates Revit walls from an outer profile loop plus hole loops, working round profiles that
 * Wall.Create rejects. BigNumberCompare and BigNumberAddOne treat a List<int> as a counter with
 * the lowest digit first, so the code can step through every 0/1 mask over groups of curves.
 * Create2 and Create split the curves into groups using trial walls made from a group plus a hole,
 * then try masks that mark each group as outer boundary or opening. Trial walls are deleted again,
 * so both methods change the document and need an open transaction. Create also retries a rejected
 * plain profile by flipping curve directions.
 */
using Autodesk.Revit.DB;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;

namespace SybeZa.RevitTool
{
    public class WallCreater
    {
        /// <summary>
        /// Digits are stored lowest first. A longer list is larger, and lists of equal length are
        /// compared from the last index down. Example: [1,0] against [0,1] checks index 1 first, 0
        /// &lt; 1, so the result is -1.
        /// </summary>
        private static int BigNumberCompare(List<int> bigNumberA, List<int> bigNumberB)
        {
            if (bigNumberA.Count > bigNumberB.Count)
            {
                return 1;
            }
            if (bigNumberA.Count < bigNumberB.Count)
            {
                return -1;
            }
            for (int i = bigNumberA.Count - 1; i >= 0; i--)
            {
                if (bigNumberA[i] > bigNumberB[i])
                {
                    return 1;
                }
                if (bigNumberA[i] < bigNumberB[i])
                {
                    return -1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Adds one to bigValue in place, with each digit's maximum in bitMaxValue. With every
        /// maximum 1 it counts in binary, lowest digit first: [0,0,0] goes to [1,0,0], then
        /// [0,1,0], then [1,1,0], and so on up to [1,1,1].
        /// </summary>
        private static bool BigNumberAddOne(ref List<int> bigValue, List<int> bitMaxValue)
        {
            if (bigValue.Count != bitMaxValue.Count)
            {
                // Both lists must have the same length; otherwise a message box appears and
                // nothing changes.
                MessageBox.Show("BigNumberAddOne两个大数位数相差过大，原值返回");
                return false;
            }
            if (BigNumberCompare(bigValue, bitMaxValue) >= 0)
            {
                // Once the counter equals the maximum, a message box is shown and false is
                // returned. This is how the callers' while loops end, so every full search pops
                // this box.
                MessageBox.Show("BigNumberAddOne执行到状态最大值了");
                return false;
            }
            // The lowest digit is bumped first. Each following step moves a digit that went past
            // its maximum back to 0 and carries into the next digit, until a digit stays within
            // range.
            bigValue[0]++;
            int carryDone = 0;
            for (int i = 1; i < bigValue.Count; i++)
            {
                if (carryDone == 0)
                {
                    if (bigValue[i - 1] > bitMaxValue[i - 1])
                    {
                        bigValue[i - 1] = 0;
                        bigValue[i]++;
                    }
                    else
                    {
                        carryDone = 1;
                    }
                }
                else if (bigValue[i] > bitMaxValue[i] - 1)
                {
                    bigValue[i] = 0;
                    bigValue[i]++;
                }
            }
            return true;
        }

        //原始墙线轮廓上存在垂直线会导致创建失败
        public static Wall Create2(Document document, CurveLoop wallProfile, List<CurveLoop> holeProfiles, ElementId wallTypeId, ElementId levelId, bool structural, XYZ normal = null)
        {
            string errorMsg = "";
            // Makes one Wall.Create attempt on the given curves, using the profile overload
            // directly when no normal is given. Exceptions accepted by ExceptionCapture.Catch are
            // logged and give null; any others propagate.
            Func<List<Curve>, Wall> OriginCreateWall = delegate (List<Curve> _profile)
            {
                Wall result;
                try
                {
                    Wall profileWall=null;
                    if (normal == null)
                    {
                        profileWall = Wall.Create(document, profile: _profile, wallTypeId: wallTypeId, levelId: levelId, structural: structural);
                    }
                    else
                    {
                        // The single-line shortcut is tried only when normal passes IsVertical
                        // against BasisZ, there are no holes and every curve is a Line.
                        bool canTryRectangle = normal.IsVertical(XYZ.BasisZ) && holeProfiles.Count == 0 && _profile.Count((Curve p) => p is Line) == _profile.Count;
                        if (canTryRectangle)
                        {
                            // This check uses wallProfile after MergeCollinear, not the curves
                            // passed in as _profile.
                            CurveLoop curveLoop = wallProfile.MergeCollinear();
                            List<Curve> list = curveLoop.ToList<Curve>();
                            Line line = null;
                            Line line2 = null;
                            XYZ direction = null;
                            XYZ direction2 = null;
                            bool isRectangle;
                            // Here a rectangle means exactly four curves with sides 0 and 2, and
                            // sides 1 and 3, equal in length within 0.001 internal units, and the
                            // directions of sides 0 and 1 passing IsVertical.
                            if (list.Count == 4 && Math.Abs((line = list[0] as Line).Length - list[2].Length) < 0.001 && Math.Abs((line2 = list[1] as Line).Length - list[3].Length) < 0.001) isRectangle = (direction = line.Direction.Normalize()).IsVertical(direction2 = line2.Direction.Normalize()); else isRectangle = false;
                            if (isRectangle)
                            {

                                Line locationLine = null;
                                // If sides 0 and 2 pass IsVertical against Z, the one with the
                                // lower start point becomes the location line; otherwise sides 1
                                // and 3 are checked the same way.
                                if (direction.IsVertical(XYZ.BasisZ))
                                {
                                    locationLine = line;
                                    if (line.GetEndPoint(0).Z > list[2].GetEndPoint(0).Z)
                                    {
                                        locationLine = list[2] as Line;
                                    }
                                }
                                else if (direction2.IsVertical(XYZ.BasisZ))
                                {
                                    locationLine = line2;
                                    if (line2.GetEndPoint(0).Z > list[3].GetEndPoint(0).Z)
                                    {
                                        locationLine = list[3] as Line;
                                    }
                                }
                                if (locationLine != null)
                                {
                                    // This overload uses the document's default wall type and
                                    // takes no height, so the rectangle's height is not passed on.
                                    // If the default type is not a basic wall, the document is
                                    // regenerated before the type is switched to wallTypeId.
                                    Wall wall = Wall.Create(document, locationLine, levelId, structural);
                                    if (wall.WallType.Kind != WallKind.Basic)
                                    {
                                        document.Regenerate();
                                    }
                                    wall.ChangeTypeId(wallTypeId);

                                    return wall;
                                }
                            }
                        }
                        // Any case not handled by the shortcut falls through to the profile
                        // overload with the given normal.
                        profileWall = Wall.Create(document, profile: _profile, wallTypeId: wallTypeId, levelId: levelId, structural: structural, normal: normal);
                    }
                    result = profileWall;
                }
                catch (Exception ex) when (ExceptionCapture.Catch(ex))
                {
                    CommonFunction.Log.log4netTool.Error("Create2 封装创建墙接口内部异常：", ex);
                    errorMsg = ex.Message;
                    result = null;
                }
                return result;
            };
            Func<Wall, bool> IsValidWall = delegate (Wall _wall)
            {
                if (_wall != null && _wall.IsValidObject)
                {
                    return true;
                }
                return false;
            };
            // Builds a trial wall from both curve sets together and deletes it if it was made;
            // each true result therefore creates and removes an element.
            Func<List<Curve>, List<Curve>, bool> CanCreateWall = delegate (List<Curve> _profile1, List<Curve> _profile2)
            {
                List<Curve> list = new List<Curve>();
                list.AddRange(_profile1);
                list.AddRange(_profile2);
                Wall wall = OriginCreateWall(list);
                bool result;
                if (IsValidWall(wall))
                {
                    document.Delete(wall.Id);
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            };

            // Group splitting: groups starts as the outer profile, and curveCount tracks the
            // curves seen so far. A hole is tested only against a larger group, and only while
            // curveCount exceeds twice the group count.
            if (holeProfiles.Count != 0)
            {
                List<List<Curve>> groups = new List<List<Curve>>();
                int curveCount = 0;
                groups.Add(wallProfile.ToList());
                curveCount += wallProfile.Count();
                foreach (CurveLoop holeProfile in holeProfiles)
                {
                    List<Curve> holeCurves = holeProfile.ToList();
                    curveCount += holeCurves.Count;
                    foreach (List<Curve> group in groups)
                    {
                        // The first group that forms a wall together with this hole is split; a
                        // hole that fits no group adds to curveCount but adds no group.
                        if (group.Count > holeCurves.Count && curveCount > groups.Count * 2 && CanCreateWall(group, holeCurves))
                        {
                            // On a split two groups are appended: the hole curves not found in the
                            // group, and the group curves not found in the hole, by Except's
                            // equality. The original group stays, and the break ends the scan
                            // before the changed list is enumerated again.
                            List<Curve> holeOnlyCurves = holeCurves.Except(group).ToList();
                            groups.Add(holeOnlyCurves);
                            curveCount -= holeOnlyCurves.Count;

                            List<Curve> groupOnlyCurves = group.Except(holeCurves).ToList();
                            groups.Add(groupOnlyCurves);
                            curveCount -= groupOnlyCurves.Count;
                            break;
                        }
                    }
                }
                if (groups.Count == 2)
                {
                    return Create(document, CurveLoop.Create(groups[0]), new List<CurveLoop>(), wallTypeId, levelId, structural);
                }
                if (groups.Count > 2)
                {
                    // Each group gets one digit with a maximum of 1. In a mask, 1 marks the group
                    // as an opening and 0 as part of the outer boundary. Every mask except all
                    // zeros is visited in binary order.
                    List<int> digitCounter = new List<int>();
                    List<int> digitLimits = new List<int>();
                    for (int i = 0; i < groups.Count; i++)
                    {
                        digitCounter.Add(0);
                        digitLimits.Add(1);
                    }
                    while (BigNumberAddOne(ref digitCounter, digitLimits))
                    {
                        int openingCount = digitCounter.Where((int p) => p == 1).ToList().Count();
                        // Masks with fewer than two openings are skipped.
                        if (openingCount <= 1)
                        {
                            continue;
                        }
                        bool rejected = false;
                        List<List<Curve>> outerGroups = new List<List<Curve>>();
                        List<CurveLoop> openingLoops = new List<CurveLoop>();
                        for (int j = 0; j < digitCounter.Count; j++)
                        {
                            if (digitCounter[j] == 0)
                            {
                                List<Curve> outerGroup = groups[j];
                                if (outerGroups.Count > 0)
                                {
                                    foreach (List<Curve> otherOuterGroup in outerGroups)
                                    {
                                        // An outer group is rejected if it makes a valid wall
                                        // together with an outer group already accepted.
                                        if (CanCreateWall(otherOuterGroup, outerGroup))
                                        {
                                            rejected = true;
                                            break;
                                        }
                                    }
                                }
                                if (rejected)
                                {
                                    break;
                                }
                                outerGroups.Add(outerGroup);
                            }
                            else
                            {
                                CurveLoop openingLoop = CurveLoop.Create(groups[j]);
                                if (openingLoops != null)
                                {
                                    foreach (CurveLoop otherOpeningLoop in openingLoops)
                                    {
                                        // Likewise, an opening is rejected if it makes a valid
                                        // wall together with an opening already accepted.
                                        if (CanCreateWall(otherOpeningLoop.ToList(), openingLoop.ToList()))
                                        {
                                            rejected = true;
                                            break;
                                        }
                                    }
                                }
                                if (rejected)
                                {
                                    break;
                                }
                                openingLoops.Add(openingLoop);
                            }
                        }
                        if (rejected)
                        {
                            continue;
                        }
                        // Only masks with as many outer groups as openings go on.
                        if (outerGroups.Count != openingCount)
                        {
                            continue;
                        }
                        List<CurveLoop> holeLoops = new List<CurveLoop>();
                        foreach (CurveLoop loop in openingLoops)
                        {
                            holeLoops.Add(loop);
                        }

                        List<Curve> outerCurves = new List<Curve>();
                        foreach (List<Curve> groupCurves in outerGroups)
                        {
                            outerCurves.AddRange(groupCurves);
                        }

                        // The outer groups are joined into one profile loop with the openings as
                        // holes. The first mask that yields a valid wall is returned, otherwise
                        // the next mask is tried.
                        Wall wall=Create(document, CurveLoop.Create(outerCurves), holeLoops, wallTypeId, levelId, structural,normal);
                        if (IsValidWall(wall))
                        {
                            return wall;
                        }
                    }
                }
            }

            // Reached when there are no holes, or when no mask produced a wall; Create then works
            // on the original profile and holes.
            return Create(document, wallProfile, holeProfiles, wallTypeId, levelId, structural,normal);
        }

        /// <summary>
        /// 原始墙线轮廓上存在垂直线会导致创建失败
        /// </summary>
        /// <param name="document"></param>
        /// <param name="wallProfile"></param>
        /// <param name="holeProfiles"></param>
        /// <param name="wallTypeId"></param>
        /// <param name="levelId"></param>
        /// <param name="structural"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        private static Wall Create(Document document, CurveLoop wallProfile, List<CurveLoop> holeProfiles, ElementId wallTypeId, ElementId levelId, bool structural, XYZ normal = null)
        {
            string errorMsg = "";
            if (holeProfiles.Count != 0)
            {
                // Same group splitting as in Create2, but each trial is a direct Wall.Create
                // without a normal.
                List<List<Curve>> groups = new List<List<Curve>>();
                int curveCount = 0;
                groups.Add(wallProfile.ToList());
                curveCount += wallProfile.Count();
                foreach (CurveLoop holeProfile in holeProfiles)
                {
                    List<Curve> holeCurves = holeProfile.ToList();
                    curveCount += holeCurves.Count;
                    foreach (List<Curve> group in groups)
                    {
                        if (group.Count > holeCurves.Count && curveCount > groups.Count * 2)
                        {
                            try
                            {
                                // A trial that throws leaves this group unsplit, and the next
                                // group is tried; a trial wall is deleted again.
                                document.Delete(Wall.Create(document, group.Concat(holeCurves).ToList(), wallTypeId, levelId, structural).Id);

                                List<Curve> holeOnlyCurves = holeCurves.Except(group).ToList();
                                groups.Add(holeOnlyCurves);
                                curveCount -= holeOnlyCurves.Count;

                                List<Curve> groupOnlyCurves = group.Except(holeCurves).ToList();
                                groups.Add(groupOnlyCurves);
                                curveCount -= groupOnlyCurves.Count;
                                break;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
                if (groups.Count == 2)
                {
                    return Create(document, CurveLoop.Create(groups[0]), new List<CurveLoop>(), wallTypeId, levelId, structural, normal);
                }
                if (groups.Count > 2)
                {
                    List<int> digitCounter = new List<int>();
                    List<int> digitLimits = new List<int>();
                    for (int i = 0; i < groups.Count; i++)
                    {
                        digitCounter.Add(0);
                        digitLimits.Add(1);
                    }
                    while (BigNumberAddOne(ref digitCounter, digitLimits))
                    {
                        int openingCount = digitCounter.Where((int p) => p == 1).ToList().Count();
                        if (openingCount <= 1)
                        {
                            continue;
                        }
                        bool rejected = false;
                        List<List<Curve>> outerGroups = new List<List<Curve>>();
                        List<CurveLoop> openingLoops = new List<CurveLoop>();
                        for (int j = 0; j < digitCounter.Count; j++)
                        {
                            try
                            {
                                if (digitCounter[j] == 0)
                                {
                                    List<Curve> outerGroup = groups[j];
                                    if (outerGroups.Count > 0)
                                    {
                                        foreach (List<Curve> otherOuterGroup in outerGroups)
                                        {
                                            // Pairs of outer groups are tested with a recursive
                                            // Create, one group as profile and the other as a
                                            // hole, and without a normal; a wall from this means
                                            // the mask is rejected.
                                            Wall testWall = Create(document, CurveLoop.Create(otherOuterGroup), new List<CurveLoop>
                                        {
                                            CurveLoop.Create(outerGroup)
                                        }, wallTypeId, levelId, structural);
                                            if (testWall != null && testWall.IsValidObject)
                                            {
                                                document.Delete(testWall.Id);
                                                rejected = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (rejected)
                                    {
                                        break;
                                    }

                                    outerGroups.Add(outerGroup);
                                }
                                else
                                {
                                    CurveLoop openingLoop = CurveLoop.Create(groups[j]);
                                    if (openingLoops != null)
                                    {
                                        foreach (CurveLoop otherOpeningLoop in openingLoops)
                                        {
                                            // Pairs of openings are tested the same way, the new
                                            // opening as profile and an earlier one as its hole.
                                            Wall testWall = Create(document, openingLoop, new List<CurveLoop> { otherOpeningLoop }, wallTypeId, levelId, structural);
                                            if (testWall != null && testWall.IsValidObject)
                                            {
                                                document.Delete(testWall.Id);
                                                rejected = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (rejected)
                                    {
                                        break;
                                    }

                                    openingLoops.Add(openingLoop);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception while testing a mask, including a failed
                                // CurveLoop.Create, rejects that mask.
                                errorMsg = ex.Message;
                                rejected = true;
                                break;
                            }
                        }
                        if (rejected)
                        {
                            continue;
                        }
                        if (outerGroups.Count != openingCount)
                        {
                            continue;
                        }
                        List<CurveLoop> holeLoops = new List<CurveLoop>();
                        foreach (CurveLoop loop in openingLoops)
                        {
                            holeLoops.Add(loop);
                        }

                        List<Curve> outerCurves = new List<Curve>();
                        foreach (List<Curve> groupCurves in outerGroups)
                        {
                            outerCurves.AddRange(groupCurves);
                        }

                        // Unlike Create2, the first mask that passes the checks is final, and its
                        // result is returned even if it is null.
                        return Create(document, CurveLoop.Create(outerCurves), holeLoops, wallTypeId, levelId, structural, normal);
                    }
                }
            }
            try
            {
                Wall result = null;
                if (normal == null)
                {
                    // Holes are not passed as separate loops. Their curves are appended after the
                    // outer curves in one flat list for the curve-list overload.
                    result = Wall.Create(document, profile: wallProfile.Concat(holeProfiles.SelectMany(p => p)).ToList(), wallTypeId: wallTypeId, levelId: levelId, structural: structural);
                }
                else
                {

                    result = Wall.Create(document, profile: wallProfile.Concat(holeProfiles.SelectMany(p => p)).ToList(), wallTypeId: wallTypeId, levelId: levelId, structural: structural, normal: normal);
                }
                return result;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;

                // Only this exact message text, and only with no normal, enters the repair path;
                // any other failure returns null.
                if (ex.Message == "{Autodesk.Revit.Exceptions.ArgumentsInconsistentException: Curves do not form a continuous non-self-intersecting loop.\r\nParameter name: profile" && normal == null)
                {

                    try
                    {
                        //首先将曲线上的点取出，过滤掉垂直曲线生成线段集合
                        List<Curve> curLoopA = new List<Curve>();
                        foreach (Curve item in (from p in wallProfile
                                                where p.GetEndPoint(0).DistanceTo(p.GetEndPoint(1)) > 0.001 && p.GetEndPoint(0).IsAlmostEqualTo(p.GetEndPoint(1))
                                                select p.Clone()).ToList())
                        {
                            XYZ xyzS = item.GetEndPoint(0);
                            XYZ xyzE = item.GetEndPoint(1);
                            // A bound cyclic curve is replaced by a chord from its start to its
                            // normalized midpoint, kept only if the curve's length matches that
                            // chord within 0.001. Every other curve becomes a straight line
                            // between its ends.
                            if (item.IsBound && item.IsCyclic)
                            {
                                try
                                {
                                    XYZ midPointTest = item.Evaluate(0.5, true);

                                    xyzS = item.GetEndPoint(0);
                                    xyzE = midPointTest;

                                    if (Math.Abs(item.Length - (xyzE - xyzS).GetLength()) < 0.001)
                                    {
                                        curLoopA.Add(Line.CreateBound(xyzS, xyzE));
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                curLoopA.Add(Line.CreateBound(xyzS, xyzE));
                            }
                        }



                        // Each line gets one digit: 0 keeps its direction and 1 reverses it. Every
                        // mask except all zeros is tried in binary order, so n lines give up to
                        // 2^n − 1 tries.
                        List<int> curLoopAValue = new List<int>();
                        List<int> curLoopAMaxValue = new List<int>();
                        for (int i = 0; i < curLoopA.Count; i++)
                        {
                            curLoopAValue.Add(0);
                            curLoopAMaxValue.Add(1);
                        }
                        string errorStr = "";

                        while (BigNumberAddOne(ref curLoopAValue, curLoopAMaxValue))
                        {
                            List<Curve> curLoopANew = new List<Curve>();

                            for (int i = 0; i < curLoopAValue.Count; i++)
                            {
                                if (curLoopAValue[i] == 0)
                                {
                                    curLoopANew.Add(curLoopA[i]);
                                }
                                else
                                {
                                    curLoopANew.Add(curLoopA[i].CreateReversed());
                                }
                            }
                            // Collects the end point of each oriented line.
                            List<XYZ> pointListTest = new List<XYZ>();
                            for (int i = 0; i < curLoopANew.Count; i++)
                            {
                                XYZ endPointE = curLoopANew[i].GetEndPoint(1);
                                pointListTest.Add(endPointE);
                            }
                            bool pointsDistinct = true;
                            // A mask is rejected if any two neighbouring end points from index 1
                            // onward coincide within 0.001.
                            for (int i = 1; i < pointListTest.Count - 1; i++)
                            {
                                if (pointListTest[i].DistanceTo(pointListTest[i + 1]) < 0.001)
                                {
                                    pointsDistinct = false;
                                    break;
                                }
                            }
                            if (!pointsDistinct)
                            {
                                continue;
                            }
                            // A mask is also rejected if any end point from index 1 to Count−2
                            // coincides with the first end point.
                            for (int i = 1; i < pointListTest.Count - 1; i++)
                            {
                                if (pointListTest[i].DistanceTo(pointListTest[0]) < 0.001)
                                {
                                    pointsDistinct = false;
                                    break;
                                }
                            }
                            if (!pointsDistinct)
                            {
                                continue;
                            }
                            List<Curve> curves = new List<Curve>();
                            try
                            {
                                for (int i = 0; i < curLoopANew.Count; i++)
                                {
                                    XYZ endPointS = curLoopANew[i].GetEndPoint(0);
                                    XYZ endPointE = curLoopANew[i].GetEndPoint(1);
                                    if (i > 0)
                                    {
                                        if ((int)(curLoopANew[i] as Line).Direction.Z == 0)
                                        {
                                            XYZ vImvalidTest = curLoopANew[i].CreateReversed().GetEndPoint(0) - curLoopANew[i].GetEndPoint(1);
                                            if (normal!=null)
                                            {
                                                if (normal.IsVertical(vImvalidTest))
                                                {
                                                    errorStr += "不正确轮廓线：" + curLoopANew[i].GetEndPoint(0).ToString() + ">>>" + curLoopANew[i].GetEndPoint(1).ToString() + "\r\n";
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                    curves.Add(curLoopANew[i]);
                                }
                                // The first mask that passes the point checks goes to Create with
                                // no holes, and its result, even null, is returned. If
                                // CurveLoop.Create throws, the message is collected and the next
                                // mask is tried.
                                return Create(document, CurveLoop.Create(curves), new List<CurveLoop>(), wallTypeId, levelId, structural, normal);
                            }
                            catch (Exception ex2)
                            {
                                errorStr += ex2.Message;
                            }
                        }
                        // Reached once every mask has failed.
                        return null;
                    }
                    catch (Exception ex1)
                    {
                        errorMsg += "\r\n" + ex1.Message;
                        // If the repair itself throws, the original flat profile is tried once
                        // more with no normal, and any exception from that call propagates.
                        return Wall.Create(document, profile: wallProfile.Concat(holeProfiles.SelectMany(p => p)).ToList(), wallTypeId: wallTypeId, levelId: levelId, structural: structural, normal: null);
                    }
                }
                else
                {
                    // Failures with any other message, or with a normal given, give null.
                    return null;
                }
            }
        }
    }
}
