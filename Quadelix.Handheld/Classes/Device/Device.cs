using System.Net;
using Quadelix.Classes;

namespace Quadelix.Classes.Device
{
    /// <summary>
    /// A device on the music network: its name and its address
    /// </summary>
    public class Device
    {
        private string m_sDeviceName;
        private IPAddress m_ipNetworkAddress;

        public string DeviceName
        {
            get { return m_sDeviceName; }
            set { m_sDeviceName = value; }
        }

        public IPAddress NetworkAddress
        {
            get { return m_ipNetworkAddress; }
            set { m_ipNetworkAddress = value; }
        }
    }

    /// <summary>
    /// The general device states (uses to track the current state)
    /// In the current implementation, will only be used to track connections is the 
    /// client launched another device, which is not the one its connected to
    /// </summary>
    public enum DeviceState
    {
        Disconnected,
        Connected,
        Playing,
        Paused,
        Stopped
    }

    /// <summary>
    /// General device port enumeration
    /// </summary>
    public enum DevicePort
    {
        /// <summary>
        /// Each value is used as a port number, so changing one changes where the program connects
        /// or listens.
        /// </summary>
        Server = 2021,
        UDP = 9000,
        PCClient = 2023
    }

  
}
