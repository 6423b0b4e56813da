/*
 * Static helpers for a Revit add-in that find families, family types, system types, instances and
 * materials in a document, and that load families or copy types into it from files. Lookups scan
 * FilteredElementCollector results and match element names, some exactly and some ignoring case.
 * Loaders usually pass the file path through UpgradeFileIfNeed, then load the family or copy types
 * from an opened source document, and then activate or rename the resulting types. Many methods
 * take a flag that says whether they start their own Transaction or run inside one the caller has
 * already started, so callers must set it to match their own transaction state. Compound-structure
 * helpers read and write the structural layers of host types. Most methods turn failures into a
 * false, null or empty result, often after showing a TaskDialog, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using HWCommonTool.Autodesk.RevitAddIns;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share nothing except the Revit document
    /// passed to them.
    /// </summary>
    public class FamilyTool
    {
        /// <summary>
        /// 获取族
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strCategory"></param>
        /// <param name="sourceFamilyName"></param>
        /// <returns></returns>
        public static Family FindFamily(Document doc, string strCategory, string sourceFamilyName)
        {
            Family family = null;

            // Families are scanned in collector order and the first match wins. The name is
            // compared ignoring case and the category name exactly; if no family matches, the null
            // set above is returned.
            foreach (Element fly in new FilteredElementCollector(doc).OfClass(typeof(Family)))
            {
                if ((string.Compare(fly.Name, sourceFamilyName, ignoreCase: true) == 0)
                    && ((Family)fly).FamilyCategory.Name.Equals(strCategory))
                {
                    family = fly as Family;
                    break;
                }
            }

            return family;
        }

        /// <summary>
        /// 查找族类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strCategory"></param>
        /// <param name="sourceFamilyName"></param>
        /// <param name="findSymbolName"></param>
        /// <param name="bNotFindCreate"></param>
        /// <returns></returns>
        public static FamilySymbol FindFamilySymbol(Document doc, string strCategory, string sourceFamilyName, string findSymbolName, bool bNotFindCreate = false)
        {
            //1、先在打开的项目中查找族文件
            List<FamilySymbol> curSymbols = GetFamilySymbols(doc, strCategory, sourceFamilyName);
            // strCategory is only handed on, and GetFamilySymbols finds the family by name alone,
            // so the category plays no part in the result. A missing family or one without types
            // gives an empty list and ends in null.
            if (curSymbols != null && curSymbols.Count > 0)
            {
                foreach (FamilySymbol fs in curSymbols)
                {
                    // Type names are compared exactly and case-sensitively. The first match in the
                    // family's id order is returned.
                    if (fs.Name.Equals(findSymbolName))
                        return fs;
                }

                // When bNotFindCreate is set and no name matches, the first type in id order is
                // returned as a fallback. For example, asking for "B" in a family whose types are
                // "A" and "C" gives "A". Without the flag the result is null.
                if (bNotFindCreate)
                {
                    return curSymbols.FirstOrDefault();
                }
            }

            return null;
        }

        public static ElementType FindSystemFamily(Document doc, string familyName)
        {
            FilteredElementCollector elementCollector = new FilteredElementCollector(doc);
            // OfClass(ElementType) yields every element type in the document, loaded family types
            // included. The first one whose FamilyName equals familyName exactly is returned, and
            // null if there is none.
            foreach (ElementType ele in elementCollector.OfClass(typeof(ElementType)))
            {
                if (ele.FamilyName.Equals(familyName))
                {
                    return ele;
                }
            }
            return null;
        }

        public static List<FamilyType> GetAllFamilyTypes(Document familyDoc)
        {
            List<FamilyType> result = new List<FamilyType>();

            // A project document has no family types to list, so the result is an empty list,
            // never null.
            if (familyDoc.IsFamilyDocument)
            {
                FamilyManager Manager = familyDoc.FamilyManager;

                foreach (FamilyType Type in Manager.Types)
                {
                    result.Add(Type);
                }
            }
            return result;
        }

        /// <summary>
        /// 以实例中族的名称来获取实例：使用场景：导荷载按照族名字来导入荷载
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strFamilyName"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetAllInstance(Document doc, string strFamilyName)
        {
            // This compares the name of the instance's family with strFamilyName using an exact
            // comparison.
            IEnumerable<Element> allEles = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).
                Where(element => ((FamilyInstance)element).Symbol.Family.Name.Equals(strFamilyName));

            // OfClass(FamilyInstance) already ensures each element is a FamilyInstance, so the
            // cast in ConvertAll yields instances. An empty document gives an empty list.
            return allEles.ToList().ConvertAll(p => p as FamilyInstance);
        }

        public static List<FamilyInstance> GetAllInstance(Document doc, Family family)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // The first pass takes only instance elements that are not owned by a single view. It
            // is used solely to learn which element classes occur in the family's category.
            collector.WhereElementIsNotElementType().WhereElementIsViewIndependent();
            List<Element> ret = new List<Element>();
            // Every element in the family's category is gathered here, whether or not it belongs
            // to this family.
            ret.AddRange(collector.OfCategoryId(family.FamilyCategory.Id).ToElements());

            List<ElementFilter> elementFilters = new List<ElementFilter>();

            foreach (var item in ret)
            {
                // One class filter is added per element, so duplicates are expected; for example,
                // three walls give three identical filters.
                elementFilters.Add(new ElementClassFilter(item.GetType()));
            }

            // This records whether the category had any elements at all before the FamilyInstance
            // filter is appended.
            bool ishadFilter = elementFilters.Count > 0;

            elementFilters.Add(new ElementClassFilter(typeof(FamilyInstance)));

            LogicalOrFilter logicalOrFilter = null;

            if (ishadFilter)
            {
                logicalOrFilter = new LogicalOrFilter(elementFilters);
            }
            else
            {
                // When the category held no elements, the Or filter is built from two copies of
                // the FamilyInstance class filter, so it matches FamilyInstance elements only.
                logicalOrFilter = new LogicalOrFilter(new ElementClassFilter(typeof(FamilyInstance)), new ElementClassFilter(typeof(FamilyInstance)));
            }

            // A fresh collector is needed because the earlier one was narrowed to the category and
            // view-independent instances. This one starts again from the whole document.
            collector = new FilteredElementCollector(doc);
           
            // The final result is limited to instances of this family's types. The
            // class filter only narrows the collection first.
            IEnumerable<Element> filterRet = collector.WherePasses(logicalOrFilter).WhereElementIsNotElementType()
                .Where(e => family.GetFamilySymbolIds().Contains(e.GetTypeId())).ToList();

            return filterRet.ToList().ConvertAll(p => p as FamilyInstance);
        }

        public static List<Element> GetAllInstance(ElementType type, Document curDoc)
        {//所有用这个族类型构建的实例
            // Any exception inside is caught and the method ends with an empty list, the same
            // result as a type that has no instances.
            try
            {
                ElementId typeId = type.Id;
                if (type is FamilySymbol)
                {
                    FamilySymbol fs = type as FamilySymbol;
                    // Types whose family placement is Invalid are searched among elements of class
                    // HostObjAttributes by type id. All other family types are searched by their
                    // instances' type id.
                    if (fs.Family.FamilyPlacementType.Equals(FamilyPlacementType.Invalid))
                    {
                        HostObjAttributes hostEle = type as HostObjAttributes;
                        if (null != hostEle)
                        {
                            FilteredElementCollector collector1 = new FilteredElementCollector(curDoc).OfClass(typeof(HostObjAttributes));

                            ElementFilter filter = new ElementClassFilter(typeof(HostObjAttributes));
                            ElementFilter filter1 = new ElementClassFilter(typeof(HostObjAttributes));

                            LogicalOrFilter filter2 = new LogicalOrFilter(filter, filter1);

                            return collector1.WherePasses(filter2).
                                Where(p => (p.GetTypeId() != null && p.GetTypeId().Equals(typeId))).
                                ToList();
                        }
                    }

                    // FamilyInstanceFilter matches instances whose type is exactly this symbol, so
                    // instances of other types in the same family are not included.
                    return new FilteredElementCollector(curDoc).WherePasses(new FamilyInstanceFilter(curDoc, fs.Id)).WhereElementIsNotElementType().ToList();
                }

                // For any other element type, every non-type element in the document is scanned
                // and kept when its type id equals the type's id. For example, a WallType yields
                // the walls that use it.
                return new FilteredElementCollector(curDoc).WhereElementIsNotElementType().Where(element => element.GetTypeId() == typeId).ToList();
            }
            catch(Exception ex)
            {

            }
            return new List<Element>();
        }

        public static List<ElementId> GetCoreMaterial(HostObjAttributes HostElement)
        {
            try
            {
                // A type without a compound structure skips the layer scan and falls through to
                // the empty list at the end.
                bool cs = HostElement.GetCompoundStructure() != null;
                if (cs)
                {
                    CompoundStructure curCS = HostElement.GetCompoundStructure();
                    int count = curCS.GetLayers().Count;

                    // The capacity is the layer count, an upper bound on how many structural
                    // layers can be found.
                    List<ElementId> MaterialId = new List<ElementId>(count);

                    for (int IRow = 0; IRow < count; IRow++)
                    {
                        // Only layers whose function is Structure contribute, in layer order. For
                        // example, layers Finish, Structure, Structure give the material ids of
                        // layers 1 and 2.
                        if (curCS.GetLayerFunction(IRow).Equals(MaterialFunctionAssignment.Structure))
                        {
                            MaterialId.Add(curCS.GetMaterialId(IRow));
                        }
                    }

                    return MaterialId;
                }
            }
            catch (Exception ex)
            {
                // One particular exception message is kept from the user, and any other message is
                // shown. Both cases end in an empty list.
                if (ex.Message != "请求了不受支持的功能。")
                    TaskDialog.Show("Message", ex.Message);

            }

            return new List<ElementId>();
        }

        public static double GetCoreWidth(HostObjAttributes HostEmement)
        {
            try
            {
                double dCoreWidth_R = 0;
                // A type with no compound structure makes this call throw. The catch shows the
                // message in a dialog and the method returns 0.
                int count = HostEmement.GetCompoundStructure().GetLayers().Count;

                for (int i = 0; i < count; i++)
                {
                    if (HostEmement.GetCompoundStructure().GetLayerFunction(i).Equals(MaterialFunctionAssignment.Structure))
                    {
                        // Only the first structural layer's width is taken, in Revit internal
                        // units. For example, structural layers of 0.5 and 0.3 give 0.5.
                        dCoreWidth_R = HostEmement.GetCompoundStructure().GetLayerWidth(i);
                        break;
                    }
                }
                // A structure with no Structure layer returns 0, the same value as a failure.
                return dCoreWidth_R;
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Message", ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// 获取族
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyName"></param>
        /// <returns></returns>
        public static Family getFamily(Document doc, string familyName)
        {
            Family findResult = null;
            // Unlike FindFamily, only the name is compared here, ignoring case, and the category
            // is not checked. The first family in collector order wins.
            foreach (Element e in new FilteredElementCollector(doc).OfClass(typeof(Family)))
            {
                if ((string.Compare(e.Name, familyName, ignoreCase: true) == 0))
                {
                    findResult = e as Family;
                    break;
                }
            }

            return findResult;
        }

        public static FamilySymbol GetFamilySymbol(Document doc, Family family, string symbolName)
        {
            // GetFamilySymbols returns an empty list for a null family, so the Count check below
            // also covers a missing family and leads to null.
            List<FamilySymbol> list = GetFamilySymbols(doc, family);

            if (list.Count > 0)
            {
                bool bFind = false;
                FamilySymbol targetSymbol = null;

                // The name match is exact and case-sensitive. When several types share the name,
                // Find returns the first one in list order.
                if (list.Exists(p => p.Name.Equals(symbolName)))
                {
                    targetSymbol = list.Find(p => p.Name.Equals(symbolName));
                    bFind = true;
                }

                if (!bFind)
                {
                    // When no name matches, the first type in the family's id set is returned
                    // instead. If that type is inactive, Activate changes the document, so this
                    // path needs a transaction already open on doc.
                    ISet<ElementId> symbolIds = family.GetFamilySymbolIds();
                    foreach (ElementId symbolId in symbolIds)
                    {
                        targetSymbol = doc.GetElement(symbolId) as FamilySymbol;
                        if (!targetSymbol.IsActive)
                        {
                            targetSymbol.Activate();
                        }

                        break;
                    }
                }

                return targetSymbol;
            }
            return null;
        }

        public static FamilySymbol GetFamilySymbol(Document doc, string strCategory, string sourceFamilyName, string findSymbolName, bool bAlreadyInTransition = false)
        {
            // The family is looked up by name through doc.GetFamily. strCategory is not consulted
            // anywhere in this method.
            Family family = doc.GetFamily(sourceFamilyName);

            //1、通过族名称获取Family
            if (family != null)
            {
                FamilySymbol targetSymbol = null;

                ISet<ElementId> symbolIds = family.GetFamilySymbolIds();
                // Each inactive type that the loop reaches is activated, not only the one that is
                // wanted, and the loop stops at the first name match. For example, with types A, B
                // and C, asking for B activates A and B; asking for a missing name activates all
                // three and returns null.
                foreach (ElementId symbolId in symbolIds)
                {
                    FamilySymbol symbol = doc.GetElement(symbolId) as FamilySymbol;
                    //激活会话状态
                    if (!symbol.IsActive)
                    {
                        // bAlreadyInTransition must match the caller's state. When it is false, a
                        // transaction is opened and committed for each type activated. When it is
                        // true, the caller's open transaction is used.
                        if (!bAlreadyInTransition)
                        {
                            Transaction ts = new Transaction(doc);
                            ts.Start("激活族");

                            symbol.Activate();
                            doc.Regenerate();

                            ts.Commit();
                        }
                        else
                        {
                            symbol.Activate();
                            doc.Regenerate();
                        }
                    }

                    string name = symbol.Name;
                    if (findSymbolName.Equals(name))
                    {
                        targetSymbol = symbol;
                        break;
                    }
                }
                return targetSymbol;
            }

            return null;
        }

        public static FamilySymbol GetFamilySymbol(Document doc, string familyName, string symbolName, bool bNeedCreate, out bool bIsCreate)
        {
            // The project file's name, without extension and lowercased, is kept so the method can
            // later tell whether the family has the same name as the project (bIsNowProject).
            string nowFileNameKey = System.IO.Path.GetFileNameWithoutExtension(doc.PathName).ToLower();
            // Any name containing ".rfa" is cut down to its file name without the last extension;
            // for example, "Beam.rfa" becomes "Beam". The same is done for symbolName below.
            if (familyName.Contains(".rfa"))
            {
                familyName = System.IO.Path.GetFileNameWithoutExtension(familyName);
            }
            if (symbolName.Contains(".rfa"))
            {
                symbolName = System.IO.Path.GetFileNameWithoutExtension(symbolName);
            }

            // bIsCreate is an out parameter, so it is assigned before any return. It stays false
            // on every path that creates nothing.
            bIsCreate = false;

            Family family = doc.GetFamily(familyName);
            //1、通过族名称获取Family
            if (family != null)
            {
                FamilySymbol result = null;

                // familyName is replaced with the family's real name, so the comparisons below use
                // the exact stored casing.
                familyName = family.Name;

                // Both sides are lowercased, so this is a case-insensitive equality between the
                // project file name and the family name.
                bool bIsNowProject = nowFileNameKey.Equals(familyName.ToLower());

                //2、获取族的所有类型并查找是否已经存在所需的构件
                ISet<ElementId> symbolIds = family.GetFamilySymbolIds();
                // Every type is compared by name. A match returns it, activated.
                foreach (ElementId symbolId in symbolIds)
                {
                    FamilySymbol symbol = doc.GetElement(symbolId) as FamilySymbol;
                    result = symbol;

                    string name = symbol.Name;
                    if (symbolName.Equals(name))
                    {
                        //激活会话状态
                        if (!symbol.IsActive)
                        {
                            symbol.Activate();
                        }
                        bIsCreate = false;
                        return symbol;
                    }
                }
                // Without bNeedCreate a missing type gives null and nothing is created.
                if (!bNeedCreate)
                {
                    return null;
                }
                // FamilyManager belongs to family documents, where the new type's name is read
                // back from the created type. A project document has none: there the new type is a
                // copy of the family's first type, given back activated.
                FamilyManager fm = doc.FamilyManager;
                //加载族
                Transaction ts = new Transaction(doc);
                // The transaction is started before the branch, so both creation paths,
                // duplicating a type or adding a family-manager type, run inside it.
                ts.Start("加载族");
                if (fm == null)
                {
                    // This path assumes the family has at least one type. The copy of its first
                    // type takes symbolName, and the transaction commits before the method
                    // returns.
                    result = (doc.GetElement(symbolIds.First()) as FamilySymbol).Duplicate(symbolName) as FamilySymbol;
                    result.Activate();
                    ts.Commit();
                    bIsCreate = true;
                    return result;
                }
                // The name is read back from the type CreateNewType returns, and symbolName is
                // replaced with it for the scan below.
                symbolName = fm.CreateNewType(symbolName).Name;
                doc.Regenerate();
                ts.Commit();

                result = null;


                foreach (ElementId id in symbolIds)
                {
                    FamilySymbol FS = doc.GetElement(id) as FamilySymbol;
                    FS.Activate();


                    string familyFileName = System.IO.Path.GetFileNameWithoutExtension(family.Document.PathName).ToLower();

                    // A type becomes the target in two cases. Either the family document's file
                    // name equals familyName (ignoring case) and the type already has symbolName,
                    // or the type is named exactly after the family. For example, in family "Col"
                    // with a type "Col" and symbolName "C1", that type is renamed to "C1".
                    if (((string.Compare(familyFileName, familyName, ignoreCase: true) == 0) && (FS.Name.Equals(symbolName)))
                        || FS.Name.Equals(familyName))
                    {
                        // The rename runs in a transaction on family.Document, the document that
                        // owns the family, rather than on doc.
                        ts = new Transaction(family.Document);
                        ts.Start("重命名类型名称");

                        FS.Name = symbolName;
                        result = FS;
                        family.Document.Regenerate();

                        ts.Commit();

                        bIsCreate = true;

                        break;
                    }
                }

                // When the project file has the family's name, the same rename scan runs a second
                // time, without regenerating and without setting bIsCreate.
                if (bIsNowProject)
                {
                    foreach (ElementId id in symbolIds)
                    {
                        FamilySymbol FS = doc.GetElement(id) as FamilySymbol;

                        string familyFileName = System.IO.Path.GetFileNameWithoutExtension(family.Document.PathName).ToLower();

                        if (((string.Compare(familyFileName, familyName, ignoreCase: true) == 0) &&
                            (FS.Name.Equals(symbolName)))
                            || FS.Name.Equals(familyName))
                        {
                            ts = new Transaction(family.Document);
                            ts.Start("重命名类型名称");

                            FS.Name = symbolName;
                            result = FS;

                            ts.Commit();

                            break;
                        }
                    }
                }

                // result is null when neither scan found a type to rename.
                return result;
            }

            return null;
        }

        public static List<FamilySymbol> GetFamilySymbols(Document doc, string strCategory, string sourceFamilyName)
        {
            // strCategory is ignored; only the family name passed to doc.GetFamily matters.
            Family family = doc.GetFamily(sourceFamilyName);

            List<FamilySymbol> lstFs = new List<FamilySymbol>();
            if (family != null)
            {
                ISet<ElementId> symbolIds = family.GetFamilySymbolIds();

                foreach (ElementId symbolId in symbolIds)
                {
                    // An id whose element is not a FamilySymbol is skipped. The list is returned
                    // empty, never null, when the family is absent or has no types.
                    FamilySymbol curSymbol = doc.GetElement(symbolId) as FamilySymbol;
                    if (curSymbol != null)
                    {
                        lstFs.Add(curSymbol);
                    }
                }
            }
            return lstFs;
        }

        public static List<FamilySymbol> GetFamilySymbols(Document doc, Family family)
        {
            List<FamilySymbol> lstFs = new List<FamilySymbol>();
            // A null family gives an empty list, which callers such as GetFamilySymbol rely on
            // when they check Count.
            if (family != null)
            {
                ISet<ElementId> symbolIds = family.GetFamilySymbolIds();

                foreach (ElementId symbolId in symbolIds)
                {
                    FamilySymbol curSymbol = doc.GetElement(symbolId) as FamilySymbol;
                    if (curSymbol != null)
                    {
                        lstFs.Add(curSymbol);
                    }
                }
            }
            return lstFs;
        }

        /// <summary>
        /// 按照材料名称和材料类查找材料
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="materialName"></param>
        /// <param name="materialClassName"></param>
        /// <returns></returns>
        public static Material GetMaterialByName(Document doc, string materialName, string materialClassName="")
        {//按照材料名称查找
            try
            {
                // Material names are compared exactly and case-sensitively against every material
                // in the document.
                var materials = (from e in new FilteredElementCollector(doc).OfClass(typeof(Material))
                                 where e.Name.Equals(materialName)
                                 select e).ToList();
                if (materials.Count() > 0)
                {
                    // With a class name given, the first name match whose MaterialClass equals it
                    // is returned. If none has that class, the method falls through to null and
                    // does not return a match on name alone.
                    if (!materialClassName.Equals(""))
                    {
                        Material m_reault = materials.FirstOrDefault(x => ((Material)x).MaterialClass == materialClassName) as Material;

                        if (m_reault != null)
                        {
                            return m_reault;
                        }
                    }
                    else
                    {
                        // With no class name given, the first name match that casts to Material is
                        // returned.
                        foreach (object mate in materials)
                        {
                            Material m = mate as Material;

                            if (m != null)
                            {
                                return m;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // A failure is shown in a dialog, and the method then returns null as it does when
                // nothing is found.
                TaskDialog.Show("Massage", ex.Message + "|GetMaterialByName");
            }

            return null;
        }

        public static bool isCommonFamilyExists(Document doc, string familyName)
        {
            // 判断族是否被载入

            foreach (Element element in new FilteredElementCollector(doc).OfClass(typeof(Family)))
            {
                Family e = element as Family;
                // This comparison is case-sensitive, while getFamily ignores case. A family named
                // "beam" is found by getFamily("Beam") but is not reported here.
                if (e.Name.Equals(familyName))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool isSystemFamilyExists(Document doc, string familyName)
        {
            // 判断族是否被载入

            foreach (Element element in new FilteredElementCollector(doc).OfClass(typeof(ElementType)))
            {
                ElementType e = element as ElementType;
                // FamilyName is compared exactly, and the first element type that matches ends the
                // scan with true.
                if (e.FamilyName.Equals(familyName))
                {
                    return true;
                }
            }
            return false;
        }

        public static FamilySymbol LoadFamilyAndRenameAndActivate(Document doc, string strCategory, string familyName, string symbolName, string strFilePath, bool bReload = false)
        {
            // The lookup ignores case. A found family skips loading unless bReload is set.
            Family family = getFamily(doc, familyName);

            if (family == null || bReload)
            {
                //加载族
                Transaction ts = new Transaction(doc);
                ts.Start("加载族");
                // This branch runs when no family with familyName exists yet, or to load the file
                // again (bReload, as the reload below asks for). The loaded
                // family's own name is then trimmed, not set to familyName.
                doc.LoadFamily(strFilePath, new MyFamilyLoadOptions(), out family);
                // After this commit the out parameter holds the loaded family, and its name is
                // trimmed below.
                ts.Commit();   

                string oldName = family.Name;
                //重命名族
                ts = new Transaction(doc);
                ts.Start("重命名族名称");
                // The family is renamed to the text after the first underscore; for example,
                // "ABC_Beam" becomes "Beam". A name without an underscore keeps all its text,
                // because IndexOf returns -1 and -1 + 1 is 0.
                string newName = oldName.Substring(oldName.IndexOf("_")+1);
                family.Name = newName;
                ts.Commit();

                //激活族
                foreach (ElementId id in family.GetFamilySymbolIds())
                {
                    // Each type gets its own transaction, committed before the next type is
                    // handled. The commit just before a return covers the matched type's
                    // activation.
                    ts = new Transaction(doc);
                    ts.Start("激活族");

                    FamilySymbol FS = doc.GetElement(id) as FamilySymbol;
                    if (FS != null)
                    {
                        FS.Activate();
                        doc.Regenerate();
                    }

                    // An empty symbolName picks the type named like the trimmed family name. For
                    // example, family "Beam" with types "Beam" and "B2" gives "Beam".
                    if (symbolName.Equals("") && (FS.Name.Equals(newName)))
                    {
                        symbolName = FS.Name;
                    }

                    if (FS.Name.Equals(symbolName))
                    {
                        ts.Commit();
                        return FS;
                    }

                    ts.Commit();
                }
            }
            else
            {
                // The file name without extension is what gets compared with the loaded family's
                // name.
                string curFileFamilyName = System.IO.Path.GetFileNameWithoutExtension(strFilePath);

                // The already-loaded family is reused only when its name equals the file name
                // without extension, trimmed after the first underscore as the load renames it. In
                // every other case the method returns null.
                if (curFileFamilyName.Substring(curFileFamilyName.IndexOf("_") + 1).Equals(family.Name))
                {
                    ISet<ElementId> familySymbols = family.GetFamilySymbolIds();
                    List<FamilySymbol> reSym = null;
                    // An empty symbolName selects the type named after the family, as on the first load.
                    if (symbolName.Equals("")) symbolName = family.Name;

                    // bReload is always false in this branch, because a true value takes the
                    // loading branch above, so the search by name always runs here.
                    if (!bReload)
                    {
                        // Types are matched by exact name, and when there is more than one match
                        // the first is used.
                        reSym = familySymbols.Where(p =>
                        {
                            Element element = doc.GetElement(p);
                            if (element.Name.Equals(symbolName))
                                return true;

                            return false;
                        }).ToList().ConvertAll(p =>
                        {
                            return doc.GetElement(p) as FamilySymbol;
                        });
                    }

                    if ((reSym != null) && (reSym.Count() > 0))
                    {
                        FamilySymbol symbol = reSym.First();
                        // An inactive match is activated in a transaction of its own before it is
                        // returned.
                        if (!symbol.IsActive)
                        {
                            Transaction ts = new Transaction(doc);
                            ts.Start("激活族");
                            symbol.Activate();
                            doc.Regenerate();
                            ts.Commit();
                        }
                        return symbol;
                    }
                    else
                    {
                        // The recursive call passes bReload true and the temp file path. The
                        // reloaded family is then renamed to familyName, in its own transaction as
                        // the load's rename, before the type is looked up.
                        string tempFilePath = FilePathTool.GetTempProjectPath() + curFileFamilyName + ".rfa";


                        // Because bReload is true, the recursive call takes the loading branch. It
                        // loads the temp file and trims the family name as a first load does.
                        FamilySymbol tempSymbol = LoadFamilyAndRenameAndActivate(doc, strCategory, curFileFamilyName, symbolName, tempFilePath, true);
                        if (tempSymbol != null)
                        {
                            Transaction ts = new Transaction(doc);
                            ts.Start("重命名族名称");
                            tempSymbol.Family.Name = familyName;
                            ts.Commit();
                        }

                        // The type is looked up again through GetFamilySymbol, which falls back to
                        // the first type, activated, when symbolName is not found (in the family
                        // reloaded over the loaded one when the file lacks it).
                        return GetFamilySymbol(doc, tempSymbol?.Family ?? family, symbolName);
                    }
                }
            }
            // null results when the loaded family has no type named symbolName, or when an
            // existing family's name differs from the trimmed file name.
            return null;
        }

        public static bool LoadFamilyFromFamilyName(Document curDocument, string strFullFilePath, bool bNeedStartTransition, bool ReName, out string familyName)
        {//仅加载族
            // The out value starts empty and is set from the file name once the path is known. On
            // failure it keeps whatever was last assigned.
            familyName = "";
            try
            {
                // UpgradeFileIfNeed can return a different path, a copy saved elsewhere, or null.
                // With null, GetFileName gives null, the Split below throws, and the method
                // returns false.
                strFullFilePath = UpgradeFileIfNeed(curDocument.Application, strFullFilePath);

                string familyFileName = System.IO.Path.GetFileName(strFullFilePath);
                // The family name is the file name up to its first dot; for example, "Door.v2.rfa"
                // gives "Door".
                familyName = familyFileName.Split('.')[0];

                Autodesk.Revit.DB.Family family = null;
                bool bFind = false;

                // An existing family is checked only outside a transaction, where EditFamily can run;
                // inside the caller's one the file is loaded over it through MyFamilyLoadOptions.
                if (!curDocument.IsModifiable && isCommonFamilyExists(curDocument, familyName))
                {
                    family = getFamily(curDocument, familyName);
                    // EditFamily returns the loaded family as a family document, and only the file
                    // name part of its PathName is used below.
                    string famiPath = curDocument.EditFamily(family).PathName;

                    // A family loaded under this name from a file of the same file name,
                    // ignoring case, counts as already loaded, and nothing is reloaded.
                    if (string.Compare(System.IO.Path.GetFileName(famiPath), familyFileName, ignoreCase: true) == 0)
                    {
                        bFind = true;
                    }

                    if (!bFind)
                    {
                        Family fam = getFamily(curDocument, familyName);
                        if (fam != null)
                        {
                            using (Transaction ts = new Transaction(curDocument))
                            {
                                ts.Start("delete");

                                // Deleting the family also removes its types and any placed
                                // instances from the project.
                                curDocument.Delete(fam.Id);

                                curDocument.Regenerate();

                                ts.Commit();
                            }

                            bFind = false;
                            // familyName becomes the full file name without the last extension.
                            // This differs from the first-dot cut only when the name contains more
                            // dots.
                            familyName = System.IO.Path.GetFileNameWithoutExtension(strFullFilePath);
                        }
                    }
                }

                if (!bFind)
                {
                    using (Transaction ts = new Transaction(curDocument))
                    {
                        // LoadCommonFamily starts a transaction of its own only when
                        // bNeedStartTransition is true; otherwise it loads inside the caller's.
                        LoadCommonFamily(curDocument, strFullFilePath, bNeedStartTransition);
                    }

                    // With ReName set, only the out value changes and nothing in the document is
                    // renamed. It takes the name of the first family, in collector order, whose
                    // name contains familyName and differs beyond case; for example, looking for
                    // "Beam" may give "Beam_1".
                    if (ReName)
                    {
                        using (Transaction ts = new Transaction(curDocument))
                        {
                            // Inside the caller's transaction none can be started here.
                            if (bNeedStartTransition) ts.Start("rename");
                            foreach (Element ele in new FilteredElementCollector(curDocument).OfClass(typeof(Family)))
                            {
                                if (ele.Name.Contains(familyName))
                                {
                                    if ((string.Compare(ele.Name, familyName, ignoreCase: true) != 0))
                                    {
                                        familyName = ele.Name;
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends in false, with no dialog.
                return false;
            }
            return true;
        }

        public static bool LoadFamilyFromFamilyName(Document curDocument, string TemplateName, bool bNeedStartTransition = true, string subDir="", List<string> strNeedFamilyNames=null)
        {
            // A null list becomes empty, and the check below then replaces it with the template's
            // own family name.
            if (strNeedFamilyNames == null)
            {
                strNeedFamilyNames = new List<string>();
            }

            try
            {
                // The path is plain string concatenation, so subDir and TemplateName are appended
                // exactly as given with no separator inserted.
                string templatePath = FilePathTool.GetCommonFamilyPath() + subDir + TemplateName;

                templatePath = UpgradeFileIfNeed(curDocument.Application, templatePath);

                string familyFileName = System.IO.Path.GetFileName(templatePath);
                // The family name is the upgraded file name up to its first dot, the same rule as
                // in the overload above.
                string familyName = familyFileName.Split('.')[0];

                // With no names given, only the family named after the template file is checked
                // for a conflict; the caller's list is left as it was.
                if (strNeedFamilyNames.Count == 0)
                {
                    strNeedFamilyNames = new List<string> { familyName };
                }

                Autodesk.Revit.DB.Family family = null;
                bool bFind = false;

                // 判断族是否被载入

                foreach (string subItemFamilyName in strNeedFamilyNames)
                {
                    // An existing family is checked only outside a transaction, where EditFamily can run;
                    // inside the caller's one the file is loaded over it through MyFamilyLoadOptions.
                    if (!curDocument.IsModifiable && isCommonFamilyExists(curDocument, subItemFamilyName))
                    {
                        family = getFamily(curDocument, subItemFamilyName);
                        string famiPath = curDocument.EditFamily(family).PathName;

                        // A family whose source file name differs from the template file's name is
                        // deleted so the template can load in its place. A matching one only sets
                        // bFind, and the load below runs in every case.
                        if (string.Compare(System.IO.Path.GetFileName(famiPath), familyFileName, ignoreCase: true) != 0)
                        {
                            Family fam = getFamily(curDocument, subItemFamilyName);
                            if (fam != null)
                            {
                                using (Transaction ts = new Transaction(curDocument))
                                {
                                    ts.Start("删除族");

                                    // For this one file name, the deletion goes through the family
                                    // found last. For every other file, the deletion uses a fresh
                                    // lookup.
                                    if (!familyFileName.Equals("混凝土 - 现浇 - 墙.rfa"))
                                    {
                                        curDocument.Delete(fam.Id);
                                    }
                                    else
                                    {
                                        curDocument.Delete(family.Id);
                                    }

                                    curDocument.Regenerate();

                                    ts.Commit();
                                }

                                bFind = false;
                            }
                        }
                        else
                        {
                            bFind = true;
                        }
                    }
                }

                // When bNeedStartTransition is false, the caller must already have a transaction
                // open, and LoadFamily runs inside it.
                if (bNeedStartTransition)
                {
                    using (Transaction ts = new Transaction(curDocument))
                    {
                        ts.Start("加载族");
                        curDocument.LoadFamily(templatePath, new MyFamilyLoadOptions());
                        ts.Commit();
                    }
                }
                else
                {
                    curDocument.LoadFamily(templatePath, new MyFamilyLoadOptions());
                }
                
            }
            catch (Exception ex)
            {
                // Any exception, including one raised by a failed load, is turned into false
                // without a dialog.
                return false;
            }
            return true;
        }

        public static bool LoadFamilyFromFamilyName<T>(Document curDocument, string familyFileName, bool bNeedStartTransition = true, string subDir="") where T:Element
        {
            try
            {
                string templatePath = FilePathTool.GetCommonFamilyPath() + subDir + familyFileName;

                templatePath = UpgradeFileIfNeed(curDocument.Application, templatePath);

                // The name comes from the possibly upgraded path, cut at the first dot, while the
                // comparison below uses familyFileName as it was passed in.
                string familyName = System.IO.Path.GetFileName(templatePath);
                familyName = familyName.Split('.')[0];
                Autodesk.Revit.DB.Family family = null;
                bool bFind = false;

                // 判断族是否被载入

                // An existing family is checked only outside a transaction, where EditFamily can run;
                // inside the caller's one the file is loaded over it through MyFamilyLoadOptions.
                if (!curDocument.IsModifiable && isCommonFamilyExists(curDocument, familyName))
                {
                    family = getFamily(curDocument, familyName);
                    string famiPath = curDocument.EditFamily(family).PathName;

                    // A family whose file name differs is deleted before the load, and a matching
                    // one sets bFind. As in the overload above, the load that follows runs in
                    // every case.
                    if (string.Compare(System.IO.Path.GetFileName(famiPath), familyFileName, ignoreCase: true) !=0 )
                    {
                        Family fam = getFamily(curDocument, familyName);
                        if (fam != null)
                        {
                            using (Transaction ts = new Transaction(curDocument))
                            {
                                ts.Start("删除族");

                                if (!familyFileName.Equals("混凝土 - 现浇 - 墙.rfa"))
                                {
                                    curDocument.Delete(fam.Id);
                                }
                                else
                                {
                                    curDocument.Delete(family.Id);
                                }

                                curDocument.Regenerate();

                                ts.Commit();
                            }

                            bFind = false;
                        }
                    }
                    else
                    {
                        bFind = true;
                    }
                }

                // The transaction flag has the same meaning as in the other overloads: false means
                // the load joins the caller's open transaction.
                if (bNeedStartTransition)
                {
                    using (Transaction ts = new Transaction(curDocument))
                    {
                        ts.Start("加载族");
                        curDocument.LoadFamily(templatePath, new MyFamilyLoadOptions());
                        ts.Commit();
                    }
                }
                else
                {
                    curDocument.LoadFamily(templatePath, new MyFamilyLoadOptions());
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public static void LoadShareParam(Document doc, string strFullPath, string strDefinitionGroupName, List<string> shahareParamNames, List<BuiltInCategory> builtInCates, BuiltInParameterGroup builtInParameterGroup)
        {
            string errorInfo = "";
            try
            {
                // SharedParametersFilename is a setting of the Revit application, not of doc, so
                // it remains pointed at strFullPath after the method returns.
                doc.Application.SharedParametersFilename = strFullPath;
                DefinitionFile defFile = doc.Application.OpenSharedParameterFile();

                CategorySet catSet = doc.Application.Create.NewCategorySet();

                builtInCates.ForEach(cate =>
                {
                    // All listed categories go into one CategorySet, which every parameter binding
                    // below shares.
                    catSet.Insert(Category.GetCategory(doc, cate));
                });

                DefinitionGroup group = defFile.Groups.get_Item(strDefinitionGroupName);
                shahareParamNames.ForEach(paramName =>
                {
                    // A definition already in the group under that name is reused. Otherwise a new
                    // text-type definition is created in the shared parameter file.
                    Definition definition = group.Definitions[paramName] ??
                    group.Definitions.Create(new ExternalDefinitionCreationOptions(paramName, ParameterType.Text));

                    // A new instance binding is made for each parameter, all over the same
                    // category set.
                    InstanceBinding instanceBinding = doc.Application.Create.NewInstanceBinding(catSet);

                    // Binding changes doc, so the caller must have a transaction open for this
                    // method.
                    doc.ParameterBindings.Insert(definition, instanceBinding, builtInParameterGroup);
                });
            }
            catch (Exception ex)
            {
                // The rethrown exception keeps only the original message text, not the original
                // exception object or its stack.
                throw new Exception(ex.Message+ errorInfo);
            }
        }

        public static bool LoadSystemFamily(Document curDocument, string pathName, List<string> strNeedFamilyNames, bool bNeedStartTransition=true)
        {
            // The Transaction object is created up front so the catch can dispose it; disposing a
            // transaction that is still started rolls its changes back.
            Transaction tranCopy = new Transaction(curDocument);
            try
            {
                Document MyTempDocument = null;
                // bNeedStartTransition false means the caller's transaction is open, and the
                // source file is opened without starting another one.
                if (bNeedStartTransition)
                {
                    Application app = curDocument.Application;
                    using (Transaction tran = new Transaction(curDocument))
                    {
                        tran.Start("加载族");
                        MyTempDocument = app.OpenDocumentFile(pathName);
                        tran.Commit();
                    }
                }
                else
                {
                    MyTempDocument = curDocument.Application.OpenDocumentFile(pathName);
                }

                bool bCanRename = true;


                foreach (string FamilyName in strNeedFamilyNames)
                {
                    // Any requested name with ":" after its first character turns renaming off.
                    // All names are then matched exactly against the source type names.
                    int idx = FamilyName.IndexOf(":");
                    if (idx > 0)
                    {
                        bCanRename = false;
                        break;
                    }
                }

                //1、获取临时族项目中族
                FilteredElementCollector collector = new FilteredElementCollector(MyTempDocument).WhereElementIsElementType();

                IList<ElementId> matList = new List<ElementId>();

                if (bCanRename)
                {
                    foreach (Element ele in collector)
                    {
                        ElementType rt = ele as ElementType;
                        // With renaming on, a source type is copied when its name equals the base
                        // name of some requested name. For example, the requested "Concrete 200_2"
                        // reduces to "Concrete 200" and selects a source type of that name.
                        int nCount = strNeedFamilyNames.Where(x => GetOriginName(x).Equals(rt.Name)).Count();
                        if (nCount > 0)
                        {
                            matList.Add(rt.Id);
                        }
                    }
                }
                else
                {
                    foreach (ElementType rt in collector)
                    {
                        if (rt != null)
                        {
                            // Without renaming, a source type is copied only when its name appears
                            // in the list exactly as requested.
                            if (strNeedFamilyNames.Contains(rt.Name))
                            {
                                matList.Add(rt.Id);
                            }
                        }
                    }
                }

                if (matList.Count > 0)
                {
                    CopyPasteOptions opt = new CopyPasteOptions();
                    // The handler is consulted whenever a copied type's name clashes with a type
                    // already in curDocument.
                    MyIDuplicateTypeNamesHandler dupHandle = new MyIDuplicateTypeNamesHandler();
                    opt.SetDuplicateTypeNamesHandler(dupHandle);

                    if (bNeedStartTransition) tranCopy.Start("复制类型");
                    // With a null transform, CopyElements copies the types between documents and
                    // returns the ids of the new elements in curDocument.
                    ICollection<ElementId> ret = ElementTransformUtils.CopyElements(MyTempDocument, matList, curDocument, null, opt);
                    if (bCanRename)
                    {
                        // Each copy gets the requested name whose base name is its own, and this
                        // happens only when both counts are equal. With a different count, the
                        // copies keep the names the copy gave them.
                        if (strNeedFamilyNames.Count == ret.Count)
                        {
                            for (int i = 0; i < strNeedFamilyNames.Count; i++)
                            {
                                // Each copy is renamed to the requested name whose base name
                                // equals its current name; for example, a copy named "Concrete
                                // 200" becomes "Concrete 200_2". If no requested name fits, First
                                // throws and the method returns false.
                                Element copy = curDocument.GetElement(ret.ElementAt(i));
                                copy.Name = strNeedFamilyNames.First(x => GetOriginName(x).Equals(copy.Name));
                            }
                        }
                    }
                    if (bNeedStartTransition) tranCopy.Commit();
                }
                else
                {
                    //模型中已存在此类型
                    return false;
                }
            }
            catch(Exception ex)
            {
                // Disposing here rolls back the copy transaction if it was still started when the
                // failure happened.
                tranCopy.Dispose();
                return false;
            }

            return true;
        }

        public static bool LoadSystemFamily<T>(Document curDocument, string pathName, bool bNeedStartTransition = true) where T : Element
        {
            Transaction tranCopy = new Transaction(curDocument);
            try
            {
                // The file name without extension doubles as the element name that counts as
                // already present.
                string filename = System.IO.Path.GetFileNameWithoutExtension(pathName);

                FilteredElementCollector collector = new FilteredElementCollector(curDocument).OfClass(typeof(T));
                Document MyTempDocument = null;
                var insts = collector.Where(p => p.Name == filename).Select(p => p as T).ToList();

                // Any element of class T already named like the file makes the method return true
                // without opening the file.
                if(insts.Count() != 0)
                {
                    return true;
                }

                if (bNeedStartTransition)
                {
                    Application app = curDocument.Application;
                    using (Transaction tran = new Transaction(curDocument))
                    {
                        tran.Start("加载族");
                        MyTempDocument = app.OpenDocumentFile(pathName);
                        tran.Commit();
                    }
                }
                else
                {
                    MyTempDocument = curDocument.Application.OpenDocumentFile(pathName);
                }

                // Every element of class T in the source document is copied, not only the one
                // named after the file.
                FilteredElementCollector collector1 = new FilteredElementCollector(MyTempDocument).OfClass(typeof(T));

                IList<ElementId> matList = new List<ElementId>();

                foreach (var rt in collector1)
                {
                    if (rt != null)
                    {
                        matList.Add(rt.Id);
                    }
                }

                // A source with no element of class T gives false.
                if (matList.Count > 0)
                {
                    CopyPasteOptions opt = new CopyPasteOptions();
                    MyIDuplicateTypeNamesHandler dupHandle = new MyIDuplicateTypeNamesHandler();
                    opt.SetDuplicateTypeNamesHandler(dupHandle);

                    if (bNeedStartTransition) tranCopy.Start("复制类型");
                    ElementTransformUtils.CopyElements(MyTempDocument, matList, curDocument, null, opt);
                    if (bNeedStartTransition) tranCopy.Commit();
                }
                else
                {
                    //模型中已存在此类型
                    return false;
                }
            }
            catch (Exception ex)
            {
                tranCopy.Dispose();
                return false;
            }

            return true;
        }

        public static bool LoadSystemFamily<T>(Document curDocument, string pathName, string typeName, bool bNeedStartTransition = true) where T : Element
        {
            Transaction tranCopy = new Transaction(curDocument);
            try
            {
                string filename = System.IO.Path.GetFileNameWithoutExtension(pathName);

                FilteredElementCollector collector = new FilteredElementCollector(curDocument).OfClass(typeof(T));
                Document MyTempDocument = null;
                // Here the presence check uses typeName instead of the file name, so an existing
                // element of class T with that name returns true at once.
                var insts = collector.Where(p => p.Name == typeName).Select(p => p as T).ToList();

                if (insts.Count() != 0)
                {
                    return true;
                }

                if (bNeedStartTransition)
                {
                    Application app = curDocument.Application;
                    using (Transaction tran = new Transaction(curDocument))
                    {
                        tran.Start("加载族");
                        MyTempDocument = app.OpenDocumentFile(pathName);
                        tran.Commit();
                    }
                }
                else
                {
                    MyTempDocument = curDocument.Application.OpenDocumentFile(pathName);
                }

                FilteredElementCollector collector1 = new FilteredElementCollector(MyTempDocument).OfClass(typeof(T));

                IList<ElementId> matList = new List<ElementId>();

                // The source elements are renamed to typeName inside the opened source document,
                // in a transaction on that document, before they are copied.
                Transaction tranTemplate = new Transaction(MyTempDocument);
                tranTemplate.Start("重命名类型");
                foreach (T rt in collector1)
                {
                    if (rt != null)
                    {
                        matList.Add(rt.Id);
                        rt.Name = typeName;
                    }
                }
                tranTemplate.Commit();

                if (matList.Count > 0)
                {
                    CopyPasteOptions opt = new CopyPasteOptions();
                    MyIDuplicateTypeNamesHandler dupHandle = new MyIDuplicateTypeNamesHandler();
                    opt.SetDuplicateTypeNamesHandler(dupHandle);

                    if (bNeedStartTransition) tranCopy.Start("复制类型");
                    // The returned ids belong to the copies in curDocument, and each one is set to
                    // typeName once more there.
                    ICollection<ElementId> ret = ElementTransformUtils.CopyElements(MyTempDocument, matList, curDocument, null, opt);

                    foreach (ElementId id in ret)
                    {
                        curDocument.GetElement(id).Name = typeName;
                    }
                    if (bNeedStartTransition) tranCopy.Commit();
                }
                else
                {
                    //模型中已存在此类型
                    return false;
                }
            }
            catch (Exception ex)
            {
                tranCopy.Dispose();
                return false;
            }

            return true;
        }

        public static bool LoadSystemFamilyFromFamilyName<T>(Document curDocument, string familyFileName, string typeName, bool bNeedStartTransition = true, string subDir = "") where T : Element
        {
            Transaction tranCopy = new Transaction(curDocument);
            try
            {
                // The source file is found under the common family folder with subDir and
                // familyFileName appended as given, then passed through UpgradeFileIfNeed.
                string templatePath = FilePathTool.GetCommonFamilyPath() + subDir + familyFileName;

                templatePath = UpgradeFileIfNeed(curDocument.Application, templatePath);

                string familyName = System.IO.Path.GetFileName(templatePath);
                familyName = familyName.Split('.')[0];

                FilteredElementCollector collector = new FilteredElementCollector(curDocument).OfClass(typeof(T));
                Document MyTempDocument = null;
                // An element of class T already named typeName makes the method return true, and
                // no file is opened.
                var insts = collector.Where(p => p.Name == typeName).Select(p => p as T).ToList();

                if (insts.Count() != 0)
                {
                    return true;
                }

                if (bNeedStartTransition)
                {
                    Application app = curDocument.Application;
                    using (Transaction tran = new Transaction(curDocument))
                    {
                        tran.Start("加载族");
                        MyTempDocument = app.OpenDocumentFile(templatePath);
                        tran.Commit();
                    }
                }
                else
                {
                    MyTempDocument = curDocument.Application.OpenDocumentFile(templatePath);
                }

                FilteredElementCollector collector1 = new FilteredElementCollector(MyTempDocument).OfClass(typeof(T));

                IList<ElementId> matList = new List<ElementId>();

                Transaction tranTemplate = new Transaction(MyTempDocument);
                tranTemplate.Start("重命名类型");
                foreach (T rt in collector1)
                {
                    if (rt != null)
                    {
                        matList.Add(rt.Id);
                        // Every element of class T in the source is renamed to typeName and then
                        // copied.
                        rt.Name = typeName;
                    }
                }
                tranTemplate.Commit();

                if (matList.Count > 0)
                {
                    CopyPasteOptions opt = new CopyPasteOptions();
                    MyIDuplicateTypeNamesHandler dupHandle = new MyIDuplicateTypeNamesHandler();
                    opt.SetDuplicateTypeNamesHandler(dupHandle);

                    if (bNeedStartTransition) tranCopy.Start("复制类型");
                    ICollection<ElementId> ret = ElementTransformUtils.CopyElements(MyTempDocument, matList, curDocument, null, opt);

                    foreach (ElementId id in ret)
                    {
                        curDocument.GetElement(id).Name = typeName;
                    }
                    if (bNeedStartTransition) tranCopy.Commit();
                    // The template, renamed only for the copy, is closed unsaved.
                    MyTempDocument.Close(false);
                }
                else
                {
                    //模型中已存在此类型
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Disposing the copy transaction rolls it back if the failure came while it was
                // started.
                tranCopy.Dispose();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 从资源文件加载族并激活类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="strCategory"></param>
        /// <param name="templateName"></param>
        /// <param name="bReload"></param>
        /// <returns></returns>
        public static bool LoadTemplateFamily(Document doc, string strCategory, string templateName, bool bReload = false)
        {
            // The lookup ignores case, and an existing family makes the method return false
            // without loading anything.
            Family family = getFamily(doc, templateName);

            if (family == null)
            {
                // The template under the common family folder is passed through UpgradeFileIfNeed.
                // The file actually loaded, however, is the one with the same name under the
                // project common path, strFilePath.
                string templatePath = FilePathTool.GetCommonFamilyPath() + templateName + ".rfa";

                templatePath = UpgradeFileIfNeed(doc.Application, templatePath);

                string familyFileName = System.IO.Path.GetFileName(templatePath);
                string familyName = familyFileName.Split('.')[0];

                string strFilePath = FilePathTool.GetProjectCommonFilePath() + templateName + ".rfa";

                //加载族
                Transaction ts = new Transaction(doc);
                ts.Start("加载族");
                Family f;
                doc.LoadFamily(strFilePath, new MyFamilyLoadOptions(), out f);
                ts.Commit();

                //激活族

                if (string.Compare(f.FamilyCategory.Name, strCategory, ignoreCase: true) == 0)
                {
                    foreach (ElementId id in f.GetFamilySymbolIds())
                    {
                        ts = new Transaction(doc);
                        ts.Start("激活族");
                        FamilySymbol FS = doc.GetElement(id) as FamilySymbol;
                        FS.Activate();

                        ts.Commit();
                    }
                    return true;
                }
            }

            return false;
        }

        public static FamilySymbol LoadTemplateFamilyAndActivate(Document doc, string strCategory, string templateName, bool bReload = false)
        {
            Family family = getFamily(doc, templateName);

            if (family == null)
            {
                string templatePath = FilePathTool.GetCommonFamilyPath() + templateName + ".rfa";

                templatePath = UpgradeFileIfNeed(doc.Application, templatePath);

                string familyFileName = System.IO.Path.GetFileName(templatePath);
                string familyName = familyFileName.Split('.')[0];

                string strFilePath = FilePathTool.GetProjectCommonFilePath() + templateName + ".rfa";

                //加载族
                using (Transaction ts = new Transaction(doc))
                {
                    ts.Start("加载族");
                    Family f;
                    doc.LoadFamily(strFilePath, new MyFamilyLoadOptions(), out f);
                    ts.Commit();

                    //激活族

                    if (string.Compare(f.FamilyCategory.Name, strCategory, ignoreCase: true) == 0)
                    {
                        foreach (ElementId id in f.GetFamilySymbolIds())
                        {
                            using (Transaction tsActivate = new Transaction(doc))
                            {
                                tsActivate.Start("激活族");
                                FamilySymbol FS = doc.GetElement(id) as FamilySymbol;
                                if (FS != null)
                                {
                                    FS.Activate();
                                }
                                tsActivate.Commit();
                                // Only the first type in the family's id set is activated and
                                // returned. Returning here disposes both transactions after their
                                // commits.
                                return FS;
                            }
                        }
                    }
                }
            }

            // null is returned when the family was already loaded, when its category differs from
            // strCategory, or when the family has no types.
            return null;
        }

        public static ViewFamilyType LoadViewFamilyTypeOfSystemFamily(Document doc, string familyName)
        {
            ViewFamilyType result = null;
            if (isSystemFamilyExists(doc, familyName))
            {
                // FindSystemFamily returns the first element type with that family name. If that
                // type is not a ViewFamilyType, the cast gives null.
                result = FindSystemFamily(doc, familyName) as ViewFamilyType;
            }

            return result;
        }

        public static List<Element> OfClass(Document doc, Type type, View view = null)
        {
            try
            {
                FilteredElementCollector collector = null;
                // With a view, the collector is limited to elements visible in that view; without
                // one, it covers the whole document.
                if (view != null)
                {
                    collector = new FilteredElementCollector(doc, view.Id).OfClass(type);
                }
                else
                {
                    collector = new FilteredElementCollector(doc).OfClass(type);
                }

                return collector.ToList();
            }
            catch (Exception ex)
            {
                // A failure is shown in a dialog and an empty list is returned.
                TaskDialog.Show("Massage", ex.Message);
            }

            return new List<Element>();
        }

        public static bool SetCoreMaterial(HostObjAttributes HostElement, List<ElementId> MaterialId)
        {
            try
            {
                bool cs = HostElement.GetCompoundStructure() != null;
                if (cs)
                {
                    CompoundStructure curCS = HostElement.GetCompoundStructure();
                    int count = curCS.GetLayers().Count;
                    // i moves through MaterialId in step with the structural layers, so the n-th
                    // Structure layer gets MaterialId[n]. For example, layers Finish, Structure,
                    // Structure take MaterialId[0] and MaterialId[1].
                    int i = 0;

                    for (int IRow = 0; IRow < count; IRow++)
                    {
                        if (curCS.GetLayerFunction(IRow).Equals(MaterialFunctionAssignment.Structure))
                        {
                            ElementId id = curCS.GetMaterialId(IRow);

                            // If MaterialId has fewer entries than there are structural layers,
                            // the index throws and the method returns false. The layers handled
                            // before that point have already been written to the type.
                            id = MaterialId[i];
                            curCS.SetMaterialId(IRow, id);

                            double dWidth = curCS.GetLayerWidth(IRow);
                            curCS.SetLayerWidth(IRow, dWidth);

                            // The structure is written back after each changed layer. Changing the
                            // type needs a transaction open by the caller.
                            HostElement.SetCompoundStructure(curCS);

                            i++;
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The same message filter applies as in GetCoreMaterial: one message is hidden and
                // every other is shown.
                if (ex.Message != "请求了不受支持的功能。")
                {
                    TaskDialog.Show("Message", ex.Message);
                }
            }

            return false;
        }

        public static bool SetCoreWidth(HostObjAttributes HostEmement, double dCoreWidth_R)
        {
            try
            {
                double dWidth = 0;
                double count = HostEmement.GetCompoundStructure().GetWidth();

                for (int i = 0; i < count; i++)
                {
                    IList <CompoundStructureLayer> LyerList = HostEmement.GetCompoundStructure().GetLayers();

                    for (int j = 0; j < LyerList.Count;j++ )
                    {
                        // Each structural layer counts with the new width, and every other layer
                        // with its current width.
                        if (LyerList[j].Function.Equals(MaterialFunctionAssignment.Structure))
                        {
                            dWidth = dWidth + dCoreWidth_R;
                        }
                        else
                        {
                            dWidth = dWidth + LyerList[j].Width;
                        }
                    }

                    for (int j = 0; j < LyerList.Count; j++)
                    {
                        if (LyerList[j].Function.Equals(MaterialFunctionAssignment.Structure))
                        {
                            // Every Structure layer gets the new width. For example, a
                            // dCoreWidth_R of 0.5 sets two structural layers to 0.5 each, in
                            // internal units.
                            LyerList[j].Width = dCoreWidth_R;
                        }
                    }

                    CompoundStructure curCS = HostEmement.GetCompoundStructure();
                    // The changed layer list is set on a fresh copy of the structure and written
                    // back to the type, which needs the caller's open transaction.
                    curCS.SetLayers(LyerList);
                    HostEmement.SetCompoundStructure(curCS);
                }
                return true;
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Message", ex.Message);
            }
            return false;
        }

        public static string UpgradeFileIfNeed(Autodesk.Revit.ApplicationServices.Application app, string strFilePath, RevitVersion eNeedRevitVersion= RevitVersion.Invalid)
        {
            bool bRet = false;
            string GoodFilePath = "";
            RevitVersion eDstRevitVersion;
            try
            {
                // As a first step, the file is opened in the running application. If that
                // succeeds, it is closed again and the path is returned unchanged; nothing is saved.
                Document depDoc = app.OpenDocumentFile(strFilePath);

                if (depDoc != null)
                {
                    depDoc.Close(false);
                    return strFilePath;
                }
            }
            catch (Exception ex)
            {
                // A failed open marks the file as needing a converted copy.
                bRet = true;
            }

            try
            {
                string strFileName = System.IO.Path.GetFileName(strFilePath);
                // When a version other than the running one is requested, the target is the temp
                // folder under the plain file name.
                if ((eNeedRevitVersion != RevitVersion.Invalid) && (eNeedRevitVersion != EnumRevitVersion.GetRevitVersion()))
                {
                    bRet = true;
                    eDstRevitVersion = eNeedRevitVersion;

                    GoodFilePath = FilePathTool.GetTempProjectPath() + strFileName;
                }
                else
                {
                    eDstRevitVersion = EnumRevitVersion.GetRevitVersion();
                    // Otherwise the target name is the file name before its first dot, an
                    // underscore, the running version's value and ".rfa".
                    string lowVersionName = string.Concat(strFileName.Split('.')[0], "_", eDstRevitVersion.GetRevitVersionValue(), ".rfa");
                    GoodFilePath = FilePathTool.GetTempProjectPath() + lowVersionName;
                }
                string namePrefix = strFileName.Split('_')[0];

                Document g_doc;
                // bRet is false here only if the first open returned null without throwing and no
                // other version was requested.
                if (!bRet)
                {
                    return strFilePath;
                }
                // A file whose name before the first underscore contains "20" is returned
                // unchanged and not converted.
                if (namePrefix.Contains("20"))
                {
                    return strFilePath;
                }
                else
                {
                    // If this second open throws, the catch shows a dialog and the method returns
                    // null. Callers then receive null instead of a path.
                    g_doc = app.OpenDocumentFile(strFilePath);
                }

                // Any file already at the target is overwritten, at most one backup is kept, and
                // the saved copy's path is what the method returns.
                g_doc.SaveAs(GoodFilePath, new SaveAsOptions() { OverwriteExistingFile = true, Compact = true, MaximumBackups = 1 });

                g_doc.Close();

                return GoodFilePath;
            }
            catch (Exception ex)
            {
                TaskDialog.Show("提示", $"无法加载族=>{strFilePath}=>{ex.Message}");
            }

            return null;
        }

        private static void addCopyrightStringParam(FamilyManager familyManager, string paramName, string paramValue)
        {
            // An existing parameter of that name is reused. Otherwise a text type parameter (not
            // an instance one) is added under the data group. Set writes the value for the family
            // manager's current type, so this needs a family document with a transaction open.
            FamilyParameter para = familyManager.get_Parameter(paramName);
            if (para == null)
            {
                BuiltInParameterGroup paraGroup = BuiltInParameterGroup.PG_DATA;
                ParameterType paraType = ParameterType.Text;
                para = familyManager.AddParameter(paramName, paraGroup, paraType, false);
            }
            familyManager.Set(para, paramValue);
        }

        /// <summary>
        /// 获取名称的源名称
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetOriginName(string name)
        {
            // Null or empty input is returned as it came.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // A trailing "_<integer>" suffix is removed. For example, "Wall_12" gives "Wall",
            // "A_B_3" gives "A_B", and "Wall_A" stays as it is. Without an underscore, LastIndexOf
            // returns -1, startIndex becomes 0, and the name is kept.
            int startIndex = name.LastIndexOf("_") + 1;
            if (startIndex > 0)
            {
                string numPart = name.Substring(startIndex);
                int num = 0;
                // int.TryParse accepts a leading sign, so "Wall_-1" also gives "Wall". A suffix
                // too large for an int fails the parse and the name is kept.
                if (int.TryParse(numPart, out num))
                {
                    return name.Substring(0, startIndex - 1);
                }
            }
            return name;
        }

        /// <summary>
        /// 功能：通用族加载
        /// </summary>
        /// <param name="curDocument"></param>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static bool LoadCommonFamily(Document curDocument, string pathName, bool bNeedStartTransition = true, bool bReload = false)
        {
            try
            {
                // When bNeedStartTransition is true, the load runs in a transaction of its own.
                // When it is false, the caller's transaction must already be open.
                if (bNeedStartTransition)
                {
                    using (Transaction ts = new Transaction(curDocument))
                    {
                        ts.Start("加载族");
                        MyFamilyLoadOptions MyFamilyOptions = new MyFamilyLoadOptions();
                        Family family;
                        curDocument.LoadFamily(pathName, MyFamilyOptions, out family);
                        ts.Commit();
                    }
                }
                else
                {
                    MyFamilyLoadOptions MyFamilyOptions = new MyFamilyLoadOptions();
                    Family family;
                    curDocument.LoadFamily(pathName, MyFamilyOptions, out family);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a load tried without an open transaction, is shown in
                // full with type, message and stack trace, and reported as false.
                TaskDialog.Show("提示", ex.ToString());
                return false;
            }
            return true;
        }
    }
}
