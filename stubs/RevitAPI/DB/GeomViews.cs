// Stand-in for the host's (Revit 2021) category table and category visibility in a view, written from the
// calls RevitViewTool makes for the neighbour-face search: a view hides categories it is told to hide, and
// its element collector leaves their elements out.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public partial class Categories
    {
        // Every built-in category exists in a project.
        public Category get_Item(BuiltInCategory categoryId)
            => categoryId != BuiltInCategory.INVALID && Enum.IsDefined(typeof(BuiltInCategory), categoryId) ? new Category(categoryId, categoryId.ToString()) : null;
    }

    public partial class Document
    {
        public Settings Settings { get; } = new Settings();
        public View ActiveView { get; set; }
    }

    public partial class View
    {
        readonly HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();

        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId);

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            Document.CheckModifiable();
            if (hide) hiddenCategories.Add(categoryId); else hiddenCategories.Remove(categoryId);
        }
    }

    public partial class FilteredElementCollector
    {
        public FilteredElementCollector OfCategoryId(ElementId categoryId) { elements = elements.Where(e => e.Category?.Id == categoryId).ToList(); return this; }
    }
}
