// Stand-in for WaveLib (no registry serves it), which plays PCM on a sound card: the device is
// not rebuilt. Play pulls buffers through the fill callback at the format's rate and appends
// them to waveout.pcm, and Play, Volume and Stop are written to waveout.log, both in the folder
// named by the environment variable WAVEOUT_OUTPUT (else the current folder). Once the callback
// has handed it a whole second of digital silence (what a player fills with when its source has
// run out) the device stops by itself, writes "stopped" and raises OnStopped; Stop and Dispose
// stop it without the event.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace WaveLib
{
	public delegate void BufferFillEventHandler(IntPtr data, int size);

	public class WaveFormat
	{
		public WaveFormat(int rate, int bits, int channels)
		{
			BytesPerSecond = rate * bits / 8 * channels;
		}

		public int BytesPerSecond { get; private set; }
	}

	public class WaveOutPlayer : IDisposable
	{
		private readonly WaveFormat format;
		private readonly int bufferSize;
		private readonly BufferFillEventHandler fill;
		private Thread thread;
		private volatile bool stopping;
		private int volume;

		public WaveOutPlayer(int device, WaveFormat format, int bufferSize, int bufferCount, BufferFillEventHandler fill)
		{
			this.format = format;
			this.bufferSize = bufferSize;
			this.fill = fill;
			Stopped = true;
		}

		public event EventHandler OnStopped;

		public bool Stopped { get; private set; }

		public int Volume
		{
			get { return volume; }
			set
			{
				volume = value;
				Log("volume " + value);
			}
		}

		public void Play(int volume)
		{
			this.volume = volume;
			Log("play " + volume);
			if (!Stopped)
				return;
			Stopped = false;
			stopping = false;
			thread = new Thread(Run) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			if (Stopped)
				return;
			stopping = true;
			Stopped = true;
			Log("stop");
		}

		public void Dispose()
		{
			Stop();
		}

		private void Run()
		{
			IntPtr buffer = Marshal.AllocHGlobal(bufferSize);
			byte[] samples = new byte[bufferSize];
			DateTime started = DateTime.UtcNow;
			long played = 0, silence = 0;
			try
			{
				while (!stopping)
				{
					fill(buffer, bufferSize);
					Marshal.Copy(buffer, samples, 0, bufferSize);
					lock (Output)
						using (FileStream output = new FileStream(OutputPath("waveout.pcm"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
							output.Write(samples, 0, bufferSize);
					played += bufferSize;
					silence = Array.TrueForAll(samples, b => b == 0) ? silence + bufferSize : 0;
					if (silence >= format.BytesPerSecond && !stopping)
					{
						Stopped = true;
						Log("stopped");
						if (OnStopped != null)
							OnStopped(this, EventArgs.Empty);
						return;
					}
					double ahead = played / (double)format.BytesPerSecond - (DateTime.UtcNow - started).TotalSeconds;
					if (ahead > 0)
						Thread.Sleep(TimeSpan.FromSeconds(ahead));
				}
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		/// <summary>Players of one program share the files, one write at a time.</summary>
		private static readonly object Output = new object();

		private static void Log(string line)
		{
			lock (Output)
				File.AppendAllText(OutputPath("waveout.log"), line + Environment.NewLine);
		}

		private static string OutputPath(string name)
		{
			return Path.Combine(Environment.GetEnvironmentVariable("WAVEOUT_OUTPUT") ?? "", name);
		}
	}
}
