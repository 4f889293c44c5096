// Stand-in for the internet radio station directory and its stream servers, on this machine.
// From a small file of stations it serves, on one port:
//   /sbin/newxml.phtml                       the genre list      <genrelist><genre name/>
//   /sbin/newxml.phtml?genre=G               a genre's stations  <stationlist><station name id br lc mt/>
//   /sbin/shoutcast-playlist.pls?rn=ID       a station's playlist, File1 pointing at /stream?sid=ID
//   /stream?sid=ID                           an ICY stream: an MP3 file played in a loop at the
//                                            station's bit rate, a metadata block every metaint
//                                            bytes, the title changing on each pass
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace StationServer
{
	public class StationServer
	{
		public const int MetaInterval = 8192;

		private readonly XElement[] stations;
		private readonly byte[] audio;
		private TcpListener listener;

		public StationServer(string stationsFile, string mp3File)
		{
			stations = XDocument.Load(stationsFile).Root.Elements("station").ToArray();
			audio = File.ReadAllBytes(mp3File);
		}

		public int Port { get; private set; }

		public void Start(IPAddress address, int port)
		{
			listener = new TcpListener(address, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Stop();
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		private void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					string head = ReadHead(stream);
					string target = head.Split(' ')[1];
					bool wantsMeta = head.IndexOf("Icy-MetaData:1", StringComparison.OrdinalIgnoreCase) >= 0;
					Route(stream, target, wantsMeta);
				}
				catch (IOException) { }
				catch (IndexOutOfRangeException) { }
			}
		}

		private void Route(NetworkStream stream, string target, bool wantsMeta)
		{
			string path = target.Split('?')[0];
			Dictionary<string, string> query = ParseQuery(target);
			if (path == "/sbin/newxml.phtml" && !query.ContainsKey("genre"))
			{
				XElement list = new XElement("genrelist",
					stations.Select(s => (string)s.Attribute("genre")).Distinct().Select(g => new XElement("genre", new XAttribute("name", g))));
				Reply(stream, "text/xml", list.ToString());
			}
			else if (path == "/sbin/newxml.phtml")
			{
				XElement list = new XElement("stationlist",
					stations.Where(s => (string)s.Attribute("genre") == query["genre"]).Select(s => new XElement("station",
						s.Attributes().Where(a => a.Name != "genre"))));
				Reply(stream, "text/xml", list.ToString());
			}
			else if (path == "/sbin/shoutcast-playlist.pls" && FindStation(query.ContainsKey("rn") ? query["rn"] : "") != null)
			{
				XElement station = FindStation(query["rn"]);
				IPEndPoint local = (IPEndPoint)listener.LocalEndpoint;
				// File1 points back at this server's own address and port. The real directory's
				// playlists list the station's own stream servers.
				Reply(stream, "audio/x-scpls", "[playlist]\r\nNumberOfEntries=1\r\nFile1=http://" + local.Address + ":" + Port + "/stream?sid=" + query["rn"] +
					"\r\nTitle1=" + (string)station.Attribute("name") + "\r\nLength1=-1\r\nVersion=2\r\n");
			}
			else if (path == "/stream" && FindStation(query.ContainsKey("sid") ? query["sid"] : "") != null)
			{
				PlayStation(stream, FindStation(query["sid"]), wantsMeta);
			}
			else
			{
				byte[] notFound = Encoding.ASCII.GetBytes("HTTP/1.0 404 Not Found\r\nContent-Length: 0\r\n\r\n");
				stream.Write(notFound, 0, notFound.Length);
			}
		}

		private XElement FindStation(string id)
		{
			return stations.FirstOrDefault(s => (string)s.Attribute("id") == id);
		}

		private static void Reply(NetworkStream stream, string contentType, string body)
		{
			byte[] content = Encoding.UTF8.GetBytes(body);
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: " + contentType + "\r\nContent-Length: " + content.Length + "\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(content, 0, content.Length);
		}

		/// <summary>
		/// Loops the MP3 file at the station's bit rate until the listener goes away. With
		/// metadata asked for, a length byte and its 16-byte blocks follow every MetaInterval
		/// audio bytes: the title once it changes, an empty block (length 0) otherwise.
		/// </summary>
		private void PlayStation(NetworkStream stream, XElement station, bool wantsMeta)
		{
			string name = (string)station.Attribute("name");
			// The pace comes from the br attribute, not from the MP3 file's own bit rate. At br
			// 128 the loop sends 128 * 1000 / 8 = 16000 bytes a second, whatever rate the file was
			// encoded at.
			int bytesPerSecond = (int)station.Attribute("br") * 1000 / 8;
			string head = "ICY 200 OK\r\nicy-name:" + name + "\r\nicy-genre:" + (string)station.Attribute("genre") +
				"\r\nicy-br:" + (string)station.Attribute("br") + "\r\ncontent-type:audio/mpeg\r\n" +
				(wantsMeta ? "icy-metaint:" + MetaInterval + "\r\n" : "") + "\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes(head);
			stream.Write(headBytes, 0, headBytes.Length);

			int pass = 1, position = 0, sinceMeta = 0;
			string sentTitle = null;
			DateTime started = DateTime.UtcNow;
			long sent = 0;
			while (true)
			{
				int chunk = Math.Min(audio.Length - position, 1024);
				if (wantsMeta)
					chunk = Math.Min(chunk, MetaInterval - sinceMeta);
				stream.Write(audio, position, chunk);
				position += chunk;
				sinceMeta += chunk;
				sent += chunk;
				if (position == audio.Length)
				{
					position = 0;
					pass++;
				}
				if (wantsMeta && sinceMeta == MetaInterval)
				{
					string title = name + " - Part " + pass;
					byte[] block = MetaBlock(title == sentTitle ? null : "StreamTitle='" + title + "';StreamUrl='';");
					stream.Write(block, 0, block.Length);
					sentTitle = title;
					sinceMeta = 0;
				}
				double due = (DateTime.UtcNow - started).TotalSeconds * bytesPerSecond;
				if (sent > due)
					Thread.Sleep((int)((sent - due) * 1000 / bytesPerSecond));
			}
		}

		private static byte[] MetaBlock(string text)
		{
			if (text == null)
				return new byte[1];
			byte[] data = Encoding.ASCII.GetBytes(text);
			int blocks = (data.Length + 15) / 16;
			byte[] block = new byte[1 + blocks * 16];
			block[0] = (byte)blocks;
			Buffer.BlockCopy(data, 0, block, 1, data.Length);
			return block;
		}

		private static string ReadHead(NetworkStream stream)
		{
			StringBuilder head = new StringBuilder();
			while (!head.ToString().EndsWith("\r\n\r\n"))
			{
				int b = stream.ReadByte();
				if (b < 0)
					throw new IOException("The connection closed before the request ended.");
				head.Append((char)b);
			}
			return head.ToString();
		}

		private static Dictionary<string, string> ParseQuery(string target)
		{
			Dictionary<string, string> query = new Dictionary<string, string>();
			int mark = target.IndexOf('?');
			if (mark < 0)
				return query;
			foreach (string pair in target.Substring(mark + 1).Split('&'))
			{
				string[] parts = pair.Split(new[] { '=' }, 2);
				query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
			}
			return query;
		}

		/// <summary>StationServer.exe port stations.xml file.mp3 [address]</summary>
		public static void Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.WriteLine("usage: StationServer.exe <port> <stations.xml> <file.mp3> [address, 127.0.0.1]");
				return;
			}
			StationServer server = new StationServer(args[1], args[2]);
			server.Start(IPAddress.Parse(args.Length > 3 ? args[3] : "127.0.0.1"), int.Parse(args[0]));
			Console.WriteLine("Station directory on http://" + (args.Length > 3 ? args[3] : "127.0.0.1") + ":" + server.Port + "/sbin/newxml.phtml");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
