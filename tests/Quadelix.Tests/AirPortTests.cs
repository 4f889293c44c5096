/*
 * Runs a Server with one AirportExpress player and drives it with a FakeController. It then checks
 * the files the server writes to the folder named by RAOP_OUTPUT and SCROBBLE_OUTPUT: raw samples
 * and a command log per player address, and a scrobble log. The queue holds a 40-frame silent
 * tagged track, then a tagged tone track. The tests share the "Server" collection, so xUnit runs
 * them one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Quadelix.Tests
{
	[Collection("Server")]
	public class AirPortTests
	{
		/// <summary>
		/// The size in bytes of the first track once decoded. 40 is the frame count that Queue
		/// writes it with, and 1152 is the number of samples in an MPEG-1 Layer III frame.
		/// </summary>
		const int TrackPcm = 40 * 1152 * 4;

		static string Output()
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "out-" + Guid.NewGuid().ToString("N"))).FullName;
			// These are set before a server starts, so its output files land in this fresh folder.
			Environment.SetEnvironmentVariable("RAOP_OUTPUT", folder);
			Environment.SetEnvironmentVariable("SCROBBLE_OUTPUT", folder);
			return folder;
		}

		static string Queue(string folder)
		{
			string first = Mp3Files.WriteTagged(Path.Combine(folder, "first.mp3"), "First", "Band", "Album", 1, 40);
			string second = Mp3Files.WriteTagged(Path.Combine(folder, "second.mp3"), "Second", "Band", "Album", 2, audio: Mp3Files.Tone());
			return FakeController.Command("QueueAddItem", "FileName", first, "FileDescription", "First", "SearchType", "Tracks") +
				FakeController.Command("QueueAddItem", "FileName", second, "FileDescription", "Second", "SearchType", "Tracks");
		}

		static string Read(string file)
		{
			// FileShare.ReadWrite lets the test read a file that the server still holds open for
			// writing.
			using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return reader.ReadToEnd();
		}

		[Fact]
		public void AirportExpressPlaysDecodedSamplesWithVolumeStopAndNext()
		{
			string output = Output();
			string folder = Directory.CreateDirectory(Path.Combine(output, "music")).FullName;
			using (new Server("<Player ipAddress=\"127.0.0.71\" deviceType=\"AirportExpress\" deviceName=\"Lounge\"/>", folder))
			using (FakeController controller = new FakeController("127.0.0.36"))
			{
				string pcm = Path.Combine(output, "127.0.0.71.raop.pcm"), log = Path.Combine(output, "127.0.0.71.raop.log");
				controller.Announce();
				controller.Send(Queue(folder) + FakeController.Command("Play"), "Lounge");
				Wait.Until(() => File.Exists(log) && Read(log).StartsWith("connect"));
				// The test expects a volume of 10 to show in the log as "volume -72".
				controller.Send(FakeController.Command("ModifyConfig", "ItemName", "Volume", "ItemValue", "10"), "Lounge");

				// The first track's samples, every one of them decoded, then the queue moves on.
				controller.WaitFor(m => m.Contains("ActiveTrack=\"1\""));
				Assert.True(new FileInfo(pcm).Length >= TrackPcm);
				// The silent first track decodes to zero bytes only.
				Assert.All(File.ReadAllBytes(pcm).Take(TrackPcm), b => Assert.Equal(0, b));
				// The second track's sound follows right after, with nothing of the first after its end.
				Wait.Until(() => new FileInfo(pcm).Length >= TrackPcm + 16384);
				// The tone's non-zero samples begin within 12,288 bytes after the first track's
				// end.
				Assert.Contains(File.ReadAllBytes(pcm).Skip(TrackPcm).Take(12288), b => b != 0);
				Assert.Contains("volume -72", Read(log));

				controller.Send(FakeController.Command("Stop"), "Lounge");
				Wait.Until(() => Read(log).EndsWith("flush" + Environment.NewLine));
				// The pauses let any write in progress finish, and then show that the file no
				// longer grows.
				Thread.Sleep(300);
				long stopped = new FileInfo(pcm).Length;
				Thread.Sleep(500);
				Assert.Equal(stopped, new FileInfo(pcm).Length);

				controller.Clear();
				controller.Send(FakeController.Command("Next"), "Lounge");
				controller.WaitFor(m => m.Contains("Action=\"Status\""));
				// Next starts playback again after the stop, so samples are written once more.
				Wait.Until(() => new FileInfo(pcm).Length > stopped);
			}
		}

		[Fact]
		public void FinishedTracksAreScrobbledToTheAccountGiven()
		{
			string output = Output();
			string folder = Directory.CreateDirectory(Path.Combine(output, "music")).FullName;
			using (Server server = new Server("<Player ipAddress=\"127.0.0.72\" deviceType=\"AirportExpress\" deviceName=\"Lounge\"/>", folder))
			using (FakeController controller = new FakeController("127.0.0.37"))
			{
				// The account is given before Announce, and the server's configuration is expected
				// to keep it.
				controller.Send(FakeController.Command("LastFM", "UserName", "listener", "Password", "secret"));
				controller.Announce();
				Assert.Contains("LASTFM_USER=\"listener\"", server.Configuration);
				controller.Send(Queue(folder) + FakeController.Command("Play"), "Lounge");

				string scrobbles = Path.Combine(output, "scrobbles.log");
				// More than two pieces after the split means two newline-ended lines, one for each
				// track.
				Wait.Until(() => File.Exists(scrobbles) && Read(scrobbles).Split('\n').Length > 2);
				string[] lines = Read(scrobbles).Split('\n');
				// Each line is tab-separated, starting with account, artist, album and title.
				Assert.Equal(new[] { "listener", "Band", "Album", "First" }, lines[0].Split('\t').Take(4));
				Assert.Equal("Second", lines[1].Split('\t')[3]);
			}
		}
	}
}
