// Stand-in for the host's (Revit 2021) document basics, written from the library's calls: transactions
// opened by name, categories by id, material classes, view family types, and the OR and family-type filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Transaction
    {
        public Transaction(Document document) : this(document, "") { }
        public TransactionStatus Start(string name) => Start();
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

}
