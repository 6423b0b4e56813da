/*
 * These tests cover the pipe, duct and fitting helpers against a document built inside the tests.
 * Net holds one document with a level and a pipe type, and routes every model change through Run,
 * which wraps it in a committed transaction. Fitting families are built with connectors bound to
 * named size parameters and registered as routing-preference rules on a curve type. The host's own
 * calls then place fittings between pipes. The tests check section extents, diameters, the
 * connector-parameter cache, fitting lookup by routing rules, routing-group classification, and
 * collinear and route searches across connected pipes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using SybeZa.MEPTool;
using Xunit;

namespace SybeZa.Tests
{
    public class MepTests
    {
        static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        // A document with a level and a pipe type, building pipes and fitting families with the host's calls.
        sealed class Net
        {
            /// <summary>
            /// Each test makes its own Net, so no elements or rules are shared between tests.
            /// </summary>
            public readonly Document Doc = new Document();
            public readonly PipeType Type;
            /// <summary>
            /// The level is created in the constructor's transaction; Pipe and Duct place
            /// everything on it.
            /// </summary>
            Level level;

            public Net() { Type = new PipeType(Doc); Run(() => level = Level.Create(Doc, 0)); }

            /// <summary>
            /// The action runs between Start and Commit, and Commit's status is not checked.
            /// </summary>
            public void Run(Action action)
            {
                var t = new Transaction(Doc, "mep");
                t.Start();
                action();
                t.Commit();
            }

            // A fitting family with n connectors: the first (primary) bound to "R" (rectangular: "W" and "H"), the others to "R2".
            public FamilySymbol Fitting(string name, PartType part, int n, bool rect = false, Category category = null)
            {
                // Connectors are built in the family document under that document's own
                // transaction. The part type and symbol are then set in the project document
                // through Run.
                var family = new Family(Doc) { Name = name, FamilyCategory = category };
                Document fd = Doc.EditFamily(family);
                var t = new Transaction(fd, "connectors");
                t.Start();
                FamilyManager fm = fd.FamilyManager;
                // In a rectangular family, "W" drives the first connector's width and "H" drives
                // every connector's height and the other connectors' widths.
                FamilyParameter main = fm.AddParameter(rect ? "W" : "R", BuiltInParameterGroup.PG_GEOMETRY, ParameterType.Length, true);
                FamilyParameter other = fm.AddParameter(rect ? "H" : "R2", BuiltInParameterGroup.PG_GEOMETRY, ParameterType.Length, true);
                for (int i = 0; i < n; i++)
                {
                    // The normal (1, i) differs for each connector, so each one sits on its own
                    // plane.
                    var face = new Reference(SketchPlane.Create(fd, Plane.CreateByNormalAndOrigin(P(1, i), XYZ.Zero)));
                    ConnectorElement ce = rect
                        ? ConnectorElement.CreateDuctConnector(fd, DuctSystemType.SupplyAir, ConnectorProfileType.Rectangular, face)
                        : ConnectorElement.CreatePipeConnector(fd, PipeSystemType.OtherPipe, face);
                    fm.AssociateElementParameterToFamilyParameter(ce.get_Parameter(rect ? BuiltInParameter.CONNECTOR_WIDTH : BuiltInParameter.CONNECTOR_RADIUS), i == 0 ? main : other);
                    if (rect) fm.AssociateElementParameterToFamilyParameter(ce.get_Parameter(BuiltInParameter.CONNECTOR_HEIGHT), other);
                }
                t.Commit();
                FamilySymbol symbol = null;
                Run(() =>
                {
                    // The part type is stored as an integer. The fitting lookups and
                    // GetFittingFamilyPartType read it back.
                    family.AddParameter("Part Type", StorageType.Integer, BuiltInParameter.FAMILY_CONTENT_PART_TYPE).Set((int)part);
                    symbol = new FamilySymbol(family) { Name = name };
                    symbol.Activate();
                });
                return symbol;
            }

            /// <summary>
            /// A size criterion is added only when max is positive, so the default zero range gives
            /// a rule with no size limit; G4 relies on this for the union rule.
            /// </summary>
            public void Rule(MEPCurveType type, RoutingPreferenceRuleGroupType group, FamilySymbol symbol, double min = 0, double max = 0)
            {
                var rule = new RoutingPreferenceRule(symbol.Id, symbol.Name);
                if (max > 0) rule.AddCriterion(new PrimarySizeCriterion(min, max));
                Run(() => type.RoutingPreferenceManager.AddRule(group, rule));
            }

            /// <summary>
            /// No system type is given, and the diameter defaults to 0.25.
            /// </summary>
            public Pipe Pipe(XYZ a, XYZ b, double diameter = 0.25)
            {
                Pipe p = null;
                Run(() => { p = Autodesk.Revit.DB.Plumbing.Pipe.Create(Doc, ElementId.InvalidElementId, Type.Id, level.Id, a, b); p.Diameter = diameter; });
                return p;
            }

            public Duct Duct(DuctType type, XYZ a, XYZ b, double width, double height)
            {
                Duct d = null;
                Run(() => { d = Autodesk.Revit.DB.Mechanical.Duct.Create(Doc, ElementId.InvalidElementId, type.Id, level.Id, a, b); d.Width = width; d.Height = height; });
                return d;
            }

            /// <summary>
            /// Make wraps a factory in Run so the created element can be returned from the
            /// transaction.
            /// </summary>
            public T Make<T>(Func<T> make)
            {
                T made = default(T);
                Run(() => made = make());
                return made;
            }
        }

        /// <summary>
        /// In these tests end 0 is the curve's start and end 1 its end; for example, C(a, 1) and
        /// C(b, 0) meet at the point where a ends and b begins.
        /// </summary>
        static Connector C(MEPCurve curve, int end) => curve.ConnectorManager.Lookup(end);

        [Fact]
        public void G1_PipeSectInfo()
        {
            var net = new Net();
            Pipe slope = net.Pipe(P(0, 0, 0), P(10, 0, 2));
            // A rise of 2 over a run of 10 gives atan(0.2), about 11.31°.
            Assert.Equal(Math.Atan(0.2) * 180 / Math.PI, PipeSectInfo.GetSlopePipeAngleToHorizontal(slope), 9);
            Assert.Equal(45, PipeSectInfo.GetSlopePipeAngleToHorizontal(net.Pipe(P(0, 0, 0), P(10, 0, 7))));

            // A vertical section plane along the pipe: work-plane X along the pipe, Y up.
            Transform wp = Transform.Identity;
            // With BasisY set to world Z and BasisZ to −Y, work-plane X runs along the pipe and Y
            // runs up; the origin stays at zero.
            wp.BasisY = XYZ.BasisZ;
            wp.BasisZ = -XYZ.BasisY;
            PipeSectInfo info = PipeSectInfo.GetPipeSectInfoInWorkPlaneCoord(slope, P(5, 0, 1), wp);
            // The extents are in the work-plane frame, not relative to the given point: the pipe
            // spans X 0 to 10 and rises 0 to 2.
            Assert.Equal(new[] { 0.0, 0, 10, 2 }, new[] { info.MinX, info.MinY, info.MaxX, info.MaxY }.Select(v => Math.Round(v, 9)));
            // A section along a pipe that runs toward -Y: the whole pipe lies in the box moved into the plane.
            wp.BasisX = P(2, -1).Normalize();
            wp.BasisZ = wp.BasisX.CrossProduct(XYZ.BasisZ);
            info = PipeSectInfo.GetPipeSectInfoInWorkPlaneCoord(net.Pipe(P(0, 10, 0), P(20, 0, 2)), P(10, 5, 1), wp);
            // The start (0,10) projects to −10/√5 = −√20, the end (20,0) projects to 40/√5 = √320,
            // and Y is the height, 0 to 2.
            Assert.Equal(new[] { -Math.Sqrt(20), 0, Math.Sqrt(320), 2 }.Select(v => Math.Round(v, 9)), new[] { info.MinX, info.MinY, info.MaxX, info.MaxY }.Select(v => Math.Round(v, 9)));
            // In plan the pipe lies wholly inside its box: the whole pipe.
            info = PipeSectInfo.GetPipeSectInfoInWorkPlaneCoord(slope, P(5, 0), Transform.Identity);
            // In plan Y is world Y, and the pipe lies on y = 0, so both Y bounds are 0.
            Assert.Equal(new[] { 0.0, 0, 10, 0 }, new[] { info.MinX, info.MinY, info.MaxX, info.MaxY });
        }

        [Fact]
        public void G2_Diameter()
        {
            var net = new Net();
            Pipe pipe = net.Pipe(P(0, 0), P(5, 0), 0.5);
            Assert.Equal(0.5, pipe.Diameter());
            // Resized in a transaction that then rolls back: the size before.
            using (var t = new Transaction(net.Doc, "undone")) { t.Start(); pipe.Diameter = 0.8; t.RollBack(); }
            // Diameter() reads the value in force after the rollback, 0.5.
            Assert.Equal(0.5, pipe.Diameter());
            var ductType = new DuctType(net.Doc, ConnectorProfileType.Rectangular);
            // For a 0.3 by 0.6 rectangular duct, Diameter() returns 0.6.
            Assert.Equal(0.6, net.Duct(ductType, P(0, 0), P(5, 0), 0.3, 0.6).Diameter());
        }

        [Fact]
        public void G3_FittingConnectors()
        {
            var net = new Net();
            // The tee is registered as the Junctions rule so NewTeeFitting has a family to place.
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Junctions, net.Fitting("G3 Tee", PartType.Tee, 3));
            Pipe a = net.Pipe(P(0, 0), P(10, 0), 0.5), b = net.Pipe(P(10, 0), P(20, 0), 0.3), c = net.Pipe(P(10, 0), P(10, 5), 0.2);
            // The three pipes meet at (10,0) with diameters 0.5, 0.3 and 0.2; b is passed first.
            FamilyInstance tee = net.Make(() => net.Doc.Create.NewTeeFitting(C(b, 0), C(a, 1), C(c, 0)));

            // a, at 0.5, has the largest diameter of the three.
            Assert.Same(a, MepFittingUtility.GetMaxRadiusPipe(tee));
            // The main connector is the one joined to b, the first pipe passed to NewTeeFitting.
            Assert.True(MepFittingUtility.GetMainConnector(tee).IsConnectedTo(C(b, 0)));

            MepFittingUtility.CachePipeFittingConnectorInfos(net.Doc, new List<FamilyInstance> { tee });
            ConnectorParamterInfo info = MepFittingUtility.FindConnectorParamterInfoFromCache(tee);
            // The main connector is bound to "R" as a radius; the two other connectors share one
            // parameter, so only "R2" is listed.
            Assert.Equal(("R", true, 3, "R2"), (info._mainName, info._bIsRadiusParam, info._iConnectorNum, info._otherNames.Single()));
            // The lookup returns the same cached object and does not build a new one.
            Assert.Same(info, MepFittingUtility.GetPipeFittingConnectorParamterInfo(net.Doc, tee));
            // A fitting placed as a family instance has its family's connectors, and then joined to a pipe.
            FamilyInstance placed = net.Make(() => net.Doc.Create.NewFamilyInstance(P(20, 0), tee.Symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural));
            // On a freshly placed instance the main connector is the family's primary connector.
            Assert.True(MepFittingUtility.GetMainConnector(placed).GetMEPConnectorInfo().IsPrimary);
            net.Run(() => C(b, 1).ConnectTo(placed.MEPModel.ConnectorManager.Lookup(1)));
            // b is the only pipe joined to this fitting, so it is also the largest.
            Assert.Same(b, MepFittingUtility.GetMaxRadiusPipe(placed));

            // Sprinklers are left out of the fitting cache; their family is read on its own.
            FamilySymbol sprinkler = net.Fitting("G3 Sprinkler", PartType.Undefined, 1, false, new Category(BuiltInCategory.OST_Sprinklers, "Sprinklers"));
            // The sprinkler family has one connector and the Sprinklers category.
            FamilyInstance head = net.Make(() => net.Doc.Create.NewFamilyInstance(P(0, 0, 3), sprinkler, Autodesk.Revit.DB.Structure.StructuralType.NonStructural));
            MepFittingUtility.CachePipeFittingConnectorInfos(net.Doc, new List<FamilyInstance> { head });
            Assert.Null(MepFittingUtility.FindConnectorParamterInfoFromCache(head));
            // Reading the family directly still finds its connector's radius parameter.
            Assert.Equal("R", MepFittingUtility.GetSprinklerFamilyInfo(net.Doc, sprinkler.Family)._mainName);

            var size = MepFittingUtility.GetFittingNewSize(net.Doc, tee).Single();
            // The single entry sets "R" to 0.15, half of the 0.3 diameter of b, the pipe on the
            // main connector.
            Assert.Equal((tee, "R", 0.15), (size.Item1, size.Item2, Math.Round(size.Item3, 9)));
        }

        [Fact]
        public void G4_RoutingPreferences()
        {
            var net = new Net();
            FamilySymbol union = net.Fitting("G4 Union", PartType.Union, 2), elbow = net.Fitting("G4 Elbow", PartType.Elbow, 2);
            FamilySymbol cross = net.Fitting("G4 Cross", PartType.Cross, 4), ductElbow = net.Fitting("G4 Duct Elbow", PartType.Elbow, 2, true);
            // The elbow rule comes first in the Elbows group and only covers sizes 0.1 to 0.5; the
            // union rule after it has no limit.
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Elbows, elbow, 0.1, 0.5);
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Elbows, union);
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Junctions, cross);
            Pipe a = net.Pipe(P(0, 0), P(10, 0), 0.3), b = net.Pipe(P(10, 0), P(10, 10), 0.3), wide = net.Pipe(P(0, 5), P(10, 5), 0.6);

            // a at 0.3 falls inside the elbow's range, so the elbow is chosen.
            Assert.Same(elbow, MepFittingUtility.GetMepSuitableFitting(net.Doc, a, RoutingPreferenceRuleGroupType.Elbows));
            // The wide pipe at 0.6 is outside the elbow's range, and the result is null even
            // though the union rule has no size limit.
            Assert.Null(MepFittingUtility.GetPipeSuitableFitting(net.Doc, wide, RoutingPreferenceRuleGroupType.Elbows));
            Assert.Null(MepFittingUtility.GetPipeSuitableFitting(net.Doc, a, RoutingPreferenceRuleGroupType.Junctions));
            // Junctions holds only a cross: the default call returns null, and with the last
            // argument false it returns the cross.
            Assert.Same(cross, MepFittingUtility.GetPipeSuitableFitting(net.Doc, a, RoutingPreferenceRuleGroupType.Junctions, false));

            var ductType = new DuctType(net.Doc, ConnectorProfileType.Rectangular);
            net.Rule(ductType, RoutingPreferenceRuleGroupType.Elbows, ductElbow);
            // The duct's own type rules are used, not the pipe type's.
            Assert.Same(ductElbow, MepFittingUtility.GetMepSuitableFitting(net.Doc, net.Duct(ductType, P(0, 0), P(5, 0), 1, 0.5), RoutingPreferenceRuleGroupType.Elbows));
            var trayType = new CableTrayType(net.Doc);
            net.Rule(trayType, RoutingPreferenceRuleGroupType.Elbows, ductElbow);
            CableTray tray = net.Make(() => CableTray.Create(net.Doc, trayType.Id, P(0, 0), P(5, 0), ElementId.InvalidElementId));
            // The cable tray's own type rules are used in the same way.
            Assert.Same(ductElbow, MepFittingUtility.GetCableTraySuitableFitting(net.Doc, tray, RoutingPreferenceRuleGroupType.Elbows));

            FamilyInstance fitting = net.Make(() => net.Doc.Create.NewElbowFitting(C(a, 1), C(b, 0)));
            // The host chose the first matching Elbows rule, the size-limited elbow.
            Assert.Same(elbow, fitting.Symbol);
            Assert.Same(elbow, MepFittingUtility.GetPipeFittingSuitableSymbol(net.Doc, fitting).Item2);
            Assert.Equal(PartType.Cross, MepFittingUtility.GetFittingFamilyPartType(cross));
            Assert.Equal(RoutingPreferenceRuleGroupType.Crosses, MepFittingUtility.GetRoutingGroupType(cross));
            // a and wide differ in diameter (0.3 and 0.6), which gives Transitions.
            Assert.Equal(RoutingPreferenceRuleGroupType.Transitions, MepFittingUtility.GetRoutingGroupType(new List<MEPCurve> { a, wide }));
            // a and b share a diameter and meet at a right angle, which gives Elbows.
            Assert.Equal(RoutingPreferenceRuleGroupType.Elbows, MepFittingUtility.GetRoutingGroupType(new List<MEPCurve> { a, b }));

            RoutingPreferenceManager rpm = net.Type.RoutingPreferenceManager;
            net.Run(() =>
            {
                // The group is Undefined, yet the rule lands in Elbows, the group that matches the
                // family's part type.
                Assert.True(MepFittingUtility.AddPipeTypeRoutingPreferenceRule(net.Type, RoutingPreferenceRuleGroupType.Undefined, elbow));
                // Setting Junctions replaces its single cross rule with one rule copied from
                // Elbows.
                Assert.True(MepFittingUtility.SetPipeTypeRoutingPreferenceRule(net.Type, RoutingPreferenceRuleGroupType.Junctions, new List<RoutingPreferenceRule> { rpm.GetRule(RoutingPreferenceRuleGroupType.Elbows, 0) }));
            });
            // Elbows now holds three rules, two for the elbow before the union.
            Assert.Equal(new[] { elbow.Id, elbow.Id, union.Id }, Enumerable.Range(0, 3).Select(i => rpm.GetRule(RoutingPreferenceRuleGroupType.Elbows, i).MEPPartId));
            Assert.Equal((1, elbow.Id), (rpm.GetNumberOfRules(RoutingPreferenceRuleGroupType.Junctions), rpm.GetRule(RoutingPreferenceRuleGroupType.Junctions, 0).MEPPartId));
            // Rules set inside the caller's transaction, which then rolls back, are as they were.
            var undone = new Transaction(net.Doc, "undone");
            undone.Start();
            // The union rule at index 2 would replace all the Elbows rules if the transaction were
            // kept.
            Assert.True(MepFittingUtility.SetPipeTypeRoutingPreferenceRule(net.Type, RoutingPreferenceRuleGroupType.Elbows, new List<RoutingPreferenceRule> { rpm.GetRule(RoutingPreferenceRuleGroupType.Elbows, 2) }));
            undone.RollBack();
            Assert.Equal(new[] { elbow.Id, elbow.Id, union.Id }, Enumerable.Range(0, 3).Select(i => rpm.GetRule(RoutingPreferenceRuleGroupType.Elbows, i).MEPPartId));
        }

        [Fact]
        public void G5_SearchCollinearMep()
        {
            var net = new Net();
            // The coupling and tee rules let NewUnionFitting and NewTeeFitting below find
            // families.
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Unions, net.Fitting("G5 Coupling", PartType.Union, 2));
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Junctions, net.Fitting("G5 Tee", PartType.Tee, 3));
            // p1, p2 and p3 lie on one line along X, and the branch rises from their joint at
            // (20,0).
            Pipe p1 = net.Pipe(P(0, 0), P(10, 0)), p2 = net.Pipe(P(10, 0), P(20, 0)), p3 = net.Pipe(P(20, 0), P(30, 0)), branch = net.Pipe(P(20, 0), P(20, 10));
            FamilyInstance union = null;
            net.Run(() =>
            {
                union = net.Doc.Create.NewUnionFitting(C(p1, 1), C(p2, 0));
                net.Doc.Create.NewTeeFitting(C(p2, 1), C(p3, 0), C(branch, 0));
            });

            SearchLinkTool.SearchCollinearMep(p1, out List<MepData> onStart, out List<MepData> onEnd);
            // Nothing is joined at p1's start.
            Assert.Empty(onStart);
            // The walk passes through the union to p2 and straight through the tee to p3; the
            // branch is left out because it is not collinear.
            Assert.Equal(new[] { p2.Id, p3.Id }, onEnd.Select(d => d.mep.Id));
            // Each found entry points to the entry it was reached from, so p3's parent is p2.
            Assert.Same(p2, onEnd[1].parent.mep);
            // A union to a further pipe made in a transaction that then rolls back: the run still ends at p3.
            Pipe p4 = net.Pipe(P(30, 0), P(40, 0));
            using (var t = new Transaction(net.Doc, "undone")) { t.Start(); net.Doc.Create.NewUnionFitting(C(p3, 1), C(p4, 0)); t.RollBack(); }
            SearchLinkTool.SearchCollinearMep(p1, out onStart, out onEnd);
            Assert.Equal(new[] { p2.Id, p3.Id }, onEnd.Select(d => d.mep.Id));
            // A looped main: the walk comes round to the pipe it started from, which is not one of its own links.
            Pipe loop = net.Pipe(P(20, 10), P(0, 0));
            // The loop pipe joins the branch's far end back to p1's start, which closes a ring.
            net.Run(() => { C(branch, 1).ConnectTo(C(loop, 0)); C(loop, 1).ConnectTo(C(p1, 0)); });
            // The ring order is p2, p3, branch, loop, and p1 itself is not listed.
            Assert.Equal(new[] { p2.Id, p3.Id, branch.Id, loop.Id }, SearchLinkTool.FindLink(new MepData(p1, false)).Select(d => d.mep.Id));
            // The union deleted: p1's end joins nothing, so the run from it ends there.
            net.Run(() => net.Doc.Delete(union.Id));
            SearchLinkTool.SearchCollinearMep(p1, out onStart, out onEnd);
            Assert.Empty(onEnd);
        }

        [Fact]
        public void G6_CreateRoute()
        {
            var net = new Net();
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Elbows, net.Fitting("G6 Elbow", PartType.Elbow, 2));
            net.Rule(net.Type, RoutingPreferenceRuleGroupType.Junctions, net.Fitting("G6 Tee", PartType.Tee, 3));
            // a, b and c are joined end to end without fittings, and side leaves a's start
            // downward.
            Pipe a = net.Pipe(P(0, 0), P(10, 0)), b = net.Pipe(P(10, 0), P(20, 0)), c = net.Pipe(P(20, 0), P(30, 0)), side = net.Pipe(P(0, 0), P(0, -10));
            Pipe run = net.Pipe(P(30, 0), P(40, 0)), tap = net.Pipe(P(30, 0), P(30, 5));
            FamilyInstance elbow = null;
            net.Run(() =>
            {
                C(a, 1).ConnectTo(C(b, 0));
                C(b, 1).ConnectTo(C(c, 0));
                elbow = net.Doc.Create.NewElbowFitting(C(a, 0), C(side, 0));
                // The tee at c's end splits into run, straight on, and tap, upward.
                net.Doc.Create.NewTeeFitting(C(c, 1), C(run, 0), C(tap, 0));
            });

            // The route lists only pipes, from the start pipe to the target, with no fittings.
            Assert.Equal(new[] { a.Id, b.Id, c.Id }, SearchRoute.CreateRoute(a, c).Select(e => e.Id));
            List<Element> route = SearchRoute.CreateRoute(a, c, out List<FamilyInstance> fits, out bool found);
            Assert.Equal((3, true), (route.Count, found));
            // The fittings list holds the elbow at a's start even though this route runs the other
            // way.
            Assert.Same(elbow, fits.Single());
            // The route goes on through the elbow to the side pipe.
            Assert.Equal(new[] { a.Id, side.Id }, SearchRoute.CreateRoute(a, side, out fits, out found).Select(e => e.Id));
            Assert.Equal((true, elbow), (found, fits.Single()));
            // Through a tee to its branch, not by way of the tee's other leg.
            Assert.Equal(new[] { a.Id, b.Id, c.Id, tap.Id }, SearchRoute.CreateRoute(a, tap).Select(e => e.Id));
            // Through two fittings joined to each other.
            FamilySymbol union = net.Fitting("G6 Union", PartType.Union, 2);
            // The two unions at (40,0) are joined connector to connector, with run on one side and
            // far on the other.
            Pipe far = net.Pipe(P(40, 0), P(50, 0));
            net.Run(() =>
            {
                ConnectorManager u1 = net.Doc.Create.NewFamilyInstance(P(40, 0), union, Autodesk.Revit.DB.Structure.StructuralType.NonStructural).MEPModel.ConnectorManager;
                ConnectorManager u2 = net.Doc.Create.NewFamilyInstance(P(40, 0), union, Autodesk.Revit.DB.Structure.StructuralType.NonStructural).MEPModel.ConnectorManager;
                C(run, 1).ConnectTo(u1.Lookup(0));
                u1.Lookup(1).ConnectTo(u2.Lookup(0));
                u2.Lookup(1).ConnectTo(C(far, 0));
            });
            // The route crosses both unions and lists only the pipes at each end.
            Assert.Equal(new[] { c.Id, run.Id, far.Id }, SearchRoute.CreateRoute(c, far).Select(e => e.Id));
            // Back along a return bend: the pipe beside the start pipe, drawn from its far end, is entered at the bend.
            Pipe u1 = net.Pipe(P(0, 20), P(10, 20)), u2 = net.Pipe(P(2, 21), P(10, 21)), u3 = net.Pipe(P(2, 21), P(-5, 21));
            // The elbow joins the ends of u1 and u2 at x = 10, and u2's start joins u3's start
            // directly at (2,21).
            net.Run(() => { net.Doc.Create.NewElbowFitting(C(u1, 1), C(u2, 1)); C(u2, 0).ConnectTo(C(u3, 0)); });
            Assert.Equal(new[] { u1.Id, u2.Id, u3.Id }, SearchRoute.CreateRoute(u1, u3).Select(e => e.Id));
        }

        [Fact]
        public void RectangularMainConnectorIsReported()
        {
            var net = new Net();
            var ductType = new DuctType(net.Doc, ConnectorProfileType.Rectangular);
            // The rectangular elbow binds width to "W" and height to "H".
            net.Rule(ductType, RoutingPreferenceRuleGroupType.Elbows, net.Fitting("Rect Elbow", PartType.Elbow, 2, true));
            Duct a = net.Duct(ductType, P(0, 0), P(10, 0), 1, 0.5), b = net.Duct(ductType, P(10, 0), P(10, 10), 1, 0.5);
            FamilyInstance elbow = net.Make(() => net.Doc.Create.NewElbowFitting(C(a, 1), C(b, 0)));

            ConnectorParamterInfo info = MepFittingUtility.GetPipeFittingConnectorParamterInfo(net.Doc, elbow);
            // A rectangular fitting reports width as the main name, height as the secondary name,
            // and the Rectangular connector type.
            Assert.Equal(("W", "H", HWConnectorType.Rectangular), (info._mainName, info._secondaryName, info.GetConnectorType()));
        }
    }
}
