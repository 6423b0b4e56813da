/*
 * xUnit tests that drive FamilyTool, SharedParameterService and the extensible-storage base
 * classes against an in-memory Document, using family and template files written on the fly. The
 * small helpers write those files, run a change inside a committed transaction, load a family and
 * place an instance, so each test can build the state it checks. Many tests repeat an action
 * inside a caller's transaction or group and then roll it back, to show that the tool joins the
 * open transaction instead of committing its own. Other asserts check `doc.IsModifiable` to show
 * that a tool which opened its own transaction closed it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using SybeZa.ExtensibleDataUtils;
using SybeZa.ExtensibleStorageUtility;
using SybeZa.RevitTool;
using Xunit;

namespace SybeZa.Tests
{
    /// <summary>
    /// Each Fact builds a fresh Document, but all of them write files into the same folders, so
    /// each test gives its files names of its own (E1Beam, E3Col, FxBeam and so on).
    /// </summary>
    public class FamilyTests
    {
        /// <summary>
        /// Created once, when the type is first used. Because the names are fixed, a later run
        /// overwrites the files of an earlier one instead of adding to them.
        /// </summary>
        static readonly string Tmp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SybeZaFamilyTests")).FullName;

        // A family file in the stand-in's plain format: category and type names.
        static string Rfa(string dir, string name, params string[] types)
        {
            string path = Path.Combine(dir, name + ".rfa");
            // The types are written in the order given. The tests rely on that order:
            // GetFamilySymbols lists A before B, and a missing type falls back to the first one
            // written.
            File.WriteAllLines(path, new[] { "category=OST_GenericModel" }.Concat(types.Select(t => "type=" + t)));
            return path;
        }

        /// <summary>
        /// Writes one "hosttype=" line per string. The tests pass pipe-separated parts: a family
        /// name, a type name, semicolon-separated layers given as a name and a width, and sometimes
        /// a fourth part.
        /// </summary>
        static string Template(string dir, string name, params string[] hostTypes)
        {
            string path = Path.Combine(dir, name + ".rte");
            File.WriteAllLines(path, hostTypes.Select(t => "hosttype=" + t));
            return path;
        }

        /// <summary>
        /// Reads the category name from the document instead of writing it into the test. E3 passes
        /// it lowercased and still expects the template family to be found.
        /// </summary>
        static string GenericModels(Document doc) => Category.GetCategory(doc, BuiltInCategory.OST_GenericModel).Name;

        /// <summary>
        /// Returns whatever change returns, so a caller that only needs side effects returns a
        /// dummy value, as E6 does with 0. If change throws, Commit is skipped and the using block
        /// disposes the transaction uncommitted.
        /// </summary>
        static T Tx<T>(Document doc, Func<T> change)
        {
            using (var t = new Transaction(doc, "test"))
            {
                t.Start();
                T result = change();
                t.Commit();
                return result;
            }
        }

        /// <summary>
        /// The family comes back through the out parameter of LoadFamily, which is set inside the
        /// transaction.
        /// </summary>
        static Family Load(Document doc, string path) => Tx(doc, () => { doc.LoadFamily(path, new MyFamilyLoadOptions(), out Family f); return f; });

        static FamilyInstance Place(Document doc, FamilySymbol symbol) => Tx(doc, () =>
        {
            // The symbol is activated in the same transaction as the placement, and only when it
            // is not already active.
            if (!symbol.IsActive) symbol.Activate();
            return doc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
        });

        [Fact]
        public void E1_FindFamiliesTypesMaterials()
        {
            var doc = new Document();
            Family fam = Load(doc, Rfa(Tmp, "E1Beam", "A", "B"));
            // The lookup takes the category name and matches "e1beam" and "E1BEAM" to "E1Beam", so
            // these two lookups ignore case.
            Assert.Same(fam, FamilyTool.FindFamily(doc, fam.FamilyCategory.Name, "e1beam"));
            Assert.Same(fam, FamilyTool.getFamily(doc, "E1BEAM"));
            Assert.True(FamilyTool.isCommonFamilyExists(doc, "E1Beam"));
            // isCommonFamilyExists, unlike the lookups above, is case-sensitive: "e1beam" is not
            // found.
            Assert.False(FamilyTool.isCommonFamilyExists(doc, "e1beam"));
            Assert.Equal(new[] { "A", "B" }, FamilyTool.GetFamilySymbols(doc, fam).Select(s => s.Name));
            // An empty category string is accepted. With the trailing flag true, the missing type
            // "C" falls back to the first type "A". Without the flag the result is null.
            Assert.Equal("B", FamilyTool.FindFamilySymbol(doc, "", "E1Beam", "B").Name);
            Assert.Equal("A", FamilyTool.FindFamilySymbol(doc, "", "E1Beam", "C", true).Name);
            Assert.Null(FamilyTool.FindFamilySymbol(doc, "", "E1Beam", "C"));
            // Activated in the caller's transaction, which then rolls back: B is not active again.
            using (var t = new Transaction(doc, "undone")) { t.Start(); FamilyTool.GetFamilySymbol(doc, "", "E1Beam", "B", true); t.RollBack(); }
            // FindFamilySymbol only looks the type up and never activates it. GetFamilySymbol
            // below activates it, here with no transaction open around the call.
            Assert.False(FamilyTool.FindFamilySymbol(doc, "", "E1Beam", "B").IsActive);
            Assert.True(FamilyTool.GetFamilySymbol(doc, "", "E1Beam", "B").IsActive);
            // With a Family instead of names, an unknown type name "X" still yields the first
            // type, "A".
            Assert.Equal("A", Tx(doc, () => FamilyTool.GetFamilySymbol(doc, fam, "X")).Name);
            bool created = true;
            // A family name that carries the ".rfa" extension is accepted. Because type B exists,
            // created is set to false even though it started as true.
            Assert.Equal("B", Tx(doc, () => FamilyTool.GetFamilySymbol(doc, "E1Beam.rfa", "B", true, out created)).Name);
            Assert.False(created);
            Assert.Null(FamilyTool.GetFamilySymbol(doc, "E1Beam", "C", false, out created));
            // No type was created, and no transaction is left open after the lookup fails.
            Assert.False(created || doc.IsModifiable);
            Assert.True(FamilyTool.isSystemFamilyExists(doc, "E1Beam"));
            // A loaded family also counts as a system family here. FindSystemFamily gives its
            // first type, "A".
            Assert.Equal("A", FamilyTool.FindSystemFamily(doc, "E1Beam").Name);
            Assert.Equal(new[] { "A", "B" }, FamilyTool.GetAllFamilyTypes(doc.EditFamily(fam)).Select(t => t.Name));
            // On the family document from EditFamily the types are listed in file order. On the
            // project document the list is empty.
            Assert.Empty(FamilyTool.GetAllFamilyTypes(doc));
            Assert.Equal(ViewFamily.FloorPlan, FamilyTool.LoadViewFamilyTypeOfSystemFamily(doc, "Floor Plan").ViewFamily);
            // A missing type with bNeedCreate in a project: made, activated, the transaction closed.
            FamilySymbol c = FamilyTool.GetFamilySymbol(doc, "E1Beam", "C", true, out created);
            // Called with no transaction open, the tool opens one itself and closes it, so
            // IsModifiable is false afterwards.
            Assert.True(created && c.Name == "C" && c.IsActive && c.Family == fam && !doc.IsModifiable);

            var concrete = (Material)doc.GetElement(Tx(doc, () => Material.Create(doc, "Concrete - Cast")));
            // The class is set after the committed transaction, outside any new one.
            concrete.MaterialClass = "Concrete";
            Assert.Same(concrete, FamilyTool.GetMaterialByName(doc, "Concrete - Cast", "Concrete"));
            // Both the name and the class must match: with "Metal" as the class, the same name
            // gives null.
            Assert.Null(FamilyTool.GetMaterialByName(doc, "Concrete - Cast", "Metal"));
            // "Concrete" equals the material's class and is the start of its name;
            // UtilityTool.GetMaterial returns the same object from it.
            Assert.Same(concrete, UtilityTool.GetMaterial(doc, "Concrete"));
        }

        [Fact]
        public void E2_FindInstances()
        {
            var doc = new Document();
            Family fam = Load(doc, Rfa(Tmp, "E2Door", "A", "B"));
            // Rfa wrote A first and B last, so the first and last symbol ids are A and B.
            var a = (FamilySymbol)doc.GetElement(fam.GetFamilySymbolIds().First());
            var b = (FamilySymbol)doc.GetElement(fam.GetFamilySymbolIds().Last());
            var placed = new[] { Place(doc, a), Place(doc, a), Place(doc, b) };
            Load(doc, Rfa(Tmp, "E2Other", "A"));
            // A second family that also has a type named "A", placed so the lookups below must
            // leave its instance out.
            Place(doc, FamilyTool.GetFamilySymbols(doc, "", "E2Other").Single());

            // The results are sorted by Id because the tests do not rely on the order the tool
            // returns them in.
            Assert.Equal(placed, FamilyTool.GetAllInstance(doc, fam).OrderBy(i => i.Id));
            // With a symbol, only the two instances of type A are returned.
            Assert.Equal(placed.Take(2), FamilyTool.GetAllInstance(a, doc).OrderBy(i => i.Id));
            // By the family's name, not the type's.
            Assert.Equal(placed, FamilyTool.GetAllInstance(doc, "E2Door").OrderBy(i => i.Id));
            // "A" is only a type name, so no family matches and the result is empty.
            Assert.Empty(FamilyTool.GetAllInstance(doc, "A"));
        }

        [Fact]
        public void E3_LoadFamilies()
        {
            var doc = new Document();
            // Written into the common family folder, so the bare file name "E3Beam.rfa" is
            // resolved against that folder.
            Rfa(FilePathTool.GetCommonFamilyPath(), "E3Beam", "A");
            Assert.True(FamilyTool.LoadFamilyFromFamilyName(doc, "E3Beam.rfa"));
            Assert.Equal("A", FamilyTool.FindFamilySymbol(doc, "", "E3Beam", "A").Name);
            Rfa(FilePathTool.GetCommonFamilyPath(), "E3Post", "P");
            Assert.True(FamilyTool.LoadFamilyFromFamilyName<FamilySymbol>(doc, "E3Post.rfa"));
            Assert.True(FamilyTool.isCommonFamilyExists(doc, "E3Post"));
            // One empty list of names for two loads: the second leaves the first family loaded.
            var noNames = new List<string>();
            Rfa(FilePathTool.GetCommonFamilyPath(), "E3Lamp", "L");
            Rfa(FilePathTool.GetCommonFamilyPath(), "E3Sign", "S");
            Assert.True(FamilyTool.LoadFamilyFromFamilyName(doc, "E3Lamp.rfa", true, "", noNames) && FamilyTool.LoadFamilyFromFamilyName(doc, "E3Sign.rfa", true, "", noNames));
            Assert.True(FamilyTool.isCommonFamilyExists(doc, "E3Lamp"));
            // LoadCommonFamily takes a full path instead. The family is then found by its file
            // name.
            Assert.True(FamilyTool.LoadCommonFamily(doc, Rfa(Tmp, "E3Kerb", "K")) && FamilyTool.isCommonFamilyExists(doc, "E3Kerb"));

            string col = Rfa(Tmp, "P_E3Col", "C1", "C2");
            // A file that needs no upgrade comes back with its path unchanged.
            Assert.Equal(col, FamilyTool.UpgradeFileIfNeed(doc.Application, col));
            // The file P_E3Col is loaded and its family renamed to the requested "E3Col".
            FamilySymbol c1 = FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "E3Col", "C1", col);
            Assert.Equal("E3Col", c1.Family.Name);
            // Again: the renamed family is reused, its inactive type activated.
            FamilySymbol c2 = FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "E3Col", "C2", col);
            Assert.True(c2.IsActive && c2.Family == c1.Family);
            // A third call with the same arguments returns the very same symbol object.
            Assert.Same(c2, FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "E3Col", "C2", col));
            // Loaded and renamed in a group that then rolls back: not loaded.
            using (var g = new TransactionGroup(doc, "undone")) { g.Start(); Assert.NotNull(FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "E3Bar", "B", Rfa(Tmp, "P_E3Bar", "B"))); g.RollBack(); }
            Assert.False(FamilyTool.isCommonFamilyExists(doc, "E3Bar"));
            // No type name: the type named after the family, on a second call too.
            string rail = Rfa(Tmp, "HW_E3Rail", "R1", "E3Rail");
            FamilySymbol r = FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "E3Rail", "", rail);
            // Type "R1" comes first in the file, yet the type named after the family, "E3Rail", is
            // chosen, both times.
            Assert.True(r.Name == "E3Rail" && r == FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "E3Rail", "", rail));

            Rfa(FilePathTool.GetCommonFamilyPath(), "E3Tpl", "T1", "T2");
            // The test writes a copy of the template family into both the common family folder and
            // the project common file folder.
            Rfa(FilePathTool.GetProjectCommonFilePath(), "E3Tpl", "T1", "T2");
            // T1 is the first type in the file and comes back active. The category name is given
            // lowercased.
            FamilySymbol t1 = FamilyTool.LoadTemplateFamilyAndActivate(doc, GenericModels(doc).ToLower(), "E3Tpl");
            Assert.True(t1.Name == "T1" && t1.IsActive);
            Rfa(FilePathTool.GetCommonFamilyPath(), "E3Tpl2", "U");
            Rfa(FilePathTool.GetProjectCommonFilePath(), "E3Tpl2", "U");
            Assert.True(FamilyTool.LoadTemplateFamily(doc, GenericModels(doc), "E3Tpl2"));

            // Given a full path with both flags true, the out name is the file's name without
            // folder or extension.
            Assert.True(FamilyTool.LoadFamilyFromFamilyName(doc, Rfa(Tmp, "E3Slab", "S"), true, true, out string name));
            Assert.Equal("E3Slab", name);
            // A type the file lacks gives the first type.
            Rfa(FilePathTool.GetTempProjectPath(), "E3Slab", "S");
            Assert.True(FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "E3Slab", "T", Path.Combine(Tmp, "E3Slab.rfa")).IsActive);
            // Inside the caller's transaction, over the loaded families.
            Assert.True(Tx(doc, () => FamilyTool.LoadFamilyFromFamilyName(doc, "E3Beam.rfa", false)));
            Assert.True(Tx(doc, () => FamilyTool.LoadFamilyFromFamilyName<FamilySymbol>(doc, "E3Post.rfa", false)));
            // The same calls made inside an open transaction succeed for families that are already
            // loaded.
            Assert.True(Tx(doc, () => FamilyTool.LoadFamilyFromFamilyName(doc, Path.Combine(Tmp, "E3Slab.rfa"), false, false, out name)));
            Assert.True(Tx(doc, () => FamilyTool.LoadFamilyFromFamilyName(doc, Rfa(Tmp, "E3Kerb", "K"), false, true, out name)) && name == "E3Kerb");
            // Named in other case, a type only the temp copy holds: reloaded, renamed in a transaction of its own.
            Rfa(FilePathTool.GetTempProjectPath(), "E3Slab", "S", "T2");
            Assert.Equal("T2", FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "e3slab", "T2", Path.Combine(Tmp, "E3Slab.rfa")).Name);
        }

        [Fact]
        public void E4_CopyWallTypesFromTemplate()
        {
            var doc = new Document();
            // Three wall types in one template. Only the two requested below are expected to be
            // copied, so "挡土墙" must not appear.
            string tpl = Template(Tmp, "E4", "基本墙|内墙 120|Finish1 20;Structure 100", "基本墙|外墙 240|Finish1 40;Structure 200", "基本墙|挡土墙|Structure 300");
            // Each requested name is a template type name followed by a suffix such as "_2". The
            // copy is expected to carry the full requested name.
            Assert.True(FamilyTool.LoadSystemFamily(doc, tpl, new List<string> { "外墙 240_2", "内墙 120_3" }));
            var types = new FilteredElementCollector(doc).OfClass(typeof(HostObjAttributes)).Cast<HostObjAttributes>().ToList();
            Assert.Equal(new[] { "内墙 120_3", "外墙 240_2" }, types.Select(t => t.Name).OrderBy(n => n));
            // The layers of "外墙 240" are 40 and 200 wide, which sum to 240. Divided by 304.8, that
            // is the width the copy is expected to have, to nine decimals.
            Assert.Equal(240 / 304.8, types.Single(t => t.Name == "外墙 240_2").GetCompoundStructure().GetWidth(), 9);
            // The tool opened its own transaction and closed it again.
            Assert.False(doc.IsModifiable);
            // "外墙 240_2_9" asked in the caller's transaction, which then rolls back: the type here keeps its name.
            using (var t = new Transaction(doc, "undone")) { t.Start(); FamilyTool.LoadSystemFamily(doc, Template(Tmp, "E4Again", "基本墙|外墙 240_2|Structure 200"), new List<string> { "外墙 240_2_9" }, false); t.RollBack(); }
            // `types` holds the same element objects as before, so their names are read again
            // after the rollback.
            Assert.Equal(new[] { "内墙 120_3", "外墙 240_2" }, types.Select(t => t.Name).OrderBy(n => n));

            // The requested name "常规 - 200mm" differs from the template's type name "常规", and the
            // load is still expected to succeed.
            Assert.True(FamilyTool.LoadSystemFamily<WallType>(doc, Template(Tmp, "E4One", "基本墙|常规|Structure 200|Wall"), "常规 - 200mm"));
            Template(FilePathTool.GetCommonFamilyPath(), "E4One", "基本墙|常规|Structure 250|Wall");
            // The ".rte" file is resolved against the common family folder, where 185 wrote a
            // 250-wide version of the same type.
            Assert.True(FamilyTool.LoadSystemFamilyFromFamilyName<WallType>(doc, "E4One.rte", "常规 - 250mm"));
            Assert.Equal(250 / 304.8, ((WallType)new FilteredElementCollector(doc).OfClass(typeof(WallType)).Single(t => t.Name == "常规 - 250mm")).Width, 9);
        }

        [Fact]
        public void E5_CompoundStructureLayers()
        {
            var doc = new Document();
            // One finish layer of 20, then two structure layers of 200 and 100.
            Assert.True(FamilyTool.LoadSystemFamily<HostObjAttributes>(doc, Template(Tmp, "E5", "基本墙|E5|Finish1 20;Structure 200;Structure 100")));
            var wall = (HostObjAttributes)new FilteredElementCollector(doc).OfClass(typeof(HostObjAttributes)).Single();
            // 200/304.8, the width of the first structure layer only. It is neither the 300 of
            // both structure layers nor the 320 of all three.
            Assert.Equal(200 / 304.8, FamilyTool.GetCoreWidth(wall), 9);

            var ids = Tx(doc, () => new List<ElementId> { Material.Create(doc, "C30"), Material.Create(doc, "C40") });
            // Two material ids for the two structure layers. GetCoreMaterial returns them in the
            // same order.
            Assert.True(Tx(doc, () => FamilyTool.SetCoreMaterial(wall, ids)));
            Assert.Equal(ids, FamilyTool.GetCoreMaterial(wall));
            Assert.True(Tx(doc, () => FamilyTool.SetCoreWidth(wall, 0.5)));
            // SetCoreWidth set every structure layer to 0.5 and left the 20-wide finish layer as
            // it was.
            Assert.Equal(new[] { 20 / 304.8, 0.5, 0.5 }, wall.GetCompoundStructure().GetLayers().Select(l => l.Width));
            Assert.Equal(0.5, FamilyTool.GetCoreWidth(wall), 9);
            // Set in the caller's transaction, which then rolls back: the width before.
            using (var t = new Transaction(doc, "undone")) { t.Start(); FamilyTool.SetCoreWidth(wall, 1.0); t.RollBack(); }
            Assert.Equal(0.5, FamilyTool.GetCoreWidth(wall), 9);
        }

        [Fact]
        public void E6_SharedParameters()
        {
            var doc = new Document();
            string file = Path.Combine(Tmp, "E6.txt");
            // A file the host wrote, with a number parameter and a door-type parameter in group G.
            File.WriteAllText(file, "*GROUP\tID\tNAME\nGROUP\t1\tG\nPARAM\t" + Guid.NewGuid() + "\tRate\tNUMBER\t\t1\t1\t\t1\nPARAM\t" + Guid.NewGuid() + "\tDoor\tFAMILYTYPE\t-2000023\t1\t1\t\t1\n");
            // The lambda returns 0 only because Tx needs a result. P1 and P2 are added to the
            // existing group G and bound to walls.
            Tx(doc, () => { FamilyTool.LoadShareParam(doc, file, "G", new List<string> { "P1", "P2" }, new List<BuiltInCategory> { BuiltInCategory.OST_Walls }, BuiltInParameterGroup.PG_DATA); return 0; });

            // Read back from the file.
            Definitions defs = doc.Application.OpenSharedParameterFile().Groups.get_Item("G").Definitions;
            // The definitions already in the file come first, followed by the added ones in the
            // order given.
            Assert.Equal(new[] { "Rate", "Door", "P1", "P2" }, defs.Select(d => d.Name));
            Assert.Contains("\tRate\tNUMBER\t", File.ReadAllText(file));
            // The lines that were already in the file are kept with their data type and category
            // column unchanged.
            Assert.Contains("\tDoor\tFAMILYTYPE\t-2000023\t", File.ReadAllText(file));
            // LoadShareParam bound P2 as an instance binding, and walls are among its categories.
            var binding = (InstanceBinding)doc.ParameterBindings.get_Item(defs.get_Item("P2"));
            Assert.True(binding.Categories.Contains(Category.GetCategory(doc, BuiltInCategory.OST_Walls)));
            // Bound in the caller's transaction, which then rolls back: not bound.
            using (var t = new Transaction(doc, "undone")) { t.Start(); FamilyTool.LoadShareParam(doc, file, "G", new List<string> { "P3" }, new List<BuiltInCategory> { BuiltInCategory.OST_Floors }, BuiltInParameterGroup.PG_DATA); t.RollBack(); }
            // The file is opened again, so the lookup reflects what was written to it.
            Assert.Null(doc.ParameterBindings.get_Item(doc.Application.OpenSharedParameterFile().Groups.get_Item("G").Definitions.get_Item("P3")));

            // The service keeps its file in the folder shipped next to the assembly.
#pragma warning disable CS0618
            var service = new SharedParameterService(doc, "商船造价参数.txt");
            // With the last argument false, the bindings are expected to be type bindings, as the
            // casts below assume.
            service.AddSharedParamToCategory("HW", new[] { "Q1", "Q2" }, BuiltInCategory.OST_Levels, false);
            // The same names for a second category. Floors are added to the existing bindings, and
            // Levels stay in them.
            service.AddSharedParamToCategory("HW", new[] { "Q1", "Q2" }, BuiltInCategory.OST_Floors, false);
            Definitions hw = doc.Application.OpenSharedParameterFile().Groups.get_Item("HW").Definitions;
            Definition q1 = hw.get_Item("Q1");
            // Both names must end up bound to both Levels and Floors.
            foreach (Definition q in new[] { q1, hw.get_Item("Q2") })
                Assert.True(((TypeBinding)doc.ParameterBindings.get_Item(q)).Categories.Contains(Category.GetCategory(doc, BuiltInCategory.OST_Levels))
                    && ((TypeBinding)doc.ParameterBindings.get_Item(q)).Categories.Contains(Category.GetCategory(doc, BuiltInCategory.OST_Floors)));
            // Taken off the levels in the caller's transaction, which then rolls back: still on the levels.
            using (var t = new Transaction(doc, "undone")) { t.Start(); service.RemoveShareParam(new[] { "Q1" }, Category.GetCategory(doc, BuiltInCategory.OST_Levels), true); t.RollBack(); }
            Assert.True(((TypeBinding)doc.ParameterBindings.get_Item(q1)).Categories.Contains(Category.GetCategory(doc, BuiltInCategory.OST_Levels)));
            service.RemoveShareParam(new[] { "Q1", "Q2" }, Category.GetCategory(doc, BuiltInCategory.OST_Levels));
            // After both categories are removed, the bindings of Q1 and Q2 are gone altogether.
            service.RemoveShareParam(new[] { "Q1", "Q2" }, Category.GetCategory(doc, BuiltInCategory.OST_Floors));
#pragma warning restore CS0618
            Assert.Null(doc.ParameterBindings.get_Item(q1));
            // Two bindings are left: P1 and P2 from LoadShareParam. P3 was rolled back, and Q1 and
            // Q2 were removed.
            Assert.Equal(2, doc.ParameterBindings.Size);
#pragma warning disable CS0618
            // Q1, in the file but bound no more, is left as it is; by default the service uses the file shipped there.
            service.RemoveShareParam(new[] { "Q1" }, Category.GetCategory(doc, BuiltInCategory.OST_Levels));
            // The constructor without a file name. The new binding of Q3 makes the count 3.
            new SharedParameterService(doc).AddSharedParamToCategory("HW", new[] { "Q3" }, BuiltInCategory.OST_Walls, true);
#pragma warning restore CS0618
            Assert.Equal(3, doc.ParameterBindings.Size);
        }

        /// <summary>
        /// Defines a schema with three simple fields. Its base constructor receives a new Guid, so
        /// every LengthData instance has a schema id of its own.
        /// </summary>
        class LengthData : ExtensibleDataBase
        {
            /// <summary>
            /// The schema is set up in the constructor, before any ReadField or WriteField call.
            /// </summary>
            public LengthData() : base(Guid.NewGuid(), "LengthData") { InitSchema(_schemaGuid, out _schema); }

            protected override void CreateField(SchemaBuilder schemaBuilder)
            {
                // The field names here are the ones E7 and LengthStorage use to read and write
                // values.
                schemaBuilder.AddSimpleField("Length", typeof(double));
                schemaBuilder.AddSimpleField("Label", typeof(string));
                schemaBuilder.AddSimpleField("Version", typeof(int));
            }
        }

        // Data of one version a caller upgrades through the storage.
        class LengthStorage : ExtendStorageBase
        {
            /// <summary>
            /// Each LengthStorage owns one LengthData, so the tests read and write through the same
            /// schema that UpdateData uses.
            /// </summary>
            public LengthData Data = new LengthData();
            public override int CurVersion { get; set; }
            public override UpdataState UpdataState { get; set; }
            /// <summary>
            /// Stored data counts as current only when its Version field equals 2.
            /// </summary>
            public override int GetLatestVersion() => 2;

            /// <summary>
            /// A trace from E7: the level has no Version yet, so the version read is 0 and 2 is
            /// written, giving Succeed. A second call reads 2 and gives Latest. The bool returned
            /// by ReadField is ignored here.
            /// </summary>
            public override UpdataState UpdateData(Element ele)
            {
                Data.ReadField(ele, "Version", out int version);
                CurVersion = version;
                UpdataState = version == GetLatestVersion() ? UpdataState.Latest
                    : Data.WriteField(ele, "Version", GetLatestVersion()) ? UpdataState.Succeed : UpdataState.Fail;
                return UpdataState;
            }
        }

        [Fact]
        public void E7_ExtensibleStorage()
        {
            var doc = new Document();
            Level level = Tx(doc, () => Level.Create(doc, 0));
            var storage = new LengthStorage();
            LengthData data = storage.Data;
            // A new level carries no data of this schema.
            Assert.False(data.HasExtensibleData(level));
            // WriteField returns true when it stores a changed value. It was called here with no
            // transaction open.
            Assert.True(data.WriteField(level, "Length", 1.0));
            Assert.True(data.ReadField(level, "Length", out double metres));
            Assert.Equal(1.0, metres, 9);
            Assert.True(data.ReadField(level, "Length", out double mm, UnitTypeId.Millimeters));
            // The same value read with millimetres as the unit: 1.0 becomes 1000.
            Assert.Equal(1000, mm, 6);
            // Writing the value already stored returns false. Changing it to 0.1 returns true, and
            // writing 0.1 again returns false.
            Assert.False(data.WriteField(level, "Length", 1.0));
            Assert.True(data.WriteField(level, "Length", 0.1));
            Assert.False(data.WriteField(level, "Length", 0.1));
            // Inside the caller's transaction, e.g. on an element just made.
            Assert.True(Tx(doc, () => data.WriteField(level, "Label", "L1")));
            Assert.True(data.ReadField(level, "Label", out string label) && label == "L1");
            // The caller's transaction rolled back takes the value written in it back.
            using (var t = new Transaction(doc, "undone")) { t.Start(); data.WriteField(level, "Label", "L2"); t.RollBack(); }
            Assert.True(data.ReadField(level, "Label", out label) && label == "L1");
            Assert.Equal(UpdataState.Succeed, storage.UpdateData(level));
            Assert.Equal(UpdataState.Latest, storage.UpdateData(level));
            // A first value equal to the type's default is stored too.
            Level other = Tx(doc, () => Level.Create(doc, 3));
            // Version 0 equals int's default, yet this first write still returns true and creates
            // the data.
            Assert.True(data.WriteField(other, "Version", 0));
            Assert.True(data.HasExtensibleData(other));

            // ClearExtensibleData removes the data from this element only.
            Assert.True(data.ClearExtensibleData(level));
            Assert.False(data.HasExtensibleData(level));
            data.WriteField(level, "Length", 2.0);
            // ClearSchema works on the whole document, so the Length written just before it is
            // gone as well.
            data.ClearSchema(doc);
            Assert.False(data.HasExtensibleData(level));
        }

        [Fact]
        public void LoadFamily_AgainKeepsTheLoadedFamilyAndInstancesOrReloadsAMissingType()
        {
            var doc = new Document();
            string path = Rfa(Tmp, "FxBeam", "A");
            // Loaded from a full path with the flags true and false. The out name is discarded.
            Assert.True(FamilyTool.LoadFamilyFromFamilyName(doc, path, true, false, out _));
            FamilyInstance placed = Place(doc, FamilyTool.FindFamilySymbol(doc, "", "FxBeam", "A"));
            Assert.True(FamilyTool.LoadFamilyFromFamilyName(doc, path, true, false, out _));
            // Loading again keeps the same family, so the instance placed from it is still valid.
            Assert.True(placed.IsValidObject);

            // A type the loaded family lacks is loaded again from the temp folder's copy of the file.
            Rfa(FilePathTool.GetTempProjectPath(), "FxBeam", "A", "B");
            FamilySymbol b = FamilyTool.LoadFamilyAndRenameAndActivate(doc, "", "FxBeam", "B", path);
            // Type B comes from the copy in the temp folder, yet it belongs to the same family as
            // the instance placed earlier.
            Assert.True(b.Name == "B" && b.IsActive && b.Family == placed.Symbol.Family);
        }
    }
}
