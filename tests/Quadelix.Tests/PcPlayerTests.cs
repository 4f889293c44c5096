/*
 * Checks the PC player, both as a separate process driven by a server and a controller and as
 * MP3Player inside this process. Output goes to a fresh folder named by WAVEOUT_OUTPUT, where
 * waveout.log lists playback entries and waveout.pcm holds the samples. Read turns the log into
 * one line of "|"-ended entries, After finds what follows an entry, and Sounded tells whether any
 * sample is nonzero. Started processes are killed in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Quadelix.Mp3Player;
using Xunit;

namespace Quadelix.Tests
{
	/// <summary>
	/// The PC player runs as its own program (its app.config puts it on 127.0.0.3 and announces it
	/// to 127.0.0.1), its sound going to the wave out stand-in.
	/// </summary>
	[Collection("Server")]
	public class PcPlayerTests
	{
		static string Output()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "out-" + Guid.NewGuid().ToString("N"))).FullName;
		}

		static string Read(string file)
		{
			if (!File.Exists(file))
				return "";
			// FileShare.ReadWrite lets the log be read while the player is still writing it.
			using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return reader.ReadToEnd().Replace(Environment.NewLine, "|");
		}

		static Process StartPlayer(string output)
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test binaries to the folder holding Enterprise.sln, then runs the
			// player from its build output there.
			while (!File.Exists(Path.Combine(folder, "Enterprise.sln")))
				folder = Path.GetDirectoryName(folder);
			ProcessStartInfo start = new ProcessStartInfo("mono", "Quadelix.Player.exe")
			{
				WorkingDirectory = Path.Combine(folder, "Quadelix.Player", "bin", "Debug", "net48"),
				UseShellExecute = false
			};
			start.EnvironmentVariables["WAVEOUT_OUTPUT"] = output;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			return Process.Start(start);
		}

		/// <summary>The log after the first entry, from mark on, that is line; null before it.</summary>
		static string After(string log, int mark, string line)
		{
			string text = Read(log).Substring(mark);
			// Prepending "|" matches whole entries only, including at the start; for text "play
			// 0|stop|play 7|" and line "stop|", "|stop|" is at 7, where "stop|" begins in text.
			int at = ("|" + text).IndexOf("|" + line);
			// Continuing the example: Substring(7 + 5) gives "play 7|".
			return at < 0 ? null : text.Substring(at + line.Length);
		}

		static bool Sounded(string pcm)
		{
			// Any nonzero byte means something other than silence was written.
			return File.Exists(pcm) && File.ReadAllBytes(pcm).Any(b => b != 0);
		}

		[Fact]
		public void PcPlayerAnnouncesItselfAndPlaysTheQueueTrackAfterTrack()
		{
			string output = Output();
			string music = Directory.CreateDirectory(Path.Combine(output, "music")).FullName;
			string first = Mp3Files.WriteTagged(Path.Combine(music, "first.mp3"), "First", "Band", "Album", 1, audio: Mp3Files.Tone());
			string second = Mp3Files.WriteTagged(Path.Combine(music, "second.mp3"), "Second", "Band", "Album", 2, audio: Mp3Files.Tone());
			string log = Path.Combine(output, "waveout.log");
			// The player keeps announcing itself until a server starts.
			Process player = StartPlayer(output);
			// The player starts first, so the server has to pick up its repeated announcement.
			Thread.Sleep(2000);
			using (Server server = new Server(musicFolder: music))
			using (FakeController controller = new FakeController("127.0.0.38"))
			{
				controller.Announce();
				try
				{
					Wait.Until(() => server.Configuration.Contains("<Player ipAddress=\"127.0.0.3\" deviceType=\"PCClient\""), 30);

					// Two queued tracks and Play, all sent to the player's address.
					controller.Send(FakeController.Command("QueueAddItem", "FileName", first, "FileDescription", "First", "SearchType", "Tracks") +
						FakeController.Command("QueueAddItem", "FileName", second, "FileDescription", "Second", "SearchType", "Tracks") +
						FakeController.Command("Play"), "127.0.0.3");
					Wait.Until(() => Sounded(Path.Combine(output, "waveout.pcm")), 30);

					// The first track plays out, the player asks for the next, and it arrives.
					controller.WaitFor(m => m.Contains("ActiveTrack=\"1\""));
					Wait.Until(() => (After(log, 0, "stopped|") ?? "").Contains("play 10|"), 30);

					// Text messages and tracks come on their own connections, in either order.
					int mark = Read(log).Length;
					controller.Send(FakeController.Command("ModifyConfig", "ItemName", "Volume", "ItemValue", "5"), "127.0.0.3");
					Wait.Until(() => After(log, mark, "volume 5|") != null, 30);
					controller.Send(FakeController.Command("Pause"), "127.0.0.3");
					Wait.Until(() => After(log, mark, "stop|") != null, 30);
					controller.Send(FakeController.Command("Previous"), "127.0.0.3");
					// Previous logs a stop followed by "play 5".
					Wait.Until(() => (After(log, mark, "stop|") ?? "").Contains("play 5|"), 30);
					mark = Read(log).Length;
					controller.Send(FakeController.Command("Stop"), "127.0.0.3");
					Wait.Until(() => After(log, mark, "stop|") != null, 30);
				}
				finally
				{
					if (!player.HasExited)
						player.Kill();
				}
			}
		}

		[Fact]
		public void PcPlayerPlaysAStreamThatComesBeforeAnyCommand()
		{
			string output = Output();
			byte[] tone = Mp3Files.Tone();
			Process player = StartPlayer(output);
			try
			{
				// Connects to port 2024 and writes the raw tone as soon as the player accepts; a
				// refused connection returns false and is tried again.
				Wait.Until(delegate
				{
					try
					{
						using (TcpClient client = new TcpClient("127.0.0.3", 2024))
							client.GetStream().Write(tone, 0, tone.Length);
						return true;
					}
					catch (SocketException)
					{
						return false;
					}
				}, 30);
				// The stream plays to its end although no command has been sent.
				Wait.Until(() => Read(Path.Combine(output, "waveout.log")).Contains("stopped|"), 30);
				// A second later the player still has to be running.
				Thread.Sleep(1000);
				Assert.False(player.HasExited);
			}
			finally
			{
				if (!player.HasExited)
					player.Kill();
			}
		}

		[Fact]
		public void Mp3PlayerPlaysAFileThroughWaveOut()
		{
			string output = Output();
			// MP3Player runs in this process, so the variable is set here.
			Environment.SetEnvironmentVariable("WAVEOUT_OUTPUT", output);
			string file = Mp3Files.WriteTagged(Path.Combine(output, "tone.mp3"), "Tone", "Band", "Album", 1, audio: Mp3Files.Tone());

			MP3Player player = new MP3Player(new FileInfo(file));
			player.Play(7);
			Thread.Sleep(300);
			player.Stop();
			Thread.Sleep(300);
			// Play again with the same value after a stop 300 ms into the tone.
			player.Play(7);
			// Waits for playback to end by itself.
			Wait.Until(() => player.Player.Stopped, 30);
			player.Stop();

			// An exact sequence: the first play logs "play 0" and the second "play 7", each
			// followed by "volume 7".
			Assert.Equal("play 0|volume 7|stop|play 7|volume 7|stopped|", Read(Path.Combine(output, "waveout.log")));
			byte[] pcm = File.ReadAllBytes(Path.Combine(output, "waveout.pcm"));
			// The output size has to lie between 44100 * 4 bytes and four times that.
			Assert.InRange(pcm.Length, 44100 * 4, 44100 * 4 * 4);
			// The second Play goes on with the rest of the one-second tone.
			Assert.True(pcm.Count(b => b != 0) > 44100 * 3);
		}
	}
}
