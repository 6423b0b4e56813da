/*
 * Carries text messages over .NET Remoting. FromCommunicationRemotingData is a
 * marshal-by-reference object: SendMessage hands each incoming string to the static
 * SendMessageEvent handler and returns that handler's reply, or echoes the string back when no
 * handler is attached. FromCommunicationRemotingDataInfo is a payload that such strings can carry.
 * Its string constructor deserializes XML text and copies each field, and it sets IsValid so a
 * receiver can tell a payload from other text.
 */
using System;
using System.Runtime.Remoting.Metadata;

namespace SybeZa
{
    /// <summary>
    /// ProgressButtons
    /// </summary>
    public class FromCommunicationRemotingDataInfo
    {
        public ProgressButtons progressButtons { get; set; }

        /// <summary>
        /// result
        /// </summary>
        public string result { get; set; }

        public int SenderID { get; set; } // 宿主进程
        public ProcessInPipe process { get; set; }
        public int BarCommitSum { get; set; }
        public int BarTotalSum { get; set; }
        public bool _barisShutDown { get; set; } // 进度条窗口关闭

        /// <summary>
        /// False when the text given to the constructor was not this class's XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsValid { get; private set; }

        public FromCommunicationRemotingDataInfo()
        {
        }

        /// <summary>
        /// Any exception while deserializing or copying leaves the fields at their defaults and
        /// IsValid false. A null deserializer result also lands here, because reading data's fields
        /// then throws.
        /// </summary>
        public FromCommunicationRemotingDataInfo(string msg)
        {
            try
            {
                FromCommunicationRemotingDataInfo data = SerializerTool.DeserializeObjectFromString<FromCommunicationRemotingDataInfo>(msg);
                progressButtons = data.progressButtons;
                result = data.result;
                SenderID = data.SenderID;
                process = data.process;
                BarCommitSum = data.BarCommitSum;
                BarTotalSum = data.BarTotalSum;
                _barisShutDown = data._barisShutDown;
                IsValid = true;
            }
            catch
            {
                IsValid = false;
            }
        }
    }
    public class FromCommunicationRemotingData : MarshalByRefObject
    {
        /// <summary>
        /// The handler's return value is the reply that SendMessage hands back to the remote
        /// caller.
        /// </summary>
        public delegate string SendMessageHandler(object sender, string e);

        /// <summary>
        /// SendMessageEvent
        /// </summary>
        public static event SendMessageHandler SendMessageEvent;

        /// <summary>
        /// SendMessage
        /// </summary>
        /// <param name="information"></param>
        /// <returns></returns>
        [SoapMethod(XmlNamespace = "MessageMarshal", SoapAction = "MessageMarshal#SendMessage")]
        public string SendMessage(string information)
        {
            string result = "";
            // The event is static, so one handler list serves every instance, including instances
            // the remoting runtime creates for callers.
            if (SendMessageEvent != null)
                result = SendMessageEvent(this, information);
            else
                result = information;
            return result;
        }

        /// <summary>
        /// Called through a proxy only to reach the remote object.
        /// </summary>
        public void Test()
        {
        }

        /// <summary>
        /// Returning a null lease makes the remoting runtime keep this object alive indefinitely,
        /// rather than disconnecting it when a default lease expires.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
