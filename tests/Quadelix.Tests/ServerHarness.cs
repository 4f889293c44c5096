using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading;
using Xunit;

namespace Quadelix.Tests
{
	/// <summary>The server's ports are the machine's, so its tests run one at a time.</summary>
	[CollectionDefinition("Server", DisableParallelization = true)]
	public class ServerCollection
	{
	}

	public static class Wait
	{
		/// <summary>Polls the condition until it holds, failing the test when it still does not after the seconds given.</summary>
		public static void Until(Func<bool> condition, int seconds = 20)
		{
			for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition() && DateTime.Now < end; )
				Thread.Sleep(50);
			Assert.True(condition());
		}
	}

	/// <summary>
	/// Runs the real Manager on 127.0.0.1 from the test folder (its Applocator.AppPath), starting
	/// from the Configuration.xml that the test gives, with the station stand-in on 18111.
	/// </summary>
	public sealed class Server : IDisposable
	{
		public static readonly string AppPath = Applocator.AppPath;
		static StationServer.StationServer stations;

		public Manager Manager { get; private set; }
		public string MusicFolder { get; private set; }

		/// <summary>
		/// Starts on a fresh configuration holding the devices given, with an empty music folder
		/// unless one is given.
		/// </summary>
		public Server(string devices = "", string musicFolder = null)
		{
			MusicFolder = musicFolder ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "music-" + Guid.NewGuid().ToString("N"))).FullName;
			foreach (string file in new[] { "Configuration.xml", "musiclibrary.xml", "RadioLibrary.xml", "err.log" })
				File.Delete(AppPath + file);
			File.WriteAllText(AppPath + "Configuration.xml", "<MasterConfiguration MinListeners=\"0\" MinBitRate=\"60\" MusicLibrary=\"" +
				MusicFolder + "\" RadioLibraryUpdated=\"" + DateTime.Now + "\">" + devices + "</MasterConfiguration>");
			Start();
		}

		public static void StartStations()
		{
			if (stations != null)
				return;
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "stations-" + Guid.NewGuid().ToString("N"))).FullName;
			File.WriteAllText(Path.Combine(folder, "stations.xml"),
				"<stations><station id='101' name='Loopback Rock' genre='Rock' br='128' lc='40' mt='audio/mpeg'/>" +
				"<station id='102' name='Quiet Rock' genre='Rock' br='32' lc='5' mt='audio/mpeg'/>" +
				"<station id='201' name='Lounge Jazz' genre='Jazz' br='128' lc='12' mt='audio/aacp'/>" +
				"<station id='301' name='Late Blues' genre='Blues' br='96' lc='8' mt='audio/mpeg'/></stations>");
			stations = new StationServer.StationServer(Path.Combine(folder, "stations.xml"), Mp3Files.WriteSilent(Path.Combine(folder, "loop.mp3"), 40));
			stations.Start(IPAddress.Loopback, 18111);
		}

		/// <summary>
		/// The settings that the server's app.config gives, pointing it at this machine. (Under
		/// Mono a test host's own config file does not reach them.)
		/// </summary>
		static Server()
		{
			Properties.Settings settings = Properties.Settings.Default;
			settings["LocalNetworkAddress"] = "127.0.0.1";
			settings["BroadcastAddress"] = "127.0.0.1";
			settings["Genres"] = "http://127.0.0.1:18111/sbin/newxml.phtml";
			settings["StationList"] = "http://127.0.0.1:18111/sbin/newxml.phtml?genre={0}";
			settings["StationPlaylist"] = "http://127.0.0.1:18111/sbin/shoutcast-playlist.pls?rn={0}&file=filename.pls";
		}

		void Start()
		{
			StartStations();
			typeof(DeviceConfigurationCollection).GetField("_Broker", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Manager = new Manager();
		}

		/// <summary>Closes the server and starts it again from what it saved.</summary>
		public void Restart()
		{
			Close();
			Start();
		}

		public string Configuration
		{
			get { return File.ReadAllText(AppPath + "Configuration.xml"); }
		}

		public string ErrorLog
		{
			get { return File.Exists(AppPath + "err.log") ? File.ReadAllText(AppPath + "err.log") : ""; }
		}

		void Close()
		{
			Manager.Close();
			// The announcement listener lets its port go on its own thread.
			for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Thread.Sleep(50))
			{
				try
				{
					using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
						probe.Bind(new IPEndPoint(IPAddress.Any, 9000));
					return;
				}
				catch (SocketException)
				{
				}
			}
		}

		public void Dispose()
		{
			Close();
		}
	}

	/// <summary>
	/// A controller on its own loopback address: it sends message sets to the server (TCP 2021,
	/// UDP 9000) and collects what the server sends to its port 2023.
	/// </summary>
	public sealed class FakeController : IDisposable
	{
		readonly TcpListener listener;
		readonly List<string> received = new List<string>();

		public FakeController(string address)
		{
			Address = address;
			listener = new TcpListener(IPAddress.Parse(address), 2023);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public string Address { get; private set; }

		void Accept()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
					{
						string message = reader.ReadToEnd();
						lock (received)
							received.Add(message);
					}
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public string MessageSet(string commands, string target = null)
		{
			return "<CommandSet SourceDevice=\"Controller\" SourceIP=\"" + Address + "\"" +
				(target == null ? "" : " Target=\"" + target + "\"") + ">" + commands + "</CommandSet>";
		}

		public static string Command(string action, params string[] data)
		{
			StringBuilder command = new StringBuilder("<Command Action=\"" + action + "\">");
			for (int i = 0; i < data.Length; i += 2)
				command.Append("<CommandData Type=\"" + data[i] + "\">" + SecurityElement.Escape(data[i + 1]) + "</CommandData>");
			return command.Append("</Command>").ToString();
		}

		public void Send(string commands, string target = null)
		{
			using (TcpClient client = new TcpClient())
			{
				client.Connect(IPAddress.Loopback, 2021);
				byte[] data = Encoding.ASCII.GetBytes(MessageSet(commands, target));
				client.GetStream().Write(data, 0, data.Length);
			}
		}

		/// <summary>Announces itself over UDP, as the handheld does, until the server answers.</summary>
		public void Announce()
		{
			Clear();
			byte[] data = Encoding.ASCII.GetBytes(MessageSet(Command("Announce", "DeviceName", "Controller", "IPAddress", Address)));
			using (UdpClient udp = new UdpClient())
			{
				for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && !Received.Any(m => m.Contains("Action=\"Announce\"")); )
				{
					udp.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 9000));
					Thread.Sleep(300);
				}
			}
		}

		public string[] Received
		{
			get { lock (received) return received.ToArray(); }
		}

		public void Clear()
		{
			lock (received)
				received.Clear();
		}

		/// <summary>The first message that satisfies the condition, waiting up to 20 s for it.</summary>
		public string WaitFor(Func<string, bool> condition)
		{
			for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(20))
			{
				string message = Received.FirstOrDefault(condition);
				if (message != null)
					return message;
			}
			throw new TimeoutException("No such message; received: " + string.Join("\n", Received));
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
