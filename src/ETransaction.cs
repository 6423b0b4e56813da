namespace SybeZa
{
    /// <summary>
    /// 事务类型
    /// </summary>
    public enum ETransaction
    {
        /// <summary>
        /// 线管放置
        /// </summary>
        [System.ComponentModel.Description("ePC_EmbededPartsPlaceGroup")]
        ePC_EmbededPartsPlaceGroup,

        /// <summary>
        /// 线管复制
        /// </summary>
        [System.ComponentModel.Description("ePC_EmbededPartsCopy")]
        ePC_EmbededPartsCopy,

        /// <summary>
        /// 页面属性绑定
        /// </summary>
        [System.ComponentModel.Description("ePC_PagePropertyGroup")]
        ePC_PagePropertyGroup,

        /// <summary>
        /// 恢复工作平面
        /// </summary>
        [System.ComponentModel.Description("恢复工作平面")]
        eReturnSketchPlane,
        /// <summary>
        /// 设置工作平面
        /// </summary>
        [System.ComponentModel.Description("设置工作平面")]
        eSetSketchPlane,
        /// <summary>
        /// 创建工作平面
        /// </summary>
        [System.ComponentModel.Description("创建工作平面")]
        eCreateSketchPlane,
        /// <summary>
        /// 删除工作平面
        /// </summary>
        [System.ComponentModel.Description("删除工作平面")]
        eDelSketchPlane,
    }
}
