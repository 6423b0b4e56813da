/*
 * Declares six tolerance values as private static properties, plus a nested option class that
 * gives each of them a default value under the same name.
 */
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    public class CloseLoopAlgorithm2
    {
        /// <summary>
        /// Static, so one set of values is shared by every caller of the class.
        /// </summary>
        private static double SamePointDistance { get; set; }
        private static double SameCurveDistance { get; set; }
        private static double ExtendIntersectDistance { get; set; }
        private static double LineExtendLengthAvoidIntersectError { get; set; }
        private static double MinArea { get; set; }
        private static double MinLength { get; set; }

        public class CloseTolOption
        {
            /// <summary>
            /// Defaults differ per setting: the same-point distance of 2e-5 is ten times the
            /// same-curve distance of 2e-6.
            /// </summary>
            public double SamePointDistance { get; set; } = 2e-5;
            public double SameCurveDistance { get; set; } = 2e-6;
            public double ExtendIntersectDistance { get; set; } = 2e-6;
            public double LineExtendLengthAvoidIntersectError { get; set; } = 1e-5;
            public double MinArea { get; set; } = 1e-6;
            public double MinLength { get; set; } = 1e-5;
        }
    }
}
