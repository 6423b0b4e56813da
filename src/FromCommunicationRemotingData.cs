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
    }
    /// <summary>
    /// Calls made through a remoting proxy run in the process that hosts this object.
    /// </summary>
    public class FromCommunicationRemotingData : MarshalByRefObject
    {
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
            // The event is static, so every instance shares its handlers. With none subscribed,
            // the text is echoed back; with several, the last handler's return value wins.
            if (SendMessageEvent != null)
                result = SendMessageEvent(this, information);
            else
                result = information;
            return result;
        }

        /// <summary>
        /// A null lease means the object never expires, so remote clients do not lose it after the
        /// default lease time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
