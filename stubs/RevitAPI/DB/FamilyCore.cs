// Stand-in for the host's (Revit 2021) document basics that the family, shared-parameter and storage tools
// call and other areas of the stand-in may hold as well: transactions opened by name, deleting an element
// with what depends on it, the document's categories, collector filters by category, class and family type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ParameterType
    {
        Invalid = 0,
        Text = 1,
        Integer = 2,
        Length = 5,
        SectionRef = 101,
    }

    public partial class Transaction
    {
        public Transaction(Document document) : this(document, "") { }
        public TransactionStatus Start(string name) => Start();
    }

    public partial class Document
    {
        Settings settings;
        public Settings Settings => settings ?? (settings = new Settings());

        public void Regenerate() { }

        // Deleting a family deletes its types; deleting a type deletes its instances.
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            CheckModifiable();
            Element element = GetElement(elementId) ?? throw new Exceptions.ArgumentException("The element does not exist in the document.", "elementId");
            var deleted = new List<ElementId>();
            foreach (Element e in elements.Values.Where(e => e is FamilySymbol s && s.Family == element || e.GetTypeId() == elementId).ToList())
                deleted.AddRange(Delete(e.Id));
            elements.Remove(elementId);
            deleted.Add(elementId);
            return deleted;
        }
    }

    public partial class Settings
    {
        internal Settings() { }
        public Categories Categories { get; } = new Categories();
    }

    public partial class Categories
    {
        static readonly Dictionary<BuiltInCategory, string> Names = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.OST_Walls, "Walls" }, { BuiltInCategory.OST_Levels, "Levels" }, { BuiltInCategory.OST_GenericModel, "Generic Models" },
        };

        readonly Dictionary<BuiltInCategory, Category> made = new Dictionary<BuiltInCategory, Category>();

        public Category get_Item(BuiltInCategory categoryId)
        {
            if (categoryId == BuiltInCategory.INVALID) return null;
            if (!made.TryGetValue(categoryId, out Category c))
                made[categoryId] = c = new Category(categoryId, Names.TryGetValue(categoryId, out string n) ? n : categoryId.ToString().Substring(4));
            return c;
        }
    }

    public partial class Category
    {
        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.Settings.Categories.get_Item(categoryId);
    }

    public partial class Material
    {
        public string MaterialClass { get; set; } = "";
    }

    public partial class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(Document document) : base(document) { }
    }

    public partial class LogicalOrFilter : ElementFilter
    {
        readonly List<ElementFilter> filters;
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) : this(new List<ElementFilter> { filter1, filter2 }) { }

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            if (filters == null || filters.Count < 2 || filters.Contains(null)) throw new Exceptions.ArgumentException("At least two filters are needed.", "filters");
            this.filters = filters.ToList();
        }

        public override bool PassesFilter(Element element) => filters.Any(f => f.PassesFilter(element));
    }

    // Passes the instances of one family type; any other id is refused, as the host does.
    public partial class FamilyInstanceFilter : ElementFilter
    {
        readonly ElementId symbolId;

        public FamilyInstanceFilter(Document document, ElementId familySymbolId)
        {
            if (!(document.GetElement(familySymbolId) is FamilySymbol))
                throw new Exceptions.ArgumentException("The element is not a FamilySymbol.", "familySymbolId");
            symbolId = familySymbolId;
        }

        public override bool PassesFilter(Element element) => element is FamilyInstance fi && fi.Symbol.Id == symbolId;
    }

    public partial class FilteredElementCollector
    {
        // A view's collector holds the elements drawn in views: no types.
        public FilteredElementCollector(Document document, ElementId viewId) : this(document) { WhereElementIsNotElementType(); }

        public FilteredElementCollector OfCategoryId(ElementId categoryId) { elements = elements.Where(e => e.Category?.Id == categoryId).ToList(); return this; }
        public FilteredElementCollector WhereElementIsViewIndependent() => this;
    }
}
