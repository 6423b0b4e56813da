using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Globalization;
using NetMQ.Sockets;
using NetMQ;
using System.Diagnostics;

namespace SybeZa
{
    //发送信息
    public class ToCommunicationRemotingDataInfo
    {
        /// <summary>
        /// Built from MessageFormat on each send and left null when no formatter is set; the whole
        /// object is serialized to one string per frame.
        /// </summary>
        public string ProgressMessage { set; get; } // 要显示的文字
        public int CommitSum { set; get; } // 已经完成的个数
        public int TotalSum { set; get; } // 要做的个数
        /// <summary>
        /// The sender thread copies this from the bar status entry, while EndProgressBar copies it
        /// from the control's own _progressType.
        /// </summary>
        public ProgressType progressType { set; get; }
    }

    /// <summary>
    /// Lives in the remoting server and forwards each incoming call to the static SendMessageEvent,
    /// returning the handler's string to the remote caller.
    /// </summary>
    public class ToCommunicationRemotingData : MarshalByRefObject
    {
        public delegate string SendMessageHandler(object sender, string e);
        
        /// <summary>
        /// Static, so one handler list serves every instance; a handler must be attached before a
        /// call arrives, because the event is invoked without a null check and an empty event
        /// throws NullReferenceException.
        /// </summary>
        public static event SendMessageHandler SendMessageEvent;

        /// <summary>
        /// The attribute fixes the SOAP namespace and action under which remoting exposes this
        /// method.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(XmlNamespace = "MessageMarshal", SoapAction = "MessageMarshal#SendMessage")]
        public string SendMessage(string information)
        {
            return SendMessageEvent(this, information);
        }

        /// <summary>
        /// Process that hosts the receiver (InstallIPCRecieverInterface); its id names the IPC port.
        /// </summary>
        public int CurrentProcessId { set; get; }

        /// <summary>
        /// Hands the text to the receiver registered in CurrentProcessId and returns its answer.
        /// </summary>
        public string Send(string information)
        {
            string uri = "ipc://" + CurrentProcessId + "/ServerForProgressMessageReceiver";
            // Activator.GetObject only builds a proxy; the channel is first used by SendMessage,
            // so an absent receiver shows up as a remoting exception from this call.
            return ((FromCommunicationRemotingData)Activator.GetObject(typeof(FromCommunicationRemotingData), uri)).SendMessage(information);
        }

