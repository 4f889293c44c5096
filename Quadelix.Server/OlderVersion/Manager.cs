/*
 * Central server coordinator. It seeds default settings, creates the player and controller
 * managers and the music server, listens on UDP and TCP, and routes every incoming XML message set
 * to the right component. Announcements chain together: the player and controller managers' add
 * events call AnnounceToClient, which raises the music server's information request. Manager
 * answers that request by sending the player list to every controller. Track-finished events from
 * players produce one Status message per controller. Close stops the receivers, closes the devices
 * and saves the configuration.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Quadelix.Communication;
using Quadelix.Devices;
using Quadelix.Commands;
using Quadelix.Errors;
using Quadelix.Devices.Streams;
using Quadelix.Library;

namespace Quadelix
{
	public class Manager
	{        
		protected TcpAsciiReceiver TcpCatcher
		{
			get { return _TcpReceiver; }
			set { _TcpReceiver = value; }
		}
		
		protected UdpReceiver UdpCatcher
		{
			get { return _UdpReceiver; }
			set { _UdpReceiver = value; }
		}

		private TcpAsciiReceiver _TcpReceiver = new TcpAsciiReceiver(DevicePort.Server);
		private UdpReceiver _UdpReceiver = new UdpReceiver(DevicePort.Udp);

		private PlayerManager _PlayerManager;
		public PlayerManager Players
		{
			get { return _PlayerManager; }
			set { _PlayerManager = value; }
		}

		private ControlManager _ControllerManager;
		public ControlManager Controllers
		{
			get { return _ControllerManager; }
			set { _ControllerManager = value; }
		}

		private MusicServer _MusicServer;
		private MusicServer musicServer
		{
			get { return _MusicServer; }
			set { _MusicServer = value; }
		}

        /// <summary>
        /// Passed as the last argument to every NewMessage call in this class.
        /// </summary>
        private const string SERVER = "SERVER";

		/// <summary>
		/// Steps run in order: defaults are seeded, managers are created and wired, the receivers
		/// start listening, the music server is built with its library, and saved Player devices
		/// are loaded last. Any exception is logged and Close runs, so the object can be left
		/// partly set up.
		/// </summary>
		public Manager()
		{
            try
            {
                // check required values have been initialised
                if (DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"].Length == 0)
                {
                    // if we have no value then it must be a fresh install, so set some defaults
                    DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"] = "0";
                    DeviceConfigurationCollection.ActiveConfigurationCollection["MinBitRate"] = "0";
                    DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = Applocator.AppPath;
                }

                // Seeds the timestamp with the current local time as text, only when no value is
                // stored.
                if (DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"].Length == 0)
                    DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"] = DateTime.Now.ToString();

                // players
                Players = new PlayerManager(DeviceConfigurationCollection.ActiveConfigurationCollection);
                Players.OnTrackFinished += new TrackFinishedEventHandler(SendStatus);

                // controllers
                Controllers = new ControlManager(DeviceConfigurationCollection.ActiveConfigurationCollection);
                Controllers.OnAddNewController += new AddNewDeviceEventHandler(AnnounceToClient);

                // add the device
                Players.OnPlayerAdded += new AddNewDeviceEventHandler(AnnounceToClient);

                // setup the receivers
                // UDP receiver, used for receiving announces
                UdpCatcher.OnMessageReceived += new MessageReceivedEventHandler(TcpRec_onMessageReceived);
                // UDP and TCP both hand their messages to the same handler, and so to the same
                // DoCommand path.
                UdpCatcher.Listen();
                // TCP receiver, used for control messages
                TcpCatcher.OnMessageReceived += new MessageReceivedEventHandler(TcpRec_onMessageReceived);
                TcpCatcher.Listen();				

                // top level
                musicServer = new MusicServer(DeviceConfigurationCollection.ActiveConfigurationCollection.GetConfiguration("MusicServer"));
                // The server's address comes from the local network address, not from its
                // configuration.
                musicServer.NetworkAddress = IPAddress.Parse(Applocator.LocalNetworkAddress);
                // add an event to respond to request information events
                musicServer.OnRequestDeviceInformation += new EventHandler(musicServer_onRequestDeviceInformation);
                // The library must exist before any status message, which reads MusicLibrary
                // counts.
                musicServer.ActivateLibrary();

                AddDevices();
            }
            catch (Exception e)
			{
                ErrorLog.WriteToLog(e);
                Close();
            }
        }

        /// <summary>
        /// Lets a caller inject a message set by hand; it follows the same path as a message
        /// received from the network.
        /// </summary>
        public void ProcessMessageSet(string xmlMessage)
        {
            MessageProcessor processor = new MessageProcessor(xmlMessage);
            DoCommand(processor);
        }

		private void TcpRec_onMessageReceived(string xmlMessage)
		{
			MessageProcessor processor = new MessageProcessor(xmlMessage);
			DoCommand(processor);
		}

		/// <summary>
		/// used when the program starts to find any devices already set up
		/// </summary>
		private void AddDevices()
		{
            try
            {

                // Only configurations whose DeviceFamily is Player are added; other families are
                // passed over.
                foreach (DeviceConfiguration device in Quadelix.Devices.DeviceConfigurationCollection.ActiveConfigurationCollection)
                {
                    switch (device.DeviceFamily)
                    {
                        case "Player":
                            Players.AddPlayer(device.IPAddress, device.DeviceName, device.DeviceType, device.DeviceFamily);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.WriteToLog(e);
            }
		}

		/// <summary>
		/// Handler for a player's track-finished event. If the named player is found, each
		/// controller gets its own Status message. The message holds a Player element with the
		/// player's state, active track, library counts and settings, one Queue element per queued
		/// item, and the player's configuration list. An unknown name sends nothing.
		/// </summary>
		void SendStatus(string deviceName)
		{
			Player player = Players[deviceName, DeviceSearchCriteria.DeviceName];
			if (player != null)
			{
				
				for (int i = 0; i < Controllers.DeviceCount; i++)
				{
					MessageGenerator xMessage = MessageGenerator.Sender;
					xMessage.NewMessage(Controllers[i].NetworkAddress, DevicePort.PCClient, musicServer.IPString, SERVER);
					xMessage.Command("Status");
					xMessage.AdHocXml.AddElement("Player");
					xMessage.AdHocXml.AddAttributetoCurrentElement("AddHocUsed", "true");
					xMessage.AdHocXml.AddAttributetoCurrentElement("NetworkAddress", player.IPString);
					xMessage.AdHocXml.AddAttributetoCurrentElement("DeviceState", player.PlayerState.ToString());
					xMessage.AdHocXml.AddAttributetoCurrentElement("ActiveTrack", player.ActiveTrack.ToString());
					xMessage.AdHocXml.AddAttributetoCurrentElement("DeviceName", deviceName);
					xMessage.AdHocXml.AddAttributetoCurrentElement("MusicFolder", DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"]);
                    xMessage.AdHocXml.AddAttributetoCurrentElement("AvailableTracks", musicServer.MusicLibrary.AvailableTracks.ToString());
                    xMessage.AdHocXml.AddAttributetoCurrentElement("AvailableStations", musicServer.MusicLibrary.AvailableStations.ToString());
                    xMessage.AdHocXml.AddAttributetoCurrentElement("MinBitRate", DeviceConfigurationCollection.ActiveConfigurationCollection["MinBitRate"]);
					xMessage.AdHocXml.AddAttributetoCurrentElement("MinListeners", DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"]);


					foreach (QueueItem item in player.MusicQueue.Items)
					{
						xMessage.AdHocXml.AddElement("Queue");
						xMessage.AdHocXml.AddAttributetoCurrentElement("QueueName", item.QueueName); ;
						xMessage.AdHocXml.AddAttributetoCurrentElement("QueueFile", item.QueueFile); ;
					}
					// this should move the position to the command node
					xMessage.AdHocXml.MakeActiveNode("//Command");
					// move back to the message node and add the device config list
					player.Configuration.GetXmlConfigList(ref xMessage);
					xMessage.SendMessage(true);
				}
			}
		}

		/// <summary>
		/// The router is built from its routes resource on every call, and each message is looked
		/// up by MessageType. MusicServer, PlayerManager and ControllerManager messages are routed
		/// to the matching field passed by ref, Player messages go straight to Players, and any
		/// other area is ignored. A failure in one message is logged, the device list is resent to
		/// every controller, and the loop carries on with the next message.
		/// </summary>
		private void DoCommand(MessageProcessor messages)
		{
			CommandRouter router = new CommandRouter("Quadelix.Classes.Xml.CommandRoutes.xml");
			
			foreach (Message message in messages.MessageList)
			{
				try
				{
					string classType = router.GetCommandArea(message.MessageType);
					switch (classType)
					{
						case "MusicServer":
							router.RouteMessage(message, messages.SourceIP, messages.Target, ref this._MusicServer);
							break;
						case "PlayerManager":
							router.RouteMessage(message, messages.SourceIP, messages.Target, ref this._PlayerManager);
							break;
						case "Player":
                            Players.ProcessMessage(message, messages.Target);
							break;
						case "ControllerManager":
							router.RouteMessage(message, messages.SourceIP, messages.Target, ref this._ControllerManager);
							break;
					}
				}
				catch (Exception er)
				{
					ErrorLog.WriteToLog(er);
                    this.Devices();
				}
			}
		}

        /// <summary>
        /// Use this to announce to any client software of the server existence
        /// </summary>
        private void AnnounceToClient(IPAddress targetIPAddress, string deviceName, DevicePort portNumber)
        {
           
            // Sends an Announce carrying the server's IP to the new device's address and port. It
            // then raises the music server's information request, so controllers receive a fresh
            // device list through Devices.
            MessageGenerator xMessage = MessageGenerator.Sender;
                xMessage.NewMessage(targetIPAddress, portNumber, musicServer.IPString, SERVER);
                xMessage.Command("Announce");
                xMessage.CommandData("IPAddress", musicServer.IPString);
                xMessage.SendMessage();
            
            // call the request information event
            musicServer.RequestDeviceInformation();
        }

		public void Close()
		{
			// cleanly close all connections to players/devices; a start that failed part-way may
			// have made no players or music server yet
			if (Players != null)
				Players.Close();
			// stop listening to udp and tcp ports
			TcpCatcher.StopListening();
			UdpCatcher.StopListening();
			// close the top level device
			if (musicServer != null)
				musicServer.Close();
			
			// The configuration, including any defaults seeded by the constructor, is saved on
			// every close.
			DeviceConfigurationCollection.ActiveConfigurationCollection.SaveConfiguration();
		}

        /// <summary>
        /// Answers every information request from the music server by resending the device list.
        /// </summary>
        private void musicServer_onRequestDeviceInformation(object sender, EventArgs e)
        {
            Devices();
        }

        /// <summary>
        /// Sends each controller, by index, a Clean command followed by the XML player list from
        /// GetXmlDeviceList, starting a new message for each controller.
        /// </summary>
        private void Devices()
        {

            // send to the controllers
            for (int i = 0; i < Controllers.DeviceCount; i++)
            {
                MessageGenerator xMessage = MessageGenerator.Sender;
                xMessage.NewMessage(Controllers[i].NetworkAddress, DevicePort.PCClient, musicServer.IPString, SERVER);
                xMessage.Command("Clean");
                Players.GetXmlDeviceList(ref xMessage);
                 xMessage.SendMessage();
            }

        }
    }

}
