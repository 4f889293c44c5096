/*
 * Runs the stream receiver and the disk writer against a station server on the loopback address,
 * built from a one-station list and a 30-frame silent MP3. Each receiver runs FetchData on a
 * background thread and fills a SyncBucket. Its events arrive on other threads, so they are
 * gathered into one list under a lock. A test stops the threads by setting the bucket's IsValid to
 * false. For recording, a DiskWriterSync thread drains the same bucket into files. A small SOCKS5
 * proxy lets one test check the route through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EvbeNix.Engine.Proxy;
using Quadelix.Tests;
using Xunit;

namespace EvbeNix.Engine.Tests
{
	/// <summary>
	/// Receives from the station stand-in on 127.0.0.1: one fast station whose 30-frame file
	/// loops every 12,510 bytes, so its title changes about every half metadata interval.
	/// </summary>
	public class StreamTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder and server.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
		readonly StationServer.StationServer server;
		readonly List<StreamEventArgs> events = new List<StreamEventArgs>();

		public StreamTests()
		{
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "stations.xml"),
				"<stations><station id='7' name='Fast Test' genre='Test' br='4096' lc='1' mt='audio/mpeg'/></stations>");
			server = new StationServer.StationServer(Path.Combine(folder, "stations.xml"), Mp3Files.WriteSilent(Path.Combine(folder, "loop.mp3"), 30));
			// Port 0 lets the system pick a free port, which is read back through server.Port.
			server.Start(IPAddress.Loopback, 0);
		}

		public void Dispose()
		{
			server.Stop();
			Directory.Delete(folder, true);
		}

		string StreamUrl
		{
			get { return "http://127.0.0.1:" + server.Port + "/stream?sid=7"; }
		}

		Thread Receive(NetworkReceiverSync receiver)
		{
			receiver.StreamEvent += (sender, e) => { lock (events) events.Add(e); };
			// A background thread cannot keep the test process alive if the receiver never ends.
			Thread thread = new Thread(receiver.FetchData) { IsBackground = true };
			thread.Start();
			return thread;
		}

		static void WaitFor(Func<bool> condition)
		{
			// Polls every 20 ms for up to 20 seconds, then checks once more so that a timeout
			// fails the test.
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!condition() && DateTime.Now < end)
				Thread.Sleep(20);
			Assert.True(condition());
		}

		void AssertStreamed(SyncBucket bucket)
		{
			WaitFor(() => bucket.TotalReceived > 20000);
			// Clearing IsValid is what ends the receiver's loop.
			bucket.IsValid = false;
			lock (events)
			{
				Assert.Equal(new[] { StreamOperationType.Connecting, StreamOperationType.IcyInterval, StreamOperationType.StationName,
					StreamOperationType.BitRate, StreamOperationType.Streaming }, events.Take(5).Select(e => e.Type).ToArray());
				// After Connecting, the next three messages are the ICY interval, the station
				// name, and the bit rate from the station list.
				Assert.Equal(new[] { "8192", "Fast Test", "4096" }, events.Skip(1).Take(3).Select(e => e.Message).ToArray());
			}
			Packet packet = bucket.PourBucket();
			Assert.Equal(8192, packet.MetaInterval);
			// 0xFF is the first byte of an MP3 frame header, so the poured data starts on a frame.
			Assert.Equal(0xFF, packet.GetData()[0]);
		}

		[Fact]
		public void ReceiverReadsTheIcyHeaderAndFillsTheBucket()
		{
			SyncBucket bucket = new SyncBucket();
			Receive(new NetworkReceiverSync(StreamUrl, "Quadelix", bucket, null));
			AssertStreamed(bucket);
		}

		[Fact]
		public void ReceiverConnectsThroughASocks5Proxy()
		{
			using (Socks5Proxy proxy = new Socks5Proxy("listener", "secret"))
			{
				SyncBucket bucket = new SyncBucket();
				Receive(new NetworkReceiverSync(StreamUrl, "Quadelix", bucket, new ProxyInfo("127.0.0.1", proxy.Port, "listener", "secret")));
				AssertStreamed(bucket);
				// The proxy received a request to connect to the station server's own endpoint.
				Assert.Equal(new IPEndPoint(IPAddress.Loopback, server.Port), proxy.Target);
			}
		}

		[Fact]
		public void ReceiverReportsARefusedConnection()
		{
			SyncBucket bucket = new SyncBucket();
			// sid 99 is not in the station list, so the server answers 404. Join gives the
			// receiver up to 5 seconds to give up.
			Receive(new NetworkReceiverSync("http://127.0.0.1:" + server.Port + "/stream?sid=99", "Quadelix", bucket, null)).Join(5000);
			Assert.False(bucket.IsValid);
			Assert.Contains(events, e => e.Type == StreamOperationType.ConnectError && e.Message.Contains("404"));
		}

		[Fact]
		public void ReceiverEndsWhenTheServerClosesTheStream()
		{
			TcpListener closing = new TcpListener(IPAddress.Loopback, 0);
			closing.Start();
			SyncBucket bucket = new SyncBucket();
			Thread receiving = Receive(new NetworkReceiverSync("http://127.0.0.1:" + ((IPEndPoint)closing.LocalEndpoint).Port + "/stream", "Quadelix", bucket, null));
			using (TcpClient client = closing.AcceptTcpClient())
			{
				// Reads the receiver's request before answering, so the reply follows it.
				client.GetStream().Read(new byte[1024], 0, 1024);
				// A minimal ICY reply with a name but no metadata interval, then four frames,
				// after which the connection closes.
				byte[] reply = Encoding.ASCII.GetBytes("ICY 200 OK\r\nicy-name:Short\r\n\r\n");
				client.GetStream().Write(reply, 0, reply.Length);
				client.GetStream().Write(Mp3Files.SilentFrames(4), 0, Mp3Files.FrameLength * 4);
			}
			closing.Stop();
			// The receiver has to end by itself once the connection closes.
			Assert.True(receiving.Join(5000));
			Assert.False(bucket.IsValid);
			Assert.Contains(events, e => e.Type == StreamOperationType.StreamError);
		}

		/// <summary>Records the station into the folder rec, as the stream recorder does.</summary>
		Thread Record(SyncBucket bucket, bool splitFiles, out string destination)
		{
			destination = Path.Combine(folder, "rec") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(destination);
			NetworkReceiverSync receiver = new NetworkReceiverSync(StreamUrl, "Quadelix", bucket, null);
			DiskWriterSync writer = new DiskWriterSync(destination, bucket, splitFiles, null);
			// The writer takes the station name from the receiver's event, and the files then go
			// into a folder of that name.
			receiver.StreamEvent += (sender, e) => { if (e.Type == StreamOperationType.StationName) writer.StationName = e.Message; };
			writer.StreamEvent += (sender, e) => { lock (events) events.Add(e); };
			// The disk thread starts first. It is returned so that a test can join it after
			// closing the bucket.
			Thread disk = new Thread(writer.ProcessData) { IsBackground = true };
			disk.Start();
			Receive(receiver);
			return disk;
		}

		[Fact]
		public void WriterWithoutSplittingKeepsOneFileForTheStation()
		{
			SyncBucket bucket = new SyncBucket();
			string destination;
			Thread disk = Record(bucket, false, out destination);
			// 50,000 bytes span several of the station's title changes. With splitting off, they
			// still give a single FileChange.
			WaitFor(() => bucket.TotalReceived > 50000);
			bucket.IsValid = false;
			Assert.True(disk.Join(5000));

			lock (events)
				Assert.Single(events, e => e.Type == StreamOperationType.FileChange);
			Assert.Equal(new[] { "station.mp3" }, Directory.GetFiles(Path.Combine(destination, "Fast Test")).Select(Path.GetFileName).ToArray());
		}

		[Fact]
		public void WriterSplitsTheStreamByTitleWithoutMetadata()
		{
			SyncBucket bucket = new SyncBucket();
			string destination;
			Thread disk = Record(bucket, true, out destination);

			// A third FileChange means the second title's file was finished when the third began.
			WaitFor(() => { lock (events) return events.Count(e => e.Type == StreamOperationType.FileChange) >= 3; });
			bucket.IsValid = false;
			Assert.True(disk.Join(5000));

			string[] titles;
			lock (events)
				titles = events.Where(e => e.Type == StreamOperationType.FileChange).Select(e => e.Message).ToArray();
			Assert.Equal(titles.Distinct(), titles);
			Assert.All(titles, t => Assert.StartsWith("Fast Test - Part ", t));

			// A finished title's file holds audio only, then its ID3v1 tag.
			byte[] finished = File.ReadAllBytes(Path.Combine(destination, "Fast Test", titles[1] + ".mp3"));
			// The last 128 bytes are the ID3v1 tag, which starts with "TAG" and then the title.
			// For "Fast Test - Part 2" (18 characters), the expected text is "TAGPart 2". The read
			// takes 3 + 18 - 12 = 9 bytes, since "Fast Test - " is 12 characters.
			Assert.Equal("TAG" + titles[1].Substring(titles[1].IndexOf('-') + 1).Trim(),
				Encoding.ASCII.GetString(finished, finished.Length - 128, 3 + titles[1].Length - 12).TrimEnd('\0'));
			byte[] frame = Mp3Files.SilentFrames(1);
			// The first 0xFF marks where a whole frame starts, and offset maps that position to
			// frame[0]. For example, with the first 0xFF at index 100, byte 100 is compared with
			// frame[(100 + FrameLength - 100) % FrameLength], which is frame[0].
			int offset = Mp3Files.FrameLength - Array.IndexOf(finished, (byte)0xFF);
			Assert.True(finished.Length > 1000);
			// Every byte before the tag matches the looping frame, so no metadata bytes were
			// written into the audio.
			for (int i = 0; i < finished.Length - 128; i++)
				Assert.Equal(frame[(i + offset) % Mp3Files.FrameLength], finished[i]);
		}

		/// <summary>A SOCKS5 proxy with user name and password, relaying one connection.</summary>
		sealed class Socks5Proxy : IDisposable
		{
			readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

			public Socks5Proxy(string user, string password)
			{
				listener.Start();
				new Thread(() =>
				{
					// Accepts a single connection and handles its handshake on this thread.
					TcpClient client = listener.AcceptTcpClient();
					NetworkStream s = client.GetStream();
					// The greeting is the version and the method count. The method list that
					// follows is read and ignored.
					byte[] greeting = Read(s, 2);
					Read(s, greeting[1]);
					// Version 5 and method 2 select user name and password login.
					s.Write(new byte[] { 5, 2 }, 0, 2);
					// Skips the login version byte. The user name and the password each come as a
					// length byte, then the text.
					Read(s, 1);
					string u = Encoding.ASCII.GetString(Read(s, Read(s, 1)[0]));
					string p = Encoding.ASCII.GetString(Read(s, Read(s, 1)[0]));
					// Status 0 accepts the login, and any other value refuses it.
					s.Write(new byte[] { 1, (byte)(u == user && p == password ? 0 : 1) }, 0, 2);
					// A connect request for an IPv4 address is 10 bytes: four header bytes, the
					// address, then the port with its high byte first.
					byte[] request = Read(s, 10);
					Target = new IPEndPoint(new IPAddress(request.Skip(4).Take(4).ToArray()), request[8] << 8 | request[9]);
					TcpClient upstream = new TcpClient();
					upstream.Connect(Target);
					s.Write(new byte[] { 5, 0, 0, 1, 127, 0, 0, 1, 0, 0 }, 0, 10);
					// One direction is copied on a new thread and the other on this one, until
					// either side closes.
					new Thread(() => Pump(s, upstream.GetStream())) { IsBackground = true }.Start();
					Pump(upstream.GetStream(), s);
				}) { IsBackground = true }.Start();
			}

			public int Port
			{
				get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
			}

			public IPEndPoint Target { get; private set; }

			static byte[] Read(NetworkStream s, int count)
			{
				byte[] data = new byte[count];
				// A network read may return fewer bytes than asked for, so this loops until count
				// bytes are in.
				for (int read = 0; read < count; )
					read += s.Read(data, read, count - read);
				return data;
			}

			static void Pump(Stream from, Stream to)
			{
				// Closing either side ends the copy with one of these exceptions, which is
				// expected here.
				try { from.CopyTo(to); }
				catch (IOException) { }
				catch (ObjectDisposedException) { }
			}

			public void Dispose()
			{
				// Stops only the listener; an accepted connection keeps running on its background
				// threads.
				listener.Stop();
			}
		}
	}
}
