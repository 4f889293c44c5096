using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;
using System.Globalization;

using GARTATRO.Utils;
using EvbeNix.Engine.Proxy;
using Org.Mentalis.Network.ProxySocket;

namespace EvbeNix.Engine
{
	/// <summary>
	/// Handles one stream session. It connects directly or through SOCKS5, sends a GET asking for
	/// ICY metadata and parses the reply header. It then queues received bytes as packets in the
	/// shared SyncBucket until the bucket is marked invalid or a socket error occurs.
	/// </summary>
	public class NetworkReceiverSync : IDisposable
	{
		private const string META_INT_ID = "icy-metaint:";
		private const string META_NAME = "icy-name:";
		private const string BIT_RATE = "icy-br:";
		/// <summary>
		/// In milliseconds. It applies to every Receive after connecting, the header read included;
		/// an expired wait throws SocketException and ends streaming.
		/// </summary>
		private const int TIMEOUT = 2000; // 2 seconds
		/// <summary>
		/// Limits how many header characters are read while waiting for the blank line that ends
		/// the header.
		/// </summary>
		private const int MAX_HEADER_SIZE = 65536;
		
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		private const string CODE_OK = "200 OK";
		private const string CODE_REDIRECT = "302 Found";
		
		public delegate void StreamEventHandler(object sender, StreamEventArgs e);

		public event StreamEventHandler StreamEvent;

		private string agent;
		private int metaInterval;
		private int bitRate;
		private string stationName;
		private string resource;
		private string originalSource;				// URL set by program
		private string name;
		private int port;
		private bool _IsSetup;
		private ProxyInfo proxyInfo;

		private Socket socket;
		private byte[] workSet;
		private SyncBucket bucket;

		public NetworkReceiverSync(string resource, string agent, SyncBucket bucket, ProxyInfo proxyInfo)
		{
			workSet = new byte[2048];
			this.resource = resource;
			this.agent = agent;
			this.proxyInfo = proxyInfo;

			this.bucket = bucket;

			// SetupResourceAndPort replaces resource with the path and query, so the URL as given is
			// kept here.
			originalSource = resource;			// Save this for later comparison
		}	// end NetworkReceiver::Constructor

		public string Resource
		{
			get { return resource; }
		}

		public string ServerName
		{
			get { return name; }
		}

		public int Port { 
			get { return port; }
		}

		public bool IsSetup 
		{ 
			get { return _IsSetup; } 
			private set { _IsSetup = value; }
		}

	
		/// <summary>
		/// Return the URL originally provided by the user.
		/// Used for distinguishing between user selected URLs
		/// and the actual answers from internet connections.
		/// </summary>
		public string OriginalSource
		{
			get { return originalSource; }
		}
	
		//---------------------------------------------------------------------------------
		public void Connect()
		{
			// Parsing runs only once, because afterwards resource holds only the path and query.
			// If the URL cannot be parsed, name stays null and IPAddress.Parse below throws
			// ArgumentNullException.
			if(!IsSetup) SetupResourceAndPort();

			socket = CreateSocket();

			IPAddress Address = null;
			
			try
			{
				Address = IPAddress.Parse(name);
			}
			catch(System.FormatException)
			{
				// An empty address list throws IndexOutOfRangeException, which FetchData reports
				// as an invalid resource.
				Address = Dns.GetHostEntry(name).AddressList[0];
			}
			catch(System.ArgumentNullException)
			{
				OnStreamEvent(new StreamEventArgs(StreamOperationType.ConnectError, "Invalid URL provided."));
				return;
			}
			
			if(proxyInfo == null)
			{
				socket.Connect(new IPEndPoint(Address, port));
			}
			else
			{
				((ProxySocket)socket).Connect(new IPEndPoint(Address, port));
			}
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, TIMEOUT);
			Trace.WriteLine(DateTime.Now.ToLongTimeString() + " NR\tConnected with rec. timeout " + TIMEOUT.ToString(CultureInfo.InvariantCulture) + "\t" + DateTime.Now.ToString(CultureInfo.InvariantCulture));

			// resource is now the path and query; name goes into the Host header.
			NegotiateTransfer(resource, name);
			Trace.WriteLine(DateTime.Now.ToLongTimeString() + " NR\tStation: " + stationName + ", bitrate: " + bitRate + "\t" + DateTime.Now.ToString(CultureInfo.InvariantCulture) );
		}	// end Connect()


