// Stand-in for the host's user-interface API (Autodesk.Revit.UI.Selection). The library imports this
// namespace without calling into it; the host's selection-filter interface is the smallest part that
// gives the namespace a type.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }
}
