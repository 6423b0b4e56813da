namespace SybeZa.Algorithm
{
    /// <summary>
    /// 放置枚举的类型
    /// </summary>
    public enum PlaceStyleEnum
    {
        /// <summary>
        /// How items are spaced along a run. "Priority end" variants place the leftover gap at one
        /// end; "priority average" variants spread it evenly.
        /// </summary>
        FixDistanceAlignCenter,//居中对齐
        FixDistanceAlignCenterSide = FixDistanceAlignCenter,
        FixDistanceAlignStaSide,//左对齐 优先尾部对齐
        FixDistanceAlignStaSide_AverageInLast,//左对齐 优先平分空间
        FixDistanceAlignEndSide, //右对齐 优先末尾对齐
        FixDistanceAlignEndSide_AverageInFirst,//右对齐 优先平分空间

        FixDistanceAlignTwoSide,//两端对齐 优先末尾对齐
        FixDistanceAlignTwoSide_AverageInCenter, //两端对齐 优先平分空间
        /// <summary>
        /// Spreads items evenly between both ends at no more than the given distance.
        /// </summary>
        MaxDistanceAverage, //两端平均
    }
}
