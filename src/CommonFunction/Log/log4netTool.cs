/*
 * Static wrapper around one log4net logger named "logManager", which is looked up on first use and
 * reused afterwards. Each Error, Warn and Info overload forwards to that logger at the matching
 * level and passes an exception on where one is given. Warring logs a message and an exception's
 * message as two separate Warn entries.
 */
using System;

namespace SybeZa.CommonFunction.Log
{
    [Obsolete("2021/06/29 赵文杰 这个公共类是与revit无关的，移动到HWCommonTool模块的LogTool文件夹下 命名空间为 JALLATIX.Common.Log")]
    public class log4netTool
    {
        private static log4net.ILog _log;

        public static log4net.ILog log
        {
            get
            {
                // The logger is looked up only once, and later calls reuse the cached instance.
                if (_log == null)
                {
                    _log = log4net.LogManager.GetLogger("logManager");
                }

                return _log;
            }
        }

        public static void Error(string strInfo, Exception ex)
        {
            log.Error(strInfo, ex);
        }

        public static void Error(string strInfo)
        {
            log.Error(strInfo);
        }

        public static void Error(Exception ex)
        {
            // ex must not be null: its Message becomes the log text and the exception itself is
            // attached as well.
            log.Error(ex.Message, ex);
        }
        /// <summary>
        /// 如果传值的异常不为空，
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ex"></param>
        public static void Warring(string info = "", Exception ex = null)
        {
            // Both the message and the exception are logged at Warn level, and the exception only
            // as its message without the stack trace.
            if (info != "") Warn(info);
            if (ex != null) Warn(ex.Message);
        }

        public static void Info(string strInfo)
        {
            log.Info(strInfo);
        }

        public static void Warn(string strInfo)
        {
            log.Warn(strInfo);
        }

        public static void Info(string strInfo, Exception ex)
        {
            log.Info(strInfo, ex);
        }


        public static void Warn(string strInfo, Exception ex)
        {
            log.Warn(strInfo, ex);
        }
    }
}
