using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using ExStreamer;
using Quadelix.Library;
using Xunit;

namespace Quadelix.Tests
{
	[Collection("Server")]
	public class RadioTests
	{
		/// <summary>
		/// Server deletes RadioLibrary.xml before starting, so this reads what the current server
		/// wrote.
		/// </summary>
		static XmlDocument SavedStations()
		{
			return ManagerTests.Load(File.ReadAllText(Server.AppPath + "RadioLibrary.xml"));
		}

		static string[] Names(XmlNode node, string path)
		{
			return node.SelectNodes(path).Cast<XmlNode>().Select(n => n.Value).ToArray();
		}

		[Fact]
		public void StationListIsLoadedFilteredSavedAndRebuiltWhenADayOld()
		{
			using (new Server())
			{
				XmlDocument stations = SavedStations();
				// Of the four stations served, Quiet Rock and Lounge Jazz are left out while all
				// three genres stay.
				Assert.Equal(new[] { "Loopback Rock", "Late Blues" }, Names(stations, "/Radio/Stations/Station/@Name"));
				Assert.Equal(new[] { "Rock", "Jazz", "Blues" }, Names(stations, "/Radio/GenreList/Genre/@Type"));
				Assert.Equal("Rock", stations.SelectSingleNode("//Station[@Name='Loopback Rock']/Genres/Genre/@Type").Value);
				// The StationPlaylist setting with the station's id 101 filled in.
				Assert.Equal("http://127.0.0.1:18111/sbin/shoutcast-playlist.pls?rn=101&file=filename.pls", stations.SelectSingleNode("//Station/@SourceURL").Value);

				// Two days back makes the library due for a rebuild.
				DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"] = DateTime.Now.AddDays(-2).ToString();
				using (RadioLibrary library = new RadioLibrary())
				{
					library.MonitoringOn();
					// A 100 ms timer makes the day-old check run at once; the loop below polls up
					// to 20 s for the date to reach today.
					library.UpdateTimer.Interval = 100;
					for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && Convert.ToDateTime(DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"]) < DateTime.Today; )
						Thread.Sleep(50);
					Assert.True(Convert.ToDateTime(DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"]) >= DateTime.Today);
					Assert.Equal(2, library.Available);
				}
			}
		}

		[Fact]
		public void StationSearchSendsTheMatchingStations()
		{
			using (new Server())
			using (FakeController controller = new FakeController("127.0.0.26"))
			{
				controller.Announce();
				controller.Send(FakeController.Command("Search", "Query", "L", "SortType", "Station"));
				XmlDocument reply = ManagerTests.Load(controller.WaitFor(m => m.Contains("Action=\"Search\"")));
				// Sorted by station name, Late Blues comes first, and its URL carries its id 301.
				Assert.Equal(new[] { "Late Blues", "Loopback Rock" }, Names(reply, "/*/Command/Station/@Name"));
				Assert.Contains("rn=301", reply.SelectSingleNode("/*/Command/Station/@SourceURL").Value);
			}
		}

		[Fact]
		public void QueuedStationPlaysWithoutItsMetadata()
		{
			ExStreamerDevice device = new ExStreamerDevice(IPAddress.Parse("127.0.0.68"), Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"))).FullName);
			device.Start();
			using (new Server("<Player ipAddress=\"127.0.0.68\" deviceType=\"ExStreamer\" deviceName=\"Kitchen\"/>"))
			using (FakeController controller = new FakeController("127.0.0.27"))
			{
				string station = SavedStations().SelectSingleNode("//Station[@Name='Loopback Rock']/@SourceURL").Value;
				controller.Send(FakeController.Command("QueueAddItem", "FileName", station, "FileDescription", "Loopback Rock", "SearchType", "Stations") +
					FakeController.Command("Play"), "Kitchen");

				// 30,000 bytes is about 72 frames of 417 bytes.
				for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && (!File.Exists(device.AudioFile) || new FileInfo(device.AudioFile).Length < 30000); )
					Thread.Sleep(100);
				controller.Send(FakeController.Command("Stop"), "Kitchen");
				byte[] audio = File.ReadAllBytes(device.AudioFile);
				Assert.True(audio.Length >= 30000);
				// The stream's metadata must not reach the device.
				Assert.DoesNotContain("StreamTitle", Encoding.ASCII.GetString(audio));
				byte[] frame = Mp3Files.SilentFrames(1);
				// The audio may start mid-frame: if the first 0xFF is at index 100, offset is 317,
				// so audio[0] is checked against frame[317] and audio[100] against frame[0].
				int offset = Mp3Files.FrameLength - Array.IndexOf(audio, (byte)0xFF);
				for (int i = 0; i < audio.Length; i++)
					Assert.Equal(frame[(i + offset) % Mp3Files.FrameLength], audio[i]);

				// Each Play fetches the station's playlist again.
				for (int play = 0; play < 2; play++)
				{
					long played = new FileInfo(device.AudioFile).Length;
					controller.Send(FakeController.Command("Play"), "Kitchen");
					Wait.Until(() => new FileInfo(device.AudioFile).Length > played + 10000);
					controller.Send(FakeController.Command("Stop"), "Kitchen");
				}
			}
			device.Stop();
		}
	}
}
