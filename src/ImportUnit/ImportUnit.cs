namespace SybeZa.ImportUnit
{
    /// <summary>
    /// 导入的单位
    /// </summary>
    public enum ImportUnit
    {
        /// <summary>
        /// IU_METER
        /// </summary>
        IU_METER,

        /// <summary>
        /// IU_CENTIMETER
        /// </summary>
        IU_CENTIMETER,

        /// <summary>
        /// IU_MILLIMETER
        /// </summary>
        IU_MILLIMETER,

        /// <summary>
        /// IU_FEET
        /// </summary>
        IU_FEET,

        /// <summary>
        /// IU_INCH
        /// </summary>
        IU_INCH = 6,

        m = IU_METER,
        mm = IU_MILLIMETER,
        ft_in = IU_FEET,

        /// <summary>
        /// Follows the current display unit.
        /// </summary>
        Auto
    }
}
