using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace SybeZa.Algorithm
{
    /// <summary>
    /// Finds the elements around a box.
    /// </summary>
    public static class NeighbourElementSearcher
    {
        /// <summary>
        /// Elements of the categories whose boxes meet the box grown by range; with bSolidTest, only those whose
        /// solids meet the grown box.
        /// </summary>
        public static IEnumerable<Element> SearchElementByBounddingBox(Document doc, BoundingBoxXYZ box, double range, bool bSolidTest,
            List<BuiltInCategory> categorys)
        {
            var grown = new BoundingBoxXYZ { Min = box.Min - new XYZ(range, range, range), Max = box.Max + new XYZ(range, range, range) };
            var found = new FilteredElementCollector(doc).WherePasses(new BoundingBoxIntersectsFilter(new Outline(grown.Min, grown.Max)));
            if (bSolidTest)
            {
                found = found.WherePasses(new ElementIntersectsSolidFilter(ElementGeometryTool.CreateBoundingBoxXYZSolid(grown)));
            }
            return found.Where(e => e.Category != null && (categorys == null || categorys.Any(c => (int)c == e.Category.Id.IntegerValue)));
        }
    }
}
