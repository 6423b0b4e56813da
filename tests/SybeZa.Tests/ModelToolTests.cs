/*
 * These tests cover the transaction wrappers and failure handling, element collection and
 * selection, parameter get and set helpers, level queries and model extents, view and visibility
 * helpers, line styles, purging, DWG layer hiding, element and part helpers, and the Uniformat
 * code helpers. Each test makes its own Document. Tx wraps a body in one committed transaction,
 * Storeys adds three levels named by their elevation, and Shape adds a generic-model direct shape
 * made from one line. The failure definitions, MyFailuresPreprocessor's counter,
 * ElementIdExtension.currDoc and the sketch-plane state list are static, so they carry over
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using SybeZa.CommonFunction;
using SybeZa.CommonFunction.Utils;
using SybeZa.ExtensionsSet;
using SybeZa.RevitTool;
using Xunit;

namespace SybeZa.Tests
{
    public class ModelToolTests
    {
        /// <summary>
        /// These two definitions, one error and one warning under fixed GUIDs, are registered once
        /// when the class is first used; tests post them to drive the silent handlers.
        /// </summary>
        static readonly FailureDefinitionId Broken = Define("5d4c3b2a-0000-4000-8000-000000000001", FailureSeverity.Error);
        static readonly FailureDefinitionId Minor = Define("5d4c3b2a-0000-4000-8000-000000000002", FailureSeverity.Warning);

        /// <summary>
        /// The severity's name doubles as the failure's description.
        /// </summary>
        static FailureDefinitionId Define(string guid, FailureSeverity severity)
        {
            var id = new FailureDefinitionId(new Guid(guid));
            FailureDefinition.CreateFailureDefinition(id, severity, severity.ToString());
            return id;
        }

        /// <summary>
        /// The body's result is returned after the commit; there is no rollback path if the body
        /// throws.
        /// </summary>
        static T Tx<T>(Document doc, Func<T> body)
        {
            var t = new Transaction(doc, "test");
            t.Start();
            T result = body();
            t.Commit();
            return result;
        }

        /// <summary>
        /// Counting levels shows which transactions' changes survived.
        /// </summary>
        static int Levels(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(Level)).Count();

        /// <summary>
        /// The levels sit at 0, 10 and 20 and are named "L0", "L10" and "L20" from the default
        /// double formatting; D4 looks one up by "L10".
        /// </summary>
        static Level[] Storeys(Document doc) => Tx(doc, () => new[] { 0.0, 10, 20 }.Select(z =>
        {
            Level l = Level.Create(doc, z);
            l.Name = "L" + z;
            return l;
        }).ToArray());

        /// <summary>
        /// First throws if the document has no view type of that family.
        /// </summary>
        static ElementId TypeOf(Document doc, ViewFamily family) =>
            new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().First(t => t.ViewFamily == family).Id;

        static DirectShape Shape(Document doc, XYZ a, XYZ b) => Tx(doc, () =>
        {
            DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            ds.SetShape(new List<GeometryObject> { Line.CreateBound(a, b) });
            return ds;
        });

        static FamilySymbol Symbol(Document doc, Family family, string name) => Tx(doc, () =>
        {
            var s = new FamilySymbol(family) { Name = name };
            s.Activate();
            return s;
        });

        [Fact]
        public void D1_Transactions()
        {
            var doc = new Document();
            // Run returns the body's result as an object, which is cast back here.
            var level = (Level)HWTransaction.Run(doc, "run", () => Level.Create(doc, 1));
            Assert.True(level.IsValidObject);
            // The exception reaches the caller, and the level made before it is not kept.
            Assert.Throws<InvalidOperationException>(() => HWTransaction.Run(doc, "throw", () => { Level.Create(doc, 2); throw new InvalidOperationException(); }));
            // A body returning false leaves no change.
            HWTransaction.Process(doc, "no", () => { Level.Create(doc, 3); return false; });
            // This wrapper always rolls back, even when the body succeeds, so level 4 is not kept.
            HWTransaction.ProcessSilentlyToCalcualteAndRollBack(doc, "try", () => Level.Create(doc, 4));
            Assert.Equal(1, Levels(doc));

            // Both inner transactions commit inside the group; the warning posted in "b" is
            // handled silently, so levels 5 and 6 stay.
            HWTransaction.ProcessGroup(doc, "group", () =>
            {
                HWTransaction.Process(doc, "a", () => { Level.Create(doc, 5); });
                HWTransaction.ProcessSilently(doc, "b", () => { doc.PostFailure(new FailureMessage(Minor).SetFailingElement(level.Id)); Level.Create(doc, 6); });
            });
            // Throwing after an inner transaction has committed undoes it with the whole group, so
            // level 7 is gone.
            Assert.Throws<Exception>(() => HWTransaction.ProcessGroup(doc, "undo", () => { HWTransaction.Process(doc, "c", () => { Level.Create(doc, 7); }); throw new Exception(); }));
            // Levels 1, 5 and 6 remain.
            Assert.Equal(3, Levels(doc));

            Tx(doc, () =>
            {
                // A sub-transaction needs the surrounding transaction that Tx opens.
                Assert.Equal(TransactionStatus.Committed, HWTransaction.SubTransaction(doc, () => Level.Create(doc, 8)));
                // The exception is rethrown and level 9 is not kept.
                Assert.Throws<Exception>(() => HWTransaction.ProcessSubTransaction(doc, "sub", () => { Level.Create(doc, 9); throw new Exception(); }));
                return 0;
            });
            // Level 8 from the committed sub-transaction is kept with the outer commit.
            Assert.Equal(new[] { 1.0, 5, 6, 8 }, LevelTool.GetAllLevels(doc).Select(l => l.Elevation));

            // A warning alone still commits.
            Assert.Equal(TransactionStatus.Committed, HWTransaction.ProcessStatusSilently(doc, "ok", () => { doc.PostFailure(new FailureMessage(Minor)); return true; }));
            Assert.Equal(TransactionStatus.RolledBack, HWTransaction.ProcessStatusSilently(doc, "no", () => false));
            // A posted error reports Error, and level 10 is not kept.
            Assert.Equal(TransactionStatus.Error, HWTransaction.ProcessStatusSilently(doc, "bad", () => { Level.Create(doc, 10); doc.PostFailure(new FailureMessage(Broken)); return true; }));
            // An error posted before a sub-transaction that rolls back is still there at the commit.
            Assert.Equal(TransactionStatus.Error, HWTransaction.ProcessStatusSilently(doc, "bad", () => { Level.Create(doc, 11); doc.PostFailure(new FailureMessage(Broken)); Assert.Throws<Exception>(() => HWTransaction.SubTransaction(doc, () => throw new Exception())); return true; }));
            // Levels 1, 5, 6 and 8 remain; levels 10 and 11 were dropped with their failed
            // commits.
            Assert.Equal(4, Levels(doc));

            var trans = new Transaction(doc, "own");
            // The transaction is passed by ref before it is started; the preprocessor is set on it
            // afterwards, and a warning still lets it commit.
            Assert.True(HWTransaction.SetTransactionSilently(ref trans));
            var options = trans.GetFailureHandlingOptions().SetFailuresPreprocessor(new HWFailuresPreprocessor());
            trans.SetFailureHandlingOptions(options);
            trans.Start();
            doc.PostFailure(new FailureMessage(Minor));
            Assert.Equal(TransactionStatus.Committed, trans.Commit());
        }

        [Fact]
        public void D1_FaultsInFailureHandling()
        {
            // An error used to make MyFailuresPreprocessor throw from DeleteWarning, and the catch then
            // called RollBack on a transaction Commit had already rolled back, hiding why it failed.
            var doc = new Document();
            // The error surfaces as an Exception with this fixed message, and level 1 is not kept.
            var ex = Assert.Throws<Exception>(() => HWTransaction.ProcessSilently(doc, "bad", () => { Level.Create(doc, 1); doc.PostFailure(new FailureMessage(Broken)); }));
            Assert.Equal("关闭Transaction异常", ex.Message);
            Assert.Equal(0, Levels(doc));
            // A locked-move warning no longer stops the warnings after it from being deleted.
            int before = MyFailuresPreprocessor._nErrorNums;
            HWTransaction.ProcessSilently(doc, "warn", () =>
            {
                doc.PostFailure(new FailureMessage(BuiltInFailures.InaccurateFailures.PositionLockedMove));
                doc.PostFailure(new FailureMessage(Minor));
            });
            // Of the two failures posted, the counter grows by exactly one.
            Assert.Equal(before + 1, MyFailuresPreprocessor._nErrorNums);
        }

        [Fact]
        public void D2_CollectElements()
        {
            var doc = new Document();
            Storeys(doc);
            // Without an argument levels come back by rising elevation; true reverses the order.
            Assert.Equal(new[] { 0.0, 10, 20 }, doc.GetLevel().Select(l => l.Elevation));
            Assert.Equal(new[] { 20.0, 10, 0 }, doc.GetLevel(true).Select(l => l.Elevation));
            // A new document holds five view family types.
            Assert.Equal(5, doc.FilterElement<ViewFamilyType>().Count());
            Assert.Single(doc.GetTextElementType());
            // With false, instances are returned: the three levels, since there are no walls yet.
            Assert.Equal(3, doc.FilterElement(new List<BuiltInCategory> { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Levels }, false).Count());
            // Three categories are combined into one or-filter.
            Assert.IsType<LogicalOrFilter>(FilterElmService.ToElementFilter(new List<BuiltInCategory> { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Levels, BuiltInCategory.OST_Grids }));
            Tx(doc, () => View3D.CreateIsometric(doc, TypeOf(doc, ViewFamily.ThreeDimensional)));
            Assert.Single(doc.GetView3d());

            var near = Shape(doc, new XYZ(0, 0, 0), new XYZ(2, 0, 0));
            var far = Shape(doc, new XYZ(0, 10, 0), new XYZ(0, 12, 0));
            // Around (1,0.5) with reach 1, only the shape along y = 0 is found.
            Assert.Equal(new[] { near.Id }, new XYZ(1, 0.5, 0).FindElements(1, doc).Select(e => e.Id));
            // The short line at y = 11 crosses the far shape, which runs from y 10 to 12 at x = 0.
            Assert.Equal(new[] { far.Id }, Line.CreateBound(new XYZ(-1, 11, 0), new XYZ(1, 11, 0)).FindElements(1, 1, doc).Select(e => e.Id));
            // A line sloped at 45° searches its full width: 0.9 beside it is within half of 2.
            var side = Shape(doc, new XYZ(30, 0.9, 5), new XYZ(30, 0.95, 5));
            // At x = 30 the line is at z = 5, where the shape sits 0.9 to the side.
            Assert.Equal(new[] { side.Id }, Line.CreateBound(new XYZ(25, 0, 0), new XYZ(35, 0, 10)).FindElements(2, 2, doc).Select(e => e.Id));
            // Sloped and diagonal in plan, it searches the whole box: this one lies a foot beside its start, below the slope.
            var low = Shape(doc, new XYZ(50.3, -1, 0.8), new XYZ(50.3, -0.95, 0.8));
            Assert.Equal(new[] { low.Id }, Line.CreateBound(new XYZ(50, 0, 0), new XYZ(60, 10, 10)).FindElements(2, 2, doc).Select(e => e.Id));

            var uidoc = new UIDocument(doc);
            uidoc.Selection.SetElementIds(new List<ElementId> { near.Id, doc.GetLevel().First().Id });
            // The typed overload drops the selected level and keeps the shape.
            Assert.Equal(new[] { near.Id }, uidoc.GetSelection<DirectShape>().Select(e => e.Id));
            Assert.Equal(2, uidoc.GetSelection().Count());

            // A room closed by four walls is shown in the plan of its storey.
            Level l0 = doc.GetLevel().First();
            // The four walls enclose a 10 by 6 rectangle, and the room is placed at its centre,
            // (5,23).
            XYZ[] c = { new XYZ(0, 20, 0), new XYZ(10, 20, 0), new XYZ(10, 26, 0), new XYZ(0, 26, 0) };
            var room = Tx(doc, () =>
            {
                for (int i = 0; i < 4; i++) Wall.Create(doc, Line.CreateBound(c[i], c[(i + 1) % 4]), l0.Id, false);
                return doc.Create.NewRoom(l0, new UV(5, 23));
            });
            var plan = Tx(doc, () => ViewPlan.Create(doc, TypeOf(doc, ViewFamily.FloorPlan), l0.Id));
            Assert.Equal(room.Id, doc.GetRoom(plan).Single().Id);
            // Types of a category are found by it (isElmType defaults to true): the walls' type.
            Assert.Equal(new[] { new FilteredElementCollector(doc).OfClass(typeof(Wall)).First().GetTypeId() }, doc.FilterElement(new List<BuiltInCategory> { BuiltInCategory.OST_Walls }).Select(e => e.Id));
            // A pipe is found by its category, Pipes.
            var pipe = Tx(doc, () => Autodesk.Revit.DB.Plumbing.Pipe.Create(doc, ElementId.InvalidElementId, new Autodesk.Revit.DB.Plumbing.PipeType(doc).Id, l0.Id, new XYZ(0, 40, 0), new XYZ(10, 40, 0)));
            // The generic overload returns instances of the given category.
            Assert.Equal(new[] { pipe.Id }, doc.FilterElement<Element>(BuiltInCategory.OST_PipeCurves).Select(e => e.Id));
        }

        [Fact]
        public void D3_Parameters()
        {
            var doc = new Document();
            Level[] l = Storeys(doc);
            Tx(doc, () =>
            {
                // The setter overloads take a built-in parameter, a name, or an integer id, with a
                // double, string, int or ElementId value.
                Assert.True(l[1].SetElementParameterValue(BuiltInParameter.LEVEL_ELEV, 12.0));
                Assert.True(l[1].SetElementParameterValue("Mark", "A"));
                Assert.True(l[1].SetElementParameterValue((int)BuiltInParameter.LEVEL_IS_BUILDING_STORY, 0));
                Assert.True(l[1].SetElementParameterValue(BuiltInParameter.LEVEL_UP_TO_LEVEL, l[2].Id));
                // The category parameter cannot be set, so both setters report false.
                Assert.False(l[1].SetElementParameterValue(BuiltInParameter.ELEM_CATEGORY_PARAM, ElementId.InvalidElementId));
                Assert.False(l[1].SetParameterByNameAsInt("Category", 1));
                // The values are copied from l[1] onto l[0]: afterwards l[0] has elevation 12,
                // building story 0, and story above l[2].
                l[1].CopeAllParamValue(l[0]);
                // 3000 / 304.8 converts 3000 mm to feet.
                l[2].SetDoubleValue(BuiltInParameter.LEVEL_ELEV, 3000 / 304.8);
                l[2].SetStringValue("Mark", "C");
                return 0;
            });
            Assert.Equal(12.0, l[1].Elevation);
            Assert.Equal("A", l[1].GetElementParamterValue("Mark"));
            Assert.Equal(0, l[0].GetElementParamterValue((int)BuiltInParameter.LEVEL_IS_BUILDING_STORY));
            Assert.Equal(l[2].Id, l[0].GetParameterByNameAsElementId("Story Above"));
            Assert.Equal(12.0, l[0].GetParameterByNameAsDouble("Elevation"));
            // The category parameter holds the Levels category id.
            Assert.Equal(new ElementId(BuiltInCategory.OST_Levels), l[1].Get_ParameterAsElementId(BuiltInParameter.ELEM_CATEGORY_PARAM));
            // Only shared parameters are looked up by GUID; the others' empty GUID matches nothing.
            Assert.Null(l[1].GetElementParamterValue(Guid.Empty));

            Assert.True(l[1].GetElementParamterValue(BuiltInParameter.LEVEL_ELEV, out RevitTool.ParameterData d));
            // A length parameter reports eDouble_R, and a text parameter reports eString.
            Assert.Equal(EParamType.eDouble_R, d.storageType);
            Assert.True(l[1].GetElementParamterValue("Mark", out d));
            Assert.Equal(EParamType.eString, d.storageType);
            Assert.Equal(StorageType.ElementId, l[1].GetParamterStorageType("Category"));
            Assert.Equal(StorageType.Double, l[1].GetParamterStorageType(BuiltInParameter.LEVEL_ELEV));
            // GetParamsFromEle returns five parameters for this level.
            Assert.Equal(5, l[1].GetParamsFromEle().Count);

            Assert.Equal("C", l[2].GetStringValue(BuiltInParameter.ALL_MODEL_MARK));
            // "Elevation" is numeric, so the string getter gives an empty string.
            Assert.Equal("", l[2].GetStringValue("Elevation"));
            // "Mark" is text, so the id getter gives the invalid id.
            Assert.Equal(ElementId.InvalidElementId, l[2].GetElementId("Mark"));
            // l[2]'s building-story flag was never changed and reads 1.
            Assert.Equal(1, l[2].GetInteger(BuiltInParameter.LEVEL_IS_BUILDING_STORY));
            // The elevation set as 3000 mm in feet is shown as "3000".
            Assert.Equal("3000", l[2].GetValueAsString(BuiltInParameter.LEVEL_ELEV));
            Assert.Equal("C", l[2].GetValueAsString("Mark"));
            // A text value has no display unit: it is shown as it is.
            Assert.Equal("C", l[2].GetValueAsString(BuiltInParameter.ALL_MODEL_MARK));
        }

        [Fact]
        public void D4_Levels()
        {
            var doc = new Document();
            Level[] l = Storeys(doc);
            // CreateLevel takes millimetres, so 3000 becomes about 9.84 ft, a fourth level between
            // 0 and 10.
            Assert.Equal(3000 / 304.8, Tx(doc, () => doc.CreateLevel(3000)).Elevation, 9);
            Assert.Equal(l[1], LevelTool.GetLevelByName(doc, "L10"));
            // At 12 the nearest level is l[1] at 10 (2 away), ahead of the new level at 9.84 (2.16
            // away) and l[2] at 20 (8 away).
            Assert.Equal(l[1], LevelTool.GetMinDistLevel(doc, 12));
            // The first level below 12 is the highest one under it, l[1].
            Assert.Equal(l[1], LevelTool.GetFistrLevelLessThan(doc, 12));
            Assert.Equal(l[2], LevelTool.GetUpLevel(doc, l[1]));
            // The top storey has nothing above it and returns itself.
            Assert.Equal(l[2], LevelTool.GetUpLevel(doc, l[2]));
            Assert.Null(LevelTool.GetDownLevel(doc, l[0]));
            LevelTool.GetUpDownLevel(doc, 12, out Level down, out Level up);
            Assert.Equal((l[1], l[2]), (down, up));
            LevelTool.GetUpDownLevels(doc, 12, out List<Level> downs, out List<Level> ups);
            Assert.Equal(new[] { l[2] }, ups);
            // 0, 9.84 and 10 all lie below 12.
            Assert.Equal(3, downs.Count);
            // Above the top storey every storey is below.
            LevelTool.GetUpDownLevels(doc, 25, out downs, out ups);
            Assert.Equal((4, 0), (downs.Count, ups.Count));
            // The top storey, with no level above it, reports 4000 mm in feet.
            Assert.Equal(4000 / 304.8, LevelTool.GetCurLevelHeight(doc, l[2]), 9);

            var plan = Tx(doc, () => ViewPlan.Create(doc, TypeOf(doc, ViewFamily.FloorPlan), l[1].Id));
            new UIDocument(doc).ActiveView = plan;
            // Both current-level queries follow the active plan's level.
            Assert.Equal(l[1], LevelTool.GetCurrentLevel(doc));
            Assert.Equal(l[1], LevelTool.GetCurrentPlanViewLevel(doc));
        }

        [Fact]
        public void D4_ModelExtentsLeaveEmptyStoreysOut()
        {
            // GetDocMaxBox used to merge the ±50 ft default box of every storey with nothing on it.
            var doc = new Document();
            // The two storeys are 100 apart, and only the lower range holds an element.
            Level low = Tx(doc, () => Level.Create(doc, 0)), high = Tx(doc, () => Level.Create(doc, 100));
            Tx(doc, () =>
            {
                // The line spans X 0 to 20 and Z 1 to 3.
                DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_DetailComponents))
                    .SetShape(new List<GeometryObject> { Line.CreateBound(new XYZ(0, 0, 1), new XYZ(20, 0, 3)) });
                return 0;
            });
            BoundingBoxXYZ box = LevelTool.GetDocMaxBox(doc);
            // The extents cover only the shape; the empty storey at 100 does not widen them.
            Assert.Equal((0.0, 1.0, 20.0, 3.0), (box.Min.X, box.Min.Z, box.Max.X, box.Max.Z));
            Assert.Equal(20, LevelTool.GetMaxBox(doc, low, high).Max.X);
            BoundingBoxXYZ empty = LevelTool.GetCurLevelMaxBox(doc, high);
            // The default box of a storey with nothing on it starts at the storey, not below zero.
            Assert.Equal((-50.0, 100.0), (empty.Min.X, empty.Min.Z));
            // The empty storey's default box reaches 2998 mm in feet above the storey.
            Assert.Equal(100 + 2998 / 304.8, empty.Max.Z, 9);
            // With a view, the box of what the view shows.
            var plan = Tx(doc, () => ViewPlan.Create(doc, TypeOf(doc, ViewFamily.FloorPlan), low.Id));
            Assert.Equal(20, LevelTool.GetCurLevelMaxBox(doc, low, view: plan).Max.X);
        }

        [Fact]
        public void D5_Views()
        {
            var doc = new Document();
            Level[] l = Storeys(doc);
            var ui = new UIApplication { ActiveUIDocument = new UIDocument(doc) };
            View3D locked = null, free = null;
            ViewPlan plan = null;
            ViewSection section = null;
            SketchPlane sp = null;
            Tx(doc, () =>
            {
                plan = ViewPlan.Create(doc, TypeOf(doc, ViewFamily.FloorPlan), l[0].Id);
                section = ViewSection.CreateSection(doc, TypeOf(doc, ViewFamily.Section), new BoundingBoxXYZ());
                locked = View3D.CreateIsometric(doc, TypeOf(doc, ViewFamily.ThreeDimensional));
                // Only this 3D view is locked; the other one is renamed "Other".
                locked.SaveOrientationAndLock();
                free = View3D.CreateIsometric(doc, TypeOf(doc, ViewFamily.ThreeDimensional));
                free.Name = "Other";
                plan.CreateViewTemplate();
                sp = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero));
                // The sketch plane is set on the plan so the push and pop below have something to
                // clear and restore.
                plan.SketchPlane = sp;
                return 0;
            });
            ui.ActiveUIDocument.ActiveView = locked;
            Assert.True(LevelTool.IsPlanView(plan));
            Assert.True(LevelTool.IsPlanView(section, true));
            // While the locked 3D view is active, the document overload returns true.
            Assert.True(LevelTool.IsPlanView(doc));
            // Passing the unlocked 3D view explicitly returns false.
            Assert.False(LevelTool.IsPlanView(doc, free));
            // GetViewTypeNeme maps each ViewType to a fixed label.
            Assert.Equal("平面视图", ViewTool.GetViewTypeNeme(plan.ViewType));
            Assert.Equal("三维视图", ViewTool.GetViewTypeNeme(ViewType.ThreeD));
            Assert.Equal("立面视图", ViewTool.GetViewTypeNeme(ViewType.Section));
            Assert.Single(ViewTool.GetAllViewTemplate(doc));
            // The default 3D view is the locked one, not the one named "Other".
            Assert.Equal(locked, doc.GetDefaultView3d());
            Assert.Equal(BuiltInCategory.OST_Mass, doc.Settings.Categories.get_Item(BuiltInCategory.OST_Mass).GetBuiltInCategory());

            var shape = Shape(doc, XYZ.Zero, XYZ.BasisX);
            ui.ActiveUIDocument.ActiveView = plan;
            Tx(doc, () =>
            {
                // Both setters run inside Tx because they change the view.
                Assert.True(RevitViewTool.SetCategoryVisibilityInView(plan, BuiltInCategory.OST_GenericModel, false));
                Assert.True(RevitViewTool.SetCategoryVisibilityInView(plan, BuiltInCategory.OST_Mass, false));
                // The view state is pushed inside the transaction so it can be changed and
                // recorded.
                ViewSketchPlaneTool.PushViewState(plan);
                return 0;
            });
            // The shape is a generic model, hidden in the plan but still shown in the 3D view.
            Assert.False(RevitViewTool.GetElementVisibilityInView(plan, shape));
            Assert.True(RevitViewTool.GetElementVisibilityInView(locked, shape));
            // A model line is in the Lines category and shows in the plan.
            Assert.True(RevitViewTool.GetElementVisibilityInView(plan, Tx(doc, () => doc.Create.NewModelCurve(Line.CreateBound(XYZ.Zero, XYZ.BasisY), sp))));
            // The active view is now the plan, where mass was hidden.
            Assert.False(RevitViewTool.GetCurrentViewMassVisibility(ui));
            RevitViewTool.SetCurrentViewMassVisibility(ui);
            Assert.True(RevitViewTool.GetCurrentViewMassVisibility(ui));
            // Pushing cleared the plan's sketch plane and hid the sketch-plane category.
            Assert.Null(plan.SketchPlane);
            Assert.True(plan.GetCategoryHidden(new ElementId(BuiltInCategory.OST_SketchPlanes)));
            Tx(doc, () => { ViewSketchPlaneTool.PopAll(); return 0; });
            // PopAll restores both and empties the recorded list.
            Assert.Equal(sp, plan.SketchPlane);
            Assert.False(plan.GetCategoryHidden(new ElementId(BuiltInCategory.OST_SketchPlanes)));
            Assert.Empty(ViewSketchPlaneTool.sketchPlaneStateList);
            // Pushed outside a transaction the view cannot change, so nothing is recorded and PopAll leaves
            // the hidden sketch-plane category hidden.
            Tx(doc, () => { plan.SetCategoryHidden(BuiltInCategory.OST_SketchPlanes, true); return 0; });
            // This push runs outside a transaction.
            ViewSketchPlaneTool.PushViewState(plan);
            Assert.Empty(ViewSketchPlaneTool.sketchPlaneStateList);
            Tx(doc, () => { ViewSketchPlaneTool.PopAll(); return 0; });
            Assert.True(plan.GetCategoryHidden(new ElementId(BuiltInCategory.OST_SketchPlanes)));

            var ogs = OverrideGraphicSettingsTool.SetSurfaceForegroundPatternColor(new OverrideGraphicSettings(), new Color(1, 2, 3));
            OverrideGraphicSettingsTool.SetSurfaceForegroundPatternId(ogs, sp.Id);
            // The override settings hand back the colour and pattern id that were set; the sketch
            // plane's id only serves as some valid id.
            Assert.Equal(3, OverrideGraphicSettingsTool.GetSurfaceForegroundPatternColor(ogs).Blue);
            Assert.Equal(sp.Id, OverrideGraphicSettingsTool.GetSurfaceForegroundPatternId(ogs));
        }

        [Fact]
        public void D6_LineStyles()
        {
            var doc = new Document();
            // The pattern named "Center" is created so the style below can find it by name.
            ElementId center = Tx(doc, () => LinePatternElement.Create(doc, new LinePattern("Center")).Id);
            // The pattern is matched by name, and the style takes weight 5 and red.
            Category red = ModelLineTool.CreateLineStyle(doc, "Center", "Red", 5, new Color(255, 0, 0));
            Assert.Equal(5, red.GetLineWeight(GraphicsStyleType.Projection));
            Assert.Equal(255, red.LineColor.Red);
            Assert.Equal(center, red.GetLinePatternId(GraphicsStyleType.Projection));
            // A partial name, "Re", finds the "Red" style.
            Assert.Equal(red, ModelLineTool.FindLineStyle(doc, "Re"));
            // The graphics style found by name belongs to the same category.
            Assert.Equal(red.Id, ModelLineTool.FindGraphicsStyle(doc, "Red").GraphicsStyleCategory.Id);
            // No style matches "Blue" before it is made.
            Assert.Null(ModelLineTool.FindLineStyle(doc, "Blue"));
            // An unknown pattern is logged; the style is kept without a pattern.
            Category blue = ModelLineTool.CreateLineStyle(doc, "Dash", "Blue", 1, new Color(0, 0, 255));
            Assert.Equal(ElementId.InvalidElementId, blue.GetLinePatternId(GraphicsStyleType.Projection));
        }

        [Fact]
        public void D7_PurgeUnusedFamilies()
        {
            var doc = new Document();
            var used = new Family(doc) { Name = "Used" };
            var unused = new Family(doc) { Name = "Unused" };
            // Family "Used" has A, which gets an instance, and B, which gets none; family "Unused"
            // has only C.
            FamilySymbol a = Symbol(doc, used, "A"), b = Symbol(doc, used, "B"), c = Symbol(doc, unused, "C");
            Tx(doc, () => doc.Create.NewFamilyInstance(XYZ.Zero, a, StructuralType.NonStructural));
            Assert.True(Tx(doc, () => PurgeTool.PurgeUnusedFamilyAndSymbol(doc)));
            // Only A survives, since B has no instance.
            Assert.Equal(new[] { a.Id }, new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).ToElementIds());
            // A family is kept only if a type remains in it.
            Assert.Equal(new[] { used.Id }, new FilteredElementCollector(doc).OfClass(typeof(Family)).ToElementIds());
        }

        [Fact]
        public void D9_DwgLayers()
        {
            var doc = new Document();
            var ui = new UIApplication { ActiveUIDocument = new UIDocument(doc) };
            ui.ActiveUIDocument.ActiveView = Tx(doc, () => ViewPlan.Create(doc, TypeOf(doc, ViewFamily.FloorPlan), Level.Create(doc, 0).Id));
            // The layer is a subcategory of Lines, and its projection graphics style is what gets
            // picked.
            Category layer = Tx(doc, () => doc.Settings.Categories.NewSubcategory(doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines), "A-WALL"));
            var pick = new List<SelLayerInfo> { new SelLayerInfo(layer.GetGraphicsStyle(GraphicsStyleType.Projection)) };
            DWGLayerControl.Instance.HideSelectElement(ui, pick);
            // Hiding acts on the active view's category visibility.
            Assert.True(doc.ActiveView.GetCategoryHidden(layer.Id));
            DWGLayerControl.Instance.ShowSelectElement(ui, pick);
            Assert.False(doc.ActiveView.GetCategoryHidden(layer.Id));
        }

        [Fact]
        public void D12_ElementAndPartHelpers()
        {
            var doc = new Document();
            var family = new Family(doc);
            FamilySymbol symbol = Symbol(doc, family, "T");
            FamilyInstance fi = Tx(doc, () => doc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural));
            Assert.Equal(symbol, fi.ElementType());
            // A type's own ElementType is itself.
            Assert.Equal(symbol, symbol.ElementType(doc));
            // Looking the instance up in another document finds nothing.
            Assert.Null(fi.ElementType(new Document()));
            Level level = Tx(doc, () => Level.Create(doc, 0));
            Assert.Equal(BuiltInCategory.OST_Levels, level.BuiltInCategory());

            // The parameterless ToElement reads this static document, so it must be set first; the
            // setting persists for later tests.
            ElementIdExtension.currDoc = doc;
            Assert.Equal(level, level.Id.ToElement());
            Assert.Equal(fi, fi.Id.ToElement(doc));
            Assert.True(ElementId.InvalidElementId.IsInvalid());
            // The invalid id resolves to null and does not throw.
            Assert.Null(ElementId.InvalidElementId.ToElement());

            var host = Shape(doc, XYZ.Zero, XYZ.BasisX);
            var sketch = Tx(doc, () => SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 2))));
            Part part = Tx(doc, () => Part.Create(doc, new List<ElementId> { host.Id }));
            // The sketch id is assigned after the part is created.
            part.SketchId = sketch.Id;
            Assert.Equal(host, part.GetHostEle());
            // The host is a direct shape, not a part, so there is no host part.
            Assert.Null(part.GetHostPart());
            Assert.True(part.GetPlaneOfSketch(out Plane plane));
            // The plane comes from the sketch plane placed at z = 2.
            Assert.Equal(2, plane.Origin.Z);
        }

        [Fact]
        public void D13_UniformatCodeOnElement()
        {
            var doc = new Document();
            FamilySymbol symbol = Symbol(doc, new Family(doc), "T");
            FamilyInstance fi = Tx(doc, () => doc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural));
            Assert.True(Tx(doc, () => Uniformat_CodeUtils.SetUniformat_Code(symbol, "B20", "10")));
            // The big and small class codes are joined with a hyphen.
            Assert.Equal("B20-10", Uniformat_CodeUtils.GetUniformat_Code(symbol));
            Assert.Equal("10", Uniformat_CodeUtils.GetUniformat_CodeData(symbol).strSmallClass);
            // Reading the code back splits it into its two classes.
            Assert.True(Uniformat_CodeUtils.GetUniformatCodeData(symbol, out Uniformat_CodeData data));
            Assert.Equal("B20", data.strBigClass);
            // The data overload sets both classes at once.
            Assert.True(Tx(doc, () => Uniformat_CodeUtils.SetUniformat_Code(symbol, new Uniformat_CodeData { strBigClass = "C10", strSmallClass = "20" })));
            Assert.Equal("C10-20", Uniformat_CodeUtils.GetUniformat_Code(symbol));
            // Instances carry no assembly code of their own.
            Assert.False(Tx(doc, () => Uniformat_CodeUtils.SetUniformat_Code(fi, "B20", "10")));
            // For an instance no code data is returned.
            Assert.Null(Uniformat_CodeUtils.GetUniformat_CodeData(fi));
        }
    }
}
