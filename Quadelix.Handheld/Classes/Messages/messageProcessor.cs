using System;
using System.Xml;

namespace Quadelix.Classes.Messages
{
    public class messageProcessor
    {
        private Quadelix.Classes.Messages.Message[] mMessages;
        private string m_sSourceDevice;
        private int m_iProcessedMessages = 0;

        public Quadelix.Classes.Messages.Message[] MessageList
        {
            get
            {
                return mMessages;
            }
        }

        public string SourceDevice
        {
            get
            {
                return m_sSourceDevice;
            }
        }

        /// <summary>
        /// Create a new messageProcessor using an xmlWorker object. The object extracts the correct session and turns the Commands into useful objects that can then be processed.
        /// </summary>
        /// <param name="xWorker"></param>
        public messageProcessor(xmlWorker xWorker)
        {
            // Each child node becomes one Message, in document order, so the array is sized to the
            // child count. Every child must therefore be an element with an Action attribute.
            mMessages = new Message[xWorker.getElement.ChildNodes.Count];
            m_sSourceDevice = xWorker.getAttribute("SourceDevice"); 
            loadMessageSet(xWorker);
        }

        // Loads all the messages in the set and creates a message for each command.
        private void loadMessageSet(xmlWorker mWorker)
        {
            XmlNodeList xnlMessages = mWorker.getElement.ChildNodes;
            foreach (XmlNode xmlMessage in xnlMessages)
            {                
                loadMessages(xmlMessage);
            }
        }
        // load the messages
        private void loadMessages(XmlNode xmlMessage)
        {
           mMessages[m_iProcessedMessages] = new Message();
           // add the message type
           mMessages[m_iProcessedMessages].MessageType = xmlMessage.Attributes.GetNamedItem("Action").Value;
            // load the data attributes
           foreach (XmlNode xmlNodes in xmlMessage.ChildNodes)
           {
               // The text is the attribute value and the Type attribute is its type. Every data
               // node needs a Type.
               mMessages[m_iProcessedMessages].addAttribute(xmlNodes.InnerText, xmlNodes.Attributes.GetNamedItem("Type").Value);
           }
           // This is the next free slot. After the one load in the constructor it equals the array
           // length.
           m_iProcessedMessages++;
        } 
        
    }
}
