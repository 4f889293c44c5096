using System.Net;

namespace Quadelix.Classes.Messages
{
    /// <summary>
    /// Builds a message set for the music server (a CommandSet carrying this controller's address
    /// as SourceIP, and the selected player as Target) and sends it over TCP or UDP.
    /// </summary>
    public class messageGenerator
    {
        private xmlWorker m_xwMessage = new xmlWorker();
        private string m_sSourceIP;
        private IPAddress m_ipTarget;
        private int m_iPort;

        public messageGenerator(string sSourceIP)
        {
            m_sSourceIP = sSourceIP;
        }

        /// <summary>
        /// Starts a new message set, dropping any earlier one
        /// </summary>
        public void newMessage(IPAddress ipAddress, int iPort)
        {
            m_ipTarget = ipAddress;
            m_iPort = iPort;
            m_xwMessage.createDocument("CommandSet");
            m_xwMessage.addAttributetoCurrentElement("SourceIP", m_sSourceIP);
        }

        /// <summary>
        /// Starts a new message set for the player named by sTarget
        /// </summary>
        public void newMessage(IPAddress ipAddress, int iPort, string sTarget)
        {
            newMessage(ipAddress, iPort);
            m_xwMessage.addAttributetoCurrentElement("Target", sTarget);
        }

        public void Command(string sCommand)
        {
            Command(sCommand, false);
        }

        /// <summary>
        /// Adds a command; climbing to the root first makes it a sibling of the commands before it
        /// whatever was added last.
        /// </summary>
        public void Command(string sCommand, bool bClimbToRoot)
        {
            if (bClimbToRoot)
                while (m_xwMessage.getElement.Name != "CommandSet")
                    m_xwMessage.moveToParent();
            m_xwMessage.addElement("Command");
            m_xwMessage.addAttributetoCurrentElement("Action", sCommand);
        }

        public void CommandData(string sType, string sValue)
        {
            m_xwMessage.addElement("CommandData", sValue);
            m_xwMessage.addAttributetoCurrentElement("Type", sType);
        }

        public void sendMessage()
        {
            new TCPSender().send(m_xwMessage.getXMLString, m_ipTarget, m_iPort);
        }

        public void SendMessageUDP()
        {
            new UDPSender().BroadCast(m_xwMessage.getXMLString, m_iPort);
        }
    }
}
