/*
 * Maps the listed HWDisplayUnitType values to Revit ForgeTypeIds, and the table is filled once
 * before the class is first used. Decimal_Feet shares Feet's id and both foot-inch variants share
 * FeetFractionalInches, so the map cannot be reversed. An unlisted key throws from the indexer.
 */
using Autodesk.Revit.DB;
using SybeZa.ImportUnit;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;

namespace SybeZa.Units
{
    public class DisplayUnitTypeWrap
    {
        public static Dictionary<HWDisplayUnitType, ForgeTypeId> Unit { get; set; }
        static DisplayUnitTypeWrap()
        {
            Unit = new Dictionary<HWDisplayUnitType, ForgeTypeId>() {
                { HWDisplayUnitType.Feet, UnitTypeId.Feet },
                { HWDisplayUnitType.Inches, UnitTypeId.Inches },
                { HWDisplayUnitType.Centimeters, UnitTypeId.Centimeters },
                { HWDisplayUnitType.Meters, UnitTypeId.Meters },
                { HWDisplayUnitType.Millimeters, UnitTypeId.Millimeters },
                { HWDisplayUnitType.Decimal_Feet, UnitTypeId.Feet },
                { HWDisplayUnitType.Foot_Inch_Fractional, UnitTypeId.FeetFractionalInches },
                { HWDisplayUnitType.Foot_Inch_No_Fraction, UnitTypeId.FeetFractionalInches },
            };
        }
    }
}
