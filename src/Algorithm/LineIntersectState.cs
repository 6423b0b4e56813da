namespace SybeZa.Algorithm
{
    /// <summary>
    ///  线束状态
    /// </summary>
    public enum LineIntersectState
    {
        /// <summary>
        /// 线束相交
        /// </summary>
        Intersecting,

        /// <summary>
        /// 线束无相交
        /// </summary>
        NoIntersecting,

        /// <summary>
        /// 线束共线重叠
        /// </summary>
        LineAlapLine
    }
}
