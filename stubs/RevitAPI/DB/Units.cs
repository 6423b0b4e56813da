// Stand-in for the host's (Revit 2021) unit API, written from the library's calls: unit and spec ids,
// conversion to and from the internal unit (feet, radians), and plain formatting/parsing of values.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public partial class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool Equals(ForgeTypeId other) => !(other is null) && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
        public override string ToString() => TypeId;
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId FeetFractionalInches { get; } = new ForgeTypeId("autodesk.unit.unit:feetFractionalInches-1.0.0");
        public static ForgeTypeId Inches { get; } = new ForgeTypeId("autodesk.unit.unit:inches-1.0.1");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Centimeters { get; } = new ForgeTypeId("autodesk.unit.unit:centimeters-1.0.1");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId SquareFeet { get; } = new ForgeTypeId("autodesk.unit.unit:squareFeet-1.0.1");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");
        public static ForgeTypeId Radians { get; } = new ForgeTypeId("autodesk.unit.unit:radians-1.0.1");
        public static ForgeTypeId Degrees { get; } = new ForgeTypeId("autodesk.unit.unit:degrees-1.0.1");
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-1.0.0");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-1.0.0");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle-1.0.0");
    }

    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2, DUT_CUSTOM = -1, DUT_METERS = 0, DUT_CENTIMETERS = 1, DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3, DUT_FEET_FRACTIONAL_INCHES = 4, DUT_FRACTIONAL_INCHES = 5, DUT_DECIMAL_INCHES = 6,
        DUT_SQUARE_FEET = 12, DUT_SQUARE_METERS = 14, DUT_DECIMAL_DEGREES = 16, DUT_RADIANS = 21,
    }

    public enum DisplayUnit { IMPERIAL = 0, METRIC = 1 }

    public enum UnitSystem { Imperial = 0, Metric = 1 }

    public static partial class UnitUtils
    {
        // Internal units: feet for lengths, radians for angles; factor = internal value per unit.
        static readonly Dictionary<ForgeTypeId, double> PerUnit = new Dictionary<ForgeTypeId, double>
        {
            { UnitTypeId.Feet, 1.0 }, { UnitTypeId.FeetFractionalInches, 1.0 }, { UnitTypeId.Inches, 1.0 / 12 },
            { UnitTypeId.Meters, 1 / 0.3048 }, { UnitTypeId.Centimeters, 1 / 30.48 }, { UnitTypeId.Millimeters, 1 / 304.8 },
            { UnitTypeId.SquareFeet, 1.0 }, { UnitTypeId.SquareMeters, 1 / (0.3048 * 0.3048) },
            { UnitTypeId.Radians, 1.0 }, { UnitTypeId.Degrees, Math.PI / 180 },
        };
        static readonly Dictionary<DisplayUnitType, ForgeTypeId> Legacy = new Dictionary<DisplayUnitType, ForgeTypeId>
        {
            { DisplayUnitType.DUT_METERS, UnitTypeId.Meters }, { DisplayUnitType.DUT_CENTIMETERS, UnitTypeId.Centimeters },
            { DisplayUnitType.DUT_MILLIMETERS, UnitTypeId.Millimeters }, { DisplayUnitType.DUT_DECIMAL_FEET, UnitTypeId.Feet },
            { DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES, UnitTypeId.FeetFractionalInches }, { DisplayUnitType.DUT_FRACTIONAL_INCHES, UnitTypeId.Inches },
            { DisplayUnitType.DUT_DECIMAL_INCHES, UnitTypeId.Inches }, { DisplayUnitType.DUT_SQUARE_FEET, UnitTypeId.SquareFeet },
            { DisplayUnitType.DUT_SQUARE_METERS, UnitTypeId.SquareMeters }, { DisplayUnitType.DUT_DECIMAL_DEGREES, UnitTypeId.Degrees },
            { DisplayUnitType.DUT_RADIANS, UnitTypeId.Radians },
        };

        static double Factor(ForgeTypeId unit)
        {
            if (unit != null && PerUnit.TryGetValue(unit, out double f)) return f;
            throw new Exceptions.ArgumentException("unitTypeId is not a valid unit.");
        }

        public static ForgeTypeId GetUnitTypeId(DisplayUnitType unit) => Legacy.TryGetValue(unit, out var id) ? id : new ForgeTypeId();
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);
        public static double ConvertToInternalUnits(double value, DisplayUnitType unit) => ConvertToInternalUnits(value, GetUnitTypeId(unit));
        public static double ConvertFromInternalUnits(double value, DisplayUnitType unit) => ConvertFromInternalUnits(value, GetUnitTypeId(unit));
        public static bool IsUnit(ForgeTypeId id) => id != null && PerUnit.ContainsKey(id);
    }

    public partial class FormatOptions
    {
        public FormatOptions() : this(UnitTypeId.Feet) { }
        public FormatOptions(ForgeTypeId unitTypeId) { unit = unitTypeId; }
        public FormatOptions(DisplayUnitType displayUnits) : this(UnitUtils.GetUnitTypeId(displayUnits)) { DisplayUnits = displayUnits; }
        ForgeTypeId unit;
        public DisplayUnitType DisplayUnits { get; set; }
        public double Accuracy { get; set; } = 1;
        public ForgeTypeId GetUnitTypeId() => unit;
    }

    public partial class Units
    {
        readonly Dictionary<ForgeTypeId, FormatOptions> options = new Dictionary<ForgeTypeId, FormatOptions>();
        public Units(UnitSystem unitSystem)
        {
            bool metric = unitSystem == UnitSystem.Metric;
            options[SpecTypeId.Length] = new FormatOptions(metric ? UnitTypeId.Millimeters : UnitTypeId.Feet);
            options[SpecTypeId.Area] = new FormatOptions(metric ? UnitTypeId.SquareMeters : UnitTypeId.SquareFeet) { Accuracy = 0.01 };
            options[SpecTypeId.Angle] = new FormatOptions(UnitTypeId.Degrees) { Accuracy = 0.01 };
        }
        /// <summary>
        /// A spec other than length, area or angle is missing from the dictionary in this stub and
        /// throws KeyNotFoundException, while Revit's Units holds format options for every spec.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => options[specTypeId];
    }

    public static partial class UnitFormatUtils
    {
        static readonly Dictionary<ForgeTypeId, string> Symbols = new Dictionary<ForgeTypeId, string>
        {
            { UnitTypeId.Degrees, "°" }, { UnitTypeId.Meters, " m" }, { UnitTypeId.SquareMeters, " m²" }, { UnitTypeId.SquareFeet, " SF" },
        };

        /// <summary>
        /// This stub ignores forEditing, always writes invariant-culture text and adds a symbol
        /// only for the four units in Symbols, so feet-and-fractional-inches values come out as
        /// plain decimal feet. Revit honours forEditing, the options' symbol and the decimal and
        /// grouping symbols of the Units, and writes feet and inches.
        /// </summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing)
        {
            FormatOptions fo = units.GetFormatOptions(specTypeId);
            double v = UnitUtils.ConvertFromInternalUnits(value, fo.GetUnitTypeId());
            if (fo.Accuracy > 0) v = Math.Round(v / fo.Accuracy) * fo.Accuracy;
            int digits = fo.Accuracy >= 1 ? 0 : (int)Math.Ceiling(-Math.Log10(fo.Accuracy) - 1e-9);
            string text = v.ToString("F" + digits, CultureInfo.InvariantCulture);
            return Symbols.TryGetValue(fo.GetUnitTypeId(), out string symbol) ? text + symbol : text;
        }

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            value = 0;
            if (stringToParse == null) return false;
            string text = stringToParse.Trim();
            ForgeTypeId unit = units.GetFormatOptions(specTypeId).GetUnitTypeId();
            // Only one trailing symbol from this short list is stripped, so compound input such as
            // 10' 6" fails to parse in this stub, though Revit accepts it.
            foreach (var s in new[] { ("mm", UnitTypeId.Millimeters), ("cm", UnitTypeId.Centimeters), ("m", UnitTypeId.Meters), ("'", UnitTypeId.Feet), ("\"", UnitTypeId.Inches), ("°", UnitTypeId.Degrees) })
                if (text.EndsWith(s.Item1)) { text = text.Substring(0, text.Length - s.Item1.Length).Trim(); unit = s.Item2; break; }
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) return false;
            value = UnitUtils.ConvertToInternalUnits(v, unit);
            return true;
        }
    }
}
