/*
 * Forwards messages to the program's debug log and gives a curve a one-line text form, its type
 * name and two end points, or the origin and direction of an unbound line, for use in such
 * messages.
 */
using Autodesk.Revit.DB;
using SybeZa.LogTool;

namespace SybeZa.WriteLog
{
    /// <summary>
    /// 日志记录：写入程序的调试日志
    /// </summary>
    public static class LogMessageRecord
    {
        /// <summary>
        /// 把消息写到调试日志中
        /// </summary>
        /// <param name="message"></param>
        public static void WriteLog(string message)
        {
            DebugLog.WriteDebugLog(message);
        }

        /// <summary>
        /// 曲线的文字描述：类型与两端点（无界直线为原点与方向）
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static string ToStr(this Curve curve)
        {
            if (curve == null)
            {
                return "null";
            }
            // An unbound line is checked first because it is written as its origin and direction
            // instead of its end points.
            if (!curve.IsBound && curve is Line line)
            {
                return $"Line {line.Origin} {line.Direction}";
            }
            return $"{curve.GetType().Name} {curve.GetEndPoint(0)} {curve.GetEndPoint(1)}";
        }
    }
}
