using Autodesk.Revit.DB;
using HWCommonTool;
using System;
using System.IO;
using System.Windows;

namespace SybeZa.LogTool
{
    /// <summary>
    /// 程序相关的日志记录功能
    /// </summary>
    public class DebugLog
    {
        #region 私有属性
        /// <summary>
        /// 程序的存放路径
        /// </summary>
        private static string _rootPath;
        #endregion


        #region 成员方法
        /// <summary>
        /// 把str写到日志文件中
        /// </summary>
        /// <param name="str">需要记录内容</param>
        public static void WriteDebugLog(string str, int lev = 0)
        {
            bool m = true;
#if DEBUG
#else 
            m = false;
#endif
            if (!m)
                return;
            string file = _rootPath + "_" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(file, true);
                sw.WriteLine(str);
                sw.Flush();
                sw.Close();

                sw.Close();
            }
            catch (Exception)
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }


        public static void WriteExceptionLog(string str, int lev = 0)
        {
            bool m = false;
#if RELEASE_TEST
            m = true;
#endif
            if (!m)
                return;
            string file = _rootPath + "_" + DateTime.Now.ToString("yyyyMMdd") + "_exception.txt";
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(file, true);

                sw.WriteLine(str);
                sw.Flush();
                sw.Close();
            }
            catch (Exception)
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// 输出Revit图元所有属性中携带的参数
        /// 主要用于测试
        /// </summary>
        /// <param name="element"></param>
        public static void WriteElementParams(Element element)
        {
        }
        #endregion
    }
}