		//---------------------------------------------------------------------------------
		public void FetchData()
		{
			int segment = 0;
			

			try
			{
				// Listeners see Connecting first, then ConnectError or Streaming. Exceptions other
				// than the two caught here leave this method, such as a FormatException from a
				// non-numeric icy-metaint.
				OnStreamEvent(new StreamEventArgs(StreamOperationType.Connecting, ""));
				Connect();		
			}
			catch(SocketException e)
			{

				OnStreamEvent(new StreamEventArgs(StreamOperationType.ConnectError, e.Message));
				Trace.WriteLine(DateTime.Now.ToLongTimeString() + " NR\tException in connection: " + e.Message + "\t" + DateTime.Now.ToString(CultureInfo.InvariantCulture) );
				
				return;
			}
			catch(IndexOutOfRangeException e)
			{
				OnStreamEvent(new StreamEventArgs(StreamOperationType.ConnectError, "Invalid resource or URL"));
				Trace.WriteLine(DateTime.Now.ToLongTimeString() + " NR\tIndex out of range in connect: " + e.Message + "\t" + DateTime.Now.ToString(CultureInfo.InvariantCulture));

				return;
			}
		
			try
			{
				OnStreamEvent(new StreamEventArgs(StreamOperationType.Streaming, ""));
				// A redirect or non-200 reply has already cleared IsValid, so this loop never
				// starts in that case. Otherwise it runs until a consumer clears IsValid or a
				// SocketException occurs, a server that closes the stream among them.
				while(bucket.IsValid)
				{
					int bytesReceived = socket.Receive(workSet, 0, workSet.Length, SocketFlags.None);
					if(bytesReceived == 0)
						throw new SocketException((int)SocketError.ConnectionReset);
					// Copies only the bytes received, so each packet owns its data while workSet
					// is reused.
					byte[] newArray = new byte[bytesReceived];
					Buffer.BlockCopy(workSet, 0, newArray, 0, bytesReceived);

					// Past 4000 packets the oldest is dequeued and dropped. With 2048-byte reads
					// this keeps the queue to roughly 8 MB.
					if(bucket.QueueLength > 4000)
						bucket.PourBucket();
					
					bucket.FillBucket(new Packet(segment, metaInterval, newArray));
					Trace.WriteLine(DateTime.Now.ToLongTimeString() + " NR\tBucket filled\t" + DateTime.Now.ToString(CultureInfo.InvariantCulture));
				}
			}
			catch(SocketException e)
			{
				Trace.WriteLine(DateTime.Now.ToLongTimeString() + " NR\tI think we have exception boyz: " + e.Message + "\t" + DateTime.Now.ToString(CultureInfo.InvariantCulture));

				// Clearing IsValid also pulses a consumer blocked in PourBucket.
				bucket.IsValid = false;

				OnStreamEvent(new StreamEventArgs(StreamOperationType.StreamError, "Streaming exception: " + e.Message, e));
			}
			finally
			{
				if(socket != null)
				{
					if(socket.Connected)
						socket.Shutdown(SocketShutdown.Both);
					else
						socket.Close();

					// With the field cleared, Dispose will not touch this socket again.
					socket = null;
				}
			}

			segment++;
		}	// end FetchData()


		#region Connection Methods
		//---------------------------------------------------------------------------------
		private Socket CreateSocket()
		{
			if(proxyInfo == null)
			{
				return new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
			}
			else
			{
				ProxySocket proxySocket = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				// ProxyIP must be a numeric address; a host name makes IPAddress.Parse throw
				// FormatException.
				proxySocket.ProxyEndPoint = new IPEndPoint(IPAddress.Parse(proxyInfo.ProxyIP), proxyInfo.ProxyPort);
				proxySocket.ProxyUser = proxyInfo.Username;
				proxySocket.ProxyPass = proxyInfo.Password;
				proxySocket.ProxyType = Org.Mentalis.Network.ProxySocket.ProxyType.Socks5;

				return proxySocket;
			}
		}	// end CreateSocket()

		
		//---------------------------------------------------------------------------------
		private void SetupResourceAndPort()
		{
			try
			{
				Uri tempUri = new Uri(resource);

				name = tempUri.DnsSafeHost;
				port = tempUri.Port;
				resource = tempUri.PathAndQuery;

				IsSetup = true;
			}
			catch(UriFormatException)
			{
				// We do not care here, this is just to determine whether Uri
				// exception was raised or not, we must set it to false
				// since this means that it must be resolved differently.
				IsSetup = false;
			}
		}	// end SetupResourceAndPort()

		
		//---------------------------------------------------------------------------------
		private void NegotiateTransfer(string resource, string name)
		{
			//Send message to socket
			byte[] sendBytes = MakeGetRequest(resource, name);
			socket.Send(sendBytes, 0, sendBytes.Length, SocketFlags.None);
			
			//Get response message
			byte[] headerBytes = new byte[1024];
			StringBuilder headerString = new StringBuilder();

			int bytesReceived = 0;

			// Read until the end of the HTTP header
			while(headerString.ToString().IndexOf("\r\n\r\n") == -1)
			{
				bytesReceived = socket.Receive(headerBytes, 0, headerBytes.Length, SocketFlags.None);
				// Zero bytes means the server closed the connection before the header ended.
				if(bytesReceived == 0)
					throw new SocketException((int)SocketError.ConnectionReset);

				// Latin-1 decoding yields one char per byte and gives each byte back unchanged, so
				// char offsets below match byte offsets and audio after the header stays intact.
				headerString.Append(Latin1.GetString(headerBytes,0,bytesReceived));

				// The limit is checked only after it is exceeded, so a header ending inside the
				// last chunk is still accepted.
				if(headerString.Length > MAX_HEADER_SIZE && headerString.ToString().IndexOf("\r\n\r\n") == -1)
					throw new SocketException((int)SocketError.MessageSize);
			}

			//messageReceived now has the completed HTTP Message
			string messageReceived = headerString.ToString();

			// this needs to be interpreted
			InterpretResponse(messageReceived);

			// check to see if remaining bytes after carriage return - if so
			// then this part of the byte array belongs to packet[0]
			if(!messageReceived.EndsWith("\r\n\r\n"))
			{
				// Example: with 300 chars received and the blank line at index 96, chars 100 to
				// 299 (200 bytes) become packet 0.
				int carriageIndex = messageReceived.IndexOf("\r\n\r\n");

				// now pull the bytes following carriage returns, and put them in packet 0
				if(carriageIndex != -1 && carriageIndex != messageReceived.Length - 4)
				{
					bucket.FillBucket(new Packet(0, metaInterval, Latin1.GetBytes(messageReceived.ToCharArray(), carriageIndex + 4, headerString.Length - carriageIndex - 4)));
				}
			}
		}	// end NegotiateTransfer()

