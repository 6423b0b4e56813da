using SybeZa.CommonFunction.Log;
using System;

namespace SybeZa.Exceptions
{
    public static class LogTrace
    {
        public static void LogError(string message)
        {
            log4netTool.Error(message);
        }
    }

    public static class ExceptionExtend
    {
        /// <summary>
        /// The message of the exception with its stack trace.
        /// </summary>
        public static string GetMessage(Exception ex)
        {
            return ex.Message + Environment.NewLine + ex.StackTrace;
        }
    }
}
