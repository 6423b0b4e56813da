// Stand-in for the host's (Revit 2021) MEP curves and fittings, written from the library's calls: pipes, ducts
// and cable trays along a line with a connector at each end, their types with routing preferences, and the
// creation document's elbow, tee and union fittings, whose family symbol the routing preferences choose.
using System;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    public abstract partial class MEPCurve : HostObject
    {
        double diameter, width, height;

        protected MEPCurve(Document document, ElementId typeId, ElementId levelId, XYZ start, XYZ end, ConnectorProfileType shape, Domain domain) : base(document)
        {
            document.CheckModifiable();
            TypeId = typeId; LevelId = levelId;
            Location = new LocationCurve(Line.CreateBound(start, end));
            ConnectorManager = new ConnectorManager(this);
            ConnectorManager.Add(() => ((LocationCurve)Location).Curve.GetEndPoint(0), shape, domain, false);
            ConnectorManager.Add(() => ((LocationCurve)Location).Curve.GetEndPoint(1), shape, domain, false);
        }

        public ConnectorManager ConnectorManager { get; }
        public double Diameter { get => diameter; set { Resize(); diameter = value; } }
        public double Width { get => width; set { Resize(); width = value; } }
        public double Height { get => height; set { Resize(); height = value; } }

        void Resize()
        {
            Document.CheckModifiable();
            double d = diameter, w = width, h = height;
            Document.Journal(() => { diameter = d; width = w; height = h; });
        }
    }

    public abstract partial class MEPCurveType : ElementType
    {
        protected MEPCurveType(Document document) : base(document) { RoutingPreferenceManager = new RoutingPreferenceManager(this); }
        public RoutingPreferenceManager RoutingPreferenceManager { get; }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType
    {
        UndefinedSystemType = 0,
        SupplyHydronic = 1,
        ReturnHydronic = 2,
        OtherPipe = 3,
    }

    public partial class PipeType : MEPCurveType
    {
        public PipeType(Document document) : base(document) { }
    }

    public partial class Pipe : MEPCurve
    {
        Pipe(Document document, ElementId typeId, ElementId levelId, XYZ start, XYZ end)
            : base(document, typeId, levelId, start, end, ConnectorProfileType.Round, Domain.DomainPiping) { Category = new Category(BuiltInCategory.OST_PipeCurves, "Pipes"); }

        public PipeType PipeType => Document.GetElement(TypeId) as PipeType;

        /// <summary>
        /// The systemTypeId argument is ignored in this stub, while Revit gives the new pipe that
        /// piping system type and throws when the id is not one.
        /// </summary>
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            if (!(document.GetElement(pipeTypeId) is PipeType)) throw new Exceptions.ArgumentException("The pipe type is not valid.", "pipeTypeId");
            return new Pipe(document, pipeTypeId, levelId, startPoint, endPoint);
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctSystemType
    {
        UndefinedSystemType = 0,
        SupplyAir = 1,
        ReturnAir = 2,
        ExhaustAir = 3,
    }

    public partial class DuctType : MEPCurveType
    {
        public DuctType(Document document, ConnectorProfileType shape) : base(document) { Shape = shape; }
        public ConnectorProfileType Shape { get; }
    }

    public partial class Duct : MEPCurve
    {
        Duct(Document document, DuctType type, ElementId levelId, XYZ start, XYZ end)
            : base(document, type.Id, levelId, start, end, type.Shape, Domain.DomainHvac) { Category = new Category(BuiltInCategory.OST_DuctCurves, "Ducts"); }

        public DuctType DuctType => Document.GetElement(TypeId) as DuctType;

        /// <summary>
        /// As with pipes, systemTypeId is ignored here, while Revit gives the new duct that
        /// mechanical system type and throws when the id is not one.
        /// </summary>
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var type = document.GetElement(ductTypeId) as DuctType ?? throw new Exceptions.ArgumentException("The duct type is not valid.", "ductTypeId");
            return new Duct(document, type, levelId, startPoint, endPoint);
        }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTrayType : MEPCurveType
    {
        public CableTrayType(Document document) : base(document) { }
    }

    public partial class CableTray : MEPCurve
    {
        CableTray(Document document, ElementId typeId, ElementId levelId, XYZ start, XYZ end)
            : base(document, typeId, levelId, start, end, ConnectorProfileType.Rectangular, Domain.DomainCableTrayConduit) { Category = new Category(BuiltInCategory.OST_CableTray, "Cable Trays"); }

        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            if (!(document.GetElement(cableTrayType) is CableTrayType)) throw new Exceptions.ArgumentException("The cable tray type is not valid.", "cableTrayType");
            return new CableTray(document, cableTrayType, levelId, startPoint, endPoint);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public partial class Document
    {
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => NewFitting(RoutingPreferenceRuleGroupType.Elbows, connector1, connector2);
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => NewFitting(RoutingPreferenceRuleGroupType.Junctions, connector1, connector2, connector3);
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => NewFitting(RoutingPreferenceRuleGroupType.Unions, connector1, connector2);

        // The fitting's connectors take the place and size of the given ones, in order, and join them; the
        // family's first connector element marks its primary connector.
        FamilyInstance NewFitting(RoutingPreferenceRuleGroupType group, params Connector[] connectors)
        {
            document.CheckModifiable();
            var curve = connectors[0].Owner as MEPCurve ?? throw new Exceptions.ArgumentException("The first connector is not on an MEP curve.", "connector1");
            double size = connectors[0].Shape == ConnectorProfileType.Round ? curve.Diameter : Math.Max(curve.Width, curve.Height);
            FamilySymbol symbol = (document.GetElement(curve.GetTypeId()) as MEPCurveType)?.RoutingPreferenceManager.Choose(group, size)
                ?? throw new Exceptions.InvalidOperationException("The routing preferences give no fitting for " + group + ".");
            var primary = symbol.Family.Definition.Elements.OfType<ConnectorElement>().OrderBy(e => e.Id).Select(e => e.IsPrimary).ToList();
            // The fitting sits at the first connector's origin and no curve is trimmed or moved in
            // this stub, unlike Revit, which places the fitting where the curves meet and adjusts
            // their ends to it.
            var fitting = new FamilyInstance(symbol, new LocationPoint(connectors[0].Origin));
            fitting.MEPModel = new MEPModel(fitting);
            for (int i = 0; i < connectors.Length; i++)
            {
                Connector source = connectors[i];
                XYZ origin = source.Origin;
                Connector c = fitting.MEPModel.ConnectorManager.Add(() => origin, source.Shape, source.Domain, i < primary.Count ? primary[i] : i == 0);
                c.radius = source.Radius; c.width = source.Width; c.height = source.Height;
                c.ConnectTo(source);
            }
            return fitting;
        }
    }
}
