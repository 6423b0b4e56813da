using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using SybeZa.ExtensibleStorageUtility;

namespace SybeZa.MEPTool
{
    /// <summary>
    /// 暖通配件管理类的类型
    /// </summary>
    public enum HWConnectorType
    {
        /// <summary>
        /// 等径弯头
        /// </summary>
        EqualDiameterElbow = 1,
        /// <summary>
        /// 非等径弯头
        /// </summary>
        NoEqualDiameterElbow = 2,
        /// <summary>
        /// 等径三通
        /// </summary>
        EqualDiameterTee = 3,
        /// <summary>
        /// 非等径三通其中主管和其中一支管径相等
        /// </summary>
        MainEqualDiameterTee = 4,
        /// <summary>
        /// 非等径三通
        /// </summary>
        NoEqualDiameterTee = 5,
        /// <summary>
        /// 等径四通
        /// </summary>
        EqualDiameterCross = 6,
        /// <summary>
        /// 非等径四通其中主管和其中一支管径相等
        /// </summary>
        MainEqualDiameterCross = 7,
        /// <summary>
        ///  非等径四通
        /// </summary>
        NoEqualDiameterCross = 8,
        /// <summary>
        /// 喷淋向上
        /// </summary>
        Sprinkler_Up = 9,
        /// <summary>
        /// 喷淋向下
        /// </summary>
        Sprinkler_Down = 10,

        /// <summary>
        /// 其他配件
        /// </summary>
        eOtherFitting = 11,

        /// <summary>
        /// 连接件规格参数未知
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 圆形连接件
        /// </summary>
        Circular = 12,
        /// <summary>
        /// 矩形连接件
        /// </summary>
        Rectangular = 13
    }
}
