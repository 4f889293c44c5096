// Stand-in for an ExStreamer network audio player (a device, not rebuilt), on its own address:
// the MP3 bytes it is sent on TCP 2020 are taken at the pace the device plays them (128 kbit/s)
// and appended to <address>.mp3; the command lines it is sent on UDP 12301 are appended to
// <address>.log; both files are in the folder given.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ExStreamer
{
	public class ExStreamerDevice
	{
		private const int BytesPerSecond = 128000 / 8;
		private readonly TcpListener data;
		private readonly UdpClient control;

		public ExStreamerDevice(IPAddress address, string folder)
		{
			AudioFile = Path.Combine(folder, address + ".mp3");
			CommandLog = Path.Combine(folder, address + ".log");
			data = new TcpListener(address, 2020);
			// A device holds little more than it is playing, so the sender waits on it.
			data.Server.ReceiveBufferSize = 16384;
			control = new UdpClient(new IPEndPoint(address, 12301));
		}

		public string AudioFile { get; private set; }
		public string CommandLog { get; private set; }

		public void Start()
		{
			data.Start();
			new Thread(ReceiveAudio) { IsBackground = true }.Start();
			new Thread(ReceiveCommands) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			data.Stop();
			control.Close();
		}

		private void ReceiveAudio()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = data.AcceptTcpClient())
					using (NetworkStream stream = client.GetStream())
					{
						byte[] buffer = new byte[4096];
						DateTime started = DateTime.UtcNow;
						long taken = 0;
						int n;
						while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							using (FileStream file = new FileStream(AudioFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
								file.Write(buffer, 0, n);
							taken += n;
							double ahead = taken / (double)BytesPerSecond - (DateTime.UtcNow - started).TotalSeconds;
							if (ahead > 0)
								Thread.Sleep(TimeSpan.FromSeconds(ahead));
						}
					}
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			catch (IOException) { }
		}

		private void ReceiveCommands()
		{
			try
			{
				IPEndPoint sender = null;
				while (true)
				{
					string command = Encoding.ASCII.GetString(control.Receive(ref sender));
					File.AppendAllText(CommandLog, command);
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		/// <summary>ExStreamer.exe address [folder]</summary>
		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: ExStreamer.exe <address, e.g. 127.0.0.5> [folder]");
				return;
			}
			ExStreamerDevice device = new ExStreamerDevice(IPAddress.Parse(args[0]), args.Length > 1 ? args[1] : ".");
			device.Start();
			Console.WriteLine("ExStreamer on " + args[0] + ": audio to " + device.AudioFile + ", commands to " + device.CommandLog);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
