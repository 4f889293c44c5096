using System;
using System.Windows.Forms;
using Quadelix.Classes;
using Quadelix.Classes.Device;
using Quadelix.Classes.Messages;


namespace Quadelix
{
    public class ControlManager
    {
        /// <summary>
        /// This delegate shows that the new devices are to be called based on m_QuadeLixManager call
        /// </summary>
        /// <param name="s"></param>
        public delegate void NewDevice(string s);

        /// <summary>
        /// This delegate shows that the new seach reuslts are to be called based on m_QuadeLixManager call
        /// </summary>
        /// <param name="xW"></param>
        public delegate void NewSearch(xmlWorker xW);

        /// <summary>
        /// General delegate notification of clean devices
        /// </summary>
        public delegate void CleanDevices();

        private const string CONTROL_NAME = "Control";       
        
        private TCPReceiver tcpReceiver;
        private MusicServer msMusic = new MusicServer();
        private messageGenerator m_mGen;

        private int m_iAttachedDevices = 0;
        private xmlWorker m_xwState = null;
        private string m_sSelectedDevice = "";
        private ControllerState _ControllerState = new ControllerState();

        #region Events

        public event EventHandler onNewStatus;
        public event NewSearch onNewSearch;
        public event NewDevice onNewDevice;
        public event CleanDevices onCleanDeviceList;

        #endregion

        internal ControllerState ControllerState
        {    
            get { return _ControllerState; }
            set { _ControllerState = value; }
        }

        public ControlManager()
        {
            tcpReceiver = new TCPReceiver((int)DevicePort.PCClient);
            tcpReceiver.onMessageReceived += new messageReceived(tcpReceiver_onMessageReceived);
            tcpReceiver.StartListening();
            m_mGen = new messageGenerator(msMusic.IPString);
            
        }
        
        /// <summary>
        /// Get the current state of the device DeviceState
        /// </summary>
        public DeviceState PlayerState
        {
            get
            {
                return getDS(DeviceState.getAttribute("DeviceState"));

            }
        }

        /// <summary>
        /// The state of the device DeviceState
        /// </summary>
        public xmlWorker DeviceState
        {
            set
            {
                m_xwState = value;
            }
            get
            {
                return m_xwState;
            }
        }

        public int AttachedDevices
        {
            set { m_iAttachedDevices = value; }
            get { return m_iAttachedDevices; }
        }
        /// <summary>
        /// The currently selected device for GUI
        /// </summary>
        public string SelectedDevice
        {
            get { return m_sSelectedDevice; }
            set { m_sSelectedDevice = value; }
        }
        /// <summary>
        /// Get the current number for the Active track playing on the selected device
        /// </summary>
        public int ActiveTrack
        {
            get
            {
                return Convert.ToInt32(DeviceState.getAttribute("ActiveTrack"));                
            }
        }

        #region Public

        /// <summary>
        /// Close the TCP Listener
        /// </summary>
        public void Close()
        {
            tcpReceiver.StopListening();
        }

        /// <summary>
        /// Manage the queue between various devices - operations can Copy or Move tracks from one device to another. Target == NoOne denotes a deletion operation. The
        /// commands should be pretty self explanatory!
        /// </summary>
        /// <param name="sAction"></param>
        /// <param name="sSourceDevice"></param>
        /// <param name="sTargetDevice"></param>
        public void ManageQueue(string sAction, string sSourceDevice, string sTargetDevice)
        {
            m_mGen.newMessage(msMusic.NetworkAddress,(int)DevicePort.Server, SelectedDevice);
            m_mGen.Command("MoveCopyQueue");
            m_mGen.CommandData("Action", sAction);
            m_mGen.CommandData("Source", sSourceDevice);
            m_mGen.CommandData("Target", sTargetDevice);
            m_mGen.sendMessage();
        }

        /// <summary>
        /// Adds a single item to the music queue - uses the display name and actual name
        /// </summary>
        /// <param name="sFileName"></param>
        /// <param name="sFileTitle"></param>        
        public void addToQueue(string sFileName, string sFileTitle, string searchType)
        {
            string[] sFileNames = new string[1];
            string[] sFileTitles = new string[1];
            sFileNames[0] = sFileName;
            sFileTitles[0] = sFileTitle;

            // addAllToQueue takes the titles first.
            this.addAllToQueue(sFileTitles, sFileNames, searchType);
        }

