// Stand-in for the progress-bar program DxfProgress.exe that RemotingProgressControl (src/PipeCommProtocol.cs)
// launches as `DxfProgress.exe <reqPort> <respPort> <hostPid> <buttons>`, written from what that file sends and
// expects. A console program with no window: the buttons argument is not shown.
using System;
using System.Diagnostics;
using NetMQ;
using NetMQ.Sockets;
using SybeZa;

namespace DxfProgress
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int requestPort = int.Parse(args[0]);
            int responsePort = int.Parse(args[1]);
            int hostPid = int.Parse(args[2]);
            TimeSpan idle = TimeSpan.FromMilliseconds(2 * ProcessTool.PROGRESS_CYCLE_UPDATE);

            using (var requests = new ResponseSocket())
            using (var reports = new RequestSocket())
            {
                // The host's RequestSocket connects to reqPort; its ResponseSocket is bound on respPort.
                requests.Bind(ConstantField.tcpip + ":" + requestPort);
                reports.Connect(ConstantField.tcpip + ":" + responsePort);

                bool finished = false; // full progress seen: the next requests are answered "#XCZC"
                bool closing = false; // "#XCZC" sent: the bar ends once the host stops asking
                int silent = 0; // idle waits in a row: the host asks each cycle, so a long silence means it let the bar go
                while (true)
                {
                    string message;
                    if (!requests.TryReceiveFrameString(idle, out message))
                    {
                        if (closing || !IsAlive(hostPid) || ++silent * idle.TotalMilliseconds >= ProcessTool.PROGRESS_TIMEOUT / 2)
                            break;
                        continue;
                    }
                    silent = 0;

                    ToCommunicationRemotingDataInfo data;
                    try
                    {
                        data = SerializerTool.DeserializeObjectFromString<ToCommunicationRemotingDataInfo>(message);
                    }
                    catch
                    {
                        requests.SendFrame("#?");
                        continue;
                    }

                    closing = finished;
                    requests.SendFrame(closing ? "#XCZC" : "#CZCS");
                    finished = finished || (data.TotalSum > 0 && data.CommitSum >= data.TotalSum);

                    // When it first shows full progress, reports the counts and that it is closing to the host;
                    // it reports nothing before or after, since a report overwrites the host's (newer) counts.
                    if (!finished || closing)
                        continue;
                    var report = new FromCommunicationRemotingDataInfo
                    {
                        SenderID = hostPid,
                        process = ProcessInPipe.Progress,
                        BarCommitSum = data.CommitSum,
                        BarTotalSum = data.TotalSum,
                        _barisShutDown = finished
                    };
                    reports.SendFrame(SerializerTool.SerializeStringFromObject(report));
                    if (!reports.TryReceiveFrameString(TimeSpan.FromMilliseconds(ProcessTool.PROGRESS_TIMEOUT), out _))
                        break; // the host no longer answers
                }
            }
            return 0;
        }

        private static bool IsAlive(int processId)
        {
            try
            {
                return !Process.GetProcessById(processId).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
