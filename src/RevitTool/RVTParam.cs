using Autodesk.Revit.DB;
using SybeZa.RevitTool;
using System.ComponentModel;

namespace SybeZa.RevitTool
{
    /// <summary>
    /// 参数数据类型
    /// </summary>
    public enum EParamType
    {
        /// <summary>
        /// eNone
        /// </summary>
        [Description("eNone")]
        eNone,

        /// <summary>
        /// eDouble_R
        /// </summary>
        [Description("eDouble_R")]
        eDouble_R,

        /// <summary>
        /// eDouble_mm
        /// </summary>
        [Description("eDouble_mm")]
        eDouble_mm,

        /// <summary>
        /// eInt
        /// </summary>
        [Description("eInt")]
        eInt,

        /// <summary>
        /// eString
        /// </summary>
        [Description("eString")]
        eString,

        /// <summary>
        /// ElementId
        /// </summary>
        [Description("eElementId")]
        eElementId,
    }

    /// <summary>
    /// Kinds of parameter data; each Description holds the English type name.
    /// </summary>
    public enum EParamterDataType
    {
        /// <summary>
        /// 文字
        /// </summary>
        [Description("Text")]
        eText,

        /// <summary>
        /// 长度
        /// </summary>
        [Description("Length")]
        eLength,

        /// <summary>
        /// 面积
        /// </summary>
        [Description("Area")]
        eArea,

        /// <summary>
        /// 体积
        /// </summary>
        [Description("Volume")]
        eVolume,

        /// <summary>
        /// y/n
        /// </summary>
        [Description("YesNo")]
        eYesNo,
    }
}
