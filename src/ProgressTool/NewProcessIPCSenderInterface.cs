/*
 * Sends progress messages from this process to a receiver published over .NET Remoting IPC,
 * addressed by a bound process id. The constructor stores the channel, the control and that id.
 * GetIpcUri builds the receiver URI from the id, and InitIpnc fetches a proxy at that URI and
 * calls Test on it. SendMessage hands the text to a ToCommunicationRemotingData stamped with the
 * same id and returns its answer. Dispose unregisters the stored channel, and GetRequestPort
 * passes through a port from NewProcessNetMQInterface.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Permissions;
using System.Windows;
namespace SybeZa.ProgressTool
{
    public class NewProcessIPCSenderInterface: INewProcessISenderInterface
    {
        private RemotingProgressControl remotingProgressControl { get; set; }
        private IpcChannel _channel { get; set; }
        /// <summary>
        /// Process id of the receiving side; it is both the IPC port name in the URI and the
        /// CurrentProcessId put on outgoing data.
        /// </summary>
        int _bindProcessId { get; set; }

        [SecurityPermission(SecurityAction.Demand)]
        public NewProcessIPCSenderInterface(IpcChannel ipcChannel, RemotingProgressControl remotingProgressControl, int processId)
        {
            _channel = ipcChannel;
            this.remotingProgressControl = remotingProgressControl;
            _bindProcessId = processId;
        }

        [SecurityPermission(SecurityAction.Demand)]
        private void InitIpnc()
        {
            try
            {
                string urlStr = GetIpcUri();
                // Activator.GetObject only builds a proxy without contacting the server, so the
                // Test call is the first real round trip; an unreachable receiver fails there and
                // the exception is rethrown.
                object remotingObject = Activator.GetObject(typeof(FromCommunicationRemotingData), urlStr);
                ((FromCommunicationRemotingData)remotingObject).Test();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private string GetIpcUri()
        {
            try
            {
                return "ipc://" + this._bindProcessId.ToString() + "/ServerForProgressMessageReceiver";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="information"></param>
        /// <returns>“Success”或“Failed”</returns>
        public string SendMessage(string information)
        {
            // Returns the receiver's answer. Any exception becomes "Failed" and its details
            // are dropped.
            try
            {
                ToCommunicationRemotingData data = new ToCommunicationRemotingData();
                data.CurrentProcessId = this._bindProcessId;
                return data.Send(information);
            }
            catch (Exception ex)
            {
                return "Failed";
            }
        }

        public void Dispose()
        {
            if (_channel != null)
            {
                // UnregisterChannel removes the channel for the whole process and throws if the
                // channel was never registered.
                ChannelServices.UnregisterChannel(_channel);
            }
        }

        public int GetRequestPort()
        {
            try
            {
                // The port comes from NewProcessNetMQInterface.CalcuRandomPort, and any exception from it
                // propagates.
                return NewProcessNetMQInterface.CalcuRandomPort();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
