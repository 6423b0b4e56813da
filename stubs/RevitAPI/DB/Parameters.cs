// Stand-in for the host's (Revit 2021) parameter API, written from the library's calls: the built-in
// parameters every element, type and level is born with, parameter sets and their iterator, internal
// definitions, and values shown in display units.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter id, StorageType storageType) : base(name)
        {
            BuiltInParameter = id;
            // Every parameter stored as a double is typed as Length in this stub, while Revit
            // gives each parameter its own type, such as angle or area.
            ParameterType = storageType == StorageType.String ? ParameterType.Text : storageType == StorageType.Double ? ParameterType.Length
                : storageType == StorageType.Integer ? ParameterType.Integer : ParameterType.Invalid;
        }

        public BuiltInParameter BuiltInParameter { get; }
    }

    public partial class Definition
    {
        public ParameterType ParameterType { get; internal set; }
    }

    public partial class Parameter
    {
        Func<object> getter;
        Action<object> setter;

        // Ties the value to a property of the element.
        internal Parameter Bind(Func<object> get, Action<object> set) { getter = get; setter = set; IsReadOnly = set == null; return this; }
        internal Parameter Default(object v) { stored = v; return this; }

        // Lengths are shown in the document's length unit; as on the host, asking a value with no
        // display unit (text, integer, element id) for it throws.
        public DisplayUnitType DisplayUnitType
        {
            get
            {
                if (StorageType != StorageType.Double) throw new Exceptions.InvalidOperationException("The parameter does not have a display unit type.");
                ForgeTypeId unit = Element.Document.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
                // Any unit other than millimetres or metres comes back as decimal feet here, while
                // Revit returns the document's actual length unit, such as centimetres.
                return unit == UnitTypeId.Millimeters ? DisplayUnitType.DUT_MILLIMETERS : unit == UnitTypeId.Meters ? DisplayUnitType.DUT_METERS : DisplayUnitType.DUT_DECIMAL_FEET;
            }
        }

        public string AsValueString(FormatOptions formatOptions)
        {
            if (StorageType != StorageType.Double || !HasValue || formatOptions == null || !UnitUtils.IsUnit(formatOptions.GetUnitTypeId())) return AsValueString();
            double v = UnitUtils.ConvertFromInternalUnits(AsDouble(), formatOptions.GetUnitTypeId());
            if (formatOptions.Accuracy > 0) v = Math.Round(v / formatOptions.Accuracy) * formatOptions.Accuracy;
            return v.ToString(CultureInfo.InvariantCulture);
        }
    }

    public partial class ParameterSet : ApiArray<Parameter>
    {
        internal ParameterSet(IEnumerable<Parameter> parameters) { items.AddRange(parameters); }
        public ParameterSetIterator ForwardIterator() => new ParameterSetIterator(items);
    }

    public partial class ParameterSetIterator
    {
        readonly List<Parameter> items;
        int index = -1;
        internal ParameterSetIterator(List<Parameter> items) { this.items = items; }
        public bool MoveNext() => ++index < items.Count;
        public object Current => index >= 0 && index < items.Count ? items[index] : null;
    }

    public partial class Element
    {
        partial void AddBuiltInParameters()
        {
            AddParameter("Category", StorageType.ElementId, BuiltInParameter.ELEM_CATEGORY_PARAM).Bind(() => Category?.Id ?? ElementId.InvalidElementId, null);
            AddParameter("Mark", StorageType.String, BuiltInParameter.ALL_MODEL_MARK);
            if (this is ElementType) AddParameter("Assembly Code", StorageType.String, BuiltInParameter.UNIFORMAT_CODE);
            if (this is Level level)
            {
                AddParameter("Elevation", StorageType.Double, BuiltInParameter.LEVEL_ELEV).Bind(() => level.Elevation, v => level.Elevation = (double)v);
                AddParameter("Building Story", StorageType.Integer, BuiltInParameter.LEVEL_IS_BUILDING_STORY).Default(1);
                AddParameter("Story Above", StorageType.ElementId, BuiltInParameter.LEVEL_UP_TO_LEVEL).Default(ElementId.InvalidElementId);
            }
        }

        public IList<Parameter> GetParameters(string name) => parameters.Where(p => p.Definition.Name == name).ToList();
    }
}
