using System;

namespace SybeZa.LogTool
{
    /// <summary>
    /// 记录日志
    /// </summary>
    public interface ILoger
    {
        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="txt">文本</param>
        void Log(string txt);

        /// <summary>
        /// 记录警告信息
        /// </summary>
        /// <param name="warnning">警告信息</param>
        /// <param name="detail">详述</param>
        void Warnning(string warnning, string detail = null);

        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="error">错误信息</param>
        /// <param name="detail">详述</param>
        void Error(string error, string detail = null);

        /// <summary>
        /// 错误信息
        /// </summary>
        /// <param name="ex">异常类</param>
        void Error(Exception ex);
    }
}
