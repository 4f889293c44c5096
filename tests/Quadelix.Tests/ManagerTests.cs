/*
 * Checks how the server answers a controller's announcement, a Devices request and an unknown
 * command. Each test starts a Server and a FakeController at its own loopback address, announces,
 * then waits for the controller's messages and parses them with Load, which other test classes
 * also use.
 */
using System.Xml;
using Xunit;

namespace Quadelix.Tests
{
	[Collection("Server")]
	public class ManagerTests
	{
		/// <summary>
		/// An AnnounceClient for a player named Kitchen, sent ahead of Devices in the same message.
		/// </summary>
		const string Kitchen = "<Command Action=\"AnnounceClient\"><CommandData Type=\"DeviceName\">Kitchen</CommandData>" +
			"<CommandData Type=\"IPAddress\">127.0.0.51</CommandData><CommandData Type=\"DeviceFamily\">Player</CommandData>" +
			"<CommandData Type=\"DeviceType\">ExStreamer</CommandData></Command>";

		[Fact]
		public void AnnouncedControllerIsRecordedAndToldTheServerAndItsPlayers()
		{
			using (Server server = new Server("<Player ipAddress=\"127.0.0.51\" deviceType=\"ExStreamer\" deviceName=\"Kitchen\"/>"))
			using (FakeController controller = new FakeController("127.0.0.21"))
			{
				controller.Announce();

				XmlDocument announce = Load(controller.WaitFor(m => m.Contains("Action=\"Announce\"")));
				// The server answers with its own address.
				Assert.Equal("127.0.0.1", announce.SelectSingleNode("//Command[@Action='Announce']/CommandData[@Type='IPAddress']").InnerText);
				XmlDocument devices = Load(controller.WaitFor(m => m.Contains("Action=\"Clean\"")));
				// The device list starts with a Clean command, followed by the players from the
				// configuration.
				Assert.Equal("Clean", devices.DocumentElement.FirstChild.Attributes["Action"].Value);
				Assert.Equal("Kitchen", devices.SelectSingleNode("//Command[@Action='Devices']/CommandData[@Type='DeviceName']").InnerText);
				Assert.Equal("127.0.0.51", devices.SelectSingleNode("//Command[@Action='Devices']/CommandData[@Type='NetworkAddress']").InnerText);
				Assert.Contains("<Controller ipAddress=\"127.0.0.21\"", server.Configuration);
			}
		}

		[Fact]
		public void DevicesRequestFromAKnownControllerIsAnswered()
		{
			using (new Server())
			using (FakeController controller = new FakeController("127.0.0.22"))
			{
				controller.Announce();
				// Drops the replies to the announcement, so WaitFor sees only the answer to
				// Devices.
				controller.Clear();
				controller.Send(Kitchen + FakeController.Command("Devices"));

				XmlDocument devices = Load(controller.WaitFor(m => m.Contains("Kitchen")));
				// Clean plus a single device entry.
				Assert.Equal(2, devices.DocumentElement.ChildNodes.Count);
				Assert.Equal("Clean", devices.DocumentElement.FirstChild.Attributes["Action"].Value);
			}
		}

		[Fact]
		public void UnroutedCommandIsLoggedAndTheServerKeepsServing()
		{
			using (Server server = new Server())
			using (FakeController controller = new FakeController("127.0.0.23"))
			{
				controller.Announce();
				// Dance has no handler; the error log names GetCommandArea and the Devices that
				// follows is still answered.
				controller.Send(FakeController.Command("Dance"));
				controller.Send(Kitchen + FakeController.Command("Devices"));

				controller.WaitFor(m => m.Contains("Kitchen"));
				Assert.Contains("GetCommandArea", server.ErrorLog);
			}
		}

		internal static XmlDocument Load(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			return document;
		}
	}
}
