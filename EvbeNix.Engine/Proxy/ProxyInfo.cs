/*
 * Holds the proxy address, port and credentials that NetworkReceiverSync uses to set up a SOCKS5
 * ProxySocket.
 */
namespace EvbeNix.Engine.Proxy
{
	public class ProxyInfo
	{
		#region Properties
		/// <summary>
		/// Read with IPAddress.Parse when the socket is created, so this must be a numeric address
		/// rather than a host name.
		/// </summary>
		public string ProxyIP
		{
			get { return proxyIP; }
			set { proxyIP = value; }
		}
		
		public int ProxyPort
		{
			get { return proxyPort; }
			set { proxyPort = value; }
		}
		
		public string Username
		{
			get { return username; }
			set { username = value; }
		}
		
		public string Password
		{
			get { return password; }
			set { password = value; }
		}
		#endregion

		string proxyIP;
		int proxyPort;
		string username;
		string password;


		public ProxyInfo(string ip, int port, string username, string password)
		{
			ProxyIP = ip;
			proxyPort = port;
			Username = username;
			Password = password;
		}
	}
}
