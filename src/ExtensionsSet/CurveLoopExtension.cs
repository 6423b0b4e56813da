/*
 * Deep-copies a curve loop: each curve is cloned in loop order and a new loop is built from the
 * copies, so the copy holds no curve objects shared with the source.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SybeZa.ExtensionsSet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class CurveLoopExtension
    {
        public static CurveLoop Clone(this CurveLoop src)
        {
            List<Curve> output = new List<Curve>();
            src.ToList().ForEach(x => output.Add(x.Clone()));

            return CurveLoop.Create(output);
        }
    }
}