        public void SetLastFMDetails(string userName, string password)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server);
            m_mGen.Command("LastFM");
            m_mGen.CommandData("UserName", userName);
            m_mGen.CommandData("Password", password);
            m_mGen.sendMessage();            
        }

        /// <summary>
        /// Adds all the items passed in as parameters to the playlist (name and descriptions)
        /// </summary>
        /// <param name="sFileTitles"></param>
        /// <param name="sFileNames"></param>
        public void addAllToQueue(string[] sFileTitles, string[] sFileNames, string searchType)
        {
            // set the message address and port
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);

            // add each song to the message
            for (int i = 0; i < sFileNames.Length; i++)
            {
                m_mGen.Command("QueueAddItem", true);
                m_mGen.CommandData("FileName", sFileNames[i]);
                m_mGen.CommandData("FileDescription", sFileTitles[i]);
                m_mGen.CommandData("SearchType", searchType);
            }
            // include the current state in the command
            this.getDeviceStatus(ref m_mGen);

            // send the message off
            m_mGen.sendMessage();
        }

        /// <summary>
        /// removes a track from the music queue - single item only 
        /// </summary>
        /// <param name="sPosition"></param>
        public void removeFromQueue(string sPosition)
        {
            // set the message address and port
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            
             m_mGen.Command("QueueRemoveItem");
             m_mGen.CommandData("QueuePosition", sPosition);
             // include the current state in the command
             this.getDeviceStatus(ref m_mGen);

             // send the message off
             m_mGen.sendMessage();
        }

        public void ModifyConfig(string sItemName, string sItemValue)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            m_mGen.Command("ModifyConfig");
            m_mGen.CommandData("ItemName", sItemName);
            m_mGen.CommandData("ItemValue", sItemValue);
            m_mGen.sendMessage();
        }
        
        /// <summary>
        /// Empties the current queue on the designated device
        /// </summary>
        public void removeAllFromQueue()
        {
            // set the message address and port
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);

            m_mGen.Command("EmptyQueue");
            // include the current state in the command
            this.getDeviceStatus(ref m_mGen);

            // send the message off
            m_mGen.sendMessage();
        }

        /// <summary>
        /// Updates the State of the selected device
        /// </summary>
        public void getDeviceStatus()
        {
            m_mGen.newMessage(msMusic.NetworkAddress,(int)DevicePort.Server, SelectedDevice);
            getDeviceStatus(ref m_mGen);
            m_mGen.sendMessage();
        }

        /// <summary>
        /// Gets the status of the Music Network - also updates the devices on the Network
        /// </summary>
        public void getDeviceStatus(ref messageGenerator mGen) 
        {
            getDeviceStatus(ref mGen, SelectedDevice);
        }

        // Adds a status request for the given device to the message
        private void getDeviceStatus(ref messageGenerator mGen, string sDevice)
        {
            m_mGen.Command("Status", true);
            m_mGen.CommandData("DeviceName", sDevice);
        }
        
        /// <summary>
        /// Play the designated track at iTrackNo
        /// </summary>
        /// <param name="iTrackNo"></param>
        public void playSelectedTrack(int iTrackNo)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            m_mGen.Command("Stop");

            m_mGen.Command("MoveToTrack", true);
            m_mGen.CommandData("TrackNo", iTrackNo.ToString());

            m_mGen.Command("Play", true);
            this.getDeviceStatus(ref m_mGen);
            m_mGen.sendMessage();
        }
        
        /// <summary>
        /// Find the music server on the current network            
        /// </summary>
        public void findMusicServer()
        {
            // find the music server
            msMusic.find();
        }

        /// <summary>
        /// Sends a specific command to the selected device    
        /// </summary>
        /// <param name="sCommand">The command to be sent to the device - from the command list!</param>
        public void sendMessage(string sCommand)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            m_mGen.Command(sCommand);
            getDeviceStatus(ref m_mGen);
            m_mGen.sendMessage();
        }

        /// <summary>
        /// Searches the music database for a particular string - Artist, Album etc.
        /// </summary>
        /// <param name="sSearch">The string to be searchede for</param>
        /// <param name="sSortType">the order of the results e.g. Track, Album</param>
        public void musicSearch(string sSearch, string sSortType)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server);
            m_mGen.Command("Search");
            m_mGen.CommandData("Query", sSearch);
            m_mGen.CommandData("SortType", sSortType);
            m_mGen.sendMessage();
        }

        /// <param name="sDeviceName"></param>
        /// <param name="networkAddress"></param>
        public void updateDeviceStatus(string sDeviceName, string networkAddress)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            
            m_mGen.Command("UpdateIPAddress");
                m_mGen.CommandData("IPAddress", networkAddress);            

            m_mGen.Command("ChangeName", true);
                m_mGen.CommandData("NewDeviceName", sDeviceName);  
            
            // force update of device list so we can send to new ip address
            m_mGen.Command("Devices", true);
            
            // update the new device
            getDeviceStatus(ref m_mGen, sDeviceName);
            this.SelectedDevice = sDeviceName;
            m_mGen.sendMessage();
        }

        /// <summary>
        /// Update the Music Server - minimum bitrate and listeners - only for Internet Radio
        /// </summary>
        /// <param name="sMusicFolder"></param>
        /// <param name="minBitRate"></param>
        /// <param name="minListeners"></param>
        public void updateServerStatus(string sMusicFolder, string minBitRate, string minListeners)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            m_mGen.Command("UpdateMusicServer");
                m_mGen.CommandData("MusicFolder", sMusicFolder);
                m_mGen.CommandData("MinBitRate", minBitRate);
                m_mGen.CommandData("MinListeners", minListeners);
            this.getDeviceStatus(ref m_mGen);
            m_mGen.sendMessage();
        }

        // TCP RECEIVER Interface to process messages as required
        public void processMessageSet(string s)
        {
            // create a message worker
            xmlWorker xmlMessages = new xmlWorker(s);            

            // Received a session list - so search results and adhoc messages
            if (s.IndexOf("AddHocUsed=\"true\"") > 0)
            {
                doCommand(xmlMessages);
            }
            
            else
            {
                // Replaces the session with a message set so that it can be processed later.
                messageProcessor mpMessages = new messageProcessor(xmlMessages);
                doCommand(mpMessages);
            }
          
        }

        #endregion
        #region tcpListener

        private void tcpReceiver_onMessageReceived(string s)
        {
            processMessageSet(s);

        }

        #endregion
        #region Private Void Methods

        // Handle Announce and Delete messages here when Processing
        private void doCommand(messageProcessor mpMessages)
        {
            Classes.Messages.Message[] mMessages = mpMessages.MessageList;
            Classes.Messages.Message mCurrent;
            for (int i = 0; i < mMessages.Length; i++)
            {
                mCurrent = mMessages[i];
                switch (mCurrent.MessageType)
                {
                    case "Clean":
                        onCleanDeviceList();
                        break;
                    case "Devices":
                        AttachedDevices = mpMessages.MessageList.Length;
                        // update user interface
                        onNewDevice(mCurrent.getAttribute("DeviceName"));
                        Application.DoEvents();
                        break;
                    case "Announce":                        
                        msMusic.NetworkAddress = System.Net.IPAddress.Parse(mCurrent.getAttribute("IPAddress"));                        
                        ControllerState.ControllerConnectionState = ControllerConnectionState.Connected;
                        break;
                }
            }
        }
       
        /// <summary>
        /// Handling the XML messages as required
        /// </summary>
        /// <param name="xWorker"></param>
        private void doCommand(xmlWorker xWorker)
        {
            string command;

            command = xWorker.getElement.ChildNodes[0].Attributes["Action"].Value;
            
            switch (command)
            {
                case "Status":
                    xWorker.moveToChild();
                    xWorker.moveToChild();
                    DeviceState = xWorker;
                    
                    if (DeviceState.getAttribute("DeviceName") == SelectedDevice)
                        onNewStatus(this, EventArgs.Empty);
                    
                    break;
                case "Search":                    
                    onNewSearch(xWorker);
                    break;
            }

            Application.DoEvents();
        }
        
        /// <summary>
        /// Getting a device number from the xml string passed in to the function as a string
        /// </summary>
        /// <param name="sState"></param>
        /// <returns></returns>
        private DeviceState getDS(string sState)
        {
            DeviceState tmpState = Classes.Device.DeviceState.Disconnected;
            switch (sState)
            {
                case "0":
                    tmpState = Classes.Device.DeviceState.Disconnected;
                    break;
                case "1":
                    tmpState = Classes.Device.DeviceState.Connected;
                    break;    
                case "2":
                    tmpState = Classes.Device.DeviceState.Playing;
                    break;  
                case "3":
                    tmpState = Classes.Device.DeviceState.Paused;
                    break;    
                case "4":
                    tmpState = Classes.Device.DeviceState.Stopped;
                    break;
                default:
                    tmpState = Classes.Device.DeviceState.Disconnected;
                    break;                                
            }
            return tmpState;
        }

        internal void DeleteDevice()
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            m_mGen.Command("Delete");
            m_mGen.CommandData("DeviceName", SelectedDevice);

            // force update of device list
            m_mGen.Command("Devices", true);

            // update the deleted device
            this.getDeviceStatus(ref m_mGen);
            m_mGen.sendMessage();
        }

        internal void AddDevice(string deviceName, string networkAddress, string deviceType)
        {
            m_mGen.newMessage(msMusic.NetworkAddress, (int)DevicePort.Server, SelectedDevice);
            
            // announce the client on the network
            m_mGen.Command("AnnounceClient");
                m_mGen.CommandData("DeviceName", deviceName);
                m_mGen.CommandData("IPAddress", networkAddress);
                m_mGen.CommandData("DeviceFamily", "Player");
                m_mGen.CommandData("DeviceType", deviceType);
            
            // force update of device list
            m_mGen.Command("Devices", true);
            
            // update the new device
            this.getDeviceStatus(ref m_mGen, deviceName);
            this.SelectedDevice = deviceName;
            
            m_mGen.sendMessage();
        }
       
        #endregion

    }
}
