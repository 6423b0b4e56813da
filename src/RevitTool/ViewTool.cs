/*
 * Two small view helpers: a Chinese category label for a view type, and a list of every view
 * template in a document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace SybeZa.RevitTool
{
    public class ViewTool
    {
        /// <summary>
        /// 获取视图的类别名称
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public static string GetViewTypeNeme(ViewType viewType)
        {
            // Ceiling, engineering and floor plans get the plan label and ThreeD gets the 3D
            // label. Every other type, sections and sheets included, falls to the elevation label.
            return ((viewType == ViewType.CeilingPlan || viewType == ViewType.EngineeringPlan || viewType == ViewType.FloorPlan) ? "平面视图" : (((viewType != ViewType.ThreeD) ? false : true) ? "三维视图" : "立面视图"));
        }

        /// <summary>
        /// 获取所有视图样板
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IList<Element> GetAllViewTemplate(Document doc)
        {
            IList<Element> result = new List<Element>();
            // Collects every View element and keeps those with IsTemplate set; the list is empty
            // when there are none.
            IList<Element> views = new FilteredElementCollector(doc).OfClass(typeof(View)).ToElements();
            foreach (Element item in views)
            {
                View view = item as View;
                if (view != null && view.IsTemplate)
                {
                    result.Add(view);
                }
            }

            return result;
        }
    }
}
