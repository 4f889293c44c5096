/*
 * Builds an XML command message and sends it to a device over TCP, or broadcasts it over UDP.
 * NewMessage must come first: it clears the shared XmlWorker to a CommandSet root and stores the
 * target address and port that every later SendMessage call reads. Command and CommandData then
 * append elements at the worker's current element, and a send serializes the whole document.
 * Sender hands out one lazily created shared instance, so its callers share this document and
 * target.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Quadelix.Communication
{
	/// <summary>
	/// Builds xml command messages and sends them over tcp or udp
	/// </summary>
	public class MessageGenerator
	{
		#region Statics
		private static MessageGenerator _StaticGenerator;
		#endregion

		#region Fields
		private XmlWorker _XMLWorker = new XmlWorker();
		private IPAddress _IPAddress;
		private string _SourceIPAddress = "";
		private string _SourceDevice = "";
		private DevicePort _DevicePort = DevicePort.Server;
		#endregion

		#region Properties
		public String SourceDevice
		{
			get { return _SourceDevice; }
			set { _SourceDevice = value; }
		}

		public String IPString
		{
			get { return _SourceIPAddress; }
			set { _SourceIPAddress = value; }
		}

		/// <summary>
		/// Created on first read; two threads reading this at once are not kept from each other.
		/// </summary>
		public static MessageGenerator Sender
		{
			get
			{
				if (_StaticGenerator == null)
					_StaticGenerator = new MessageGenerator();

				return _StaticGenerator;
			}
		}
		#endregion

		#region Public Methods
		public void NewMessage(IPAddress ipAddress, DevicePort devicePort, String sourceIP,String sourceDevice)
		{
			_SourceDevice = sourceDevice;
			_IPAddress = ipAddress;
			_SourceIPAddress = sourceIP;
			_DevicePort = devicePort;

			_XMLWorker.CreateDocument("CommandSet");
			_XMLWorker.AddAttributetoCurrentElement("SourceDevice",this.SourceDevice);
			_XMLWorker.AddAttributetoCurrentElement("SourceIP", this.IPString);
		}

		/// <summary>
		/// Uses the SourceDevice and IPString already set, and adds a Target attribute that
		/// MessageProcessor reads back.
		/// </summary>
		public void NewMessage(IPAddress ipAddress, DevicePort devicePort, String sTarget)
		{
			_IPAddress = ipAddress;
			_DevicePort = devicePort;

			_XMLWorker.CreateDocument("CommandSet");
			_XMLWorker.AddAttributetoCurrentElement("SourceDevice",this.SourceDevice);
			_XMLWorker.AddAttributetoCurrentElement("SourceIP", this.IPString);
			_XMLWorker.AddAttributetoCurrentElement("Target", sTarget);
		}

		public void SimpleCommand(string command)
		{
			this.Command(command);
			this.SendMessage();
		}

		/// <summary>
		/// adhocXml must not be null, because its Length is read; an empty string adds no
		/// AddHocUsed attribute.
		/// </summary>
		public void Command(string commandName,string adhocXml)
		{
			this._XMLWorker.AddElement("Command");

			if (adhocXml.Length>0)
				this._XMLWorker.AddAttributetoCurrentElement("AddHocUsed" , adhocXml);

			this._XMLWorker.AddAttributetoCurrentElement("Action" , commandName);
		}

		/// <summary>
		/// After CommandData the current element is a CommandData, and a plain Command would nest
		/// under it. For example, with CommandSet &gt; Command &gt; CommandData, passing true moves
		/// up twice to CommandSet, so the new Command becomes a sibling. The loop needs a
		/// CommandSet ancestor, so NewMessage must have run.
		/// </summary>
		public void Command(string commandName, bool sendMultipleMessages)
		{
			if (sendMultipleMessages)
				while (this._XMLWorker.GetElement.Name != "CommandSet")
					this._XMLWorker.MoveToParent();

			this.Command(commandName);
		}

		public void Command(string commandName)
		{
			this._XMLWorker.AddElement("Command");
			this._XMLWorker.AddAttributetoCurrentElement("Action" , commandName);
		}

		/// <summary>
		/// A second CommandData in a row is appended to the parent Command, because
		/// XmlWorker.AddElement steps up when names match, so the data items become siblings.
		/// </summary>
		public void CommandData(string type, string value)
		{
			this._XMLWorker.AddElement("CommandData",value);
			this._XMLWorker.AddAttributetoCurrentElement("Type",type);
		}

		/// <summary>
		/// The whole stream is read into memory. The sender is null when the target does not answer
		/// a ping, and then nothing is sent, but the stream is still closed.
		/// </summary>
		public static void SendMessage(IPAddress target, DevicePort port , Stream file)
		{
			TcpBinarySender sender = TcpSender.Send(target, port);
			byte[] bStream = new byte[file.Length];

			file.Read(bStream,0,(int)file.Length);

			// The sender is closed once the file is sent, so its connection does not stay open.
			if (sender != null)
			{
				sender.Send(bStream);
				sender.Close();
			}

			file.Close();
		}

		public void SendMessage(bool bOnNewThread)
		{
			TcpSender.Send(this._XMLWorker.GetXmlString, this._IPAddress , this._DevicePort , bOnNewThread);
		}

		public void SendMessage(MessageType messageType)
		{
			if (messageType == MessageType.Tcp)
				this.SendMessage();
			else
				this.SendMessageUdp();
		}

		private void SendMessageUdp()
		{
			// Uses only the port number of _DevicePort; _IPAddress is not used for the broadcast.
			UdpSender.BroadCast(this._XMLWorker.GetXmlString,Convert.ToInt32(this._DevicePort));
		}

		public void SendMessage()
		{
			TcpSender.Send(this._XMLWorker.GetXmlString, this._IPAddress , this._DevicePort);
		}
		#endregion

		#region XML
		/// <summary>
		/// Replacing the worker changes the document that later Command and send calls build on and
		/// serialize.
		/// </summary>
		public Quadelix.XmlWorker AdHocXml
		{
			get { return _XMLWorker; }
			set { _XMLWorker = value;}
		}
		#endregion		
	}
}
