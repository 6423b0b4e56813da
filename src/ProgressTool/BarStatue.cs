namespace SybeZa.ProgressTool
{
    /// <summary>
    /// 进度条的状态
    /// </summary>
    public struct BarStatue
    {
        /// <summary>
        /// 进度条是否能显示，
        /// 提供给其他线程判断
        /// </summary>
        public bool _IsProgressBarAlive;
    }
}
