/*
 * Exercises the server's player handling end to end. Each test starts a Server whose configuration
 * holds Player elements and drives it from a FakeController over loopback. It then checks the
 * replies, Configuration.xml and the error log. Where an ExStreamerDevice listens at the player's
 * address, it also checks that device's command log and audio file. Status and Devices clear the
 * controller's received messages before sending, so their waits match only replies to that
 * request. Devices are started before the server and stopped after it is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using ExStreamer;
using Xunit;

namespace Quadelix.Tests
{
	/// <summary>
	/// Joins the Server collection, whose definition disables parallelization, because every Server
	/// binds the same machine ports.
	/// </summary>
	[Collection("Server")]
	public class PlayerTests
	{
		/// <summary>
		/// Builds one Player element for the Server constructor to nest inside MasterConfiguration;
		/// the values are concatenated unescaped, so they must hold no quotes or angle brackets.
		/// </summary>
		static string Player(string name, string address, string type = "ExStreamer")
		{
			return "<Player ipAddress=\"" + address + "\" deviceType=\"" + type + "\" deviceName=\"" + name + "\"/>";
		}

		/// <summary>
		/// Data is type/value pairs: Command("Status", "DeviceName", "Kitchen") gives a Status
		/// command with one DeviceName CommandData holding Kitchen, the value XML-escaped.
		/// </summary>
		static string Command(string action, params string[] data)
		{
			return FakeController.Command(action, data);
		}

		/// <summary>The player's Status reply: its Command element.</summary>
		static XmlElement Status(FakeController controller, string player)
		{
			// Clearing first keeps an earlier Status reply for the same player from satisfying the
			// wait.
			controller.Clear();
			controller.Send(Command("Status", "DeviceName", player));
			// The match needs the device name too, since another player's Status could arrive in
			// between.
			return StatusOf(controller.WaitFor(m => m.Contains("Action=\"Status\"") && m.Contains("DeviceName=\"" + player + "\"")));
		}

		static XmlElement StatusOf(string message)
		{
			return (XmlElement)ManagerTests.Load(message).SelectSingleNode("/*/Command[@Action='Status']");
		}

		static string[] Queue(XmlElement status)
		{
			return status.SelectNodes("Player/Queue/@QueueName").Cast<XmlNode>().Select(n => n.Value).ToArray();
		}

		static string[] Devices(FakeController controller)
		{
			controller.Clear();
			controller.Send(Command("Devices"));
			// The Devices reply is recognised by the Clean command it carries; every DeviceName
			// CommandData in that message is one device, listed in document order.
			return ManagerTests.Load(controller.WaitFor(m => m.Contains("Action=\"Clean\""))).SelectNodes("//CommandData[@Type='DeviceName']")
				.Cast<XmlNode>().Select(n => n.InnerText).ToArray();
		}

		/// <summary>
		/// Each call makes a fresh music folder holding tracks 1 and 2 of one album, each 120
		/// silent frames (120 × 417 = 50,040 bytes of audio after the tag); the folder goes to the
		/// Server and the two paths go to QueueAddItem.
		/// </summary>
		static string Tracks(out string first, out string second)
		{
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "music-" + Guid.NewGuid().ToString("N"))).FullName;
			first = Mp3Files.WriteTagged(Path.Combine(folder, "first.mp3"), "First", "Band", "Album", 1, 120);
			second = Mp3Files.WriteTagged(Path.Combine(folder, "second.mp3"), "Second", "Band", "Album", 2, 120);
			return folder;
		}

		static ExStreamerDevice Device(string address)
		{
			ExStreamerDevice device = new ExStreamerDevice(IPAddress.Parse(address), Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"))).FullName);
			device.Start();
			return device;
		}

		static string Log(ExStreamerDevice device)
		{
			// Empty until the device writes its first command, so polling comparisons can start
			// before it does.
			return File.Exists(device.CommandLog) ? File.ReadAllText(device.CommandLog) : "";
		}

		[Fact]
		public void AnnouncedPlayersAreSavedRestoredAndDeleted()
		{
			using (Server server = new Server())
			using (FakeController controller = new FakeController("127.0.0.31"))
			{
				controller.Announce();
				// Shed's address has an octet over 255, so its player cannot be created while the
				// other three are.
				foreach (string[] player in new[] { new[] { "Kitchen", "127.0.0.61", "ExStreamer" }, new[] { "Shed", "127.0.0.300", "PCClient" }, new[] { "Study", "127.0.0.62", "PCClient" }, new[] { "Lounge", "127.0.0.63", "AirportExpress" } })
					controller.Send(Command("AnnounceClient", "DeviceName", player[0], "IPAddress", player[1], "DeviceFamily", "Player", "DeviceType", player[2]));
				Assert.Equal(new[] { "Kitchen", "Study", "Lounge" }, Devices(controller));
				// The failed player is reported as its own error, not as a null reference later
				// on.
				Assert.Contains("unable to create player", server.ErrorLog);
				Assert.DoesNotContain("Object reference not set", server.ErrorLog);
				Assert.Contains("<Player ipAddress=\"127.0.0.62\" deviceType=\"PCClient\" deviceName=\"Study\"", server.Configuration);

				// Restart starts a new Manager from the saved file, so the same three players must
				// come back from it.
				server.Restart();
				controller.Announce();
				Assert.Equal(new[] { "Kitchen", "Study", "Lounge" }, Devices(controller));

				controller.Send(Command("Delete", "DeviceName", "Study") + Command("Devices"));
				Assert.Equal(new[] { "Kitchen", "Lounge" }, Devices(controller));
			}
		}

		[Fact]
		public void StatusGivesStateQueueAndSettings()
		{
			using (new Server(Player("Kitchen", "127.0.0.61")))
			using (FakeController controller = new FakeController("127.0.0.32"))
			{
				controller.Announce();
				// The Target attribute of the message set addresses the command to the Kitchen
				// player.
				controller.Send(Command("QueueAddItem", "FileName", "/music/a.mp3", "FileDescription", "A", "SearchType", "Tracks"), "Kitchen");
				XmlElement status = Status(controller, "Kitchen");

				Assert.Equal("true", status.GetAttribute("AddHocUsed"));
				XmlElement player = (XmlElement)status.FirstChild;
				Assert.Equal("Player", player.Name);
				Assert.Equal("127.0.0.61", player.GetAttribute("NetworkAddress"));
				Assert.Equal("0", player.GetAttribute("DeviceState"));
				// 60 comes from the MinBitRate that Server writes on MasterConfiguration.
				Assert.Equal("60", player.GetAttribute("MinBitRate"));
				Assert.Equal("/music/a.mp3", player.SelectSingleNode("Queue/@QueueFile").Value);
				XmlElement volume = (XmlElement)player.NextSibling.SelectSingleNode("ConfigItem[@Name='Volume']");
				Assert.Equal(new[] { "10", "0", "20" }, new[] { volume.GetAttribute("Value"), volume.GetAttribute("Min"), volume.GetAttribute("Max") });
			}
		}

		[Fact]
		public void QueueIsEditedAndCopiedOrMovedToAnotherPlayer()
		{
			using (Server server = new Server(Player("Kitchen", "127.0.0.61") + Player("Garden", "127.0.0.64")))
			using (FakeController controller = new FakeController("127.0.0.33"))
			{
				controller.Announce();
				foreach (string name in new[] { "A", "B", "C" })
					controller.Send(Command("QueueAddItem", "FileName", "/music/" + name + ".mp3", "FileDescription", name, "SearchType", "Tracks"), "Kitchen");
				// Positions count from zero, so removing 1 drops B and leaves A, C; track 1 is
				// then C.
				controller.Send(Command("QueueRemoveItem", "QueuePosition", "1") + Command("MoveToTrack", "TrackNo", "1"), "Kitchen");
				XmlElement status = Status(controller, "Kitchen");
				Assert.Equal(new[] { "A", "C" }, Queue(status));
				Assert.Equal("1", ((XmlElement)status.FirstChild).GetAttribute("ActiveTrack"));

				controller.Send(Command("MoveCopyQueue", "Action", "Copy", "Source", "Kitchen", "Target", "Garden"));
				Assert.Equal(new[] { "A", "C" }, Queue(Status(controller, "Garden")));
				Assert.Equal(new[] { "A", "C" }, Queue(Status(controller, "Kitchen")));

				controller.Send(Command("MoveCopyQueue", "Action", "Move", "Source", "Kitchen", "Target", "Garden"));
				// Move appends to Garden's existing queue and empties Kitchen's.
				Assert.Equal(new[] { "A", "C", "A", "C" }, Queue(Status(controller, "Garden")));
				Assert.Empty(Queue(Status(controller, "Kitchen")));

				controller.Send(Command("EmptyQueue"), "Garden");
				Assert.Empty(Queue(Status(controller, "Garden")));
				// Shed is not configured, so copying from it leaves Garden empty without a null
				// reference.
				controller.Send(Command("MoveCopyQueue", "Action", "Copy", "Source", "Shed", "Target", "Garden"));
				Assert.Empty(Queue(Status(controller, "Garden")));
				Assert.DoesNotContain("Object reference not set", server.ErrorLog);
			}
		}

		[Fact]
		public void PlayingSendsTheAudioAndTheQueueMovesOn()
		{
			string first, second;
			ExStreamerDevice device = Device("127.0.0.65");
			using (new Server(Player("Kitchen", "127.0.0.65"), Tracks(out first, out second)))
			using (FakeController controller = new FakeController("127.0.0.34"))
			{
				controller.Announce();
				controller.Send(Command("QueueAddItem", "FileName", first, "FileDescription", "First", "SearchType", "Tracks") +
					Command("QueueAddItem", "FileName", second, "FileDescription", "Second", "SearchType", "Tracks"), "Kitchen");
				// Clearing before Play means the ActiveTrack 1 message can only come from the
				// first track ending.
				controller.Clear();
				controller.Send(Command("Play"), "Kitchen");

				// At the first track's end the second plays and the controllers are told.
				StatusOf(controller.WaitFor(m => m.Contains("ActiveTrack=\"1\"")));
				// By then the device has logged only the volume and one c=1 entry, the same entry
				// Resume logs later.
				Assert.Equal("v=10\nc=1\n", Log(device));
				byte[] audio = File.ReadAllBytes(device.AudioFile);
				// The tag is not sent: the first 1,000 bytes, two frames and part of a third,
				// match silent frames exactly.
				Assert.Equal(Mp3Files.SilentFrames(40).Take(1000), audio.Take(1000));

				controller.Send(Command("Pause"), "Kitchen");
				controller.Send(Command("Resume"), "Kitchen");
				controller.Send(Command("Stop"), "Kitchen");
				// Pause, Resume and Stop are logged in send order.
				Wait.Until(() => Log(device).EndsWith("c=3\nc=1\nc=2\n"));
				Assert.Equal("4", ((XmlElement)Status(controller, "Kitchen").FirstChild).GetAttribute("DeviceState"));

				controller.Clear();
				controller.Send(Command("Previous"), "Kitchen");
				// Previous from track 1 goes to track 0 and Next back to 1, each reply carrying
				// DeviceState 2.
				controller.WaitFor(m => m.Contains("ActiveTrack=\"0\"") && m.Contains("DeviceState=\"2\""));
				controller.Clear();
				controller.Send(Command("Next"), "Kitchen");
				controller.WaitFor(m => m.Contains("ActiveTrack=\"1\"") && m.Contains("DeviceState=\"2\""));
			}
			device.Stop();
		}

		[Fact]
		public void PausedPlayerGivenANewAddressPlaysThereAndATrackEndingOnAMovedQueueStopsQuietly()
		{
			string first, second;
			ExStreamerDevice device = Device("127.0.0.68"), moved = Device("127.0.0.69");
			using (Server server = new Server(Player("Kitchen", "127.0.0.68") + Player("Garden", "127.0.0.70"), Tracks(out first, out second)))
			using (FakeController controller = new FakeController("127.0.0.36"))
			{
				controller.Announce();
				controller.Send(Command("QueueAddItem", "FileName", first, "FileDescription", "First", "SearchType", "Tracks") + Command("Play"), "Kitchen");
				Wait.Until(() => File.Exists(device.AudioFile) && new FileInfo(device.AudioFile).Length > 0);
				controller.Send(Command("Pause"), "Kitchen");
				Wait.Until(() => Log(device).EndsWith("c=3\n"));

				// The new address and Play go in one set, so the paused player plays at
				// 127.0.0.69.
				controller.Send(Command("UpdateIPAddress", "IPAddress", "127.0.0.69") + Command("Play"), "Kitchen");
				Wait.Until(() => File.Exists(moved.AudioFile) && new FileInfo(moved.AudioFile).Length > 0);

				// One track of 120 frames lasts about 3.1 s (120 × 1152 samples / 44,100 Hz), so
				// it ends after the queue has moved to Garden and within the wait; the moved
				// device must log only its volume, Play and Stop.
				controller.Send(Command("MoveCopyQueue", "Action", "Move", "Source", "Kitchen", "Target", "Garden"));
				Wait.Until(() => Log(moved) == "v=10\nc=1\nc=2\n");
				Assert.DoesNotContain("Object reference not set", server.ErrorLog);
			}
			device.Stop();
			moved.Stop();
		}

		[Fact]
		public void SettingsGoToTheDeviceAndAreSavedWithNameAndAddress()
		{
			ExStreamerDevice device = Device("127.0.0.66"), moved = Device("127.0.0.67");
			using (Server server = new Server(Player("Kitchen", "127.0.0.66")))
			using (FakeController controller = new FakeController("127.0.0.35"))
			{
				controller.Announce();
				controller.Send(Command("ModifyConfig", "ItemName", "Volume", "ItemValue", "7") + Command("ModifyConfig", "ItemName", "Balance", "ItemValue", "-3") +
					Command("ModifyConfig", "ItemName", "Bass", "ItemValue", "4") + Command("ModifyConfig", "ItemName", "Treble", "ItemValue", "2"), "Kitchen");
				// Settings reach the device in order: volume as two digits, negative balance as L
				// with its magnitude.
				Wait.Until(() => Log(device) == "v=07\nb=L3\nB=4\nt=2\n");

				controller.Send(Command("UpdateIPAddress", "IPAddress", "127.0.0.67") + Command("ChangeName", "NewDeviceName", "Pantry"), "Kitchen");
				controller.Send(Command("ModifyConfig", "ItemName", "Volume", "ItemValue", "9"), "Pantry");
				// Only the later volume reaches the new address, under the new name.
				Wait.Until(() => Log(moved) == "v=09\n");

				server.Restart();
				controller.Announce();
				Assert.Equal(new[] { "Pantry" }, Devices(controller));
				XmlElement player = (XmlElement)Status(controller, "Pantry").FirstChild;
				Assert.Equal("127.0.0.67", player.GetAttribute("NetworkAddress"));
				Assert.Equal("9", player.SelectSingleNode("../DeviceConfiguration/ConfigItem[@Name='Volume']/@Value").Value);
				// Saved values keep their signed form, not the device's.
				Assert.Equal("-3", player.SelectSingleNode("../DeviceConfiguration/ConfigItem[@Name='Balance']/@Value").Value);
			}
			device.Stop();
			moved.Stop();
		}
	}
}
