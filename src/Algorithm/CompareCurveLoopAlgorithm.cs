/*
 * Tells whether two curve loops share one vertex shape, optionally counting a mirrored copy as
 * matching.
 */
using Autodesk.Revit.DB;

namespace SybeZa.Algorithm
{
    public class CompareCurveLoopAlgorithm
    {
        public static bool CompareCurveLoopShape(CurveLoop loopA, CurveLoop loopB, bool isContainsReflect = true)
        {
            return new LoopGeomtory(loopA).Compare(new LoopGeomtory(loopB), isContainsReflect);
        }
    }
}
