/*
 * Sends ASCII text or raw bytes as UDP datagrams, either broadcast to the BroadcastAddress setting
 * or sent to one address, and opens and disposes a socket on each call. The broadcast overloads
 * funnel into the four-argument one. That overload splits a message too large for the socket's
 * send buffer into several datagrams when allowed. It can also repeat the message through Monitor,
 * which sends it once more with monitoring turned off. The Monitor class keeps one process-wide
 * monitor address, forwards text to it over TCP, and forgets it after a failed send.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Quadelix.Properties;

namespace Quadelix.Communication
{
    public static class UdpSender
    {

        #region Methods

        public static void BroadCast(string message, int port)
        {
            BroadCast(message,port,false);
        }
        public static void Monitor(string message, int port, bool manageBuffer)
        {
            BroadCast(message,port,manageBuffer,false);
        }
        public static void BroadCast(string message, int port, bool manageBuffer)
        {
            // Monitoring follows the IPMonitor setting, read again on each call.
            BroadCast(message,port, manageBuffer, new Settings().IPMonitor);

        }
        /// <summary>
        /// Sends the ASCII bytes to the BroadcastAddress setting, split into several datagrams when
        /// manageBuffer allows.
        /// </summary>
        public static void BroadCast(string message, int port, bool manageBuffer, bool enableMonitoring)
        {

            Socket udpClient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udpClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            byte[] sendbuf = Encoding.ASCII.GetBytes(message);
            IPEndPoint targetSocket = new IPEndPoint(IPAddress.Parse(Settings.Default.BroadcastAddress), port);
            int currentBufferLoc = 0;
            // Without manageBuffer, an oversized message is refused with an exception before
            // anything is sent.
            if ((sendbuf.Length > udpClient.SendBufferSize) && (!manageBuffer))
            {
                throw new Exception("Datagram message is larger than Send buffer.  Please use manage buffer overload in UdpSender");
            }
            else
            {
                // An empty message skips the loop and sends no datagram.
                while (currentBufferLoc < sendbuf.Length)
                {
                    // Chunk size is the whole message when it fits the send buffer. Otherwise it
                    // is SendBufferSize minus 50 while more than a buffer's worth remains, and
                    // then the remainder. For example, 20000 bytes with an 8192-byte buffer go out
                    // as 8142, 8142, then 3716 bytes.
                    int datagramSendBuffer = sendbuf.Length;
                    if (udpClient.SendBufferSize < datagramSendBuffer)
                        if ((datagramSendBuffer - currentBufferLoc) > udpClient.SendBufferSize)
                            datagramSendBuffer = udpClient.SendBufferSize - 50;
                        else
                            if (udpClient.SendBufferSize > (datagramSendBuffer - currentBufferLoc))
                                datagramSendBuffer -= currentBufferLoc;
                    byte[] sendnow = new byte[datagramSendBuffer];
                    try
                    {
                        Array.ConstrainedCopy(sendbuf, currentBufferLoc, sendnow, 0, datagramSendBuffer);
                        udpClient.SendTo(sendnow, targetSocket);
                    }
                    catch (Exception E)
                    {
                        StringBuilder err = new StringBuilder();
                        err.Append("currentBufferLoc:  "); err.Append(currentBufferLoc.ToString());
                        err.Append("  datagramSendBuffer: "); err.Append(datagramSendBuffer.ToString());
                        err.Append(" sendnow length: "); err.Append(sendnow.Length.ToString());
                        // ASCII encoding gives one byte per character, so byte offsets also index
                        // the message string.
                        err.Append(" messagedata:  "); err.Append(message.Substring(currentBufferLoc, datagramSendBuffer));
                        throw new Exception(err.ToString(), E);
                    }
                    currentBufferLoc += datagramSendBuffer;

                }

            }

            udpClient.Close();
            udpClient.Dispose();

            // Monitor calls back into this method with monitoring off, so the repeat happens only
            // once.
            if (enableMonitoring)
                Monitor(message, port, manageBuffer);

        }

        /// <summary>
        /// Sends one datagram, without the broadcast option and without any size check.
        /// </summary>
        public static void SendTo(string message, int port, IPAddress targetIPAddress)
        {

            Socket udpClient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            byte[] sendbuf = Encoding.ASCII.GetBytes(message);
            IPEndPoint targetSocket = new IPEndPoint(targetIPAddress, port);
            udpClient.SendTo(sendbuf, targetSocket);
            udpClient.Close();
            udpClient.Dispose();
        }
        public static void SendTo(byte[] messageData, int port, IPAddress targetIPAddress)
        {

            Socket udpClient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            IPEndPoint targetSocket = new IPEndPoint(targetIPAddress, port);
            udpClient.SendTo(messageData, targetSocket);
            udpClient.Close();
            udpClient.Dispose();
        }


        #endregion



    }

    public class Monitor
    {
        /// <summary>
        /// A single shared instance read by the static Transmit method; assigning ActiveMonitor
        /// chooses where monitoring text goes.
        /// </summary>
        private static Monitor _Monitor = null;
        private string _IpAddress;

        public static Monitor ActiveMonitor
        {
            get { return Monitor._Monitor; }
            set { Monitor._Monitor = value; }
        }

        public Monitor(string ipAddress)
        {
            this._IpAddress = ipAddress;
        }

        internal string IpString
        {
            get { return _IpAddress; }
        }

        public static void Transmit(string message)
        {
            if (Monitor._Monitor != null && new Settings().IPMonitor)
            {
                try
                {
                    TcpSender.Send(message, IPAddress.Parse(Monitor._Monitor.IpString), DevicePort.Monitoring, false, false);
                }
                catch
                {
                    // Any send failure drops the monitor, so later calls send nothing until
                    // ActiveMonitor is set again.
                    Monitor._Monitor = null;
                }
            }
        }
    }
}
