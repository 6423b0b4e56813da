/*
 * Applies a transform to a line. Mirroring transforms are refused first. The input line itself is
 * returned when the check below leaves its flag set; otherwise a new bound line is built from the
 * transformed end points.
 */
using System;
using System.Reflection;
using Autodesk.Revit.DB;


namespace SybeZa.ExtensionsSet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class TransformExtension
    {
        public static Line OfLine(this Transform trans, Line l)
        {
            trans.CheckHasReflection();
            bool bUnchanged = true;
            // Each basis vector is compared with the transform's own Z basis. Any that differs
            // clears the flag; for one that matches, a non-zero origin Z clears it.
            for (int i = 0; i < 3; i++)
            {
                if (trans.get_Basis(i).IsAlmostEqualTo(trans.BasisZ) == false)
                {
                    bUnchanged = false;
                }
                else
                {
                    XYZ origin = trans.Origin;

                    if (origin.Z != 0.0)
                    {
                        bUnchanged = false;
                    }
                }
            }

            if (bUnchanged)
            {
                return l;
            }
            XYZ lineStart = l.GetEndPoint(0);
            XYZ lineEnd = l.GetEndPoint(1);
            if (lineStart.IsAlmostEqualTo(lineEnd))
            {
                // A line whose ends coincide within tolerance has its end nudged 1e-5 along its
                // direction, so that the two transformed points differ.
                lineEnd += l.Direction * 1.0E-05;
            }
            XYZ start = trans.OfPoint(lineStart);
            XYZ end = trans.OfPoint(lineEnd);
            try
            {
                // A CreateBound failure on the transformed points is rethrown as a plain Exception
                // with fixed text, and the original exception is dropped.
                return Line.CreateBound(start, end);
            }
            catch (Exception)
            {
                throw new Exception("the line is the axie of trans");
            }
        }

        public static void CheckHasReflection(this Transform trans)
        {
            // Throws for any transform that mirrors, e.g. one with a scale of -1 on a single axis.
            if (trans.HasReflection)
                throw new Exception("the transform has a reflection");
        }
    }
}
