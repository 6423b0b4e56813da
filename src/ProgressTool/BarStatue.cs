/*
 * Value type holding a progress bar's flags, message, timing and command-line data; assigning it
 * copies every field.
 */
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

        public SerialStateInformationMessanger PartialStateInformationMessanger;
        public string morebatFilePath; // 备用批处理文件
        public string startTime; // 启动时间（InvariantCulture）
        public string message;
        /// <summary>
        /// Cancel, Abort and Retry are separate flags, so more than one can be set together.
        /// </summary>
        public bool Cancel;
        public bool Abort;
        public bool Retry;
        public ProgressType progressType;
        public string[] clientSideScript; // 命令行
        public int TryTime;
    }
}
