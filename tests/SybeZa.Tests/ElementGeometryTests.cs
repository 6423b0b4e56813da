/*
 * xUnit facts that build small models in their own in-memory Document and check what
 * ElementGeometryTool, WallCreater, Test_PrintModelCurveTool, SearchNeighborFacesOnSamePlane and
 * CurveLoopOverLapAlgorithm return for them. The static helpers make the geometry: P and Poly give
 * points and closed polygons, Box extrudes a rectangle into a solid, and NewWall, WallTypeId and
 * Symbol add walls and family types. Every change to a model goes through Run, so elements are
 * created and committed before any query reads them. Most expected values are worked out from the
 * coordinates given, so moving a point means reworking the numbers asserted after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using SybeZa.Algorithm;
using SybeZa.DBAgent;
using SybeZa.RevitTool;
using Xunit;

namespace SybeZa.Tests
{
    public class ElementGeometryTests
    {
        /// <summary>
        /// Z defaults to 0, so plan points such as wall ends lie at the elevation of the level made
        /// at 0.
        /// </summary>
        static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        /// <summary>
        /// Joins each point to the next and the last back to the first, so n points give a closed
        /// loop of n lines; Poly(a, b, c, d) ends with the line from d to a.
        /// </summary>
        static List<Curve> Poly(params XYZ[] p) => p.Select((q, i) => (Curve)Line.CreateBound(q, p[(i + 1) % p.Length])).ToList();

        /// <summary>
        /// Only min.Z sets the base: the rectangle is drawn at that height and extruded up by max.Z
        /// - min.Z, so Box(P(0, 0, 0), P(2, 1, 1)) is a 2 x 1 x 1 solid of volume 2.
        /// </summary>
        static Solid Box(XYZ min, XYZ max) => GeometryCreationUtilities.CreateExtrusionGeometry(
            new[] { CurveLoop.Create(Poly(min, P(max.X, min.Y, min.Z), P(max.X, max.Y, min.Z), P(min.X, max.Y, min.Z))) }, XYZ.BasisZ, max.Z - min.Z);

        /// <summary>
        /// Revit rejects model changes made outside an open transaction, so every creation or edit
        /// in these facts goes through here; if change throws, Commit is skipped and the using
        /// block disposes the started transaction.
        /// </summary>
        static T Run<T>(Document doc, Func<T> change)
        {
            using (var t = new Transaction(doc, "model"))
            {
                t.Start();
                T result = change();
                t.Commit();
                return result;
            }
        }

        /// <summary>
        /// Height defaults to 10 ft with zero offset, not flipped and not structural; the type
        /// comes from WallTypeId, which itself creates and deletes a wall, so both happen inside
        /// the one transaction Run opens.
        /// </summary>
        static Wall NewWall(Document doc, Level level, XYZ a, XYZ b, double height = 10)
            => Run(doc, () => Wall.Create(doc, Line.CreateBound(a, b), WallTypeId(doc, level), level.Id, height, 0, false, false));

        /// <summary>
        /// Makes a 1 ft throwaway wall with the overload that takes no type, reads the type it was
        /// given and deletes it again; callers must already be inside a transaction.
        /// </summary>
        static ElementId WallTypeId(Document doc, Level level)
        {
            Wall first = Wall.Create(doc, Line.CreateBound(P(0, -50), P(1, -50)), level.Id, false);
            ElementId id = first.GetTypeId();
            doc.Delete(first.Id);
            return id;
        }

        /// <summary>
        /// The family takes the category's name and category; activating the symbol and setting its
        /// shape happen in one committed transaction, and the shape may be solids or bare curves,
        /// as the beam types below pass a profile.
        /// </summary>
        static FamilySymbol Symbol(Document doc, BuiltInCategory category, IList<GeometryObject> shape)
        {
            var family = new Family(doc) { Name = category.ToString(), FamilyCategory = new Category(category, category.ToString()) };
            var symbol = new FamilySymbol(family);
            Run(doc, () => { symbol.Activate(); symbol.SetShape(shape); return symbol; });
            return symbol;
        }

        [Fact]
        public void D2_CollectElementsByBoundingBox()
        {
            var doc = new Document();
            Level level = Run(doc, () => Level.Create(doc, 0));
            Wall w1 = NewWall(doc, level, P(0, 0), P(10, 0));
            Wall w2 = NewWall(doc, level, P(0, 5), P(10, 5));
            Wall w3 = NewWall(doc, level, P(50, 0), P(60, 0));
            var walls = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            // The box spans x -1 to 11, y -1 to 6 and z 0 to 5: it meets w1 at y 0 and w2 at y 5
            // over part of their 10 ft height, while w3 at x 50 to 60 lies outside.
            var box = new BoundingBoxXYZ { Min = P(-1, -1, 0), Max = P(11, 6, 5) };

            var found = ElementGeometryTool.GetElementInfoListByBoundingBox_IncludeLinkDocument(doc, box, walls);
            // Ids are sorted by integer value because only the set of found walls is checked, not
            // the order the tool returns them in.
            Assert.Equal(new[] { w1.Id, w2.Id }, found.Select(i => i._element.Id).OrderBy(i => i.IntegerValue));
            // Every hit comes from the host model rather than a link, which the -1 link id and the
            // identity transform show.
            Assert.True(found.All(i => i.CategoryName == "Walls" && i.LinkElementId.IntegerValue == -1 && i.ElementTransform.IsIdentity));

            // A box across the middle of w1, holding no corner of it, finds it too.
            var across = new BoundingBoxXYZ { Min = P(4, -1, 1), Max = P(6, 1, 4) };
            Assert.Equal(w1.Id, ElementGeometryTool.GetElementInfoListByBoundingBox_InCurDocument(doc, across, walls).Single()._element.Id);

            var view = new View(doc);
            Run(doc, () => { view.HideElements(new[] { w2.Id }); return view; });
            // The view query has no box: with w2 hidden it returns w1 and w3, though w3 lay
            // outside the earlier box.
            var visible = ElementGeometryTool.GetVisiableElementInfoList_InView(doc, view, walls);
            Assert.Equal(new[] { w1.Id, w3.Id }, visible.Select(i => new ElementId(i.ElementIntegerId)).OrderBy(i => i.IntegerValue));

            // With 6 as the second of the three distances, w2, five feet away across Y, is found;
            // w1 itself is not in the result, and w3, 40 ft along X, stays out.
            var near = ElementGeometryTool.GetRelativeElements_ByBB<Wall>(doc, w1, null, 0, 6, 0, new List<BuiltInCategory> { BuiltInCategory.OST_Walls });
            Assert.Equal(w2.Id, near.Single().Id);

            // A box standing on a 40 ft wall that runs straight through its search box, no wall vertex in it.
            Wall under = NewWall(doc, level, P(0, 20), P(40, 20));
            DirectShape column = Run(doc, () => DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel)));
            Run(doc, () => { column.SetShape(new GeometryObject[] { Box(P(19, 19, 10), P(21, 21, 12)) }); return column; });
            // The wall under is 10 ft tall, so its top at z 10 just meets the column's base; with
            // the default distances the result holds that wall alone, the walls near the origin
            // being far off.
            Assert.Equal(under.Id, ElementGeometryTool.GetRelativeElements_ByBB<Wall>(doc, column).Single().Id);
            // A floor far wider than the search box, no edge of it near, fills the foot of the box grown by 0.5 ft.
            DirectShape floor = Run(doc, () => DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Floors)));
            Run(doc, () => { floor.SetShape(new GeometryObject[] { Box(P(-50, -50, 9), P(90, 90, 10)) }); return floor; });
            // The column is a DirectShape too, yet only the floor comes back: the element searched
            // from is left out, and the L-shaped floor is not in the model yet.
            Assert.Equal(floor.Id, ElementGeometryTool.GetRelativeElements_ByBB<DirectShape>(doc, column, null, 0, 0, 0.5).Single().Id);
            // A box through the arm of an L-shaped floor, far from its edges, finds it.
            DirectShape lFloor = Run(doc, () => DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Floors)));
            Run(doc, () => { lFloor.SetShape(new GeometryObject[] { GeometryCreationUtilities.CreateExtrusionGeometry(new[] { CurveLoop.Create(
                Poly(P(0, 0, 20), P(60, 0, 20), P(60, 20, 20), P(20, 20, 20), P(20, 60, 20), P(0, 60, 20))) }, XYZ.BasisZ, 1) }); return lFloor; });
            // The box holds (40, 10), inside the arm that runs x 20 to 60 and y 0 to 20, and spans
            // z 19 to 22 around the floor's 20 to 21; the big floor at z 9 to 10 lies below it.
            var arm = new BoundingBoxXYZ { Min = P(39, 9, 19), Max = P(41, 11, 22) };
            Assert.Equal(lFloor.Id, ElementGeometryTool.GetElementInfoListByBoundingBox_InCurDocument(doc, arm, new ElementCategoryFilter(BuiltInCategory.OST_Floors)).Single()._element.Id);
        }

        [Fact]
        public void CollectByRotatedBox_OutlineSpansAllCorners()
        {
            var doc = new Document();
            Level level = Run(doc, () => Level.Create(doc, 0));
            var rotation = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 4);
            // A short wall in the far corner of a box turned 45° lies beyond the box's two stored corners.
            Wall corner = NewWall(doc, level, rotation.OfPoint(P(9, 0.5)), rotation.OfPoint(P(9.8, 0.5)));
            // Min and Max are in the box's own frame: the far corner (10, 2) maps to about (5.66,
            // 8.49) in the world, and the wall's start (9, 0.5) to about (6.01, 6.72), whose y of
            // 6.72 lies beyond the stored Max.Y of 2.
            var box = new BoundingBoxXYZ { Min = P(0, 0, 0), Max = P(10, 2, 5), Transform = rotation };
            var found = ElementGeometryTool.GetElementInfoListByBoundingBox_InCurDocument(doc, box, new ElementCategoryFilter(BuiltInCategory.OST_Walls));
            Assert.Equal(corner.Id, found.Single()._element.Id);
            // The top corners follow the box's transform, not world Z.
            var tilted = new BoundingBoxXYZ { Min = P(0, 0, 0), Max = P(1, 1, 2), Transform = Transform.CreateRotation(XYZ.BasisX, Math.PI / 2) };
            // Turning 90° about X sends local (x, y, z) to (x, -z, y), so the expected (0, -2, 0)
            // is local (0, 0, 2): corner 4 is Min.X, Min.Y with Max.Z, mapped through the
            // transform, where world Z would have given (0, 0, 2).
            Assert.True(ElementGeometryTool.GetBoundingBoxConnerPointList(tilted)[4].IsAlmostEqualTo(P(0, -2, 0)));
        }

        [Fact]
        public void D10_ElementGeometry()
        {
            var doc = new Document();
            Level l0 = Run(doc, () => Level.Create(doc, 0));
            Level l1 = Run(doc, () => Level.Create(doc, 10));
            // The four walls close a 10 x 6 rectangle on l0; wall and east carry the doors and
            // inserts below, and the room at the end stands inside all four.
            Wall wall = NewWall(doc, l0, P(0, 0), P(10, 0));
            Wall east = NewWall(doc, l0, P(10, 0), P(10, 6));
            NewWall(doc, l0, P(10, 6), P(0, 6));
            NewWall(doc, l0, P(0, 6), P(0, 0));
            Guid up = new Guid("F630D228-054A-467D-A9EE-C9C4856D55D7"), down = new Guid("B8596E71-7F5C-4919-8151-5AA128B24622");
            Run(doc, () =>
            {
                // Base offset 0.5, with the top tied to l1 at elevation 10 less 1 ft, puts the
                // wall between z 0.5 and 9 before baoWaiUp 0.3 and baoWaiDown 0.2 come into it.
                wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(0.5);
                wall.get_Parameter(BuiltInParameter.WALL_TOP_CONSTRAINT).Set(l1.Id);
                wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).Set(-1.0);
                wall.AddParameter("baoWaiUp", StorageType.Double, up).Set(0.3);
                return wall.AddParameter("baoWaiDown", StorageType.Double, down).Set(0.2);
            });
            Assert.Equal(0.3, ElementGeometryTool.GetWallRealBottomZval(wall), 9);
            // The top is l1's 10 less the 1 ft offset; baoWaiUp leaves it at 9.0.
            Assert.Equal(9.0, ElementGeometryTool.GetWallRealTopZval(wall), 9);
            var bottom = ElementGeometryTool.GetWallBottomCurveLoops(wall).Single();
            // The bottom loop lies at the 0.5 base offset, not at the 0.3 the line above gives as
            // the real bottom.
            Assert.True(bottom.Count() == 4 && bottom.All(c => Math.Abs(c.GetEndPoint(0).Z - 0.5) < 1e-9));
            // A wall on an arc stands between two arcs about the arc's centre.
            Arc arc = Arc.Create(P(5, -20), 5, 0, 1.5 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            Wall curved = Run(doc, () => Wall.Create(doc, arc, wall.GetTypeId(), l0.Id, 10, 0, false, false));
            // Subtracting the arc's radius 5 leaves each side's offset: -Width/2 for the inner arc
            // and +Width/2 for the outer once sorted.
            var radii = ElementGeometryTool.GetWallBottomCurveLoops(curved).Single().OfType<Arc>().Select(a => a.Radius - 5).OrderBy(r => r).ToList();
            Assert.True(radii.Count == 2 && Math.Abs(radii[0] + wall.Width / 2) < 1e-9 && Math.Abs(radii[1] - wall.Width / 2) < 1e-9);
            // Along an arc over 180°: 225° from its start.
            Assert.Equal(5 * 1.25 * Math.PI, ElementGeometryTool.GetDistCurveSpt(arc, P(5 - 5 / Math.Sqrt(2), -20 - 5 / Math.Sqrt(2))), 4);

            var box = new BoundingBoxXYZ { Min = P(0, 0, 0), Max = P(2, 1, 1) };
            Assert.Equal(2, ElementGeometryTool.CreateBoundingBoxXYZSolid(box).Volume, 9);
            Assert.Equal(8, ElementGeometryTool.GetBoundingBoxConnerPointList(box).Count);

            // The door type is 3 wide, 0.8 deep and 7 tall, volume 16.8; its DOOR_WIDTH of 3 is
            // set on the type, while DOOR_HEIGHT 7 is set on the instance below.
            FamilySymbol doorType = Symbol(doc, BuiltInCategory.OST_Doors, new GeometryObject[] { Box(P(-1.5, -0.4, 0), P(1.5, 0.4, 7)) });
            Run(doc, () => doorType.AddParameter("宽度", StorageType.Double, BuiltInParameter.DOOR_WIDTH).Set(3.0));
            FamilySymbol modelType = Symbol(doc, BuiltInCategory.OST_GenericModel, new GeometryObject[] { Box(P(0, 0, 0), P(1, 1, 1)) });
            FamilyInstance door = Run(doc, () => doc.Create.NewFamilyInstance(P(5, 0, 0.5), doorType, wall, StructuralType.NonStructural));
            // A generic-model instance hosted in the wall, there to show that only the door counts
            // as a window or door and as an insert.
            Run(doc, () => doc.Create.NewFamilyInstance(P(1, 0, 1), modelType, wall, StructuralType.NonStructural));
            Run(doc, () => door.AddParameter("高度", StorageType.Double, BuiltInParameter.DOOR_HEIGHT).Set(7.0));
            // The opening spans x 7 to 9 and z 1 to 5 in the wall's plane: 2 wide and 4 high, the
            // values checked further down.
            Opening opening = Run(doc, () => doc.Create.NewOpening(wall, P(7, 0, 1), P(9, 0, 5)));

            Assert.Equal(door.Id, ElementGeometryTool.GetWallWindoors(wall).Single().Id);
            Assert.Equal(door.Id, ElementGeometryTool.GetWallWindoorsAndDoors(wall).Single().Id);
            // The sequence is compared unsorted, so inserts must come back as door then opening,
            // the order they were made in, with the generic model left out.
            Assert.Equal(new[] { door.Id, opening.Id }, ElementGeometryTool.GetWallInserts(wall).Select(e => e.Id));
            // A column hosted in another model is no insert there because an element of this model with its id was marked modified.
            var doc2 = new Document();
            Wall wall2 = NewWall(doc2, Run(doc2, () => Level.Create(doc2, 0)), P(0, 0), P(10, 0));
            FamilySymbol columnType = Symbol(doc2, BuiltInCategory.OST_Columns, new GeometryObject[0]);
            FamilyInstance column = Run(doc2, () => doc2.Create.NewFamilyInstance(P(5, 0, 0), columnType, wall2, StructuralType.NonStructural));
            doc.GetElement(column.Id).ToDBInsert().InsertAttribute.SetEntityAttribute(new BasicInfo { StatusInDGN = StatusInDGN.EntityModify });
            Assert.Empty(ElementGeometryTool.GetWallInserts(wall2));
            Assert.Equal(3, ElementGeometryTool.GetWindowDoorWidth(door), 9);
            Assert.Equal(7, ElementGeometryTool.GetWindowDoorHeight(door), 9);
            Curve wallLine = ((LocationCurve)wall.Location).Curve;
            Assert.Equal(3, ElementGeometryTool.GetWindowDoorWidth(wallLine, door), 9);
            // The wall line runs along X, so the two returned points differ by the 3 ft width in
            // X.
            Assert.True(ElementGeometryTool.GetWindowDoor2Pt(wallLine, door, out XYZ left, out XYZ right) && Math.Abs(right.X - left.X - 3) < 1e-9);
            // A door on a wall along Y turns with the wall.
            FamilyInstance side = Run(doc, () => doc.Create.NewFamilyInstance(P(10, 3, 0), doorType, east, StructuralType.NonStructural));
            // East runs along Y, so a width of 3 here means the measure follows the wall line, not
            // world X.
            Assert.Equal(3, ElementGeometryTool.GetWindowDoorWidth(((LocationCurve)east.Location).Curve, side), 9);
            // The side door changed to a 4 ft type has that type's width.
            FamilySymbol wide = Symbol(doc, BuiltInCategory.OST_Doors, new GeometryObject[] { Box(P(-2, -0.4, 0), P(2, 0.4, 7)) });
            Run(doc, () => { wide.AddParameter("宽度", StorageType.Double, BuiltInParameter.DOOR_WIDTH).Set(4.0); return side.ChangeTypeId(wide.Id); });
            // 4 is the new type's DOOR_WIDTH, not the 3 set on the first type, so the width is
            // read through the instance's current type.
            Assert.Equal(4, ElementGeometryTool.GetWindowDoorWidth(side), 9);
            // Changed back in a transaction that then rolls back, it stays 4 ft.
            using (var t = new Transaction(doc, "undone")) { t.Start(); side.ChangeTypeId(doorType.Id); t.RollBack(); }
            Assert.Equal(4, ElementGeometryTool.GetWindowDoorWidth(side), 9);
            Assert.Equal(2, ElementGeometryTool.GetRectOpeningWidth(opening), 9);
            Assert.Equal(4, ElementGeometryTool.GetRectOpeningHeight(opening), 9);

            // The door's solid stands where the door stands.
            Solid doorSolid = ElementGeometryTool.GetElementSolid(door);
            // 3 x 0.8 x 7 = 16.8, the door type's box.
            Assert.Equal(16.8, doorSolid.Volume, 9);
            // The type's box starts at x -1.5; placed at x 5 it starts at 3.5, so the solid is
            // moved to where the instance stands.
            Assert.Equal(3.5, doorSolid.Faces.Cast<Face>().Min(f => ElementGeometryTool.GetFaceBoundingBox(f, 0).Min.X), 9);
            // -0.4 is the door box's lower Y edge, the door standing on the wall line y = 0; the
            // union's minimum is expected to be that edge.
            Assert.Equal(-0.4, ElementGeometryTool.GetMaxBoundingBox(doc, new List<ElementId> { door.Id, wall.Id }).Min.Y, 9);
            // The wall starts at x 0, so -30 shows a 30 ft margin beyond the wall's box; that
            // margin on both sides gives the 60 in the spans below.
            Assert.Equal(-30, ElementGeometryTool.GetMaxBoundingBoxAtView(new List<Wall> { wall }, new View(doc)).Min.X, 9);
            // A view at 45° spans every corner of the wall's box.
            BoundingBoxXYZ seen = ElementGeometryTool.GetMaxBoundingBoxAtView(new List<Wall> { wall }, new View(doc) { ViewDirection = P(1, 1, 0) });
            // Seen along (1, 1, 0), a box 10 long in X and Width thick in Y spans (10 + Width)/√2
            // across, plus 30 on each side.
            Assert.Equal((10 + wall.Width) / Math.Sqrt(2) + 60, seen.Max.X - seen.Min.X, 9);
            // A section looking north at the wall: up in the view is world Z, the wall's height (0.5 to 9).
            Transform north = Transform.Identity;
            north.BasisY = XYZ.BasisZ; north.BasisZ = -XYZ.BasisY;
            // The first Section view family type in the model is used; the section box's transform
            // points the view's Y up world Z and its Z along -Y.
            ViewSection section = Run(doc, () => ViewSection.CreateSection(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .First(t => t.ViewFamily == ViewFamily.Section).Id, new BoundingBoxXYZ { Min = P(-10, 0, 0), Max = P(10, 12, 20), Transform = north }));
            seen = ElementGeometryTool.GetMaxBoundingBoxAtView(new List<Wall> { wall }, section);
            // The wall stands from z 0.5 to 9, an 8.5 span in the view's up direction, plus the 30
            // margin on each side.
            Assert.Equal(8.5 + 60, seen.Max.Y - seen.Min.Y, 9);

            // Room between the four walls: on their centre lines, 10 x 6 and 10 high.
            Room room = Run(doc, () => doc.Create.NewRoom(l0, new UV(5, 3)));
            var centre = new SpatialElementBoundaryOptions { SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center };
            Assert.Equal(600, ElementGeometryTool.GetRoomSolid(doc, room, centre).Volume, 6);
            double w = wall.Width;
            // Default options put the boundary on the wall faces, Width/2 in from each centre
            // line, so each side shrinks by Width: (10 - w) x (6 - w) x 10.
            Assert.Equal((10 - w) * (6 - w) * 10, ElementGeometryTool.GetRoomSolid(doc, room, new SpatialElementBoundaryOptions()).Volume, 6);

            // A beam whose type is a 1 x 2 section hanging below its axis.
            FamilySymbol beamType = Symbol(doc, BuiltInCategory.OST_GenericModel, Poly(P(-0.5, -2), P(0.5, -2), P(0.5, 0), P(-0.5, 0)).Cast<GeometryObject>().ToList());
            FamilyInstance beam = Run(doc, () => doc.Create.NewFamilyInstance(Line.CreateBound(P(0, 20, 0), P(10, 20, 0)), beamType, l0, StructuralType.Beam));
            ElementGeometryTool.GetBeamWidthHeight(beam, out double bw, out double bh);
            Assert.Equal(1, bw, 9);
            Assert.Equal(2, bh, 9);
            Assert.NotNull(ElementGeometryTool.GetBeamSideLines(beam, out List<Curve> sides, out List<Curve> ends));
            Assert.True(sides.Count == 2 && ends.Count == 2 && sides.All(c => Math.Abs(c.Length - 10) < 1e-9));
            // The 1 x 2 section swept along 10 ft gives 20.
            Assert.Equal(20, ElementGeometryTool.GetElementSolids(beam).Single().Volume, 9);
            // A round beam, 1 across: its section is one drawn circle.
            FamilySymbol roundType = Symbol(doc, BuiltInCategory.OST_GenericModel, new List<GeometryObject> { Arc.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, P(0, -0.5)), 0.5, 0, 2 * Math.PI) });
            ElementGeometryTool.GetBeamWidthHeight(Run(doc, () => doc.Create.NewFamilyInstance(Line.CreateBound(P(0, 30, 0), P(10, 30, 0)), roundType, l0, StructuralType.Beam)), out bw, out bh);
            // Width and height are compared after rounding to 2 places, both the diameter 1 of the
            // circle of radius 0.5 about (0, -0.5).
            Assert.Equal((1.0, 1.0), (Math.Round(bw, 2), Math.Round(bh, 2)));
            // A vertical beam has no section profile, drawn up or down.
            foreach (Line post in new[] { Line.CreateBound(P(0, 40, 0), P(0, 40, 10)), Line.CreateBound(P(5, 40, 10), P(5, 40, 0)) })
                Assert.Empty(ElementGeometryTool.GetBeamSectProfile(Run(doc, () => doc.Create.NewFamilyInstance(post, beamType, l0, StructuralType.Beam))));
        }

        [Fact]
        public void D8_WallFromProfileWithOpening()
        {
            var doc = new Document();
            Level level = Run(doc, () => Level.Create(doc, 0));
            // WallTypeId creates and deletes a wall, so it too runs inside a transaction.
            ElementId typeId = Run(doc, () => WallTypeId(doc, level));
            // The outline stands in the plane y = 0, 10 long in X and 3 tall in Z, area 30; the
            // hole is 2 x 1, area 2.
            var outline = CurveLoop.Create(Poly(P(0, 0, 0), P(10, 0, 0), P(10, 0, 3), P(0, 0, 3)));
            var hole = CurveLoop.Create(Poly(P(2, 0, 1), P(4, 0, 1), P(4, 0, 2), P(2, 0, 2)));
            Wall wall = Run(doc, () => WallCreater.Create2(doc, outline, new List<CurveLoop> { hole }, typeId, level.Id, false));
            // The net face area 28 times the wall's thickness.
            Assert.Equal((30 - 2) * wall.Width, ElementGeometryTool.GetElementSolid(wall).Volume, 9);
            // Exactly one wall remains: the throwaway wall from WallTypeId is gone and Create2
            // adds a single wall.
            Assert.Equal(wall.Id, new FilteredElementCollector(doc).OfClass(typeof(Wall)).Single().Id);
        }

        [Fact]
        public void D11_DebugModelLines()
        {
            var doc = new Document();
            // Counts every ModelCurve in the model, so the final check adds up all the drawing
            // calls in this fact.
            int Count() => new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).Count();
            Group face = Run(doc, () => Test_PrintModelCurveTool.PrintFaceModelline(doc, XYZ.BasisZ, Poly(P(0, 0), P(1, 0), P(1, 1), P(0, 1)), true));
            Assert.Equal(4, face.GetMemberIds().Count);
            // Each face of a box draws its edges as the face runs them.
            Group solid = Run(doc, () => Test_PrintModelCurveTool.PrintSolidModelLines(doc, Box(P(0, 0, 0), P(1, 2, 3))));
            // A box has 6 faces of 4 edges each, and every face draws its own, so the 12 edges
            // shared by two faces give 24 lines.
            Assert.Equal(24, solid.GetMemberIds().Count);
            Assert.NotNull(Run(doc, () => Test_PrintModelCurveTool.PrintModelline(doc, Line.CreateBound(P(0, 0, 0), P(0, 0, 3)))));
            Assert.NotNull(Run(doc, () => Test_PrintModelCurveTool.PrintModelArc(doc, Arc.Create(P(1, 0), P(-1, 0), P(0, 1)))));
            Assert.NotNull(Run(doc, () => Test_PrintModelCurveTool.PrintModelCurve(doc, Line.CreateBound(P(0, 0, 2), P(5, 0, 2)))));
            // An arc standing in a vertical plane, its ends level, is not in XOY: not drawn.
            Assert.Null(Run(doc, () => Test_PrintModelCurveTool.PrintModelCurve(doc, Arc.Create(P(0, 5), 1, -1, 1, XYZ.BasisZ, XYZ.BasisX))));
            // 4 from the square, 24 from the box and one each from the three calls that returned
            // an element make 31; the vertical arc adds none.
            Assert.Equal(31, Count());
        }

        [Fact]
        public void C13_ConnectedCoplanarFaces()
        {
            var doc = new Document();
            // Each slab is 2 x 2 in plan and 0.5 thick with its top at z 0; the slabs at x 0 and 2
            // share the edge x = 2, and the one at 20 touches neither.
            DirectShape Slab(double x0) => Run(doc, () =>
            {
                var slab = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Floors));
                slab.SetShape(new GeometryObject[] { Box(P(x0, 0, -0.5), P(x0 + 2, 2, 0)) });
                return slab;
            });
            DirectShape a = Slab(0), b = Slab(2);
            Slab(20);
            // The one upward face of a's solid, where the search starts.
            PlanarFace top = ElementGeometryTool.GetElementSolid(a).Faces.Cast<Face>().OfType<PlanarFace>().Single(f => f.FaceNormal.Z > 0.5);
            var view = new View(doc);

            // Even with an unlimited range the slab at 20 is not returned, only the slabs joined
            // to a's top.
            var infos = SearchNeighborFacesOnSamePlane.Run(doc, view, a, top, double.MaxValue, null);
            Assert.Equal(new[] { a.Id, b.Id }, infos.Select(i => i.Item1.Id).OrderBy(i => i.IntegerValue));
            Assert.True(infos.All(i => i.Item2.Single().FaceNormal.Z > 0.5));
            // A range measures to the nearest point of each box: the picked slab is at distance 0.
            Assert.Equal(infos.Count, SearchNeighborFacesOnSamePlane.Run(doc, view, a, top, 0.1, null).Count);

            var curves = new List<Curve>();
            var elements = new List<Element>();
            var faces = new List<PlanarFace>();
            // curves, elements and faces are reused by ref here and in the loop below, and the
            // counts checked there hold only if each call fills them afresh.
            SearchNeighborFacesOnSamePlane.AnalyseConnectedFaceListAndGetCurveList(doc, a, top, ref curves, ref elements, ref faces);
            Assert.Equal(2, elements.Count);
            Assert.Equal(2, faces.Count);
            // The outline of the 4 x 2 top: the shared edge left out.
            Assert.Equal(6, curves.Count);
            // The 4 x 2 outline has perimeter 12: the two tops have 8 edges, and dropping the
            // shared edge at x = 2 from both leaves 6.
            Assert.Equal(12, curves.Sum(c => c.Length), 9);
            // top is still a's face here, a plain 2 x 2 square, so it has one outer loop.
            Assert.Single(CurveLoopOverLapAlgorithm.GetPlanarFaceOutLoops(top));

            // A slab with an opening: its outline and the opening's, each once (8 edges, 20 ft).
            DirectShape Holed(double x0, params XYZ[] hole) => Run(doc, () =>
            {
                var slab = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Floors));
                // A 4 x 4 slab at x0, 0.5 thick, with the hole points shifted by x0 so each slab
                // carries its own opening.
                slab.SetShape(new GeometryObject[] { GeometryCreationUtilities.CreateExtrusionGeometry(new[] { CurveLoop.Create(Poly(P(x0, 0), P(x0 + 4, 0), P(x0 + 4, 4), P(x0, 4))), CurveLoop.Create(Poly(hole.Select(p => p + P(x0, 0)).ToArray())) }, XYZ.BasisZ, 0.5) });
                return slab;
            });
            // An opening 0.009 round (a loop under 0.01 long) is too small to count: the slab's outline alone.
            foreach (var (holed, count, length) in new[] { (Holed(40, P(1, 1), P(2, 1), P(2, 2), P(1, 2)), 8, 20.0), (Holed(60, P(1, 1), P(1.003, 1), P(1.0015, 1.0026)), 4, 16.0) })
            {
                top = ElementGeometryTool.GetElementSolid(holed).Faces.Cast<Face>().OfType<PlanarFace>().Single(f => f.FaceNormal.Z > 0.5);
                SearchNeighborFacesOnSamePlane.AnalyseConnectedFaceListAndGetCurveList(doc, holed, top, ref curves, ref elements, ref faces);
                Assert.Equal(count, curves.Count);
                Assert.Equal(length, curves.Sum(c => c.Length), 9);
            }
        }
    }
}
