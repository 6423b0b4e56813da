using System.Reflection;
using Autodesk.Revit.DB;

namespace SybeZa.ExtensionsSet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class ArcExtension
    {
        /// <summary>
        ///Finds the midpoint of the Line or Arc object.
        /// </summary>
        /// <returns>Midpoint of Line or Arc.</returns>
        public static XYZ MidPoint(this Arc arc)
        {
            // A full circle has no distinct midpoint along its length, so its center is returned
            // instead.
            if (!arc.IsBound)
            {
                return arc.Center;
            }

            // Normalized parameter 0.5 is halfway along the arc.
            return arc.Evaluate(0.5, true);
        }
        public static XYZ StartPoint(this Arc arc)
        {
            return arc.GetEndPoint(0);
        }

        public static XYZ EndPoint(this Arc arc)
        {
            return arc.GetEndPoint(1);
        }
    }
}
