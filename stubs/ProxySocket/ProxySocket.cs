// Stand-in for Org.Mentalis.Network.ProxySocket (not served by a registry): a socket that opens
// its connection through a SOCKS5 proxy (RFC 1928, user name / password per RFC 1929).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Org.Mentalis.Network.ProxySocket
{
	/// <summary>
	/// Only SOCKS5 is defined here, and every Connect goes through the proxy. The Mentalis
	/// library's ProxySocket also offers HTTPS and SOCKS4 proxies and a direct connection.
	/// </summary>
	public enum ProxyType
	{
		Socks5
	}

	public class ProxySocket : Socket
	{
		public ProxySocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
			: base(addressFamily, socketType, protocolType)
		{
		}

		public IPEndPoint ProxyEndPoint { get; set; }
		public string ProxyUser { get; set; }
		public string ProxyPass { get; set; }
		public ProxyType ProxyType { get; set; }

		/// <summary>
		/// Connects to the proxy, then asks it to connect on to remoteEP.
		/// </summary>
		public new void Connect(EndPoint remoteEP)
		{
			IPEndPoint target = (IPEndPoint)remoteEP;
			base.Connect(ProxyEndPoint);

			bool withLogin = !string.IsNullOrEmpty(ProxyUser);
			Send(withLogin ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
			byte[] choice = ReceiveExactly(2);
			if (choice[0] != 5 || choice[1] == 0xFF)
				throw new SocketException((int)SocketError.ConnectionRefused);
			if (choice[1] == 2)
				Login();

			byte[] address = target.Address.GetAddressBytes();
			byte[] request = new byte[6 + address.Length];
			request[0] = 5;		// version
			request[1] = 1;		// CONNECT
			request[3] = (byte)(address.Length == 4 ? 1 : 4);
			Buffer.BlockCopy(address, 0, request, 4, address.Length);
			request[request.Length - 2] = (byte)(target.Port >> 8);
			request[request.Length - 1] = (byte)target.Port;
			Send(request);

			byte[] reply = ReceiveExactly(4);
			if (reply[1] != 0)
				throw new SocketException((int)SocketError.ConnectionRefused);
			int boundLength = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : ReceiveExactly(1)[0];
			ReceiveExactly(boundLength + 2);
		}

		private void Login()
		{
			byte[] user = Encoding.ASCII.GetBytes(ProxyUser ?? "");
			byte[] pass = Encoding.ASCII.GetBytes(ProxyPass ?? "");
			byte[] request = new byte[3 + user.Length + pass.Length];
			request[0] = 1;
			request[1] = (byte)user.Length;
			Buffer.BlockCopy(user, 0, request, 2, user.Length);
			request[2 + user.Length] = (byte)pass.Length;
			Buffer.BlockCopy(pass, 0, request, 3 + user.Length, pass.Length);
			Send(request);
			if (ReceiveExactly(2)[1] != 0)
				throw new SocketException((int)SocketError.ConnectionRefused);
		}

		private byte[] ReceiveExactly(int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = Receive(buffer, read, count - read, SocketFlags.None);
				if (n == 0)
					throw new SocketException((int)SocketError.ConnectionRefused);
				read += n;
			}
			return buffer;
		}
	}
}