		//---------------------------------------------------------------------------------
		private void InterpretResponse(string response)
		{
			// The first line is the status line. Matching a substring accepts both "HTTP/1.0 200
			// OK" and "ICY 200 OK".
			string code = Utils.ParseString(response, "", "\r\n");

			if(code.IndexOf(CODE_OK) != -1)
			{
				SetTransmitVars(response);
			}
			else if(code.IndexOf(CODE_REDIRECT) != -1)
			{
				bucket.IsValid = false;

				// The listener gets the Location value; this class does not follow the redirect
				// itself.
				OnStreamEvent(new StreamEventArgs(StreamOperationType.ConnectRedirect, Utils.ParseString(response, "Location: ", "\r\n")));
			}
			else
			{
				bucket.IsValid = false;
				OnStreamEvent(new StreamEventArgs(StreamOperationType.ConnectError, code));
			}
		}
		
		//---------------------------------------------------------------------------------
		private byte[] MakeGetRequest(string resource, string ipHost)
		{
			resource = "GET " + resource + " HTTP/1.0\r\n";

			resource = resource + "Host: " + ipHost + "\r\n";	
			
			resource = resource + "User-Agent: " + agent + "\r\n";
			resource += "Accept: */*\r\n";
			// Asks the server to interleave metadata every icy-metaint bytes; that value is read
			// into metaInterval.
			resource += "Icy-MetaData:1\r\n";
			resource += "Connection: close\r\n";
			resource += "\r\n";

			return Encoding.ASCII.GetBytes(resource);
		}	// end MakeGetRequest()

		#endregion


		/// <summary>
		/// Check the info in the header for desired vars.
		/// </summary>
		//---------------------------------------------------------------------------------
		private void SetTransmitVars(string receivedMessage)
		{
			// Metainterval
			string tempStr = Utils.ParseString(receivedMessage, META_INT_ID, "\r\n");
			
			// When the header is absent, 0 is stored.
			if(tempStr.Length != 0)
				metaInterval = Convert.ToInt32(tempStr, CultureInfo.InvariantCulture);
			else
				metaInterval = 0;
			
			// Listeners receive IcyInterval, StationName and BitRate in that order, before any
			// packet is queued.
			OnStreamEvent(new StreamEventArgs(StreamOperationType.IcyInterval, metaInterval.ToString(CultureInfo.InvariantCulture)));
			

			// Station name
			stationName = Utils.ParseString(receivedMessage, META_NAME, "\r\n");
			OnStreamEvent(new StreamEventArgs(StreamOperationType.StationName, stationName));
			

			// Bitrate
			tempStr = Utils.ParseString(receivedMessage, BIT_RATE, "\r\n");

			if(tempStr.Length != 0)
				bitRate = Convert.ToInt32(tempStr, CultureInfo.InvariantCulture);
			else
				bitRate = 0;

			OnStreamEvent(new StreamEventArgs(StreamOperationType.BitRate, bitRate.ToString(CultureInfo.InvariantCulture)));
		}	// end SetTransmitVars()

		//---------------------------------------------------------------------------------
		#region Disposing NetworkReceiver
		public void Dispose()
		{
		  Dispose(true);
		  GC.SuppressFinalize(this);
		}
		
		//---------------------------------------------------------------------------------
		~NetworkReceiverSync()
		{
		  Dispose(false);
		}
		
		//---------------------------------------------------------------------------------
		protected virtual void Dispose(bool disposing)
		{
		  if(disposing)
		  {
			  if(socket != null)
			  {
				  socket.Close();
				  socket = null;
			  }
		  }
		}
		#endregion Dispose
		
		//---------------------------------------------------------------------------------
		protected void OnStreamEvent(StreamEventArgs args)
		{
			// Handlers run synchronously on the thread that calls FetchData.
			if(StreamEvent != null)
			{
				StreamEvent(this, args);
			}
		}
	}	// end NetworkReceiverSync
}
