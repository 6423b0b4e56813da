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
            // Throws when the transform includes a reflection.
            trans.CheckHasReflection();
            bool flag = true;
            // The line is returned unchanged only when every basis vector matches BasisZ and the
            // origin Z is 0.
            for (int i = 0; i < 3; i++)
            {
                if (trans.get_Basis(i).IsAlmostEqualTo(trans.BasisZ) == false)
                {
                    flag = false;
                }
                else
                {
                    XYZ origin = trans.Origin;
                    bool flag2 = origin.Z == 0.0;

                    if (flag2 == false)
                    {
                        flag = false;
                    }
                }
            }

            bool flag3 = flag == true;
            if (flag3)
            {
                return l;
            }
            XYZ endPoint = l.GetEndPoint(0);
            XYZ endPoint2 = l.GetEndPoint(1);
            bool flag4 = endPoint.IsAlmostEqualTo(endPoint2);
            if (flag4)
            {
                // Coincident endpoints are nudged apart by 1e-5 along the direction so CreateBound
                // can still build a line.
                endPoint2 += l.Direction * 1.0E-05;
            }
            XYZ start = trans.OfPoint(endPoint);
            XYZ end = trans.OfPoint(endPoint2);
            try
            {
                return Line.CreateBound(start, end);
            }
            catch (Exception)
            {
                throw new Exception("the line is the axie of trans");
            }
        }

        public static void CheckHasReflection(this Transform trans)
        {
            if (trans.HasReflection)
                throw new Exception("the transform has a reflection");
        }
    }
}
