// Stand-in for the host's (Revit 2021) MEP connectors, written from the library's calls: the connector managers
// of MEP curves and fittings, connectors that join each other, connector elements of a family, and the family
// document that Document.EditFamily opens, with its family parameters bound to connector parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType
    {
        Invalid = 0,
        Round = 1,
        Rectangular = 2,
        Oval = 3,
    }

    public enum Domain
    {
        DomainUndefined = 0,
        DomainHvac = 1,
        DomainElectrical = 2,
        DomainPiping = 3,
        DomainCableTrayConduit = 4,
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_GEOMETRY = -5000105,
        PG_DATA = -5000100,
        PG_IDENTITY_DATA = -5000002,
        PG_IFC = -5000500,
    }

    public enum ParameterType
    {
        Invalid = 0,
        Text = 1,
        Length = 2,
        Integer = 3,
        SectionRef = 101,
    }

    public partial class MEPConnectorInfo
    {
        internal MEPConnectorInfo(bool isPrimary) { IsPrimary = isPrimary; }
        public bool IsPrimary { get; }
        // The stand-in has physical connectors only, no logical system connectors.
        public bool IsConnector => true;
    }

    public partial class Connector
    {
        readonly List<Connector> refs = new List<Connector>();
        readonly Func<XYZ> origin;
        readonly bool isPrimary;
        internal double radius, width, height;

        internal Connector(ConnectorManager manager, int id, Func<XYZ> origin, ConnectorProfileType shape, Domain domain, bool isPrimary)
        {
            ConnectorManager = manager; Id = id; this.origin = origin; Shape = shape; Domain = domain; this.isPrimary = isPrimary;
        }

        public ConnectorManager ConnectorManager { get; }
        public Element Owner => ConnectorManager.Owner;
        public int Id { get; }
        public XYZ Origin => origin();
        public ConnectorProfileType Shape { get; }
        public Domain Domain { get; }
        // A curve's connectors follow the curve's size; a fitting's keep the size they were made with.
        public double Radius => Owner is MEPCurve curve ? curve.Diameter / 2 : radius;
        public double Width => Owner is MEPCurve curve ? curve.Width : width;
        public double Height => Owner is MEPCurve curve ? curve.Height : height;
        public bool IsConnected => refs.Count > 0;
        public ConnectorSet AllRefs => new ConnectorSet(refs);
        public bool IsConnectedTo(Connector connector) => refs.Contains(connector);
        public MEPConnectorInfo GetMEPConnectorInfo() => new MEPConnectorInfo(isPrimary);

        public void ConnectTo(Connector connector)
        {
            Owner.Document.CheckModifiable();
            if (connector.Owner.Id == Owner.Id || refs.Contains(connector))
                throw new Exceptions.InvalidOperationException("The connectors cannot be connected.");
            if (connector.Domain != Domain) throw new Exceptions.ArgumentException("The connectors are of different domains.", "connector");
            refs.Add(connector);
            connector.refs.Add(this);
            Owner.Document.Journal(() => { refs.Remove(connector); connector.refs.Remove(this); });
        }

        // A deleted element's connectors let go of those they were joined to.
        internal void Unjoin()
        {
            foreach (Connector c in refs.ToList()) { refs.Remove(c); c.refs.Remove(this); Owner.Document.Journal(() => { refs.Add(c); c.refs.Add(this); }); }
        }
    }

    public partial class ConnectorSet : IEnumerable
    {
        readonly List<Connector> items;
        internal ConnectorSet(IEnumerable<Connector> connectors) { items = connectors.ToList(); }
        public int Size => items.Count;
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(items);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class ConnectorSetIterator
    {
        readonly List<Connector> items;
        int index = -1;
        internal ConnectorSetIterator(List<Connector> items) { this.items = items; }
        public bool MoveNext() => ++index < items.Count;
        public object Current => index >= 0 && index < items.Count ? items[index] : null;
    }

    public partial class ConnectorManager
    {
        readonly List<Connector> connectors = new List<Connector>();
        internal ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors => new ConnectorSet(connectors);
        public Connector Lookup(int index) => connectors.FirstOrDefault(c => c.Id == index);

        internal Connector Add(Func<XYZ> origin, ConnectorProfileType shape, Domain domain, bool isPrimary)
        {
            var c = new Connector(this, connectors.Count, origin, shape, domain, isPrimary);
            connectors.Add(c);
            return c;
        }
    }

    public partial class MEPModel
    {
        internal MEPModel(FamilyInstance owner) { ConnectorManager = new ConnectorManager(owner); }
        public ConnectorManager ConnectorManager { get; }
    }

    public partial class FamilyInstance
    {
        public MEPModel MEPModel { get; internal set; }

        // A placed instance of a family with connector elements has those connectors, unconnected, at its location.
        internal FamilyInstance WithFamilyConnectors()
        {
            var elements = Symbol.Family.ConnectorElements;
            if (elements.Count == 0) return this;
            MEPModel = new MEPModel(this);
            foreach (ConnectorElement e in elements)
            {
                XYZ origin = ((LocationPoint)Location).Point + e.CoordinateSystem.Origin;
                MEPModel.ConnectorManager.Add(() => origin, e.Shape, e.Domain, e.IsPrimary);
            }
            return this;
        }
    }

    public partial class Family
    {
        Document definition;
        // The family's own document, holding its connector elements and family parameters.
        internal Document Definition => definition ?? (definition = new Document(Name) { OwnerFamily = this });
        internal List<ConnectorElement> ConnectorElements => definition?.Elements.OfType<ConnectorElement>().OrderBy(e => e.Id).ToList() ?? new List<ConnectorElement>();
    }

    public partial class Document
    {
        FamilyManager familyManager;

        public Family OwnerFamily { get; internal set; }
        public FamilyManager FamilyManager => OwnerFamily == null ? null : familyManager ?? (familyManager = new FamilyManager(this));

        public Document EditFamily(Family loadedFamily)
        {
            GeomTol.NotNull(loadedFamily, "loadedFamily");
            if (IsModifiable) throw new Exceptions.InvalidOperationException("EditFamily cannot be called while a transaction is open in the document.");
            if (loadedFamily.Document != this) throw new Exceptions.ArgumentException("The family is not in this document.", "loadedFamily");
            return loadedFamily.Definition;
        }

        /// <summary>
        /// Nothing is closed or saved here and saveModified is ignored, so the document stays
        /// usable; Revit closes the document, saving it first when saveModified is true and it has
        /// changes.
        /// </summary>
        public bool Close(bool saveModified)
        {
            if (IsModifiable) throw new Exceptions.InvalidOperationException("The document has an open transaction.");
            return true;
        }
    }

    public partial class ConnectorElement : Element
    {
        ConnectorElement(Document document, Plane plane, ConnectorProfileType shape, Domain domain) : base(document)
        {
            document.CheckModifiable();
            if (document.OwnerFamily == null) throw new Exceptions.ArgumentException("The document is not a family document.", "document");
            IsPrimary = !document.Elements.OfType<ConnectorElement>().Any(e => e != this);
            CoordinateSystem = Transform.Identity;
            CoordinateSystem.Origin = plane.Origin; CoordinateSystem.BasisX = plane.XVec; CoordinateSystem.BasisY = plane.YVec; CoordinateSystem.BasisZ = plane.Normal;
            Shape = shape; Domain = domain;
            if (shape == ConnectorProfileType.Round) AddParameter("Radius", StorageType.Double, BuiltInParameter.CONNECTOR_RADIUS);
            else
            {
                AddParameter("Width", StorageType.Double, BuiltInParameter.CONNECTOR_WIDTH);
                AddParameter("Height", StorageType.Double, BuiltInParameter.CONNECTOR_HEIGHT);
            }
        }

        public Transform CoordinateSystem { get; }
        public bool IsPrimary { get; }
        public ConnectorProfileType Shape { get; }
        public Domain Domain { get; }

        // The stand-in takes the connector's plane from a sketch plane's reference.
        static Plane PlaneOf(Document document, Reference planarFace) =>
            (document.GetElement(planarFace) as SketchPlane)?.GetPlane() ?? throw new Exceptions.ArgumentException("The reference is not planar.", "planarFace");

        /// <summary>
        /// The pipe system type is ignored here, while Revit gives the new connector that system
        /// classification; the duct system type in CreateDuctConnector is ignored the same way.
        /// </summary>
        public static ConnectorElement CreatePipeConnector(Document familyDocument, Plumbing.PipeSystemType pipeSystemType, Reference planarFace) =>
            new ConnectorElement(familyDocument, PlaneOf(familyDocument, planarFace), ConnectorProfileType.Round, Domain.DomainPiping);

        public static ConnectorElement CreateDuctConnector(Document familyDocument, Mechanical.DuctSystemType ductSystemType, ConnectorProfileType profileType, Reference planarFace) =>
            new ConnectorElement(familyDocument, PlaneOf(familyDocument, planarFace), profileType, Domain.DomainHvac);
    }

    public partial class FamilyParameter
    {
        internal FamilyParameter(string name, bool isInstance) { Definition = new Definition(name); IsInstance = isInstance; }
        public Definition Definition { get; }
        public bool IsInstance { get; }
    }

    public partial class FamilyManager
    {
        readonly Document document;
        readonly List<FamilyParameter> parameters = new List<FamilyParameter>();
        readonly Dictionary<Parameter, FamilyParameter> associations = new Dictionary<Parameter, FamilyParameter>();
        internal FamilyManager(Document document) { this.document = document; }

        /// <summary>
        /// The parameter group and type are ignored here, so every family parameter differs only by
        /// name and instance flag, while Revit creates the parameter with the given type in the
        /// given group.
        /// </summary>
        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            document.CheckModifiable();
            if (parameters.Any(p => p.Definition.Name == parameterName)) throw new Exceptions.ArgumentException("The parameter name is already in use.", "parameterName");
            var parameter = new FamilyParameter(parameterName, isInstance);
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// No check that the two parameters fit each other here, while Revit throws an
        /// ArgumentException when the element parameter cannot be associated with that family
        /// parameter.
        /// </summary>
        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            document.CheckModifiable();
            GeomTol.NotNull(elementParameter, "elementParameter");
            if (familyParameter == null) associations.Remove(elementParameter);
            else associations[elementParameter] = familyParameter;
        }

        public FamilyParameter GetAssociatedFamilyParameter(Parameter elementParameter)
        {
            GeomTol.NotNull(elementParameter, "elementParameter");
            return associations.TryGetValue(elementParameter, out FamilyParameter p) ? p : null;
        }
    }
}
