using System;

using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Text;

namespace Quadelix.Communication
{
	public class UdpReceiver : IpReceiver
	{
		#region Events
		public event MessageReceivedEventHandler OnMessageReceived;
		#endregion

		#region Fields
		private Socket _Socket;
		#endregion

		#region Properties

		protected Socket sock
		{
			get {return _Socket;}
			set {_Socket = value;}
		}
		#endregion

		#region Constructors
		public UdpReceiver(DevicePort port):base(port)
		{
		}
		#endregion

		#region Working Methods
		public override void Listen()
		{
			this.Listen("UdpListener");
		}

		protected override void StartListening(object stateInfo)
		{
			base.StartListening(stateInfo);

			this.sock  = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			IPEndPoint ipep = new IPEndPoint(IPAddress.Any,Port);
			EndPoint ep = ipep;

			sock.Bind( ep );

			// One buffer is reused for every datagram, so each one is turned into text before the
			// next receive.
			byte[] data = new byte[ sock.ReceiveBufferSize];

            try
            {
                while(this.IsListening)
                {
                    //Blocking code is wrapped in use of Poll() so the loop can
                    //check whether it should stop listening.
                    int bytesReceived=0;
					// Poll waits 100 microseconds, so the loop rechecks IsListening many times a
					// second instead of blocking in ReceiveFrom.
					if ( sock.Poll( 100, SelectMode.SelectRead ) )
						bytesReceived = sock.ReceiveFrom(data, ref ep);
                    if (bytesReceived>0)
                    {
                        // ASCII decoding turns any byte above 127 into '?'.
                        string sReceivedData = Encoding.ASCII.GetString(data, 0, bytesReceived);

                        // Track incoming data
						Monitor.Transmit(sReceivedData);

						// Copying the handler to a local keeps an unsubscribe between the check
						// and the call from leaving it null.
						MessageReceivedEventHandler handler = OnMessageReceived;
						if (handler != null)
							handler(sReceivedData);
					}
                }

                // Reached only when the loop ends because IsListening was cleared.
                sock.Close();
                sock.Dispose();
            }
            catch(SocketException se)
            {
                //If we have been told to stop listening then do not carry
                //out the following code!
                if (this.IsListening)
                {
                    // While still listening, a socket error is logged and listening restarts with
                    // a new socket.
                    Errors.ErrorLog.WriteToLog(se);
                    // The old socket is closed first, so the new one can bind the port.
                    sock.Close();
                    //Start listening again...
					this.StartListening(null);
                }
            }
		}


		#endregion
	}


}
