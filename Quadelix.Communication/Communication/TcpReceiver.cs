/*
 * Polling TCP listeners. TcpReceiver binds a listener to the local network address and its port
 * and starts it in the constructor, and StopListening also stops that listener. TcpAsciiReceiver
 * loops while listening, accepts each pending connection, reads it to the end as text, and closes
 * it. It then passes the text to subscribers, first broadcasting a copy to the monitoring port
 * when the IPMonitor setting is on.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Quadelix.Errors;
namespace Quadelix.Communication
{
    #region TcpReceiver Class
    public class TcpReceiver : IpReceiver
    {
        private TcpListener _TcpListener;
        protected TcpListener TcpListener
        {
            get { return _TcpListener; }
            set { _TcpListener = value; }
        }

        private bool _IsStarted = false;
        protected bool IsStarted
        {
            get { return _IsStarted; }
        }

        public TcpReceiver(DevicePort port):base(port)
        {
            // The listener is bound and started here, so the port is taken as soon as an instance
            // exists, before any listening loop runs.
            TcpListener = new System.Net.Sockets.TcpListener(IPAddress.Parse(Applocator.LocalNetworkAddress), Port);
            TcpListener.Start();
            _IsStarted = true;
        }

        public override void StopListening()
        {
            base.StopListening();
            if (TcpListener != null)
                TcpListener.Stop();
        }

    }
    #endregion

    #region Tcp Ascii Receiver Class
    public delegate void MessageReceivedEventHandler(string s);
    public class TcpAsciiReceiver : TcpReceiver
    {
        public TcpAsciiReceiver(DevicePort port): base (port)
        {         
        }
        public event MessageReceivedEventHandler OnMessageReceived;
        protected override void StartListening(object stateinfo)
        {
            base.StartListening(null);
            while (IsListening)
            {
                // Checking Pending before accepting keeps the loop from blocking, so each pass
                // gets back to the IsListening check.
                if (TcpListener.Pending())
                {
                    TcpClient Client = TcpListener.AcceptTcpClient();
                    NetworkStream stream = Client.GetStream();
                    StreamReader reader = new StreamReader(stream);
                    string sData = null;
                    try
                    {
                        // Reads until the sender closes its side; a read failure leaves the text
                        // null, and null is still passed to subscribers.
                        sData = reader.ReadToEnd();

                    }
                    catch { }

                    reader.Close();
                    stream.Close();
                    Client.Close();
                    if (OnMessageReceived != null)
                    {
                        if (new Quadelix.Properties.Settings().IPMonitor)
                            UdpSender.Monitor(sData, (int)DevicePort.Monitoring, true);
                        OnMessageReceived(sData);
                    }
                }              
                Thread.Sleep(20);
            }
        }
    }

    #endregion


}
