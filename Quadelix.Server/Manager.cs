using System;
using System.Xml.Xsl;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using System.Xml.XPath;
using System.Collections.Generic;
using Quadelix.Communication;
using Quadelix.Errors;
using Quadelix.Commands;
using Quadelix.Devices;
using Quadelix.Devices.Streams;

namespace Quadelix
{
    /// <summary>
    /// Manager class to integration the behaviour of all objects of the system
    /// </summary>
    public class Manager
    {
        #region Fields

        /// <summary>
        /// The alues used when the control manager is initialised
        /// </summary>
        private const string SERVER = "SERVER";

        /// <summary>
        /// The controllers read a player's state as its number in this list
        /// </summary>
        private static readonly string[] ControllerStates = { "Disconnected", "Connected", "Playing", "Paused", "Stopped" };

        /// <summary>
        /// Holds the playermanager for this implementation
        /// </summary>
        private PlayerManager _PlayerManager;

        /// <summary>
        /// Holds the control manager for this implementation
        /// </summary>
        private ControlManager _ControllerManager;

        /// <summary>
        /// Holds the music server for this implementation
        /// </summary>
        private MusicServer _MusicServer;

        /// <summary>
        /// Holds the tcp communication object
        /// </summary>
        protected TcpAsciiReceiver TcpCatcher
        {
            get
            {
                return _TcpReceiver;
            }
            set
            {
                _TcpReceiver = value;
            }
        }

        /// <summary>
        /// Holds the udp communication object
        /// </summary>
        protected UdpReceiver UdpCatcher
        {
            get
            {
                return _UdpReceiver;
            }
            set
            {
                _UdpReceiver = value;
            }
        }

        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// exposes the players for the system
        /// </summary>
        public PlayerManager Players
        {
            get
            {
                return _PlayerManager;
            }
            set
            {
                _PlayerManager = value;
            }
        }

        /// <summary>
        /// Exposes the control Managers for the system, a controller can control local devices
        /// on its network
        /// </summary>
        public ControlManager Controllers
        {
            get
            {
                return _ControllerManager;
            }
            set
            {
                _ControllerManager = value;
            }
        }

        /// <summary>
        /// Local member for the music server
        /// </summary>
        private MusicServer musicServer
        {
            get
            {
                return _MusicServer;
            }
            set
            {
                _MusicServer = value;
            }
        }
        #endregion Public Properties

        #region Private Fields
        private TcpAsciiReceiver _TcpReceiver = new TcpAsciiReceiver(DevicePort.Server);
        private UdpReceiver _UdpReceiver = new UdpReceiver(DevicePort.Udp);
        #endregion

        #region Constructor
        /// <summary>
        /// Sets up the core objects of the system required for operation
        /// </summary>
        public Manager()
        {
            try
            {
                DeviceConfigurationCollection.InitialiseConfiguration();
                //setup the player manager
                Players = new PlayerManager();
                
                Players.OnTrackFinished += new TrackFinishedEventHandler(SendStatus);

                Controllers = new ControlManager();
                Controllers.OnAddNewController += new AddNewDeviceEventHandler(AnnounceToClient);

                //add events for the recieve event
                UdpCatcher.OnMessageReceived +=
                    new MessageReceivedEventHandler(TcpRec_onMessageReceived);
                UdpCatcher.Listen();

                TcpCatcher.OnMessageReceived +=
                    new MessageReceivedEventHandler(TcpRec_onMessageReceived);
                TcpCatcher.Listen();

                //populate and configure the music server
                musicServer = new MusicServer(DeviceConfigurationCollection.ActiveConfigurationCollection.GetConfiguration("MusicServer"));
                musicServer.NetworkAddress = IPAddress.Parse(Applocator.LocalNetworkAddress);
                musicServer.OnRequestDeviceInformation +=new EventHandler(musicServer_onRequestDeviceInformation);
                
                AddDevices();
                //activate the library
                musicServer.ActivateLibrary();

            }
            catch (Exception e)
            {
                ErrorLog.WriteToLog(e);
                Close();
            }        
        }
        #endregion

        /// <summary>
        /// Sends a set of messages to the process message handler
        /// </summary>
        /// <param name="xmlMessage">A message from a control</param>
        public void ProcessMessageSet(string xmlMessage)
        {
            MessageProcessor mp = new MessageProcessor(xmlMessage);
            DoCommand(mp);
        }

        /// <summary>
        /// Recieves the messages for direct udp and tcp messages
        /// </summary>
        /// <param name="xmlMessage">A message from a control</param>
        void TcpRec_onMessageReceived(string xmlMessage)
        {
            ProcessMessageSet(xmlMessage);
        }

        /// <summary>
        /// Does the command that is in the xml
        /// </summary>
        /// <param name="messages">The correctly collated set of messages to be processed</param>
        void DoCommand(MessageProcessor messages)
        {
            foreach (Message message in messages.MessageList)
            {
                try
                {
                    switch (CommandRouter<object>.GetCommandArea(message.MessageType))
                    {
                        case "MusicServer":
                            CommandRouter<MusicServer> crms = new CommandRouter<MusicServer>();
                            crms.RouteMessage(message, messages.SourceIP, messages.Target, ref _MusicServer);
                            break;
                        case "PlayerManager":
                            CommandRouter<PlayerManager> crpm = new CommandRouter<PlayerManager>();
                            crpm.RouteMessage(message, messages.SourceIP, messages.Target, ref _PlayerManager);
                            break;
                        case "Player":
                            Players.ProcessMessage(message,messages.Target);
		                    break;
                        case "ControllerManager":
                            CommandRouter<ControlManager> crcm = new CommandRouter<ControlManager>();
                            crcm.RouteMessage(message, messages.SourceIP, messages.Target, ref _ControllerManager);
                            break;
                        default:break;
                    }                    
                }
                catch (Exception e)
                {
                    ErrorLog.WriteToLog(e);
                    //make sure the system is stable for the next command
                    this.Devices();
                }
            }
        }

