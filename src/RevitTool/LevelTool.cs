/*
 * Queries a document's Level elements and the space around them. Most lookups start from
 * GetAllLevels, which returns the levels sorted from lowest to highest Elevation, and then work by
 * index in that list: the next index up, the previous one down, or the first level at or above a
 * height. The view helpers test the active view's type. The box helpers union the bounding boxes
 * of detail-component elements found in a height band set by one or two levels. GetDocMaxBox
 * combines the per-level boxes into one box for the whole model.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SybeZa.RevitTool
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public static class LevelTool
    {
        /// <summary>
        /// Returns ProjectElevation. Elsewhere in this class, reads written as level.Elevation
        /// without parentheses use Level's own Elevation property, not this method.
        /// </summary>
        public static double Elevation(this Level level)
        {
            return level.ProjectElevation;
        }
        public static List<Level> GetAllLevels(Document curDoc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(curDoc).OfClass(typeof(Level));
            Level level;
            List<Level> levelList = new List<Level>();
            foreach (Element element in collector)
            {
                // OfClass(typeof(Level)) keeps only levels, so this cast does not yield null.
                level = element as Level;
                levelList.Add(level);
            }
            // Ascending order makes index + 1 the next level up and index − 1 the next level down,
            // which GetUpLevel, GetDownLevel and GetUpDownLevel rely on.
            levelList.Sort((a, b) => a.Elevation.CompareTo(b.Elevation));
            return levelList;
        }
        /// <summary>
        /// 标高名称获取标高.
        /// </summary>
        /// <param name="curDoc">文档.</param>
        /// <param name="levelName">标高名称.</param>
        /// <returns></returns>
        public static Level GetLevelByName(Document curDoc, string levelName)
        {
            List<Level> items = GetAllLevels(curDoc);
            // Exact, case-sensitive match. Returns null when no level has that name, and the
            // lowest one when several do.
            return items.Find(p => p.Name.Equals(levelName));
        }
        /// <summary>
        /// 获取标高.
        /// </summary>
        /// <param name="curDoc">文档.</param>
        /// <param name="dZ_R">标高.</param>
        /// <returns>当前距离最近的标高.</returns>
        public static Level GetMinDistLevel(Document curDoc, double dZ_R)
        {
            FilteredElementCollector collector = new FilteredElementCollector(curDoc);
            collector.OfClass(typeof(Level));
            // Starts far above any real distance so that the first level examined replaces it.
            double distTemp = 9E9;
            Level levelTemp = null;
            foreach (Level pLevel in collector)
            {
                double distZ = Math.Abs(pLevel.Elevation - dZ_R);
                // The strict comparison keeps the first of two equally near levels in collector
                // order. Example: levels at 0 and 10 with dZ_R = 6 give distances 6 and 4, so the
                // level at 10 is returned. Returns null when the document has no levels.
                if (distTemp > distZ)
                {
                    distTemp = distZ;
                    levelTemp = pLevel;
                }
            }
            return levelTemp;
        }

        /// <summary>
        /// Returns the highest level at or below dZ_R. With levels at 0, 3 and 6: dZ_R = 4 gives 3,
        /// dZ_R = 6 gives 6, dZ_R = 9 gives 6 through the early return, and dZ_R = -1 gives null.
        /// </summary>
        public static Level GetFistrLevelLessThan(Document curDoc, double dZ_R)
        {
            FilteredElementCollector collector = new FilteredElementCollector(curDoc);
            List<Level> LevelList = collector.OfClass(typeof(Level)).Cast<Level>().ToList();
            LevelList.Sort((a, b) => a.Elevation.CompareTo(b.Elevation));

            Level levelBigest = LevelList[LevelList.Count - 1];
            if (dZ_R > levelBigest.Elevation)
            {
                return levelBigest;
            }
            // Walks down from the highest storey, so the nearest storey at or below is returned.
            foreach (Level level in Enumerable.Reverse(LevelList))
            {
                if (dZ_R >= level.Elevation)
                {
                    return level;
                }
            }
            // Reaching here means dZ_R lies below every level, and null is returned whichever way
            // this block goes.
            try
            {
                Level levelMin = LevelList[0];
                if (dZ_R < levelMin.Elevation)
                {
                    return null;
                }
            }
            catch
            {
            }
            return null;
        }
        public static bool IsPlanView(Document _doc, bool bIsSectionOrElevation = false, bool bPrompt = true)
        {
            // Passes the active view to the Document, View overload, so no message box is shown.
            return IsPlanView(_doc, _doc.ActiveView, bIsSectionOrElevation, bPrompt);
        }
        public static bool IsPlanView(Autodesk.Revit.DB.View view, bool bIsSectionOrElevation = false, bool bView3DLock = true, bool bPrompt = true)
        {
            bool bErr = false;
            // Floor and ceiling plans always pass. With bIsSectionOrElevation set, sections,
            // detail views and elevations pass too.
            if (view.ViewType != ViewType.FloorPlan && view.ViewType != ViewType.CeilingPlan)
            {
                if (!bIsSectionOrElevation || (view.ViewType != ViewType.Section && view.ViewType != ViewType.Detail && view.ViewType != ViewType.Elevation && view.ViewType != ViewType.Detail))
                {
                    View3D view3D = view as View3D;
                    // A locked 3D view passes. Any other view fails only when bPrompt is true;
                    // with bPrompt false, bErr stays false and every view is accepted.
                    if (!bView3DLock || view3D == null || !view3D.IsLocked)
                    {
                        bErr = bPrompt && (view3D == null || !view3D.IsLocked);
                    }
                }
            }
            if (bErr)
            {
                MessageBox.Show("请在平面视图或下层视图中执行命令!");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same test as above, but with no message box; a locked 3D view passes.
        /// </summary>
        public static bool IsPlanView(Document _doc, Autodesk.Revit.DB.View view, bool bIsSectionOrElevation = false, bool bPrompt = true)
        {
            bool bErr = false;
            // Makes the same decisions as the overload above, and a bPrompt of false again lets
            // every view pass.
            if (view.ViewType != ViewType.FloorPlan && view.ViewType != ViewType.CeilingPlan)
            {
                if (!bIsSectionOrElevation || (view.ViewType != ViewType.Section && view.ViewType != ViewType.Detail && view.ViewType != ViewType.Elevation && view.ViewType != ViewType.Detail))
                {
                    View3D view3D = view as View3D;
                    if (view3D == null || !view3D.IsLocked)
                    {
                        bErr = bPrompt && (view3D == null || !view3D.IsLocked);
                    }
                }
            }
            return !bErr;
        }
        public static Level GetCurrentPlanViewLevel(Document doc)
        {
            try
            {
                // GenLevel is read only for plan, section, detail and elevation views. Other view
                // types, and any exception while reading, give null.
                if (doc.ActiveView.ViewType == ViewType.FloorPlan
                    || doc.ActiveView.ViewType == ViewType.CeilingPlan
                    || doc.ActiveView.ViewType == ViewType.Section
                    || doc.ActiveView.ViewType == ViewType.Detail
                    || doc.ActiveView.ViewType == ViewType.Elevation
                    )
                {
                    return doc.ActiveView.GenLevel as Level;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 获取当前视图标高.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Level GetCurrentLevel(Document doc)
        {
            // Scans the sorted levels for the active view's level id. Returns null when that id
            // matches no level.
            ElementId curViewLevelId = doc.ActiveView.LevelId;
            IList<Level> levels = GetAllLevels(doc);
            foreach (var level in levels)
            {
                if (level.Id == curViewLevelId)
                {
                    return level;
                }
            }
            return null;
        }
        public static double GetCurLevelHeight(Document curDoc, Level curLevel)
        {
            // GetUpLevel returns curLevel itself for the top level and null for a level it cannot
            // find; both cases take the 4000 mm default. Example: levels at 0 and 3.5 give 3.5 for
            // the lower one.
            Level upLevel = GetUpLevel(curDoc, curLevel);
            if (upLevel == null || upLevel.Id.Equals(curLevel.Id))
            {
                return MathTool.mmToRevit(4000);
            }
            return upLevel.Elevation - curLevel.Elevation;
        }
        public static Level GetUpLevel(Document curDoc, Level curLevel, double filterHeight_R = 0)
        {
            List<Level> LevelList = GetAllLevels(curDoc);

            // Returns null when curLevel is not among the document's levels. The top level returns
            // itself rather than null.
            int levelIndex = LevelList.FindIndex(p => p.Id.Equals(curLevel.Id));
            if (levelIndex < 0)
            {
                return null;
            }
            if (levelIndex == LevelList.Count - 1)
            {
                return curLevel;
            }
            // A filter height under 100 mm is ignored, and the next level up is returned.
            if (filterHeight_R < MathTool.mmToRevit(100))
            {
                return LevelList[levelIndex + 1];
            }
            // Otherwise the method takes the first higher level that is more than filterHeight_R
            // above curLevel, falling back to the next level when none is. Example: levels at 0,
            // 0.5 and 10 with filterHeight_R = 3, starting from the level at 0, return the level
            // at 10.
            for (int i = levelIndex + 1; i < LevelList.Count; i++)
            {
                if (LevelList[i].Elevation - curLevel.Elevation > filterHeight_R)
                {
                    return LevelList[i];
                }
            }
            return LevelList[levelIndex + 1];
        }
        /// <summary>
        /// 获取下层标高
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="curLevel"></param>
        /// <returns></returns>
        public static Level GetDownLevel(Document curDoc, Level curLevel)
        {
            List<Level> LevelList = GetAllLevels(curDoc);
            // Returns the level just below curLevel in elevation order. Returns null for the
            // lowest level or for a level not found.
            for (int levelIndex = 0; levelIndex < LevelList.Count; levelIndex++)
            {
                if (LevelList[levelIndex].Id.Equals(curLevel.Id))
                {
                    if (levelIndex == 0)
                    {
                        return null;
                    }
                    return LevelList[levelIndex - 1];
                }
            }
            return null;
        }
        /// <summary>
        /// 获取一个标高下层。
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="dZ_R"></param>
        /// <param name="downLevel"></param>
        /// <param name="upLevel"></param>
        public static void GetUpDownLevel(Document curDoc, double dZ_R, out Level downLevel, out Level upLevel)
        {
            List<Level> LevelList = GetAllLevels(curDoc);
            int index = 0;
            upLevel = null;
            downLevel = null;
            // upLevel becomes the lowest level at or above dZ_R, and downLevel the one before it.
            // With levels at 0, 3 and 6: dZ_R = 4 gives 3 and 6, dZ_R = 3 gives 0 and 3, and dZ_R
            // = 0 leaves downLevel null.
            for (; index < LevelList.Count;)
            {
                if (LevelList[index].Elevation >= dZ_R)
                {
                    upLevel = LevelList[index];
                    if (index > 0)
                    {
                        downLevel = LevelList[index - 1];
                    }
                    return;
                }
                index++;
            }
            // dZ_R is above every level, so upLevel stays null and downLevel is the top level.
            downLevel = LevelList[LevelList.Count - 1];
        }
        /// <summary>
        /// 获取一个标高下层标高。
        /// </summary>
        /// <param name="curDoc"></param>
        /// <param name="dZ_R"></param>
        /// <param name="downLevels"></param>
        /// <param name="upLevels"></param>
        public static void GetUpDownLevels(Document curDoc, double dZ_R, out List<Level> downLevels, out List<Level> upLevels)
        {
            downLevels = new List<Level>();
            upLevels = new List<Level>();
            List<Level> LevelList = GetAllLevels(curDoc);
            int index = 0;
            for (; index < LevelList.Count;)
            {
                // Compares ProjectElevation, while the list is sorted by the Elevation property.
                // At the first level at or above dZ_R, every level before it goes to downLevels
                // and only that one level goes to upLevels.
                if (LevelList[index].ProjectElevation >= dZ_R)
                {
                    downLevels.AddRange(LevelList.GetRange(0, index));
                    upLevels.Add(LevelList[index]);
                    return;
                }
                index++;
            }
            // No level is at or above dZ_R, so all levels count as below and upLevels stays empty.
            downLevels.AddRange(LevelList);
        }
        /// <summary>
        /// 获取指定标高范围内的所有元素包围盒。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="currentlevel"></param>
        /// <param name="upLevelmin_mm"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetCurLevelMaxBox(Document doc, Level currentlevel, int upLevelmin_mm = 1000, Autodesk.Revit.DB.View view = null, bool bDefaultBox = true)
        {
            double lowZ = 0;
            double upZ = 0;
            lowZ = currentlevel.ProjectElevation;
            // The search band runs from this storey up by 2 × 3000 mm.
            upZ = lowZ + 2 * MathTool.mmToRevit(3000);
            // Half-width of the plan search area, and also the starting corners of the inverted
            // running box.
            double diameter = 1E5;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            if (view == null)
            {
                collector.WhereElementIsNotElementType();
            }
            else
            {
                // With a view, only the elements shown in it are collected.
                collector = new FilteredElementCollector(doc, view.Id).WhereElementIsNotElementType();
            }
            Outline boxFilter = new Outline(new XYZ(-diameter, -diameter, lowZ), new XYZ(diameter, diameter, upZ));
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(boxFilter);
            // Keeps only detail components whose boxes intersect the band, so the returned box can
            // reach past the band's top or bottom.
            IList<Element> curElems = collector.WherePasses(filter).OfCategory(BuiltInCategory.OST_DetailComponents).ToElements();
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            // Min starts at +1E5 and Max at -1E5 so that the first qualifying element sets both
            // corners.
            box.Min = new XYZ(diameter, diameter, diameter);
            box.Max = new XYZ(-diameter, -diameter, -diameter);
            bool bRight = false;
            foreach (Element pElem in curElems)
            {
                // Passing null asks for the element's model bounding box rather than a
                // view-specific one.
                BoundingBoxXYZ boxTemp = pElem.get_BoundingBox(null);
                if (boxTemp == null)
                {
                    continue;
                }
                // Boxes under 5 mm tall are skipped and do not count toward bRight.
                if (boxTemp.Max.Z - boxTemp.Min.Z < MathTool.mmToRevit(5))
                {
                    continue;
                }
                bRight = true;
                // Each of the six checks widens one coordinate of the running box to take in
                // boxTemp.
                if (box.Max.X < boxTemp.Max.X)
                {
                    box.Max = new XYZ(boxTemp.Max.X, box.Max.Y, box.Max.Z);
                }
                if (box.Max.Y < boxTemp.Max.Y)
                {
                    box.Max = new XYZ(box.Max.X, boxTemp.Max.Y, box.Max.Z);
                }
                if (box.Max.Z < boxTemp.Max.Z)
                {
                    box.Max = new XYZ(box.Max.X, box.Max.Y, boxTemp.Max.Z);
                }

                if (box.Min.X > boxTemp.Min.X)
                {
                    box.Min = new XYZ(boxTemp.Min.X, box.Min.Y, box.Min.Z);
                }
                if (box.Min.Y > boxTemp.Min.Y)
                {
                    box.Min = new XYZ(box.Min.X, boxTemp.Min.Y, box.Min.Z);
                }
                if (box.Min.Z > boxTemp.Min.Z)
                {
                    box.Min = new XYZ(box.Min.X, box.Min.Y, boxTemp.Min.Z);
                }
            }
            if (!bRight)
            {
                if (!bDefaultBox) return null;
                // With no qualifying elements, a default box ±50 ft in plan is built. Its bottom
                // is the storey for storeys above zero, and its height is measured from that Z.
                if (currentlevel.Elevation > 0)
                {
                    box.Min = new XYZ(-50, -50, currentlevel.Elevation);
                }
                else
                {
                    box.Min = new XYZ(-50, -50, 0);
                }
                box.Max = new XYZ(50, 50, MathTool.mmToRevit(3000 - 2) + box.Min.Z);
                // In a family document, the active view's crop box replaces the default box, with
                // its Z range set to ±1000 mm.
                if (doc.IsFamilyDocument)
                {
                    box = doc.ActiveView.CropBox;
                    box.Min = new XYZ(box.Min.X, box.Min.Y, -MathTool.mmToRevit(1000));
                    box.Max = new XYZ(box.Max.X, box.Max.Y, MathTool.mmToRevit(1000));
                }
                return box;
            }
            return box;
        }
        /// <summary>
        /// 获取上下两个标高范围内的所有元素包围盒。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="downLevel"></param>
        /// <param name="upLevel"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetMaxBox(Document doc, Level downLevel, Level upLevel)
        {
            double diameter = 1E5;
            double lowZ = 0;
            double upZ = 0;
            // The band runs from downLevel's ProjectElevation to upLevel's. Unlike
            // GetCurLevelMaxBox, there is no view filter and no default box.
            lowZ = downLevel.ProjectElevation;
            upZ = upLevel.ProjectElevation;
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WhereElementIsNotElementType();
            Outline boxFilter = new Outline(new XYZ(-diameter, -diameter, lowZ), new XYZ(diameter, diameter, upZ));
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(boxFilter);
            IList<Element> curElems = collector.WherePasses(filter).OfCategory(BuiltInCategory.OST_DetailComponents).ToElements();
            BoundingBoxXYZ box = new BoundingBoxXYZ();
            box.Min = new XYZ(diameter, diameter, diameter);
            box.Max = new XYZ(-diameter, -diameter, -diameter);
            bool bRight = false;
            foreach (Element pElem in curElems)
            {
                BoundingBoxXYZ boxTemp = pElem.get_BoundingBox(null);
                if (boxTemp == null)
                {
                    continue;
                }
                if (boxTemp.Max.Z - boxTemp.Min.Z < MathTool.mmToRevit(5))
                {
                    continue;
                }
                bRight = true;
                if (box.Max.X < boxTemp.Max.X)
                {
                    box.Max = new XYZ(boxTemp.Max.X, box.Max.Y, box.Max.Z);
                }
                if (box.Max.Y < boxTemp.Max.Y)
                {
                    box.Max = new XYZ(box.Max.X, boxTemp.Max.Y, box.Max.Z);
                }
                if (box.Max.Z < boxTemp.Max.Z)
                {
                    box.Max = new XYZ(box.Max.X, box.Max.Y, boxTemp.Max.Z);
                }

                if (box.Min.X > boxTemp.Min.X)
                {
                    box.Min = new XYZ(boxTemp.Min.X, box.Min.Y, box.Min.Z);
                }
                if (box.Min.Y > boxTemp.Min.Y)
                {
                    box.Min = new XYZ(box.Min.X, boxTemp.Min.Y, box.Min.Z);
                }
                if (box.Min.Z > boxTemp.Min.Z)
                {
                    box.Min = new XYZ(box.Min.X, box.Min.Y, boxTemp.Min.Z);
                }
            }
            // Returns null when no detail component taller than 5 mm was found.
            if (!bRight)
            {
                return null;
            }
            return box;
        }
        public static BoundingBoxXYZ GetLevelMaxBox(Document doc, List<Level> levels)
        {
            if (levels == null || levels.Count == 0)
            {
                return null;
            }
            // Uses the first and last entries as bottom and top. With a list from GetAllLevels,
            // that spans the lowest to the highest level.
            return GetMaxBox(doc, levels[0], levels[levels.Count - 1]);
        }
        /// <summary>
        /// 获取整个模型的包围盒.
        /// </summary>
        /// <param name="doc">文档.</param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetDocMaxBox(Document doc)
        {
            List<Level> levels = GetAllLevels(doc);
            List<BoundingBoxXYZ> boxs = new List<BoundingBoxXYZ>();
            double xmin;
            double ymin;
            double zmin;
            double xmax;
            double ymax;
            double zmax;
            BoundingBoxXYZ result = new BoundingBoxXYZ();
            // The extremes start at the int limits so that real coordinates replace them.
            xmin = ymin = zmin = int.MaxValue;
            xmax = ymax = zmax = int.MinValue;
            foreach (Level level in levels)
            {
                // Storeys with no element are left out instead of adding the default box.
                var box = GetCurLevelMaxBox(doc, level, bDefaultBox: false);
                if (box == null)
                {
                    continue;
                }
                boxs.Add(box);
                // Maxima are kept as running values while the boxes are gathered; minima are found
                // afterwards.
                xmax = Math.Max(xmax, box.Max.X);
                ymax = Math.Max(ymax, box.Max.Y);
                zmax = Math.Max(zmax, box.Max.Z);
            }
            if (boxs.Count == 0)
            {
                // No level had a qualifying element, so a new, unmodified BoundingBoxXYZ is
                // returned.
                return result;
            }
            // Each sort reorders the list by one axis, so its first box holds the smallest Min on
            // that axis.
            boxs.Sort((a, b) => a.Min.X.CompareTo(b.Min.X));
            xmin = boxs[0].Min.X;
            boxs.Sort((a, b) => a.Min.Y.CompareTo(b.Min.Y));
            ymin = boxs[0].Min.Y;
            boxs.Sort((a, b) => a.Min.Z.CompareTo(b.Min.Z));
            zmin = boxs[0].Min.Z;

            result.Min = new XYZ(xmin, ymin, zmin);
            result.Max = new XYZ(xmax, ymax, zmax);
            return result;
        }
    }

}
