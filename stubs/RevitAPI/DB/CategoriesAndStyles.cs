// Stand-in for the host's (Revit 2021) categories and styles, written from the library's calls: the
// document's category table with subcategories (line styles, import layers), their line weight, colour
// and pattern, their graphics styles and visibility per view, line patterns, colours, graphic overrides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }

    public partial class Document
    {
        Settings settings;
        public Settings Settings => settings ?? (settings = new Settings(this));
        internal ElementId NewId() => new ElementId(nextId++);
    }

    public partial class Categories : IEnumerable
    {
        static readonly Dictionary<BuiltInCategory, string> Names = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.OST_Walls, "Walls" }, { BuiltInCategory.OST_Levels, "Levels" }, { BuiltInCategory.OST_GenericModel, "Generic Models" },
            { BuiltInCategory.OST_Lines, "Lines" }, { BuiltInCategory.OST_Mass, "Mass" }, { BuiltInCategory.OST_SketchPlanes, "Sketch Planes" },
            { BuiltInCategory.OST_DetailComponents, "Detail Items" }, { BuiltInCategory.OST_Views, "Views" }, { BuiltInCategory.OST_Grids, "Grids" },
            { BuiltInCategory.OST_Rooms, "Rooms" },
            { BuiltInCategory.OST_PipeCurves, "Pipes" }, { BuiltInCategory.OST_DuctCurves, "Ducts" }, { BuiltInCategory.OST_CableTray, "Cable Trays" },
        };

        readonly Document document;
        readonly List<Category> top;

        internal Categories(Document document)
        {
            this.document = document;
            top = Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Where(c => c != BuiltInCategory.INVALID).Distinct()
                .Select(c => new Category(c, Names.TryGetValue(c, out string n) ? n : c.ToString().Substring(4)) { Owner = document }).ToList();
        }

        public Category get_Item(BuiltInCategory categoryId) => Find(new ElementId(categoryId));
        public IEnumerator GetEnumerator() => top.GetEnumerator();

        internal Category Find(ElementId id)
        {
            foreach (Category c in top)
            {
                if (c.Id == id) return c;
                Category sub = c.SubCategories.Cast<Category>().FirstOrDefault(s => s.Id == id);
                if (sub != null) return sub;
            }
            return null;
        }

        public Category NewSubcategory(Category parentCategory, string name)
        {
            document.CheckModifiable();
            if (parentCategory == null) throw new Exceptions.ArgumentNullException("parentCategory");
            if (parentCategory.Parent != null || string.IsNullOrEmpty(name) || parentCategory.SubCategories.Contains(name))
                throw new Exceptions.ArgumentException("The subcategory cannot be created under this name.", "name");
            var sub = new Category(document.NewId(), name) { Parent = parentCategory, Owner = document };
            parentCategory.SubCategories.Add(sub);
            document.Journal(() => parentCategory.SubCategories.Remove(sub));
            new GraphicsStyle(document, sub, GraphicsStyleType.Projection);
            new GraphicsStyle(document, sub, GraphicsStyleType.Cut);
            return sub;
        }
    }

    public partial class CategoryNameMap : IEnumerable
    {
        readonly List<Category> items = new List<Category>();
        public bool Contains(string key) => items.Any(c => c.Name == key);
        internal void Add(Category c) => items.Add(c);
        internal void Remove(Category c) => items.Remove(c);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public enum GraphicsStyleType
    {
        Projection = 1,
        Cut = 2,
    }

    public partial class Category
    {
        readonly Dictionary<GraphicsStyleType, int> weights = new Dictionary<GraphicsStyleType, int>();
        readonly Dictionary<GraphicsStyleType, ElementId> patterns = new Dictionary<GraphicsStyleType, ElementId>();
        Color lineColor = new Color(0, 0, 0);

        internal Category(ElementId id, string name) { Id = id; Name = name; }
        internal Document Owner { get; set; }
        public Category Parent { get; internal set; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        public Color LineColor
        {
            get => lineColor;
            set { CheckModifiable(); Color old = lineColor; Owner.Journal(() => lineColor = old); lineColor = value; }
        }

        public int? GetLineWeight(GraphicsStyleType graphicsStyleType) => weights.TryGetValue(graphicsStyleType, out int w) ? w : (int?)null;

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType)
        {
            CheckModifiable();
            if (lineWeight < 1 || lineWeight > 16) throw new Exceptions.ArgumentOutOfRangeException("lineWeight");
            Keep(weights, graphicsStyleType, lineWeight);
        }

        public ElementId GetLinePatternId(GraphicsStyleType graphicsStyleType) => patterns.TryGetValue(graphicsStyleType, out ElementId id) ? id : ElementId.InvalidElementId;

        public void SetLinePatternId(ElementId linePatternId, GraphicsStyleType graphicsStyleType)
        {
            CheckModifiable();
            // This stub accepts only the id of a LinePatternElement in the document, unlike Revit,
            // which also accepts the solid pattern's id from LinePatternElement.GetSolidPatternId,
            // an id that has no such element.
            if (!(Owner.GetElement(linePatternId) is LinePatternElement)) throw new Exceptions.ArgumentException("This is not a line pattern.", "linePatternId");
            Keep(patterns, graphicsStyleType, linePatternId);
        }

        void Keep<T>(Dictionary<GraphicsStyleType, T> map, GraphicsStyleType key, T value)
        {
            bool had = map.TryGetValue(key, out T old);
            Owner.Journal(() => { if (had) map[key] = old; else map.Remove(key); });
            map[key] = value;
        }

        void CheckModifiable()
        {
            if (Owner == null) throw new Exceptions.InvalidOperationException("The category is not taken from the document's settings.");
            Owner.CheckModifiable();
        }

        public void set_Visible(View view, bool visible) => view.SetCategoryHidden(Id, !visible);

        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType) =>
            Owner?.Elements.OfType<GraphicsStyle>().FirstOrDefault(g => g.GraphicsStyleCategory.Id == Id && g.GraphicsStyleType == graphicsStyleType);
    }

    public partial class GraphicsStyle : Element
    {
        internal GraphicsStyle(Document document, Category category, GraphicsStyleType type) : base(document)
        {
            GraphicsStyleCategory = category; GraphicsStyleType = type; Name = category.Name;
        }

        public Category GraphicsStyleCategory { get; }
        public GraphicsStyleType GraphicsStyleType { get; }
    }

    public partial class LinePattern
    {
        public LinePattern(string name) { Name = name; }
        public string Name { get; set; }
    }

    public partial class LinePatternElement : Element
    {
        LinePatternElement(Document document, LinePattern pattern) : base(document) { Name = pattern.Name; }

        public static LinePatternElement Create(Document document, LinePattern linePattern)
        {
            document.CheckModifiable();
            if (document.Elements.OfType<LinePatternElement>().Any(p => p.Name == linePattern.Name))
                throw new Exceptions.ArgumentException("A line pattern of this name exists.", "linePattern");
            return new LinePatternElement(document, linePattern);
        }

    }

    public partial class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsValid => true;
    }

    public partial class OverrideGraphicSettings
    {
        /// <summary>
        /// A new settings object here starts with black colours, which report IsValid as true,
        /// unlike Revit, where an override colour that has not been set is an invalid colour,
        /// meaning no override.
        /// </summary>
        public Color ProjectionFillColor { get; private set; } = new Color(0, 0, 0);
        public ElementId ProjectionFillPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color CutForegroundPatternColor { get; private set; } = new Color(0, 0, 0);
        public ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public OverrideGraphicSettings SetProjectionFillColor(Color color) { ProjectionFillColor = color; return this; }
        public OverrideGraphicSettings SetProjectionFillPatternId(ElementId fillPatternId) { ProjectionFillPatternId = fillPatternId; return this; }
        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color) { CutForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId fillPatternId) { CutForegroundPatternId = fillPatternId; return this; }
    }
}
