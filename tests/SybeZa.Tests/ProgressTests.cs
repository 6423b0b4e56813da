using System;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Threading.Tasks;
using SybeZa.ProgressTool;
using Xunit;

namespace SybeZa.Tests
{
    public class ProgressTests
    {
        // Runs a bar's whole life (start, work, end) bounded by a timeout; returns the bar's process.
        private static Process RunBar(RemotingProgressControl control, Action work, Action end = null)
        {
            Process bar = null;
            Task run = Task.Run(() =>
            {
                control.StartProgressBar(ProgressType.Long, ProgressButtons.None);
                bar = ProcessTool.process;
                work();
                (end ?? control.EndProgressBar)();
            });
            try
            {
                Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "the progress bar did not end");
            }
            finally
            {
                if (bar != null && !bar.HasExited)
                    bar.Kill();
            }
            return bar;
        }

        private static string Bounded(Func<string> call)
        {
            Task<string> run = Task.Run(call);
            Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "no answer");
            return run.Result;
        }

        [Fact]
        public void H1_ProgressBarInAnotherProcess()
        {
            var control = new RemotingProgressControl { CommitSum = 4, TotalSum = 30 };
            control.MessageFormat = () => control.CommitSum + "/" + control.TotalSum;
            int counted = 0;
            Process bar = RunBar(control, () =>
            {
                // Counting on while the bar shows it: no report of the bar sets the count back.
                for (int i = 0; i < 20; i++)
                {
                    Thread.Sleep(ProcessTool.PROGRESS_CYCLE_UPDATE / 4);
                    control.CommitSum++;
                }
                Thread.Sleep(2 * ProcessTool.PROGRESS_CYCLE_UPDATE);
                counted = control.CommitSum;
            });
            Assert.True(bar.HasExited);
            Assert.Equal(24, counted);
            // EndProgressBar sends the full count; the bar's own report of it comes back.
            Assert.Equal(30, control.CommitSum);
            // Counting on past a full count: the bar reports that once, not over every later count.
            int sends = 0;
            var more = new RemotingProgressControl { CommitSum = 10, TotalSum = 10, MessageFormat = () => (++sends).ToString() };
            RunBar(more, () =>
            {
                // The third send follows the bar's second answer, so its report of the first is in.
                Assert.True(SpinWait.SpinUntil(() => sends > 2, 30000));
                more.TotalSum = 1000;
                for (int i = 0; i < 500; i++)
                {
                    Thread.Sleep(1);
                    more.CommitSum++;
                }
                counted = more.CommitSum;
            });
            Assert.Equal(510, counted);
            // A bar gone before EndProgressBar (closed or failed): EndProgressBar still ends.
            var gone = new RemotingProgressControl { CommitSum = 1, TotalSum = 10 };
            Assert.True(RunBar(gone, () => { Thread.Sleep(2 * ProcessTool.PROGRESS_CYCLE_UPDATE); ProcessTool.process.Kill(); ProcessTool.process.WaitForExit(); }).HasExited);
        }

        [Fact]
        public void H2_ProgressMessagesOverIpc()
        {
            int pid = Process.GetCurrentProcess().Id;
            // A second receiver in the same process, once the first is disposed, works as the first did;
            // the disposed one hands its control nothing more.
            RemotingProgressControl first = null;
            for (int round = 1; round <= 2; round++)
            {
                var control = new RemotingProgressControl();
                first = first ?? control;
                var serverChannel = new IpcServerChannel("progress receiver", pid.ToString());
                var clientChannel = new IpcChannel();
                ChannelServices.RegisterChannel(serverChannel, false);
                ChannelServices.RegisterChannel(clientChannel, false);
                var receiver = new InstallIPCRecieverInterface(control, serverChannel);
                var sender = new NewProcessIPCSenderInterface(clientChannel, control, pid);
                try
                {
                    receiver.InitIpcChannel();
                    receiver.InitIpcChannel();
                    string report = SerializerTool.SerializeStringFromObject(new FromCommunicationRemotingDataInfo
                    {
                        SenderID = pid,
                        process = ProcessInPipe.Progress,
                        BarCommitSum = 3 * round,
                        BarTotalSum = 9
                    });
                    // In one process Mono's Unix transport may first reuse its pooled connection to the
                    // disposed receiver, which fails once.
                    string answer = Bounded(() => sender.SendMessage(report));
                    Assert.Equal("Success", answer == "Success" ? answer : Bounded(() => sender.SendMessage(report)));
                    Assert.Equal(3 * round, control.CommitSum);
                    Assert.Equal(9, control.TotalSum);
                    Assert.Equal("Failed", Bounded(() => sender.SendMessage("no progress")));
                }
                finally
                {
                    sender.Dispose();
                    receiver.Dispose();
                }
            }
            Assert.Equal(3, first.CommitSum);
        }

        [Fact]
        public void DisposeWithoutEndLetsTheBarGo()
        {
            // Dispose waits up to PROGRESS_TIMEOUT for the bar, which ends once the host stops asking.
            var control = new RemotingProgressControl { CommitSum = 1, TotalSum = 10 };
            bool exited = false;
            RunBar(control, () => Thread.Sleep(3 * ProcessTool.PROGRESS_CYCLE_UPDATE), () =>
            {
                control.Dispose();
                exited = ProcessTool.process.HasExited;
            });
            Assert.True(exited, "the bar outlived Dispose");
        }

        [Fact]
        public void SenderLoopOutlivesFailuresNotInARow()
        {
            // MessageFormat throws on the 2nd and 4th send: two failures, but never two in a row.
            int calls = 0, callsBeforeEnd = 0;
            var control = new RemotingProgressControl { CommitSum = 1, TotalSum = 10 };
            control.MessageFormat = () =>
            {
                int n = Interlocked.Increment(ref calls);
                if (n == 2 || n == 4)
                    throw new InvalidOperationException();
                return "x";
            };
            RunBar(control, () =>
            {
                Thread.Sleep(15 * ProcessTool.PROGRESS_CYCLE_UPDATE);
                callsBeforeEnd = calls;
            });
            Assert.True(callsBeforeEnd > 6, "sends before EndProgressBar: " + callsBeforeEnd);
        }
    }
}
