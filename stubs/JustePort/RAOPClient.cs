// Stand-in for JustePort (no registry serves it), the client of an AirPort Express. The device's
// protocol (RTSP, AES, ALAC) is not rebuilt: the client takes the samples it is sent (16-bit
// stereo at 44.1 kHz) at the pace the device plays them and appends them to <host>.raop.pcm, and
// writes its connects, volumes and flushes to <host>.raop.log, both in the folder named by the
// environment variable RAOP_OUTPUT (else the current folder).
using System;
using System.IO;

namespace JustePort
{
	public class RAOPClient
	{
		private const int BytesPerSecond = 44100 * 4;
		private readonly string host;
		private double volume;
		private DateTime started;
		private long taken;

		public RAOPClient(string host)
		{
			this.host = host;
		}

		/// <summary>1 while connected, 0 otherwise.</summary>
		public int JackStatus { get; private set; }

		public double Volume
		{
			get { return volume; }
			set
			{
				volume = value;
				Log("volume " + value);
			}
		}

		public void Connect()
		{
			JackStatus = 1;
			started = DateTime.UtcNow;
			taken = 0;
			Log("connect");
		}

		public void Disconnect()
		{
			JackStatus = 0;
			Log("disconnect");
		}

		public void SendSample(byte[] sample, int offset, int count)
		{
			if (JackStatus == 0)
				throw new IOException("Not connected to " + host);
			using (FileStream output = new FileStream(OutputPath(".raop.pcm"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
				output.Write(sample, offset, count);
			taken += count;
			double ahead = taken / (double)BytesPerSecond - (DateTime.UtcNow - started).TotalSeconds;
			if (ahead > 0)
				System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}

		public void Flush()
		{
			Log("flush");
		}

		private void Log(string line)
		{
			lock (typeof(RAOPClient))
				File.AppendAllText(OutputPath(".raop.log"), line + Environment.NewLine);
		}

		private string OutputPath(string suffix)
		{
			return Path.Combine(Environment.GetEnvironmentVariable("RAOP_OUTPUT") ?? "", host + suffix);
		}
	}

	public static class BitBuffer
	{
		/// <summary>The samples as they are: the stand-in device takes PCM.</summary>
		public static byte[] EncodeALAC(byte[] pcm)
		{
			return pcm;
		}
	}
}
