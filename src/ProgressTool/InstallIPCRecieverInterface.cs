using System;
using System.Linq;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows;
namespace SybeZa.ProgressTool
{
    /// <summary>
    /// Receiving side of the progress channel. Incoming messages are passed to the
    /// RemotingProgressControl given at construction.
    /// </summary>
    public class InstallIPCRecieverInterface
    {
        private IpcServerChannel _serverChannel { get; set; }
        private RemotingProgressControl _remotingProgressControl { get; set; }

        public InstallIPCRecieverInterface(RemotingProgressControl remotingProgressControl, IpcServerChannel serverChannel)
        {
            _remotingProgressControl = remotingProgressControl;
            _serverChannel = serverChannel;
        }

        [SecurityPermission(SecurityAction.Demand)]
        public void InitIpcChannel()
        {
            try
            {
                FromCommunicationRemotingData remotingObject = new FromCommunicationRemotingData();
                // Subscribed once, however often this is called, so Dispose ends it.
                FromCommunicationRemotingData.SendMessageEvent -= MessageMarshal_SendMessageEvent;
                FromCommunicationRemotingData.SendMessageEvent += MessageMarshal_SendMessageEvent;
                // Singleton mode: every client call is served by one shared server object. The
                // registration lasts as long as the process, so a later receiver reuses it.
                if (!RemotingConfiguration.GetRegisteredWellKnownServiceTypes().Any(e => e.ObjectUri == "ServerForProgressMessageReceiver"))
                    RemotingConfiguration.RegisterWellKnownServiceType(remotingObject.GetType(), "ServerForProgressMessageReceiver", WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 收到另一个进程的远程数据调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg">另一个进程传递过来的数据信息</param>
        /// <returns>“Success”或“Failed”</returns>
        private string MessageMarshal_SendMessageEvent(object sender, string msg)
        {
            // For valid data, the sender's process id is bound and the stop and suspend buttons
            // are enabled only while HandleRecieveData runs. Any exception returns "Failed" and
            // skips the reset.
            try
            {
                FromCommunicationRemotingDataInfo data = new FromCommunicationRemotingDataInfo(msg);
                if (data.IsValid)
                {
                    _remotingProgressControl.BindProcessId = Convert.ToInt32(data.SenderID);
                    _remotingProgressControl.ProgressButtons = ProgressButtons.stop | ProgressButtons.suspend;
                }
                string resultStr = _remotingProgressControl.HandleRecieveData(data);
                if (data.IsValid)
                {
                    _remotingProgressControl.BindProcessId = 0;
                    _remotingProgressControl.ProgressButtons = ProgressButtons.None;
                }
                
                return resultStr;
            }
            catch (Exception)
            {
                return "Failed";
            }
        }

        public void Dispose()
        {
            // Stops handing messages to this receiver's control and unregisters its channel.
            FromCommunicationRemotingData.SendMessageEvent -= MessageMarshal_SendMessageEvent;
            if (_serverChannel != null)
            {
                ChannelServices.UnregisterChannel(_serverChannel);
            }
        }
    }
}
