/*
 * Parses the XML string that MessageGenerator produces back into Message objects. The constructor
 * reads SourceDevice, SourceIP and Target from the root element; a missing attribute gives an
 * empty string. Each child of the root then becomes one Message in MessageList.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Quadelix.Communication
{
	/// <summary>
	/// Parses a received xml message set into its messages
	/// </summary>
	public class MessageProcessor
	{
		#region Fields
		private string _SourceDevice = "";
		private string _TargetDevice = "";
		private string _SourceIPAddress = "";

		private List<Message> _Messages = new List<Message>();
		#endregion

		public string Target
		{
			get { return _TargetDevice; }
			private set { _TargetDevice = value; }
		}

		public String SourceIP
		{
			get { return _SourceIPAddress; }
			private set { _SourceIPAddress = value; }
		}

		/// <summary>
		/// Gets the list of Messages Associated with the current MessageProcessor
		/// </summary>
		public List<Message> MessageList
		{
			get { return _Messages; }
		}

		public String SourceDevice
		{
			get { return _SourceDevice; }
			private set { _SourceDevice = value; }
		}

		#region Constructor - XML

		public MessageProcessor(string sMessageSet)
		{
			//Load the xml message
			XmlWorker xWorker = new XmlWorker(sMessageSet);

			this.SourceDevice = xWorker.GetAttribute("SourceDevice");
			this.SourceIP = xWorker.GetAttribute("SourceIP");
			this.Target = xWorker.GetAttribute("Target");
		
			this.loadMessageSet(xWorker);
		}
		#endregion

		#region Helper Methods
		private void loadMessageSet(XmlWorker mWorker)
		{
			// After the worker has loaded a string, the current element is the document root, so
			// these are the Command elements.
			XmlNodeList list = mWorker.GetElement.ChildNodes;

			foreach (XmlNode xmlMessage in list)
			{
				this.MessageList.Add(loadMessages(xmlMessage));
			}
		}

		private static Message loadMessages(XmlNode xmlMessage)
		{
			Message currentMessage = new Message();

			// Each child must be an element with an Action attribute; otherwise GetNamedItem
			// returns null and reading Value throws.
			currentMessage.MessageType = xmlMessage.Attributes.GetNamedItem("Action").Value;

			foreach (XmlNode data in xmlMessage.ChildNodes)
			{
				// Each grandchild is stored with its text as the value and its Type attribute as
				// the key, for example Type="Volume" with text 5 stores Volume = "5". A repeated
				// Type overwrites the earlier value.
				currentMessage.AddAttribute(data.InnerText , data.Attributes.GetNamedItem("Type").Value);
			}

			return currentMessage;
		}
		#endregion
	}
}
