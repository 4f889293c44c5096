/*
 * Records a network stream to disk with two background threads that share one SyncBucket. The
 * receiver fetches data into it, and the writer drains it into files under the folder, taking
 * station names relayed from the receiver's events. Main waits on the receiver for the given
 * seconds, or indefinitely, then clears the bucket's IsValid as its stop signal. It gives the
 * writer five seconds before printing the byte total.
 */
using System;
using System.IO;
using System.Threading;
using EvbeNix.Engine;
using EvbeNix.Engine.Proxy;

namespace StreamRecorder
{
	/// <summary>
	/// StreamRecorder.exe url folder [seconds] [socks5-host:port]: records the stream into folder,
	/// one file per title, until the time is up or Ctrl+C.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: StreamRecorder.exe <url> <folder> [seconds] [socks5-host:port]");
				return;
			}
			string folder = Path.GetFullPath(args[1]) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(folder);
			ProxyInfo proxy = null;
			// For example, "localhost:1080" gives host localhost and port 1080; since this is the
			// fourth argument, a proxy needs the seconds argument too.
			if (args.Length > 3)
				proxy = new ProxyInfo(args[3].Split(':')[0], int.Parse(args[3].Split(':')[1]), null, null);

			SyncBucket bucket = new SyncBucket();
			NetworkReceiverSync receiver = new NetworkReceiverSync(args[0], "EvbeNix", bucket, proxy);
			DiskWriterSync writer = new DiskWriterSync(folder, bucket, true, null);
			receiver.StreamEvent += (sender, e) =>
			{
				if (e.Type == StreamOperationType.StationName)
					writer.StationName = e.Message;
				Console.WriteLine(e.Type + " " + e.Message);
			};
			writer.StreamEvent += (sender, e) => Console.WriteLine(e.Type + " " + e.Message);

			Thread disk = new Thread(writer.ProcessData) { IsBackground = true };
			disk.Start();
			Thread net = new Thread(receiver.FetchData) { IsBackground = true };
			net.Start();

			// Cancelling keeps the process from ending at Ctrl+C, so Main still gets to stop the
			// writer and print its summary.
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; bucket.IsValid = false; };
			net.Join(args.Length > 2 ? int.Parse(args[2]) * 1000 : Timeout.Infinite);
			bucket.IsValid = false;
			disk.Join(5000);
			Console.WriteLine(bucket.TotalReceived + " bytes received into " + folder);
		}
	}
}
