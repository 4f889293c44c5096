/*
 * The top-level music server device. It broadcasts its presence over UDP, owns the music library
 * that answers searches and rebuilds, and raises an event when device information is requested.
 * ActivateLibrary must run before Reload, Search, RebuildLibrary or Close, since each of these
 * uses MusicLibrary directly.
 */
using System;
using System.Net;
using Quadelix.Errors;
using Quadelix.Communication;
using Quadelix.Library;


namespace Quadelix.Devices
{
	public class MusicServer : Device
	{
        private LibraryManager _MusicLibrary;

		public event EventHandler OnRequestDeviceInformation;

		internal LibraryManager MusicLibrary
		{
			get { return _MusicLibrary; }
			set { _MusicLibrary = value; }
		}

		public MusicServer(DeviceConfiguration configuration) : base(configuration)
        {
            // These fixed values are set after the base constructor has run.
            this.DeviceName = "Music Server";
            this.DeviceType = "MusicServer";
        }

		public static void Find()
		{
            // The local network address is used both as the announced name and as the IP.
            string deviceIP = Library.Applocator.LocalNetworkAddress;
            Find(deviceIP);
		}

        public static void Find(string deviceName)
        {
            string deviceIP = Library.Applocator.LocalNetworkAddress;
            try
            {
                MessageGenerator xMessage = MessageGenerator.Sender;
                // Broadcasts one AnnounceClient datagram on the UDP port that describes the sender
                // as a Player-family PCClient. Any failure is logged and swallowed.
                xMessage.NewMessage(IPAddress.Broadcast, DevicePort.Udp, deviceIP, "SERVER");
                xMessage.Command("AnnounceClient");
                xMessage.CommandData("DeviceFamily", "Player");
                xMessage.CommandData("DeviceName", deviceName);
                xMessage.CommandData("IPAddress", deviceIP);
                xMessage.CommandData("DeviceType", "PCClient");
                xMessage.SendMessage(MessageType.Udp);
            }
            catch (Exception er)
            {
                ErrorLog.WriteToLog(er);
            }
        }
		
		/// <summary>
		/// Activate the music library
		/// </summary>
		public void ActivateLibrary()
		{
            MusicLibrary = new LibraryManager();
		}

        /// <summary>
        /// Reload the music library, useful if the MusicFolder configuration parameter has been changed
        /// </summary>
        public void Reload()
        {
            MusicLibrary.Reload();
        }

		public void Search(string query, string sortType, string sourceIP)
		{
			string result = MusicLibrary.Search(query, sortType);
			// The result goes back over TCP to the requester's PCClient port; IPAddress.Parse
			// throws on a malformed sourceIP.
			Communication.TcpSender.Send(result, IPAddress.Parse(sourceIP), Devices.DevicePort.PCClient);
        }

        public void RebuildLibrary(string newLibraryPath, string minBitRate, string minListeners)
        {
            MusicLibrary.RebuildLibrary(newLibraryPath, minBitRate, minListeners);
        }

        public override void Close()
        {
            // release the base class
            base.Close();

            // release the library resources
            MusicLibrary.Close();

        }

        public void RequestDeviceInformation()
        {
            // With no subscriber this does nothing; otherwise the sender is this server and the
            // arguments are empty.
            if (OnRequestDeviceInformation != null)
                OnRequestDeviceInformation(this, EventArgs.Empty);
        }
	}
}
