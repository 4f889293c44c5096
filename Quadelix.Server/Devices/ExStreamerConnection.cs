namespace Quadelix.Devices
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;

    ///<summary>
    /// Conection to the ex streamer system which communicates
    /// with the grid through serial connections
    /// </summary>
    public class ExStreamerConnection
    {
        /// <summary>
        /// Tcp LL Connection for connecting to remote systems
        /// </summary>
        private TcpClient _TcpClient;
        /// <summary>
        /// Networkstram for transmiting data between connections
        /// </summary>
        private NetworkStream _NetworkStream;
        /// <summary>
        /// Network Address of the exstreamer game system
        /// </summary>
        private IPAddress _ExStreamerAddress;
        /// <summary>
        /// TCP/IP port that the ExStreamer uses
        /// </summary>
        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }
        /// <summary>
        /// Read/Write stream for data between ExStreamer and Engine host
        /// </summary>
        public NetworkStream Stream
        {
            get
            {
                // The stream is opened lazily on first read; if the connect attempt fails the
                // field stays null and null is returned, with the failure only written to the
                // error log.
                if(_NetworkStream == null)
                    Connect();
                return _NetworkStream;
            }
        }

        /// <summary>
        /// current device state
        /// </summary>
        private DeviceState _DeviceState = DeviceState.Disconnected;
        /// <summary>
        /// Port number to connect with
        /// </summary>
        private int _Port = (int)Communication.DevicePort.ExStreamerTCP;

        /// <summary>
        /// Creates a new connection to the ExStreamer at the specified local network address
        /// </summary>
        /// <param name="ip">IP address of the connection</param>
        public ExStreamerConnection(System.Net.IPAddress ip)
        {
            _ExStreamerAddress = ip;
        }
        #region Properties
        /// <summary>
        /// Network Address of the exstreamer game system
        /// </summary>
        public IPAddress NetworkAddress
        {
            get { return _ExStreamerAddress; }
        }
        /// <summary>
        /// Device state
        /// </summary>
        public DeviceState State
        {
            get { return _DeviceState; }
            set { _DeviceState = value; }
        }
        #endregion

        /// <summary>
        /// Disconnects from the ExStreamer
        /// </summary>
        public void Disconnect()
        {
            // Any exception from the Stop command or the closes is swallowed, so the state below
            // is always set to Disconnected even if closing failed part way.
            try
            {
                // The Stop command and closing are skipped when already disconnected, so calling
                // this twice sends Stop only once.
                if (State != DeviceState.Disconnected)
                {
                    Quadelix.Devices.ExStreamerHardware.SendHWCommand("Stop", "", _ExStreamerAddress);
                    _NetworkStream.Close();
                    _TcpClient.Close();
                    // The next read of Stream connects again.
                    _NetworkStream = null;
                }
            }
            catch
            { }

            State = DeviceState.Disconnected;
        }

        /// <summary>
        /// Closes the connection to the ExStreamer
        /// </summary>
        public void Close()
        {
            Disconnect();
        }
        /// <summary>
        /// Establishes a connection to the ExStreamer
        /// </summary>
        public void Connect()
        {
            // Only a disconnected connection opens a new client; calling this while connected
            // keeps the existing client and stream.
            if (State == DeviceState.Disconnected)
            {
                try
                {
                    _TcpClient = new TcpClient();
                    _TcpClient.Connect(NetworkAddress, Port);
                    _NetworkStream = _TcpClient.GetStream();
                    // State becomes Connected only after both the TCP connect and GetStream
                    // succeed.
                    State = DeviceState.Connected;

                }
                catch (Exception e)
                {
                    Errors.ErrorLog.WriteToLog(e);
                    State = DeviceState.Disconnected;
                    // Stop is sent even though no link was made, so the device is told to halt
                    // after every failed attempt.
                    Quadelix.Devices.ExStreamerHardware.SendHWCommand("Stop", "", NetworkAddress);  // just to be safe
                    
                }

            }
        }

    }
}
