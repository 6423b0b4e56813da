/*
 * Shows, hides and queries category visibility in Revit views, with the mass category as a special
 * case for the active view. SetCategoryVisibilityInView and the non-transaction path of
 * SetCurrentViewMassVisibility change the view directly, so the caller must already have a
 * transaction open. The default path wraps the change in DocumentAction.RunInTransaction.
 * ProcessMassVisibility forwards to SetCurrentViewMassVisibility. GetElementVisibilityInView
 * checks whether an element is among those a view-scoped collector returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using PvLogiciels.DotNetProtector;

namespace SybeZa.RevitTool {
    public class RevitViewTool {
        [SkipObfus]
        public static bool SetCategoryVisibilityInView(View view,BuiltInCategory builtInCategory,bool isVisible) {
            Category cat = view.Document.Settings.Categories.get_Item(builtInCategory);
            if (cat == null) return false;
            // The hidden flag is the inverse of isVisible; a category missing from the document
            // returns false before any change.
            view.SetCategoryHidden(cat.Id, !isVisible);
            return true;
        }

        [SkipObfus]
        public static bool ProcessMassVisibility(UIApplication uiapp,string message, bool isStartTransation = true) {
            if (isStartTransation) {
                // Both branches pass isStartTransation's own value, which only decides whether a
                // transaction is started; the mass category is shown in either case.
                RevitViewTool.SetCurrentViewMassVisibility(uiapp, true);
            }
            else {
                RevitViewTool.SetCurrentViewMassVisibility(uiapp, isStartTransation);
            }

            return true;
        }

        [SkipObfus]
        public static bool GetCurrentViewMassVisibility(UIApplication uiapp) {
            try {
                Document doc = uiapp.ActiveUIDocument.Document;

                Categories categorys = doc.Settings.Categories;
                Category elementCategory = categorys.get_Item(BuiltInCategory.OST_Mass);
                // Visible means not hidden in the active view. A missing active UI document, view
                // or mass category throws, and the catch turns that into false.
                return doc.ActiveView.GetCategoryHidden(elementCategory.Id) ? false : true;
            } catch (Exception ex) {
            }
            return false;
        }

        [SkipObfus]
        public static void SetCurrentViewMassVisibility(UIApplication uiapp,bool isStartTransation = true) {
            if (isStartTransation) {
                Document doc = uiapp.ActiveUIDocument.Document;
                // Both paths only un-hide the mass category; neither path ever hides it.
                DocumentAction.RunInTransaction(uiapp, delegate {
                    Categories categories = doc.Settings.Categories;

                    // Show the mass category 
                    Category elementCategory = categories.get_Item(BuiltInCategory.OST_Mass);
                    doc.ActiveView.SetCategoryHidden(elementCategory.Id, false);

                    return true;
                }, "Revit工具：显示/隐藏体量");
            }
            else {
                // No transaction is started here, so this path must run inside one the caller
                // already opened.
                Document doc = uiapp.ActiveUIDocument.Document;

                Categories categories = doc.Settings.Categories;
                Category elementCategory = categories.get_Item(BuiltInCategory.OST_Mass);
                doc.ActiveView.SetCategoryHidden(elementCategory.Id, false);
            }
        }

        [SkipObfus]
        public static bool GetElementVisibilityInView(View view,Element element) {
            // A collector scoped to view.Id returns only elements visible in that view, filtered
            // further to the element's own category.
            FilteredElementCollector cate_collector = new FilteredElementCollector(view.Document, view.Id);
            // An element whose Category is null throws a NullReferenceException here.
            List<Element> cate_elems = cate_collector.OfCategoryId(element.Category.Id).ToElements().ToList();
            return cate_elems.Exists(a => {
                if (a.Id.Equals(element.Id)) {
                    return true;
                }
                return false;
            });
        }
    }
}