        /// <summary>
        /// Adds the physical devices (players,controllers) to the system
        /// </summary>
        void AddDevices()
        {
            try
            {
                foreach (DeviceConfiguration serverUnit in DeviceConfigurationCollection.ActiveConfigurationCollection)
                {
                    switch (serverUnit.DeviceFamily)
                    {
                        case ("Player"):
                            Players.
                                AddPlayer(serverUnit.IPAddress, serverUnit.DeviceName, serverUnit.DeviceType, serverUnit.DeviceFamily);
                            break;
                        default: break;
                    }
                }
                
            }
            catch (Exception e)
            {
                ErrorLog.WriteToLog(e);
                return;
            }
        }

        /// <summary>
        /// The specific method of sening the status of the player to the Pc
        /// Created for the player to invoke it
        /// </summary>
        /// <param name="deviceName">The name of the device to send</param>
        private void SendStatus(string deviceName)
        {
            //find the player
            Player player = Players[deviceName, DeviceSearchCriteria.DeviceName];
            //if we find the player
            if (player != null)
            {
                for (int i = 0; i < Controllers.DeviceCount; i++)
                {
                    MessageGenerator mg = MessageGenerator.Sender;
                    mg.NewMessage(Controllers[i].NetworkAddress,
                                  DevicePort.PCClient,
                                  musicServer.IPString,
                                  SERVER);
                    mg.Command("Status", "true");
                    mg.AdHocXml.AddElement("Player");
                    mg.AdHocXml.AddAttributetoCurrentElement("NetworkAddress", player.IPString);
                    mg.AdHocXml.AddAttributetoCurrentElement("DeviceState", 
                        Array.IndexOf(ControllerStates, player.PlayerState.ToString()).ToString());
                    mg.AdHocXml.AddAttributetoCurrentElement("ActiveTrack",
                        player.ActiveTrack.ToString());
                    mg.AdHocXml.AddAttributetoCurrentElement("DeviceName",deviceName);
                    mg.AdHocXml.AddAttributetoCurrentElement("MusicFolder", DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"]);
                    mg.AdHocXml.AddAttributetoCurrentElement("AvailableTracks",musicServer.MusicLibrary.AvailableTracks.ToString());
                    mg.AdHocXml.AddAttributetoCurrentElement("AvailableStations",musicServer.MusicLibrary.AvailableStations.ToString());
                    mg.AdHocXml.AddAttributetoCurrentElement("MinBitRate",DeviceConfigurationCollection.ActiveConfigurationCollection["MinBitRate"]);
                    mg.AdHocXml.AddAttributetoCurrentElement("MinListeners",DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"]);
                    foreach (QueueItem qi in player.MusicQueue.Items)
                    {
                        mg.AdHocXml.AddElement("Queue");
                        mg.AdHocXml.AddAttributetoCurrentElement("QueueName", qi.QueueName);
                        mg.AdHocXml.AddAttributetoCurrentElement("QueueFile", qi.QueueFile);
                    }
                    mg.AdHocXml.MakeActiveNode("//Command");
                    //now chuck in local data
                    player.Configuration.GetXmlConfigList(ref mg);
                    mg.SendMessage(true);
                }
            }
        }        

        /// <summary>
        /// Creates a xml structure that describes the state of the music server and then
        /// sends the message
        /// 
        /// </summary>
        private void AnnounceToClient(IPAddress targetIPAddress, string deviceName, DevicePort portNumber)
        {
            MessageGenerator mg = MessageGenerator.Sender;
            mg.NewMessage(targetIPAddress, portNumber, musicServer.IPString, SERVER);
            mg.Command("Announce");
            mg.CommandData("IPAddress", musicServer.IPString);
            mg.SendMessage();
            musicServer.RequestDeviceInformation();
        }

        public void Close()
        {
            DeviceConfigurationCollection.ActiveConfigurationCollection.SaveConfiguration();
            // A start that failed part-way may have made no players or music server yet.
            if (Players != null)
                Players.Close();
            TcpCatcher.StopListening();
            UdpCatcher.StopListening();
            if (musicServer != null)
                musicServer.Close();
        }

        private void musicServer_onRequestDeviceInformation(object sender, EventArgs e)
        {
            this.Devices();
        }

        /// <summary>
        /// Sends the device list to the controllers
        /// </summary>
        private void Devices()
        {
            for (int i = 0; i < Controllers.DeviceCount; i++)
            {
                MessageGenerator mg = MessageGenerator.Sender;
                mg.NewMessage(Controllers[i].NetworkAddress, DevicePort.PCClient, musicServer.IPString,SERVER);
                mg.Command("Clean");
                Players.GetXmlDeviceList(ref mg);
                mg.SendMessage();
            }
        }
    }
}
