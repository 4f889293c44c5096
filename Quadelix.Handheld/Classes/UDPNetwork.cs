/*
 * Sends and receives single UDP datagrams of ASCII text. UDPSender opens a broadcast-enabled
 * socket per call, sends one message and closes the socket. UDPReceiver runs a lowest-priority
 * thread that binds the port, waits for one datagram, closes the socket and raises
 * onMessageReceived with the text. It repeats until stopListening clears the flag and closes the
 * socket to break the wait.
 */
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace Quadelix.Classes
{
    public class UDPSender
    {

        public UDPSender()
        {
        }

        public void BroadCast(string sMessage, int iPort)
        {
            System.Net.Sockets.Socket s = new System.Net.Sockets.Socket(
            System.Net.Sockets.AddressFamily.InterNetwork,
            System.Net.Sockets.SocketType.Dgram,
            System.Net.Sockets.ProtocolType.Udp);
            s.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                              System.Net.Sockets.SocketOptionName.Broadcast, 1);
            // ASCII encoding turns any non-ASCII character into '?' before sending.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(sMessage);
            // The ServerSearchAddress setting (app.config) takes the place of the broadcast when it
            // is set.
            string sTarget = System.Configuration.ConfigurationManager.AppSettings["ServerSearchAddress"];
            IPEndPoint ep = new IPEndPoint(string.IsNullOrEmpty(sTarget) ? IPAddress.Broadcast : IPAddress.Parse(sTarget), iPort);
            s.SendTo(data, ep);
            s.Close();
        }
    }

    public class UDPReceiver
    {
        private messageReceived m_mrOnMessageReceived;
        private int m_iPort;
        private Thread tudpListener;
        private Socket mSock;
        private bool bActive = true;

        #region Events

        public event messageReceived onMessageReceived
        {
            add
            {
                m_mrOnMessageReceived += value;
            }
            remove
            {
                m_mrOnMessageReceived -= value;
            }
        }
        #endregion

        public UDPReceiver(int Port)
        {
            m_iPort = Port;
        }

        public void listen()
        {
            tudpListener = new Thread(startListening);
            tudpListener.Priority = ThreadPriority.Lowest;
            tudpListener.Start();
        }

        private void startListening()
        {
            // One datagram a pass, in a loop rather than a call a message, so a long session does
            // not deepen the stack.
            while (bActive)
            {
                // A fresh socket is bound on each pass and closed after its datagram arrives, so
                // no socket is reused across messages.
                mSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                IPEndPoint tmpiep = new IPEndPoint(IPAddress.Any, m_iPort);
                EndPoint ep = tmpiep;

                mSock.Bind(tmpiep);
                byte[] data = new byte[1000];
                int recv;
                try
                {
                    recv = mSock.ReceiveFrom(data, ref ep);
                }
                catch (SocketException)
                {
                    // stopListening closes the socket under the waiting receive.
                    if (bActive)
                        throw;
                    return;
                }
                // The flag is checked again because stopListening may have run while the receive
                // was completing; the text is then dropped.
                if (bActive)
                {

                    string stringData = Encoding.ASCII.GetString(data, 0, recv);
                    mSock.Close();
                    // The handler runs on this listener thread, so subscribers that touch Windows
                    // Forms controls must marshal to the UI thread.
                    m_mrOnMessageReceived(stringData);
                }
            }
        }

        public void stopListening()
        {
            // The flag is cleared first so the receive loop can tell a shutdown from a socket
            // failure and return instead of rethrowing.
            bActive = false;
            try
            {
                mSock.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            // An unconnected socket refuses Shutdown; closing it ends the waiting receive and
            // frees the port.
            if (mSock != null)
                mSock.Close();
        }
    }
}
