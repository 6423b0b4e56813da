/*
 * Builds one local frame from a direction and an origin, then gives world-to-local transforms for
 * it; each call moves the frame's origin along its Z axis to the given point's level and inverts
 * the result.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SybeZa.Algorithm.Topo;

namespace SybeZa.Algorithm.Topo
{
    /// <summary>
    /// 3D坐标系转换工具
    /// </summary>
    public class TransForm3D
    {
        /// <summary>
        /// 坐标系转换
        /// </summary>
        Transform m_trans;

        /// <summary>
        /// 局部坐标系：原点origin，X轴沿dir（dir为零时取世界X），Z轴取与dir垂直的世界Z（dir竖直时取世界X）
        /// </summary>
        public TransForm3D(XYZ dir, XYZ origin, Document doc)
        {
            XYZ x = dir.IsZeroLength() ? XYZ.BasisX : dir.Normalize();
            // Subtracts the vertical's component along x so z is perpendicular to x; for example
            // x=(1,0,1)/√2 gives z=(-0.5,0,0.5) before normalizing.
            XYZ z = XYZ.BasisZ - x * x.Z;
            if (z.IsZeroLength())
            {
                z = XYZ.BasisX - x * x.X;
            }
            z = z.Normalize();
            m_trans = Transform.Identity;
            m_trans.Origin = origin;
            m_trans.BasisX = x;
            // Z cross X gives Y, which keeps the frame right-handed.
            m_trans.BasisY = z.CrossProduct(x);
            m_trans.BasisZ = z;
        }

        /// <summary>
        /// 世界坐标到局部坐标的变换，局部坐标系沿Z轴平移到point所在高度
        /// </summary>
        public Transform getCoordinateTransForm(XYZ point)
        {
            // Works on a copy so the stored frame's origin stays unchanged between calls.
            Transform trans = new Transform(m_trans);
            trans.Origin = m_trans.Origin + m_trans.BasisZ * (point - m_trans.Origin).DotProduct(m_trans.BasisZ);
            return trans.Inverse;
        }
    }
    /// <summary>
    /// 坐标转换
    /// </summary>
    public class HWTransform
    {
        /// <summary>
        /// 三维坐标系转换
        /// </summary>
        private TransForm3D m_trans3D;
        private List<Line> m_lines;
    }
}
