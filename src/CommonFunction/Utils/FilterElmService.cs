/*
 * Extension methods that collect Revit elements with FilteredElementCollector, limited to one view
 * when a view is passed and covering the whole document otherwise. Each query first chooses
 * element types or placed elements, then applies a category filter if one is given. The generic
 * FilterElement<T> also narrows the result to T in memory, and the list overload builds its filter
 * with ToElementFilter. The level, text type, grid, room and 3D view helpers are thin wrappers
 * over FilterElement<T>, and the two GetSelection methods map the current selection's ids back to
 * elements.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SybeZa.CommonFunction.Utils
{
    /// <summary>
    /// 族过滤器Revit 
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class FilterElmService
    {
        /// <summary>
        /// Category INVALID means no category filter, and a null view searches the whole document.
        /// Element types are chosen when T is ElementType or derives from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> FilterElement<T>(this Document document,
            BuiltInCategory category = BuiltInCategory.INVALID, View view = null) where T : Element
        {
            FilteredElementCollector elements;
            if (view != null)
            {
                elements = new FilteredElementCollector(document, view.Id);
            }
            else
            {
                elements = new FilteredElementCollector(document);
            }

            // T decides the collector side: ElementType or any subclass means types, any other
            // Element means placed elements.
            bool isElmType = typeof(ElementType).IsAssignableFrom(typeof(T));
            ElementCategoryFilter categoryFilter = null;
            if (category != BuiltInCategory.INVALID)
            {
                categoryFilter = new ElementCategoryFilter(category);
            }

            if (isElmType && categoryFilter != null)
            {
                // ToElements loads the matches into a list before OfType<T> drops those that are
                // not T, so a category holding several classes is narrowed here.
                return elements.WhereElementIsElementType().WherePasses(categoryFilter).ToElements().OfType<T>();
            }

            else if (!isElmType && categoryFilter != null)
            {
                return elements.WhereElementIsNotElementType().WherePasses(categoryFilter).ToElements().OfType<T>();
            }

            else if (isElmType && categoryFilter == null)
            {
                return elements.WhereElementIsElementType().ToElements().OfType<T>();
            }

            else
            {
                return elements.WhereElementIsNotElementType().ToElements().OfType<T>();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> FilterElement(this Document document, List<BuiltInCategory> categoryList, 
            bool isElmType = true, View view = null)
        {
            // Null when categoryList is null or empty, which leaves the search unfiltered by
            // category.
            ElementFilter categoryFilter = ToElementFilter(categoryList);

            FilteredElementCollector elements;
            if (view != null)
            {
                elements = new FilteredElementCollector(document, view.Id);
            }
            else
            {
                elements = new FilteredElementCollector(document);
            }

            // isElmType defaults to true, so callers wanting placed elements must pass false.
            if (isElmType)
            {
                // The collector itself is returned, with no list built and no narrowing by class.
                if (categoryFilter != null)
                {
                    return elements.WhereElementIsElementType().WherePasses(categoryFilter);
                }
                else
                {
                    return elements.WhereElementIsElementType();
                }
            }
            else
            {
                if (categoryFilter != null)
                {
                    return elements.WhereElementIsNotElementType().WherePasses(categoryFilter);
                }
                else
                {
                    return elements.WhereElementIsNotElementType();
                }
            }
        }

        /// <summary>
        /// true orders by falling Elevation and false by rising Elevation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Level> GetLevel(this Document document, bool descending = false)
        {
            IEnumerable<Level> result;
            if (descending)
            {
                
                // Sorting is by Elevation only, in Revit's internal units.
                result = document.FilterElement<Level>(BuiltInCategory.OST_Levels).OrderByDescending(o => o.Elevation);
            }
            else
            {
                
                result = document.FilterElement<Level>(BuiltInCategory.OST_Levels).OrderBy(o => o.Elevation);
            }
            
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<TextElementType> GetTextElementType(this Document document)
        {
            // No category is given, so all element types in the document are loaded and then
            // narrowed to TextElementType.
            return document.FilterElement<TextElementType>(BuiltInCategory.INVALID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Grid> GetGrid(this Document document, View view = null)
        {
            return document.FilterElement<Grid>(BuiltInCategory.OST_Grids, view: view);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Autodesk.Revit.DB.Architecture.Room> GetRoom(this Document document, ViewPlan view = null)
        {
            if (view != null)
            {
                // Rooms are read as SpatialElement and cast with as, so any element in the rooms
                // category that is not a Room becomes null in the result.
                return document.FilterElement<SpatialElement>(BuiltInCategory.OST_Rooms, view: view).Select(o => o as Autodesk.Revit.DB.Architecture.Room);
            }
            else
            {
                return document.FilterElement<SpatialElement>(BuiltInCategory.OST_Rooms).Select(o => o as Autodesk.Revit.DB.Architecture.Room);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<View3D> GetView3d(this Document document)
        {
            // Only elements in the views category that are View3D and report CanBePrinted are
            // kept.
            return document.FilterElement<View3D>(BuiltInCategory.OST_Views).Where(o => o.CanBePrinted);
        }

        /// <summary>
        /// 获取选中的族类型，不限制族类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetSelection(this UIDocument uiDocument)
        {
            Document document = uiDocument.Document;
            // Ids come from the current selection, in the order GetElementIds gives them.
            return uiDocument.Selection.GetElementIds().Select(o => document.GetElement(o));
        }

        /// <summary>
        /// 获取选中的族类型，指定族类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> GetSelection<T>(this UIDocument uiDocument) where T : Element
        {
            Document document = uiDocument.Document;
            // Elements not of type T are dropped, so the count can be smaller than the selection.
            return uiDocument.Selection.GetElementIds().Select(o => document.GetElement(o)).Where(o => o is T).Cast<T>();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementFilter ToElementFilter(List<BuiltInCategory> categoryList)
        {
            ElementFilter elementFilter = null;
            if (categoryList != null && categoryList.Count > 0)
            {
                if (categoryList.Count == 1)
                {
                    elementFilter = new ElementCategoryFilter(categoryList[0]);
                }
                else
                {
                    // Filters are chained left to right: categories A, B, C give Or(Or(A, B), C),
                    // and an element passes if it is in any listed category.
                    for (int i = 0; i < categoryList.Count; i++)
                    {
                        if (elementFilter == null)
                        {
                            elementFilter = new ElementCategoryFilter(categoryList[i]);
                        }
                        else
                        {
                            ElementCategoryFilter categoryFilter = new ElementCategoryFilter(categoryList[i]);
                            elementFilter = new LogicalOrFilter(elementFilter, categoryFilter);
                        }
                    }
                }
            }
            // Null for a null or empty list; callers must treat that as no category filter.
            return elementFilter;
        }
    }
}