        /// <summary>
        /// Returning null gives the object an unlimited lease, so remoting does not disconnect it
        /// after an idle period.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return (null);
        }
    }

    public class SerializerTool
    {
        /// <summary>
        /// The text must have been produced by SerializeStringFromObject with the same T, since
        /// both sides use SerializerFactory&lt;T&gt;.
        /// </summary>
        public static T DeserializeObjectFromString<T>(string builder)
        {
            return new CommonFunction.SerializerFactory<T>().LoadFromString(builder);
        }

        public static string SerializeStringFromObject<T>(T targe)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            builder.Append(new CommonFunction.SerializerFactory<T>().Save(targe));
            return builder.ToString();
        }
    }

    public class ConstantField
    {
        public static readonly string tcpip = "tcp://127.0.0.1";
    }

    //接收信息
    class NewProcessNetMQInterface : INewProcessISenderInterface, ICummunication
    {
        /// <summary>
        /// Connected to RequestPort; carries progress frames to the bar. A NetMQ request socket
        /// must strictly alternate send and receive, so only one thread may use it at a time.
        /// </summary>
        private RequestSocket _RequestSocket { get; set; }
        /// <summary>
        /// Bound on ResponsePort; every frame it gets is answered with the string from
        /// MessageMarshal_SendMessageEvent.
        /// </summary>
        private ResponseSocket _ResponseSocket { get; set; }
        /// <summary>
        /// Runs on the thread started by InitializeReciever and raises ReceiveReady for the
        /// response socket.
        /// </summary>
        private NetMQPoller _netMQPoller { get; set; }

        /// <summary>
        /// The control whose CommitSum and TotalSum are overwritten by incoming Progress frames.
        /// </summary>
        private RemotingProgressControl _remotingProgressControl { get; set; } // 调度器

        /// <summary>
        /// Both ports come from CalcuRandomPort and are handed to the bar on its command line; the
        /// bar must bind RequestPort and connect to ResponsePort.
        /// </summary>
        private int RequestPort { get; set; } // 请求端口
        private int ResponsePort { get; set; } // 相应端口

        /// <summary>
        /// Stores only the control; ports, sockets and poller are filled in by
        /// CreateNewProcessSenderInterface on a new instance, so an instance made only with this
        /// constructor has null sockets.
        /// </summary>
        public NewProcessNetMQInterface(RemotingProgressControl remotingProgressControl)
        {
            // 构建接收器
            _remotingProgressControl = remotingProgressControl;
        }

        public int GetRequestPort()
        {
            return RequestPort;
        }

        public int GetResponsePort()
        {
            return ResponsePort;
        }

        private RequestSocket CreateRequestSocket()
        {
            var RequestSocket = new NetMQ.Sockets.RequestSocket();

            // A NetMQ connect does not need the peer to be listening yet; the link is made once
            // the bar binds this port.
            RequestSocket.Connect(ConstantField.tcpip + ":" + RequestPort);
            return RequestSocket;
        }

        private ResponseSocket CreateResponseSocket()
        {
            var ResponseSocket = new NetMQ.Sockets.ResponseSocket();

            // Bind throws when the port is already taken, and the exception reaches the caller of
            // CreateNewProcessSenderInterface.
            ResponseSocket.Bind(ConstantField.tcpip + ":" + ResponsePort);
            return ResponseSocket;
        }

        /// <summary>
        /// 从发送者发送信息
        /// </summary>
        /// <param name="information">信息</param>
        /// <returns>收到对方的信息</returns>
        public string SendMessage(string information)
        {
            // On any send or receive failure, or once the bar process has exited, the empty string
            // comes back, which callers treat as neither "#?" nor "#XCZC".
            string message = "";
            try
            {
                // A send out of turn, or on a disposed socket, throws and lands in the catch
                // below.
                _RequestSocket.SendFrame(information);

                // The reply is awaited a cycle at a time for as long as the bar process runs.
                while (!_RequestSocket.TryReceiveFrameString(TimeSpan.FromMilliseconds(ProcessTool.PROGRESS_CYCLE_UPDATE), out message))
                    if (ProcessTool.process == null || ProcessTool.process.HasExited)
                        return "";
            }
            catch (Exception )
            {
                return message;
            }

            return message;
        }

        /// <summary>
        /// Turns one frame from the bar into a reply string: text that fails to deserialize, a
        /// frame from another sender, KillThirdForm and any other case answer "#?", while a
        /// Progress frame updates the control's counts and answers "#XCZC" or "#CZCS" depending on
        /// _barisShutDown.
        /// </summary>
        protected string MessageMarshal_SendMessageEvent(string msg)
        {
            FromCommunicationRemotingDataInfo data = null;
            try
            {
                data = SerializerTool.DeserializeObjectFromString<FromCommunicationRemotingDataInfo>(msg);
                // The bar must echo the host's process id it got on its command line; with host id
                // 4120, a frame carrying SenderID 4121 is answered "#?".
                if (data.SenderID != System.Diagnostics.Process.GetCurrentProcess().Id)
                    return "#?";
            }
            catch
            {
                return "#?";
            }

            switch (data.process)
            {
                case ProcessInPipe.KillThirdForm:
                    {
                        return "#?";
                    }
                case ProcessInPipe.Progress:
                    {
                        // These writes run on the poller thread while the sender thread reads the
                        // same properties each cycle; there is no lock around them.
                        _remotingProgressControl.CommitSum = data.BarCommitSum;
                        _remotingProgressControl.TotalSum = data.BarTotalSum;

                        // 窗口关闭，通知另外进程将要关闭
                        if (data._barisShutDown == true)
                        {
                            return "#XCZC";
                        }
                        else
                        {
                            return "#CZCS";
                        }
                    }
            }
            return "#?";
        }

        /// <summary>
        /// Each step has its own try so one failure does not skip the rest; a socket that was never
        /// created throws NullReferenceException, which is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The poller is stopped before the sockets are disposed (it would throw on its own
                // thread on a disposed socket); the receive thread in lp() ends once Run returns.
                _netMQPoller.Stop();
            }
            catch
            {
            }
            try
            {
                // The endpoint is rebuilt from the stored port, so it matches the one passed to
                // Connect.
                _RequestSocket.Disconnect(ConstantField.tcpip + ":" + RequestPort);
            }
            catch
            {
            }
            try
            {
                _RequestSocket.Dispose();
            }
            catch
            {
            }
            try
            {
                // Unbind uses the same endpoint string as Bind; the port is released before the
                // socket is disposed.
                _ResponseSocket.Unbind(ConstantField.tcpip + ":" + ResponsePort);
            }
            catch
            {
            }
            try
            {
                _ResponseSocket.Dispose();
            }
            catch
            {
            }
            try
            {
                _netMQPoller.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The new thread is a foreground thread (IsBackground stays false), so it keeps the
        /// process alive until Dispose stops the poller.
        /// </summary>
        public void InitializeReciever()
        {
            new System.Threading.Thread(() =>
            {
                lp();
            }).Start();
        }

        /// <summary>
        /// Builds and returns a fresh instance rather than setting up this one. Ports are set first
        /// because socket creation reads them, and the poller is built around the response socket
        /// before the receive thread subscribes to it.
        /// </summary>
        public INewProcessISenderInterface CreateNewProcessSenderInterface(RemotingProgressControl remotingProgressControl, int processId)
        {
            NewProcessNetMQInterface newNetMQInterface = new NewProcessNetMQInterface(remotingProgressControl);

            // Two calls in a row; the shared used-port buffer keeps the second from returning the
            // first's port.
            newNetMQInterface.RequestPort = CalcuRandomPort();
            newNetMQInterface.ResponsePort = CalcuRandomPort();
            newNetMQInterface._RequestSocket = newNetMQInterface.CreateRequestSocket();
            newNetMQInterface._ResponseSocket = newNetMQInterface.CreateResponseSocket();
            newNetMQInterface._netMQPoller = new NetMQPoller { newNetMQInterface._ResponseSocket };
            newNetMQInterface.InitializeReciever();
            return newNetMQInterface;
        }

        /// <summary>
        /// Static, so shared by every instance; it holds up to 15 recently issued ports and is
        /// cleared all at once when full.
        /// </summary>
        private static List<int> _usedPortBuffer { get; set; }
        /// <summary>
        /// Draws random ports until one is neither recently issued nor an active TCP listener.
        /// Example: listener on 50000 and buffer {50001}; draws 50000 and 50001 are rejected, 50002
        /// is accepted and added. If the listener query throws, 0 is returned.
        /// </summary>
        public static int CalcuRandomPort()
        {
            int tmpPort = 0;

            try
            {
                var ipProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
                var portArray = ipProperties.GetActiveTcpListeners();
                List<int> listeningPorts = portArray.Select(p => p.Port).ToList();
                if(_usedPortBuffer == null)
                    _usedPortBuffer = new List<int>();
                // After a clear, a port issued up to 15 calls ago can be issued again.
                if (_usedPortBuffer.Count >= 15) // 列表太长，删除
                    _usedPortBuffer.Clear();

                uint useablePortCount = 0xFFFF;
                // A new Random per call is seeded from the clock, so two calls within the same
                // tick can draw the same sequence; the buffer check then rejects the repeat.
                System.Random rand = new Random();
                // tmpPort starts at 0, which forces at least one draw; Next's exclusive upper
                // bound keeps draws between 1024 and 65534, under the 65535 from casting 0xFFFF to
                // ushort.
                while (tmpPort <= 0 || tmpPort > (ushort)useablePortCount || _usedPortBuffer.Contains(tmpPort) || listeningPorts.Contains(tmpPort))
                {
                    tmpPort = rand.Next(1024, 65535);
                }
                _usedPortBuffer.Add(tmpPort);
            }
            catch
            {
            }

            return tmpPort;
        }

        /// <summary>
        /// Subscribes the handler and then blocks in Run until the poller is stopped.
        /// </summary>
        private void lp()
        {
            _ResponseSocket.ReceiveReady += (s, a) =>
             {
                 // The blocking receive does not wait here, since ReceiveReady fires only when a
                 // frame is waiting; the reply must be sent before the next receive because a
                 // response socket alternates.
                 string message = a.Socket.ReceiveFrameString();
                 string backstr = MessageMarshal_SendMessageEvent(message);
                 a.Socket.SendFrame(backstr);
             };

            _netMQPoller.Run();
        }
    }

    //管理程序 进程1
    public class RemotingProgressControl
    {
        /// <summary>
        /// Called on the sender thread once per cycle to build the text shown by the bar.
        /// </summary>
        public delegate string ProgressMessagesFormat();

        /// <summary>
        /// Set by the caller's thread and the poller thread and read by the sender thread each
        /// cycle.
        /// </summary>
        public int CommitSum { set; get; } // 已做个数
        public int TotalSum { set; get; } // 要做个数
        public ProgressMessagesFormat MessageFormat { set; get; } // 文本格式显示顺序

        /// <summary>
        /// Set by StartToPrepare and cleared by Dispose; StartProgressBar launches the bar only
        /// while it is true.
        /// </summary>
        private bool PreparedFine = false; // 是否准备好
        private string _WorkingDir { set; get; } // 进度条文件系统工作目录
        /// <summary>
        /// Rebuilt with one entry by BornPrograssBar and cleared when the sender thread stops.
        /// </summary>
        private List<ProgressTool.BarStatue> _MyBarStatue { set; get; } // 进度条进程列表
        private ProgressType _progressType { set; get; } // 进度条窗体类型
        private System.Threading.Thread _MyThread { set; get; } // 使用多线程方式，和进度条窗口同线程

        /// <summary>
        /// Checked once per cycle after a successful send and sleep, so stopping can take one cycle
        /// plus the time the send waits for a reply.
        /// </summary>
        private bool SendingMessageExit = false; // 信息发送线程退出标志

        /// <summary>
        /// These four flags are copied into the bar status entry at launch; later changes are not
        /// carried over.
        /// </summary>
        public bool Cancel { set; get; } // 撤销
        public bool Abort { set; get; } // 退出
        public bool Retry { set; get; } // 重试
        public bool Rollback { set; get; } // 回滚

        private ICummunication _remotingCummunicationChannel { set; get; }
        private INewProcessISenderInterface _newProcessIPCSenderInterface { set; get; }

        /// <summary>
        /// Passed to the bar on its command line; incoming frames must carry it as SenderID.
        /// </summary>
        private int currentProcessId { set; get; }

        public int BindProcessId { set; get; } // 发送方进程
        public ProgressButtons ProgressButtons { set; get; }

        /// <summary>
        /// Takes the counts a sender reports over IPC, as NewProcessNetMQInterface does for the bar.
        /// </summary>
        /// <returns>“Success”或“Failed”</returns>
        public string HandleRecieveData(FromCommunicationRemotingDataInfo data)
        {
            // A frame flagged invalid, or for anything but Progress, leaves both counts unchanged.
            if (!data.IsValid || data.process != ProcessInPipe.Progress)
                return "Failed";
            CommitSum = data.BarCommitSum;
            TotalSum = data.BarTotalSum;
            return "Success";
        }

        public RemotingProgressControl()
        {
        }

        public void StartToPrepare()
        {
            // Dispose runs first so an earlier channel's sockets and poller are released, and an
            // earlier bar is given up to PROGRESS_TIMEOUT to exit, before new ports are bound.
            currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
            Dispose();
            _remotingCummunicationChannel =
                new NewProcessNetMQInterface(this).CreateNewProcessSenderInterface(this, currentProcessId) as ICummunication;
            // Both fields end up referring to the same object; the "as" casts give null if the
            // channel is of another type.
            _newProcessIPCSenderInterface = _remotingCummunicationChannel as NewProcessNetMQInterface;
            PreparedFine = true;
        }

        public void ExitMessageSending()
        {
            SendingMessageExit = true;
        }

        /// <summary>
        /// Order matters: the sockets must exist before the bar is launched with their ports, and
        /// the sender thread starts only after the bar.
        /// </summary>
        public void StartProgressBar(ProgressType progressType, ProgressButtons progressButtons)
        {
            //* 创建存储文进度条目录
            StartToPrepare();
            this._progressType = progressType;

            // 启动进度条
            if (PreparedFine == true)
            {
                BornPrograssBar(progressButtons);

                SendingMessageExit = false;
                // A foreground thread, so it keeps the process alive until EndProgressBar or a
                // "#?" reply stops it.
                _MyThread = new System.Threading.Thread(() =>
                {
                    SendMessage();
                });
                _MyThread.Start();
            }
        }

        /// <summary>
        /// Launches the bar with a command line of executable, request port, response port, host
        /// process id and button flags as an integer, e.g. "DxfProgress.exe 50001 50002 4120 0".
        /// </summary>
        private void BornPrograssBar(ProgressButtons progressButtons)
        {
            //* 创建新进程，向其传递进度窗口参数
            _MyBarStatue = new List<ProgressTool.BarStatue>();
            ProgressTool.BarStatue value = default(ProgressTool.BarStatue);
            try
            {
                _MyBarStatue.Add(new ProgressTool.BarStatue
                {
                    PartialStateInformationMessanger =
                        new SerialStateInformationMessanger(),
                    morebatFilePath = ConstantValue.PROGRESS_PROCESS_NAME+".bat",
                    startTime = DateTime.Now.ToString(CultureInfo.InvariantCulture),
                    message = "",
                    Cancel = Cancel,
                    Abort = Abort,
                    Retry = Retry,
                    progressType = _progressType,
                    clientSideScript =
                        ("DxfProgress.exe" + " " + _newProcessIPCSenderInterface.GetRequestPort() + " " +
                         _remotingCummunicationChannel.GetResponsePort() + " " + currentProcessId + " " +
                         Convert.ToInt32(progressButtons).ToString()).Split(' '),
                    TryTime = 0
                });
                value = _MyBarStatue[_MyBarStatue.Count - 1];
                //* 通过产生新的命令行方式启动进度条进程
                string[] strSplitted = value.clientSideScript;
                int ncurlegth = strSplitted.Length;
                // Joins the tokens back into element 0; this writes into the array kept in the
                // status entry, so its first element ends up holding the whole command line.
                for (int i = 1; i < ncurlegth; i++)
                {
                    strSplitted[0] += (" "+strSplitted[i]);
                }

                // 进度条启动
                ProcessTool.process = ProcessTool.NewProcess(strSplitted[0], false, false, false);
            }
            catch
            {
                // If the launch throws, the .bat named after PROGRESS_PROCESS_NAME is started
                // instead; if that also fails, the exception reaches StartProgressBar's caller.
                try
                {
                    ProcessTool.process = ProcessTool.NewProcess(value.morebatFilePath, false, false, false);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends one frame per cycle until the reply is "#?", the exit flag is seen after a send,
        /// or two cycles in a row throw; each successful exchange resets the failure flag.
        /// </summary>
        private void SendMessage()
        {
            bool mayBreak = false;
            while (true)
            {
                // 发送进度信息
                ProgressTool.BarStatue value;
                bool found = ProcessTool.TryGetFromParams(_MyBarStatue, ProcessTool.process, out value);
                if (!found)
                {
                    // When the started process has no entry, the first running process with the
                    // same name is tried instead.
                    System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
                    foreach (System.Diagnostics.Process sps in processes)
                    {
                        if (sps.ProcessName == ProcessTool.process.ProcessName)
                        {
                            ProcessTool.TryGetFromParams(_MyBarStatue, sps, out value);
                            break;
                        }
                    }
                }

                try
                {
                    // If no entry was found, value stays default and its progressType is the
                    // enum's default.
                    ToCommunicationRemotingDataInfo data = new ToCommunicationRemotingDataInfo
                    {
                        ProgressMessage = (MessageFormat == null) ? null : MessageFormat(),
                        CommitSum = CommitSum,
                        TotalSum = TotalSum,
                        progressType = value.progressType,
                    };

                    // 发送信息
                    if (_newProcessIPCSenderInterface.SendMessage(SerializerTool.SerializeStringFromObject(data)) ==
                        "#?")
                    {
                        // Only "#?" ends sending here; an empty reply from a failed receive or an
                        // exited bar lets the loop go on.
                        _MyBarStatue.Clear();
                        break;
                    }
                    mayBreak = false;

                    System.Threading.Thread.Sleep(ProcessTool.PROGRESS_CYCLE_UPDATE);
                    if (SendingMessageExit == true)
                    {
                        break;
                    }
                }
                catch
                {
                    // One failure waits a cycle and retries; a second failure in a row stops the
                    // thread.
                    if (mayBreak)
                    {
                        _MyBarStatue.Clear();
                        break;
                    }

                    mayBreak = true;

                    System.Threading.Thread.Sleep(ProcessTool.PROGRESS_CYCLE_UPDATE);
                }
            }
        }

        public void EndProgressBar()
        {
            ExitMessageSending();
            // The sender thread ends its cycle first, so the two never use the request socket at once.
            if (_MyThread != null)
                _MyThread.Join();

            bool Exited = false;
            int trySum = 0;
            // Each pass counts one attempt; if the bar answers "#CZCS" on passes 1 to 5, pass 6
            // kills it without a further reply.
            while (true)
            {
                trySum++;
                if (Exited == false)
                {
                    try
                    {
                        ToCommunicationRemotingDataInfo data = new ToCommunicationRemotingDataInfo
                        {
                            ProgressMessage = (MessageFormat == null) ? null : MessageFormat(),
                            CommitSum = CommitSum,
                            TotalSum = TotalSum,
                            progressType = _progressType
                        };

                        // Once the bar answers "#XCZC", it is killed and the loop ends at once.
                        if (_newProcessIPCSenderInterface.SendMessage(SerializerTool.SerializeStringFromObject(data)) == "#XCZC")
                        {
                            Exited = true;
                            KillPrograssBar();

                            break;
                        }
                        else if (trySum > 5) // 尝试次数太多
                        {
                            KillPrograssBar();
                            break;
                        }
                        else
                        {
                            // A second frame reports the total as done, e.g. 96/100 is sent again
                            // as 100/100, before the next attempt.
                            ToCommunicationRemotingDataInfo data1 = new ToCommunicationRemotingDataInfo
                            {
                                ProgressMessage = (MessageFormat == null) ? null : MessageFormat(),
                                CommitSum = this.TotalSum,
                                TotalSum = this.TotalSum,
                                progressType = _progressType
                            };

                            _newProcessIPCSenderInterface.SendMessage(SerializerTool.SerializeStringFromObject(data1));
                        }
                    }
                    catch
                    {
                        if (trySum > 5) // 尝试次数太多
                        {
                            KillPrograssBar();
                            break;
                        }

                        // continue skips the sleep below, so failed attempts follow each other
                        // without delay.
                        continue;
                    }

                    System.Threading.Thread.Sleep(ProcessTool.PROGRESS_CYCLE_UPDATE);
                }
            }

            // Closes both sockets and waits up to PROGRESS_TIMEOUT for the bar process to exit.
            Dispose();
        }

        /// <summary>
        /// Kills the started bar and processes whose name, up to a last underscore, is the
        /// configured name.
        /// </summary>
        private void KillPrograssBar()
        {
            // 根据进程开始时间，找到已经命令行运行的且有没有关闭的窗口，把他们关闭
            try
            {
                Process[] processes = Process.GetProcesses();

                foreach (Process p in processes)
                {
                    int begin1 = p.ProcessName.LastIndexOf("\\", StringComparison.Ordinal);
                    // Example: a name "abc_2" gives begin1 -1 and end1 3, so s0 is "abc".
                    int end1 = p.ProcessName.LastIndexOf("_", StringComparison.Ordinal);

                    // Only processes whose name contains "DxfProgress", or the started bar itself,
                    // are considered.
                    if (p.ProcessName.Contains("DxfProgress") == false && p.Id != ProcessTool.process.Id)
                        continue;
                    // A name without an underscore after the last backslash is taken whole.
                    if (end1 <= begin1)
                        end1 = p.ProcessName.Length;

                    string s0 = p.ProcessName.Substring(begin1 + 1, end1 - begin1 - 1);
                    // 关闭所有进度条命令行窗口 (under Mono the bar runs under the runtime's name)
                    if (s0 == ConstantValue.PROGRESS_PROCESS_NAME || p.Id == ProcessTool.process.Id)
                    {
                        bool bTrue = false;
                        p.Kill();
                        while (bTrue == false)
                        {
                            bTrue = true;
                            p.CloseMainWindow();
                        }
                    }
                }
            }
            catch (Exception )
            {
            }
        }

        //程序终了 前 执行，释放资源
        public void Dispose()
        {
            // StartToPrepare and EndProgressBar both call this; calling it again disposes the same
            // channel again, and each step in the channel's Dispose swallows its errors.
            if (_remotingCummunicationChannel != null)
                _remotingCummunicationChannel.Dispose();
            _newProcessIPCSenderInterface = null;
            PreparedFine = false;

            try
            {
                // WaitForExit blocks the caller for up to PROGRESS_TIMEOUT milliseconds.
                if (ProcessTool.process != null)
                    ProcessTool.process.WaitForExit(ProcessTool.PROGRESS_TIMEOUT);
            }
            catch (Exception )
            {
            }
        }
    }

    public class RemotingProgressControlDemo
    {
        /// <summary>
        /// Runs five full start, update and end cycles of the bar on the calling thread, changing
        /// CommitSum about every 100 ms.
        /// </summary>
        private void Process()
        {
            RemotingProgressControl remotingProgressControl = null;
            // The variable is declared first so the formatter lambda can capture it and read its
            // counts when called.
            remotingProgressControl = new RemotingProgressControl
            {
                CommitSum = 0,
                TotalSum = 5,
                MessageFormat = () => string.Format("处理中{0}/{1}", remotingProgressControl.CommitSum, remotingProgressControl.TotalSum)
            };

            const int TESTCONTROL = 3;

            // TESTCONTROL is a constant 3, so only that case runs.
            switch (TESTCONTROL)
            {
                case 3:
                    {
                        int workingsum_zt = 5;
                        int dTime_sleep_time = 100;

                        for (int workingsum = 0; workingsum < workingsum_zt; workingsum++)
                        {
                            // Each cycle replaces the formatter with fixed text, so the counts are
                            // not part of the message.
                            remotingProgressControl.MessageFormat = () => string.Format("处理中", new object[0]);
                            remotingProgressControl.StartProgressBar(ProgressType.Long, ProgressButtons.None);

                            remotingProgressControl.CommitSum = 0;
                            remotingProgressControl.TotalSum = 100;
                            System.Threading.Thread.Sleep(dTime_sleep_time);

                            remotingProgressControl.CommitSum = 1;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 5;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 7;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 15;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 24;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 35;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 55;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 65;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 99;
                            System.Threading.Thread.Sleep(dTime_sleep_time);

                            // Counts need not rise; each value is sent as it stands, e.g. 99
                            // followed by 10.
                            remotingProgressControl.CommitSum = 10;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 16;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 21;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 50;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 66;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 89;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 92;
                            System.Threading.Thread.Sleep(dTime_sleep_time);

                            remotingProgressControl.CommitSum = 2;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 93;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            remotingProgressControl.CommitSum = 96;
                            System.Threading.Thread.Sleep(dTime_sleep_time);
                            // The extra wait grows by 55 ms per cycle: 55, 110, 165, 220 and 275
                            // ms.
                            System.Threading.Thread.Sleep((workingsum + 1) * 55);

                            remotingProgressControl.EndProgressBar();
                        }

                        break;
                    }
            }
        }
    }
}
