using System;
using System.Net;
using System.Net.Sockets;

namespace Quadelix.Communication
{
	/// <summary>
	/// Maintains a Connection to a device, connecting on the first send.
	/// </summary>
	public class TcpBinarySender : ITcpBinarySender, IDisposable
	{
		#region Fields
		private TcpClient _TcpClient;
		private NetworkStream _NetworkStream;
		private IPAddress _IpAddress;
		private bool _Closed = false;
		private DevicePort _Port;
		#endregion

		#region Properties
		public IPAddress IpAddress
		{
			get { return _IpAddress; }
			private set { _IpAddress = value; }
		}
		public bool IsClosed
		{
			get { return _Closed;}
		}

		public DevicePort Port
		{
			get { return _Port; }
			private set { _Port = value; }
		}

		private NetworkStream NetworkStream
		{
			get {return _NetworkStream;}
			set {_NetworkStream = value;}
		}

		private TcpClient TcpClient
		{
			get {return _TcpClient;}
			set {_TcpClient = value;}
		}
		#endregion

		#region Constructors

		public TcpBinarySender(IPAddress ipAddress, DevicePort port)
		{
			this.IpAddress = ipAddress;
			this.Port = port;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Sends a byte stream via the current tcpClient
		/// </summary>
		public bool Send(byte[] bytes)
		{
			bool success = false;
			try
			{
				// A connection is opened only when there is no writable stream. Otherwise the
				// existing connection is reused across sends.
				if (NetworkStream==null || ! NetworkStream.CanWrite)
				{
					// A client that is not connected is replaced rather than reconnected.
					if(TcpClient == null || ! TcpClient.Connected)
					{
						TcpClient = new TcpClient();
						// A small send buffer (the Windows default) keeps sends to the device's
						// pace; a buffer that grows would take whole tracks ahead of playing.
						TcpClient.SendBufferSize = 8192;
					}

					// The DevicePort enum's numeric value is used as the TCP port number.
					TcpClient.Connect(IpAddress, Convert.ToInt32(Port));
					NetworkStream = TcpClient.GetStream();

				}

				if (NetworkStream != null && NetworkStream.CanWrite)
				{
					NetworkStream.Write(bytes,0,bytes.Length);
					success = true;
				}
				else
					success = false;
			}
			catch (Exception)
			{
				// Any failure, including a failed connect, closes the stream and client and
				// reports false instead of throwing.
				success = false;
				this.Close();
			}

			return success;
		}

		/// <summary>
		/// Closes the currently open NetworkStream and TcpClient
		/// for the current TcpBinary.
		/// Errors while closing are logged and the close carries on.
		/// </summary>
		/// <returns></returns>
		public bool Close()
		{
			//Close activeNetworkStream first
			if(NetworkStream==null||NetworkStream.CanRead==false)
			{ NetworkStream=null; }
			else if (NetworkStream!=null && NetworkStream.DataAvailable==false)
			{
				try
				{
					//Close with delay
					this.NetworkStream.Close(100);
				}
				catch(Exception e)
				{
					Errors.ErrorLog.WriteToLog(new Exception( "Failed to close NetworkStream in TCPBinary.Close",e));
				}
			}

			if (TcpClient != null)
			{
				try{ TcpClient.Close();}
				catch (Exception e)
				{
					Errors.ErrorLog.WriteToLog(new Exception("Failed to close TcpClient in TCPBinary.Close",e) );
				}
			}

			// Marked closed even if closing failed, because both failures are only logged.
			this._Closed = true;
			return this.IsClosed;
		}

		protected virtual void Dispose( bool disposeAllResources )
		{
			if( disposeAllResources )
			{
				if( NetworkStream != null )
					NetworkStream.Dispose();
				if(TcpClient != null)
					TcpClient.Close();
			}
		}

		public void Dispose()
		{
			// This object will be cleaned up by the Dispose method.
			// Call GC.SupressFinalize to take this object off the finalization
			// queue and prevent finalization code for this object
			// from executing a second time.
			Dispose( true );
			GC.SuppressFinalize(this);
		}
		#endregion
	}
	
}
