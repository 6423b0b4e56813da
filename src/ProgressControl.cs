namespace SybeZa
{
    /// <summary>
    /// 进度类型
    /// </summary>
    public enum ProgressType
    {
        /// <summary>
        /// 正在进行
        /// </summary>
        Running,
        /// <summary>
        /// 正在计算
        /// </summary>
        Counting,
        /// <summary>
        /// 退出
        /// </summary>
        Exit,
        /// <summary>
        /// 长时间任务
        /// </summary>
        Long
    }

    /// <summary>
    /// Buttons offered on the progress window. Values are explicit, so renumbering changes any
    /// value already stored or passed as an int.
    /// </summary>
    public enum ProgressButtons
    {
        /// <summary>
        /// Zero, so default(ProgressButtons) is Already.
        /// </summary>
        Already = 0,
        Cancel = 1,
        Abort = 2,
        Retry = 3,
        RetryCancel = 4,
        Rollback = 5,
        /// <summary>
        /// Also 6; keep distinct from ProgressType.Exit, which is a separate enum.
        /// </summary>
        Exit = 6,
        /// <summary>
        /// No buttons; same value as Already.
        /// </summary>
        None = 0,
        /// <summary>
        /// stop and suspend are bits above the values before, so they combine as flags.
        /// </summary>
        stop = 8,
        suspend = 16
    }

    /// <summary>
    /// Where a toast message appears on screen.
    /// </summary>
    public enum ToastPosition
    {
        /// <summary>
        /// 顶部
        /// </summary>
        Top,
        /// <summary>
        /// 中部
        /// </summary>
        Center,
        /// <summary>
        /// 底部
        /// </summary>
        Bottom,
    }
}
