/*
 * Static Revit helpers with no shared state: a material lookup by name, two ways of assembling
 * loose curves into CurveLoops, projecting a point for the active view, building a plane from an
 * origin and direction, and showing a message on the WPF UI thread. CreateCurveLoopList appends
 * curves in the given order and splits them into closed loops, reversing curves that run the wrong
 * way. CreateCurveLoop instead searches curve orientations with trial CurveLoop.Create calls and
 * builds one loop. CreatePoint relies on Project for its result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SybeZa.GeometricTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SybeZa.RevitTool
{
    public class UtilityTool
    {
        /// <summary>
        /// 根据名称获取材质报告
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Material GetMaterial(Document doc, string name)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
            foreach (Element item in filteredElementCollector.OfClass(typeof(Material)))
            {
                Material material = item as Material;
                if (material == null)
                {
                    continue;
                }
                // Matching is by substring, not equality, and the first hit in collector order
                // wins; an empty name matches the first material. Null is returned when nothing
                // matches.
                if (material.Name.Contains(name))
                {
                    return material;
                }
            }
            return null;
        }


        /// <summary>
        /// 创建CurveLoop到CurveLoop集合
        /// </summary>
        /// <param name="curveList"></param>
        /// <returns></returns>
        public static List<CurveLoop> CreateCurveLoopList(List<Curve> curveList)
        {
            // Curves must arrive in path order. Each one is appended to the current loop, and a
            // curve that will not join is retried reversed.
            List<CurveLoop> result = new List<CurveLoop>();
            CurveLoop curveLoop = new CurveLoop();
            foreach (Curve curve in curveList)
            {
                bool adp = false;
                try
                {
                    curveLoop.Append(curve);
                    adp = true;
                }
                catch (Exception ex)
                {
                    // A lone first curve may run against the rest: it is turned round first.
                    if (curveLoop.Count() == 1 && !curveLoop.First().GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(1)))
                        curveLoop = CurveLoop.Create(new List<Curve> { curveLoop.First().CreateReversed() });
                    // Otherwise the curve goes on forward if it starts where the loop ends, and
                    // reversed if not; if even that Append throws, the exception leaves the
                    // method.
                    if (curveLoop.Last().GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0)))
                        curveLoop.Append(curve);
                    else
                        curveLoop.Append(curve.CreateReversed());
                    adp = true;
                }
                finally
                {
                    // A closed loop is kept and the next curves start a new one.
                    if (adp && !curveLoop.IsOpen())
                    {
                        result.Add(curveLoop);
                        curveLoop = new CurveLoop();
                    }
                }
            }
            // Curves still in an unfinished open loop at the end are dropped; an empty input gives
            // an empty list.
            return result;
        }


        

        /// <summary>
        /// 创建一个闭合的CurveLoop
        /// </summary>
        /// <param name="curveList"></param>
        /// <returns></returns>
        public static CurveLoop CreateCurveLoop(List<Curve> curveList)
		{
			// Builds a loop from (curve index, keep direction) pairs, using a clone as is for true
			// and its reverse for false; any failure gives null.
			Func<List<Tuple<int, bool>>, List<Curve>, CurveLoop> createLoop = delegate (List<Tuple<int, bool>> Indeics, List<Curve> CurveList)
			{
				CurveLoop result;
				try
				{
					result = CurveLoop.Create(Indeics.Select(delegate (Tuple<int, bool> a)
					{
						Curve curve = CurveList[a.Item1].Clone();
						if (a.Item2)
						{
							return curve;
						}
						return curve.CreateReversed();
					}).ToList<Curve>());
				}
				catch (Exception)
				{
					result = null;
				}
				return result;
			};
			// Same construction as createLoop but reports only whether CurveLoop.Create accepts the
			// pairs, so candidate orders can be tested without keeping the loop.
			Func<List<Tuple<int, bool>>, List<Curve>, bool> canCreateLoop = delegate (List<Tuple<int, bool>> Indeics, List<Curve> CurveList)
			{
				bool result;
				try
				{
					CurveLoop.Create(Indeics.Select(delegate (Tuple<int, bool> a)
					{
						Curve curve = CurveList[a.Item1].Clone();
						if (a.Item2)
						{
							return curve;
						}
						return curve.CreateReversed();
					}).ToList<Curve>());
					result = true;
				}
				catch (Exception)
				{
					result = false;
				}
				return result;
			};
			// Holds the (index, forward) pairs accepted so far; it stays null only when curveList
			// is empty.
			List<Tuple<int, bool>> list = null;
			for (int i = 0; i < curveList.Count; i++)
			{
				// On the first curve, or when the pairs so far fail, the list is filtered to pairs
				// with index i. Only indices below i have been added, so this empties it and the
				// chain restarts at curve i.
				if (list == null || canCreateLoop(list, curveList) == false)
				{
					list = ((list != null) ? list.Where((Tuple<int, bool> a) => a.Item1 == i).ToList<Tuple<int, bool>>() : new List<Tuple<int, bool>>());
				}
				// Curve i is added forward if the chain still validates, otherwise reversed.
				// Example: if B ends where A ends, (B, true) fails but (B, false) passes.
				if (canCreateLoop(list.Concat(new List<Tuple<int, bool>>
				{
					new Tuple<int, bool>(i, true)
				}).ToList<Tuple<int, bool>>(), curveList))
				{
					list = list.Concat(new List<Tuple<int, bool>>
					{
						new Tuple<int, bool>(i, true)
					}).ToList<Tuple<int, bool>>();
				}
				else if (canCreateLoop(list.Concat(new List<Tuple<int, bool>>
				{
					new Tuple<int, bool>(i, false)
				}).ToList<Tuple<int, bool>>(), curveList))
				{
					list = list.Concat(new List<Tuple<int, bool>>
					{
						new Tuple<int, bool>(i, false)
					}).ToList<Tuple<int, bool>>();
				}
				else if (list.Count == 1)
				{
					// A lone first curve may run against the rest: it is turned round.
					foreach (var pair in new[] { true, false }.Select(keep => new List<Tuple<int, bool>> { new Tuple<int, bool>(list[0].Item1, !list[0].Item2), new Tuple<int, bool>(i, keep) }))
					{
						// The pair that flips the first curve with curve i forward is tried before
						// the one with curve i reversed, and the first pair accepted replaces the
						// list. If neither is accepted, curve i is left out.
						if (canCreateLoop(pair, curveList)) { list = pair; break; }
					}
				}
			}
			// The final pairs are built once more, and createLoop returns null if Revit rejects
			// them.
			if (list != null)
			{
				return createLoop(list, curveList);
			}
			return null;
		}

		/// <summary>
		/// 创建一个Revit点
		/// </summary>
		/// <param name="uiapp"></param>
		/// <param name="input">输入点</param>
		/// <returns></returns>
		public static Point CreatePoint(UIApplication uiapp, XYZ input)
        {
            Point result = null;
            // Only the open UI view showing the active view is used; if there is none, the result
            // stays null.
            foreach (UIView item in uiapp?.ActiveUIDocument?.GetOpenUIViews())
            {
                if (item.ViewId == uiapp.ActiveUIDocument.ActiveView.Id)
                {
                    Plane plane = Plane.CreateByNormalAndOrigin(uiapp.ActiveUIDocument.ActiveView.ViewDirection, uiapp.ActiveUIDocument.ActiveView.Origin);
                    // The unbound line passes through the view origin along the diagonal between
                    // the view's two zoom corners.
                    Line unbound = Line.CreateUnbound(uiapp.ActiveUIDocument.ActiveView.Origin, item.GetZoomCorners()[0] - item.GetZoomCorners()[1]);
                    XYZ output = null;
                    // Project as written returns true, so the point is the projection onto that
                    // diagonal line and the plane projection is not taken.
                    result = Point.Create(Project(input, unbound, ref output) ? output : plane.ProjectOnto(input));
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// 平面投影点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="line"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public static bool Project(XYZ point, Line line, ref XYZ output)
        {
            // Line.Project gives the closest point on the line, which is written to output.
            IntersectionResult intersection = line.Project(point);

            output = intersection.XYZPoint;
            return true;
        }

        /// <summary>
        /// 创建一个Revit平面
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static Plane CreatePlane(XYZ origin, XYZ dir)
        {
            Plane plane;
            // When the normalized dir passes XYZExtend.IsVertical against
            // XYZExtend.ViewDirection(), a horizontal plane through origin is used.
            if (XYZExtend.IsVertical(dir.Normalize(), XYZExtend.ViewDirection()))
            {
                plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, origin);
            }
            else
            {
                // Gives a vertical plane containing dir and Z (a horizontal dir took the branch above).
                // Example: dir (1,0,1) gives normal (1,0,1)×(0,0,1) = (0,-1,0).
                XYZ normal = dir.CrossProduct(XYZ.BasisZ);
                plane = Plane.CreateByNormalAndOrigin(normal, origin);
            }

            return plane;
        }

        /// <summary>
        /// 提示消息框
        /// </summary>
        /// <param name="message">消息</param>
        public static void ShowMessageBox(string message)
        {
            // Dispatcher.Invoke runs the action synchronously on the WPF application's thread, so
            // the caller waits until the dialog closes. System.Windows.Application.Current must
            // exist.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Autodesk.Revit.UI.TaskDialog.Show("AlreVia提示", message);
                }
                catch (Exception ex)
                {
                    // If the Revit task dialog throws, a WinForms message box shows the same text
                    // without the title.
                    MessageBox.Show(message);
                }
            }));
        }
    }
}
