using System.ComponentModel;

namespace JALLATIX.Geo
{
    /// <summary>
    /// 曲线类型
    /// </summary>
    public enum ECurve
    {
        /// <summary>
        /// 直线
        /// </summary>
        [Description("直线")]
        eLine,

        /// <summary>
        /// Arc曲线
        /// </summary>
        [Description("Arc曲线")]
        eArc
    }
}
