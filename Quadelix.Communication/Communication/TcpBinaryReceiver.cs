/*
 * Listens on a TCP port, PCClientBinary unless another is given, and hands each accepted
 * connection's stream to subscribers without reading it. It keeps the latest accepted client so
 * callers can ask how many bytes are waiting.
 */
using System.Net.Sockets;
using System.Threading;

namespace Quadelix.Communication
{
    public delegate void BinaryMessageReceivedEventHandler(NetworkStream stream);
    public class TcpBinaryReceiver:TcpReceiver 
    {


        public event BinaryMessageReceivedEventHandler OnBinaryMessageReceived;
        private TcpClient _Client = null;

        private TcpClient TcpClient
        {
            get { return _Client; }
            set { _Client = value; }
        }

        public int BytesAvailable
        {
            get 
            { 
                int res = 0;
                // Returns 0 until a client has been accepted and while that client is
                // disconnected; each new accept replaces the client read here.
                if ((TcpClient!=null)&&(TcpClient.Connected)) res = TcpClient.Available;
                return res;
            }
        }

        public TcpBinaryReceiver() : base(DevicePort.PCClientBinary)
        {
        }

        public TcpBinaryReceiver(DevicePort port): base(port)
        {          
        }


        protected override void StartListening(object stateInfo)
        {
            base.StartListening(null);
            while (IsListening )
            {
                if (TcpListener.Pending())
                {
                    TcpClient = TcpListener.AcceptTcpClient();
                    NetworkStream stream = TcpClient.GetStream();
                    // The stream is neither read nor closed here, so the subscriber owns it; with
                    // no subscriber the connection stays open and unread.
                    if (OnBinaryMessageReceived != null)
                        OnBinaryMessageReceived(stream);
                }
                Thread.Sleep(20);
            }
        }


    }
}
