using Autodesk.Revit.DB;

namespace SybeZa.RevitTool
{
    public static class ViewExtension
    {
        /// <summary>
        /// Whether the element is hidden in the view by itself (not through its category).
        /// </summary>
        public static bool GetIsElementHidden(this View view, ElementId elementId)
        {
            Element element = view.Document.GetElement(elementId);
            return element != null && element.IsHidden(view);
        }

        /// <summary>
        /// Hides or shows a built-in category in the view.
        /// </summary>
        public static void SetCategoryHidden(this View view, BuiltInCategory builtInCategory, bool hide)
        {
            view.SetCategoryHidden(new ElementId(builtInCategory), hide);
        }
    }
}
