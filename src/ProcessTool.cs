using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using SybeZa.ProgressTool;

namespace SybeZa
{
    /// <summary>
    /// 进度条进程在管道中的请求种类
    /// </summary>
    public enum ProcessInPipe
    {
        KillThirdForm,
        Progress
    }

    /// <summary>
    /// 进度条状态信息（BarStatue 携带）
    /// </summary>
    public class SerialStateInformationMessanger
    {
    }

    public class ConstantValue
    {
        /// <summary>
        /// Name of the progress program, without extension (DxfProgress.exe, fallback DxfProgress.bat).
        /// </summary>
        public static readonly string PROGRESS_PROCESS_NAME = "DxfProgress";
    }

    /// <summary>
    /// The progress bar's process for RemotingProgressControl.
    /// </summary>
    public static class ProcessTool
    {
        public const int PROGRESS_CYCLE_UPDATE = 200; // 发送周期 ms
        public const int PROGRESS_TIMEOUT = 5000; // 等待进度条退出 ms

        public static Process process { set; get; } // 当前进度条进程

        /// <summary>
        /// Starts "file args..."; a file lying beside this library (not its shadow copy) is started from there.
        /// </summary>
        public static Process NewProcess(string commandLine, bool useShellExecute, bool createNoWindow, bool waitForExit)
        {
            string[] parts = commandLine.Split(new[] { ' ' }, 2);
            string file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ProcessTool).Assembly.CodeBase).LocalPath), parts[0]);
            ProcessStartInfo info = new ProcessStartInfo(File.Exists(file) ? file : parts[0], parts.Length > 1 ? parts[1] : "")
            {
                UseShellExecute = useShellExecute,
                CreateNoWindow = createNoWindow
            };
            Process newProcess = Process.Start(info);
            if (waitForExit)
                newProcess.WaitForExit();
            return newProcess;
        }

        /// <summary>
        /// The state of the bar started last at or before the process's start time (both read to
        /// about a second, hence the second's slack).
        /// </summary>
        public static bool TryGetFromParams(List<BarStatue> barStatues, Process barProcess, out BarStatue value)
        {
            value = default(BarStatue);
            bool found = false;
            try
            {
                DateTime started = barProcess.StartTime;
                foreach (BarStatue barStatue in barStatues)
                {
                    if (DateTime.Parse(barStatue.startTime, CultureInfo.InvariantCulture) <= started.AddSeconds(1))
                    {
                        value = barStatue;
                        found = true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return found;
        }
    }
}
