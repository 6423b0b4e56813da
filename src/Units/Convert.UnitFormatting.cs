using Autodesk.Revit.DB;
using System;
using System.Globalization;

namespace SybeZa.Units
{
    public static partial class Convert
    {
        /// <summary>
        /// Reads a number. With a document the text is read as a length in the document's units
        /// and the result is internal; without one it is a plain invariant-culture number.
        /// </summary>
        public static bool StringToDouble(string strValue, Document doc, out double result)
        {
            if (doc != null)
            {
                return UnitParseFeatureHelper.TryStringToInternalValue(doc, strValue, out result);
            }
            return double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// An internal length as millimetre text.
        /// </summary>
        public static string U2MStringByRevit(double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Millimeters).T("#0.##");
        }

        public static double SqrtJ2(this double value)
        {
            return Math.Sqrt(value);
        }

        public static int round2int(this double value)
        {
            return (int)Math.Round(value);
        }
    }

    public static class TDFunction
    {
        /// <summary>
        /// An internal length formatted with the document's length units.
        /// </summary>
        public static string FormatValueUsingUnitsCMEveryWhere(Document doc, double value)
        {
            return UnitFormatUtils.Format(doc.GetUnits(), SpecTypeId.Length, value, false);
        }
    }

    public static class UnitParseFeatureHelper
    {
        /// <summary>
        /// Reads a length typed in the document's units (or with its own unit mark) as an internal value.
        /// </summary>
        public static bool TryStringToInternalValue(Document doc, string strValue, out double value)
        {
            return UnitFormatUtils.TryParse(doc.GetUnits(), SpecTypeId.Length, strValue, out value);
        }
    }
}
