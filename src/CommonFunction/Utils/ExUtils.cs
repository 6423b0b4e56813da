/*
 * Thin extension and static wrappers over Revit geometry and element-creation calls: face normals,
 * curve loops copied by a transform, planes built from a normal or from two in-plane vectors, and
 * levels built from an elevation in millimetres.
 */
using Autodesk.Revit.DB;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace SybeZa.CommonFunction.Utils
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class ExUtils
    {
        /// <summary>
        /// 获取平面法向量
        /// </summary>
        /// <param name="planarFace"></param>
        /// <returns></returns>
        public static XYZ GetFaceNormal(this PlanarFace planarFace)
        {
            return planarFace.FaceNormal;
        }

        /// <summary>
        /// 按变换复制曲线环
        /// </summary>
        /// <param name="loop"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static CurveLoop CreateViaTransform(this CurveLoop loop, Transform transform)
        {
            return CurveLoop.CreateViaTransform(loop, transform);
        }

        public static Plane CreatePlane(XYZ normal, XYZ origin)
        {
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }


      

        public static Plane CreatePlane(XYZ xVec, XYZ yVec, XYZ origin)
        {
            // The normal is xVec × yVec, so the order of the vectors sets its direction. X=(1,0,0)
            // and Y=(0,1,0) give (0,0,1); swapped, they give (0,0,-1). Parallel vectors give a
            // zero normal.
            return CreatePlane(xVec.CrossProduct(yVec), origin);
        }
        /// <summary>
        /// 创建标高
        /// </summary>
        /// <param name="document">文档</param>
        /// <param name="elevation">标高值(毫米)</param>
        /// <returns></returns>
        public static Level CreateLevel(this Document document, double elevation)
        {
            // mmToRevit converts the millimetre value before it is passed to Level.Create.
            return Level.Create(document, elevation.mmToRevit());
        }

    }

}
