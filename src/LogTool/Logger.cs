/*
 * Writes timestamped lines to a log file through one shared instance, and shows warnings and
 * errors in a message box as well. The file is named for the day and sits in a logs folder beside
 * the executing assembly. Log, Warnning and both Error overloads all go through WriteLine, which
 * adds the time prefix. WriteLine then calls WriteToFile, which deletes the file once it would
 * pass about 10 MiB and then appends the entry.
 */
using HWCommonTool;
using System;
using System.Text;

namespace SybeZa.LogTool
{
    /// <summary>
    /// 日志记录器
    /// </summary>
    public class Logger : ILoger
    {
        private readonly string LOG_PATH = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        public static readonly ILoger Instance = new Logger();
        private Logger()
        {
            string now = System.DateTime.Now.ToString("yyyyMMdd");
            // The date is read once, when the single instance is built, so the path becomes
            // <assembly folder>/logs/sd-debug-<yyyyMMdd>.txt. A process still running past
            // midnight keeps using its start day's file.
            LOG_PATH += "/logs/sd-debug-" + now + ".txt";
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(LOG_PATH));
        }

        public void Log(string txt)
        {
            WriteLine(txt, true);
        }
        public void Warnning(string warnning, string detail = null)
        {
            string msg = warnning;
            if (detail != null) msg += ", " + detail;
            // Warnings and errors are written to the log file as Log writes, then shown in a pop-up.
            WriteLine(msg, true);
            System.Windows.MessageBox.Show(msg);
        }
        public void Error(string error, string detail = null)
        {
            string msg = error;
            if (detail != null) msg += ", " + detail;
            WriteLine(msg, true);
            System.Windows.MessageBox.Show(msg);
        }
        public void Error(Exception ex)
        {
            WriteLine(ex.Message + "详细信息:" + ex.StackTrace, true);
            System.Windows.MessageBox.Show(ex.Message + "详细信息:" + ex.StackTrace);
        }

        protected virtual void WriteLine(string line, bool writeToFile)
        {
            string entry = System.DateTime.Now.ToString("H:mm:ss.fffffff") + "  ";
            entry += line;
            entry += Environment.NewLine;

            if (writeToFile)
            {
                WriteToFile(entry);
            }

        }
        private void WriteToFile(string line)
        {
            //在文件中记录
            if (System.IO.File.Exists(LOG_PATH))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(LOG_PATH);
                long fileLength = fileInfo.Length;
                int lineBytes = line.Length * 2;
                // 10485760 is 10 MiB, and two bytes per character stands in for the entry's size.
                // Subtracting from the limit avoids an overflowing sum. Example: a 10,485,000-byte
                // file and a 400-character entry give 800 > 760, so the file is deleted and the
                // log restarts.
                if (fileLength > 10485760L || lineBytes > 10485760L - fileLength)
                {
                    fileInfo.Delete();
                }
            }
            System.IO.StreamWriter streamWriter = null;

            try
            {
                // Errors opening or writing the file are caught and dropped, so that entry is
                // lost.
                streamWriter = new System.IO.StreamWriter(LOG_PATH, true, System.Text.Encoding.UTF8);
                streamWriter.Write(line);
                streamWriter.Close();
            }

            catch (System.Exception)
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }

        }
    }
}
