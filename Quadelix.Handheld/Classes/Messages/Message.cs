using System.Collections;

namespace Quadelix.Classes.Messages
{
    /// <summary>
    /// One command received from the music server: its action and its data by type
    /// </summary>
    public class Message
    {
        private Hashtable m_htAttributes = new Hashtable();
        private string m_sMessageType;

        public string MessageType
        {
            get { return m_sMessageType; }
            set { m_sMessageType = value; }
        }

        /// <summary>
        /// The value comes first and the name second; a later value of the same name replaces it.
        /// </summary>
        public void addAttribute(string sValue, string sName)
        {
            m_htAttributes[sName] = sValue;
        }

        /// <summary>
        /// Null when the message has no data of that name
        /// </summary>
        public string getAttribute(string sName)
        {
            return m_htAttributes[sName] as string;
        }
    }
}
