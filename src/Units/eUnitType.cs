/*
 * Plain enums for parameter types, parameter groups, unit types and display units; the
 * display-unit enum gives several names to one value.
 */
using Autodesk.Revit.DB;
using SybeZa.Units;

namespace SybeZa.Units
{
    public enum EHWParameterType
    {
        Material,

        Area,

        Length
    }

    public enum EHWParameterGroup
    {
        PG_GEOMETRY,
        PG_IDENTITY_DATA,
        PG_MATERIALS
    }

    public enum HWUnitType
    {
        UT_Length,
        UT_Angle,
    }

    public enum HWDisplayUnitType
    {
        /// <summary>
        /// DUT_UNDEFINED is 0, the value an unset field of this type holds.
        /// </summary>
        DUT_UNDEFINED,
        DUT_MILLIMETERS,
        DUT_DECIMAL_INCHES,
        DUT_METERS,
        DUT_DECIMAL_FEET,
        DUT_FEET_FRACTIONAL_INCHES,
        DUT_SQUARE_MILLIMETERS,
        DUT_DECIMAL_DEGREES,
        DUT_CENTIMETERS,
        UnitTypeId_KilogramsPerMeter,	//	kg/m
        UnitTypeId_SquareMetersPerMeter,	//	m^2/m
        Feet,
        Foot_Inch_No_Fraction,
        /// <summary>
        /// These aliases share values with the DUT_ members, so Millimeters == DUT_MILLIMETERS and
        /// turning the value back into a name may give either one.
        /// </summary>
        Millimeters = DUT_MILLIMETERS,
        Inches = DUT_DECIMAL_INCHES,
        Meters = DUT_METERS,
        Decimal_Feet = DUT_DECIMAL_FEET,
        Foot_Inch_Fractional = DUT_FEET_FRACTIONAL_INCHES,
        Centimeters = DUT_CENTIMETERS
    }

}
