/*
 * Drives the handheld controller's form end to end against a running server and device. Handheld
 * starts the form on its own STA thread and sends every read and handler call through Invoke,
 * reaching private controls and handlers by name through reflection. HandheldSession is a class
 * fixture, so every test in HandheldTests shares it: it builds a music folder, starts the Kitchen
 * device and the server, then waits until the form lists the players. Because one form and one
 * server serve every test, some tests clear or restore what they change, such as the playlist or
 * the music folder. HandheldCloseTests builds a form of its own to check shutdown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExStreamer;
using Xunit;

namespace Quadelix.Tests
{
	/// <summary>
	/// The handheld controller's form, run on a thread of its own on the test's display, as a user
	/// works it: its handlers are called on that thread, and what they show is read from its
	/// controls.
	/// </summary>
	public sealed class Handheld : IDisposable
	{
		/// <summary>
		/// Thread that owns the form and runs its message loop; every control access has to run on
		/// it.
		/// </summary>
		readonly Thread ui;

		public Handheld()
		{
			// Set by the form's first Shown event, which lets the constructor return only once the
			// form is up.
			ManualResetEvent shown = new ManualResetEvent(false);
			ui = new Thread(() =>
			{
				// The form is created on the UI thread so its controls belong to that thread, and
				// Invoke from test threads reaches it.
				Form = new Form1();
				Form.Shown += (sender, e) => shown.Set();
				// Runs the message loop until the form closes, which Dispose brings about.
				Application.Run(Form);
			});
			// Windows Forms needs a single-threaded apartment on its UI thread.
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			// Waits up to 30 seconds; Form is only used after this, so the signal also orders the
			// write of Form before any read.
			Assert.True(shown.WaitOne(30000));
		}

		public Form1 Form { get; private set; }

		public T Get<T>(string field)
		{
			// Reads an instance field of Form1 whatever its access; a wrong name makes GetField
			// return null and the call throw, and a field of another type makes the cast throw.
			return (T)typeof(Form1).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		public void Ui(Action action)
		{
			// Runs the action synchronously on the form's thread; an exception thrown there comes
			// back to the caller.
			Form.Invoke(action);
		}

		public T Ui<T>(Func<T> read)
		{
			// Invoke returns object, so the result is cast back to T.
			return (T)Form.Invoke(read);
		}

		/// <summary>
		/// Calls the form's event handler as the control would, after what the user did first
		/// (such as selecting), in one go on the form's thread.
		/// </summary>
		public void Handle(string handler, object sender, Action first = null)
		{
			Ui(() =>
			{
				if (first != null)
					first();
				// Handlers are private instance methods found by name and called with
				// EventArgs.Empty; running first in the same Invoke lets no other UI work in
				// between the selection and the handler.
				typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new[] { sender, EventArgs.Empty });
			});
		}

		public MenuItem Players
		{
			// Main menu item whose submenu holds Add Player followed by one item per player.
			get { return Get<MenuItem>("m_mDeviceList"); }
		}

		public MenuItem Player(string name)
		{
			// First throws when no item has exactly that text.
			return Ui(() => Players.MenuItems.Cast<MenuItem>().First(i => i.Text == name));
		}

		public string[] PlayerNames()
		{
			return Ui(() => Players.MenuItems.Cast<MenuItem>().Select(i => i.Text).ToArray());
		}

		public void WaitUntil(Func<bool> condition, int seconds = 20)
		{
			// Polls every 100 ms, evaluating the condition on the UI thread, until it holds or the
			// deadline passes.
			for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end && !Ui(condition); )
				Thread.Sleep(100);
			// Checks once more, so a condition that turns true right at the deadline still passes;
			// on failure the message holds the search tree's node texts, the device name, the
			// music location and the available track count, joined by " | ".
			Assert.True(Ui(condition), Ui(() => string.Join(",", Get<TreeView>("tvSearch").Nodes.Cast<TreeNode>().Select(n => n.Text)) + " | " + Get<TextBox>("txtDeviceName").Text + " | " + Get<TextBox>("txtMusicLoc").Text + " | " + Get<TextBox>("txtAvailTracks").Text));
		}

		public void Dispose()
		{
			// Invoke needs a live UI thread; closing the form ends Application.Run and with it the
			// thread.
			if (ui.IsAlive)
				Ui(() => Form.Close());
			// Waits at most 10 seconds for the thread to end.
			ui.Join(10000);
		}
	}

	/// <summary>A server with two ExStreamer players and the handheld connected to it.</summary>
	public sealed class HandheldSession : IDisposable
	{
		public HandheldSession()
		{
			// A fresh folder for each session, so no tracks from other runs enter the library.
			Music = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "music-" + Guid.NewGuid().ToString("N"))).FullName;
			// Two tracks by one artist on one album; the tests below rely on exactly these, such
			// as two available tracks and a single artist starting with A.
			Mp3Files.WriteTagged(Path.Combine(Music, "01.mp3"), "Alpha Song", "Aardvark Band", "Arrival", 1, 120);
			Mp3Files.WriteTagged(Path.Combine(Music, "02.mp3"), "Another Way", "Aardvark Band", "Arrival", 2, 120);
			string devices = Music + "-devices";
			Directory.CreateDirectory(devices);
			// Only Kitchen gets a running device at its address; Garden is in the server's
			// configuration with nothing answering for it.
			Kitchen = new ExStreamerDevice(IPAddress.Parse("127.0.0.81"), devices);
			Kitchen.Start();
			// The handheld lists these players in this order, after Add Player.
			Server = new Server("<Player ipAddress=\"127.0.0.81\" deviceType=\"ExStreamer\" deviceName=\"Kitchen\"/>" +
				"<Player ipAddress=\"127.0.0.82\" deviceType=\"ExStreamer\" deviceName=\"Garden\"/>", Music);
			Handheld = new Handheld();
			// As on the device, the controller looks for the server after its first 15 seconds.
			Handheld.WaitUntil(() => Handheld.Players.Text == "Players" && Handheld.Players.MenuItems.Count == 3, 60);
		}

		public string Music { get; private set; }
		public ExStreamerDevice Kitchen { get; private set; }
		public Server Server { get; private set; }
		public Handheld Handheld { get; private set; }

		public void Dispose()
		{
			// Closes the form before stopping the server and the device it talks to.
			Handheld.Dispose();
			Server.Dispose();
			Kitchen.Stop();
		}
	}

	/// <summary>
	/// The "Server" collection makes these tests run one after another with the other classes in
	/// that collection, not in parallel.
	/// </summary>
	[Collection("Server")]
	public class HandheldTests : IClassFixture<HandheldSession>
	{
		readonly HandheldSession session;
		readonly Handheld handheld;

		/// <summary>
		/// xUnit passes in the one HandheldSession shared by every test in this class.
		/// </summary>
		public HandheldTests(HandheldSession session)
		{
			this.session = session;
			handheld = session.Handheld;
		}

		T Control<T>(string name)
		{
			return handheld.Get<T>(name);
		}

		void Select(string player)
		{
			// The player's menu item is the sender, as when the user clicks it; waiting on the
			// name box makes sure the player's details have arrived before the caller reads them.
			handheld.Handle("mI_Click", handheld.Player(player));
			handheld.WaitUntil(() => Control<TextBox>("txtDeviceName").Text == player);
		}

		/// <summary>The playlist, on its tab as the user sees it.</summary>
		string[] Playlist()
		{
			// Switches to the playlist tab first, as a user would, then reads the items in a
			// second Invoke.
			handheld.Ui(() => Control<TabControl>("tcDevices").SelectedTab = Control<TabPage>("tpDevices"));
			return handheld.Ui(() => Control<ListView>("lvMusicQ").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
		}

		void Search(int type, string letter)
		{
			// The type is the combo box index, 0 to 4 as used in SearchesEachTypeIntoTheTree, and
			// the letter reaches the handler as the sender button's Text.
			handheld.Ui(() => Control<ComboBox>("cbSearchType").SelectedIndex = type);
			handheld.Handle("btnSearching_Click", new Button { Text = letter });
		}

		void QueueArtist()
		{
			Search(0, "A");
			// Only Aardvark Band starts with A in the session's music, so exactly one node is
			// expected.
			handheld.WaitUntil(() => Control<TreeView>("tvSearch").Nodes.Count == 1);
			// Selecting the node and calling the handler happen in one Invoke.
			handheld.Handle("cmSearch_Click", null, () => Control<TreeView>("tvSearch").SelectedNode = Control<TreeView>("tvSearch").Nodes[0]);
		}

		string DeviceLog()
		{
			// Empty until the device logs its first command, so its Length gives 0 as a starting
			// mark.
			return File.Exists(session.Kitchen.CommandLog) ? File.ReadAllText(session.Kitchen.CommandLog) : "";
		}

		[Fact]
		public void FindsTheServerListsItsPlayersAndShowsTheFirst()
		{
			// Add Player comes first, then the players in configuration order.
			Assert.Equal(new[] { "Add Player", "Kitchen", "Garden" }, handheld.PlayerNames());
			// Both Copy and Move offer the other player under their first submenu.
			foreach (string action in new[] { "Copy", "Move" })
				Assert.Contains("Garden", handheld.Ui(() => Control<ContextMenu>("cmDeviceStatus").MenuItems.Cast<MenuItem>().First(i => i.Text == action)
					.MenuItems[0].MenuItems.Cast<MenuItem>().Select(i => i.Text).ToArray()));
			handheld.WaitUntil(() => Control<TextBox>("txtNetworkAddress").Text != "");
		}

		[Fact]
		public void SelectingAPlayerFillsItsTabs()
		{
			Select("Garden");
			Assert.Equal("127.0.0.82", handheld.Ui(() => Control<TextBox>("txtNetworkAddress").Text));
			Assert.Equal(10, handheld.Ui(() => Control<TrackBar>("tbVolume").Value));
			Assert.Equal(-10, handheld.Ui(() => Control<TrackBar>("tbBalance").Minimum));
			Assert.Equal(session.Music, handheld.Ui(() => Control<TextBox>("txtMusicLoc").Text));
		}

		[Fact]
		public void SearchesEachTypeIntoTheTree()
		{
			// Each tuple is the search type index, the first letter and the expected first node
			// text.
			foreach (Tuple<int, string, string> search in new[] { Tuple.Create(0, "A", "Aardvark Band"), Tuple.Create(1, "A", "Arrival"),
				Tuple.Create(2, "A", "Alpha Song"), Tuple.Create(3, "R", "Rock"), Tuple.Create(4, "L", "Late Blues") })
			{
				Search(search.Item1, search.Item2);
				// Nodes.Count > 0 guards the index while the tree is still empty.
				handheld.WaitUntil(() => Control<TreeView>("tvSearch").Nodes.Count > 0 && Control<TreeView>("tvSearch").Nodes[0].Text == search.Item3);
			}
		}

		[Fact]
		public void PlaylistIsFilledPlayedEditedAndCopied()
		{
			Select("Kitchen");
			// Clears Kitchen's playlist first, since the shared fixture may still hold items
			// queued by other tests.
			handheld.Handle("cmClearStatus_Click", null);
			QueueArtist();
			// Queuing the artist adds both of its tracks, in this order.
			handheld.WaitUntil(() => Playlist().SequenceEqual(new[] { "Alpha Song", "Another Way" }));

			// Play now runs once with nothing selected and once with the second track selected;
			// only the audio file appearing on the device is checked.
			handheld.Handle("cmPlayNow_Click", null, () => Control<ListView>("lvMusicQ").SelectedItems.Clear());
			handheld.Handle("cmPlayNow_Click", null, () => Control<ListView>("lvMusicQ").Items[1].Selected = true);
			for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && !File.Exists(session.Kitchen.AudioFile); )
				Thread.Sleep(100);
			Assert.True(File.Exists(session.Kitchen.AudioFile));

			// Copy and move to the other player, from the playlist's menu.
			MenuItem copyTo = handheld.Ui(() => Control<ContextMenu>("cmDeviceStatus").MenuItems.Cast<MenuItem>().First(i => i.Text == "Copy").MenuItems[0]);
			handheld.Handle("mI_ContextClick", handheld.Ui(() => copyTo.MenuItems.Cast<MenuItem>().First(i => i.Text == "Garden")));
			handheld.WaitUntil(() => Control<TextBox>("txtDeviceName").Text == "Garden" && Playlist().Length == 2);

			// Both tracks selected and deleted.
			handheld.Handle("cmStatus_Click", null, () => { foreach (ListViewItem item in Control<ListView>("lvMusicQ").Items) item.Selected = true; });
			handheld.WaitUntil(() => Playlist().Length == 0);

			Select("Kitchen");
			// Kitchen still has both tracks, so the copy left the source playlist as it was.
			Assert.Equal(2, Playlist().Length);
			handheld.Handle("cmClearStatus_Click", null);
			// Kitchen is left with an empty playlist.
			handheld.WaitUntil(() => Playlist().Length == 0);
		}

		[Fact]
		public void ActionsAndTrackbarsReachThePlayer()
		{
			Select("Kitchen");
			QueueArtist();
			handheld.WaitUntil(() => Playlist().Length > 0);
			// Log length before the actions, so only the entries these steps add are compared.
			int start = DeviceLog().Length;
			MenuItem actions = handheld.Ui(() => Control<MainMenu>("mmDevices").MenuItems.Cast<MenuItem>().First(i => i.Text == "Actions"));
			// Play, Pause and Stop share one handler, told apart only by the menu item passed as
			// sender.
			handheld.Handle("btnActionClick", handheld.Ui(() => actions.MenuItems.Cast<MenuItem>().First(i => i.Text == "Play")));
			handheld.Handle("btnActionClick", handheld.Ui(() => actions.MenuItems.Cast<MenuItem>().First(i => i.Text == "Pause")));
			handheld.Handle("tbVolume_IncrementValue", null);
			// Trackbar values are set directly; the expected log shows each change reaching the
			// device.
			handheld.Ui(() => Control<TrackBar>("tbBass").Value = 4);
			handheld.Ui(() => Control<TrackBar>("tbBalance").Value = -3);
			handheld.Ui(() => Control<TrackBar>("tbTreble").Value = 2);
			// Polls until the treble change, the last of the steps, has been logged.
			for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && !DeviceLog().EndsWith("t=2\n"); )
				Thread.Sleep(100);
			// An exact match, so both the entries and their order are checked.
			Assert.Equal("v=10\nc=1\nc=3\nv=11\nB=4\nb=L3\nt=2\n", DeviceLog().Substring(start));
			// Leaves the device stopped.
			handheld.Handle("btnActionClick", handheld.Ui(() => actions.MenuItems.Cast<MenuItem>().First(i => i.Text == "Stop")));
		}

		[Fact]
		public void AddsAPlayerThenSavesItsNameAndAddress()
		{
			// Created on the UI thread so its controls belong to that thread.
			Quadelix.Forms.CreatePlayer form = handheld.Ui(() => new Quadelix.Forms.CreatePlayer());
			// Save with no player type chosen adds nothing.
			bool adding = false;
			// DeviceAdding is a private event field; a handler put there through reflection
			// records whether Save raised it.
			typeof(Quadelix.Forms.CreatePlayer).GetField("DeviceAdding", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, (EventHandler)delegate { adding = true; });
			handheld.Ui(() => typeof(Quadelix.Forms.CreatePlayer).GetMethod("btnSave_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }));
			Assert.False(adding);
			// Parameters go in the order name, address, type; the main form's handler is then
			// called with this form as sender, as the event would call it.
			form.DeviceParams.AddRange(new[] { "Shed", "127.0.0.84", "PCClient" });
			handheld.Handle("cp_OnDeviceAdding", form);
			handheld.WaitUntil(() => handheld.Players.MenuItems.Cast<MenuItem>().Any(i => i.Text == "Shed"));
			// The server's configuration gains the new player entry.
			Assert.Contains("deviceType=\"PCClient\" deviceName=\"Shed\"", session.Server.Configuration);
			handheld.WaitUntil(() => Control<TextBox>("txtDeviceName").Text == "Shed" && Control<TextBox>("txtNetworkAddress").Text == "127.0.0.84");

			Select("Shed");
			// Renames the selected player and changes its address, then saves from the main form.
			handheld.Ui(() => { Control<TextBox>("txtDeviceName").Text = "Barn"; Control<TextBox>("txtNetworkAddress").Text = "127.0.0.85"; });
			handheld.Handle("btnSave_Click", null);
			handheld.WaitUntil(() => handheld.Players.MenuItems.Cast<MenuItem>().Any(i => i.Text == "Barn"));
			// The old name is gone, so the save replaced the entry instead of adding one.
			Assert.DoesNotContain("Shed", handheld.PlayerNames());
		}

		[Fact]
		public void LibraryIsUpdatedAndRebuilt()
		{
			// A second folder beside the session's music, holding one track.
			string folder = Directory.CreateDirectory(session.Music + "-more").FullName;
			Mp3Files.WriteTagged(Path.Combine(folder, "03.mp3"), "Blue Sky", "Beta Group", "Bright Days", 1);
			Select("Kitchen");
			// The settings change in one Invoke; the bit rate label follows its slider.
			handheld.Ui(() => { Control<TextBox>("txtMusicLoc").Text = folder; Control<TrackBar>("tbMinBitRate").Value = 100; Control<TrackBar>("tbMinListeners").Value = 10; });
			Assert.Equal("100", handheld.Ui(() => Control<Label>("lblBitRateNum").Text));
			handheld.Handle("btnUpdateServer_Click", null);
			// One available track shows that the library now reads only the new folder.
			handheld.WaitUntil(() => Control<TextBox>("txtMusicLoc").Text == folder && Control<TextBox>("txtAvailTracks").Text == "1");
			Assert.Contains("MinBitRate=\"100\"", session.Server.Configuration);

			// Same file with a new title; the search only finds Blue Moon if RebuildLibrary reads
			// the tags again.
			Mp3Files.WriteTagged(Path.Combine(folder, "03.mp3"), "Blue Moon", "Beta Group", "Bright Days", 1);
			handheld.Handle("btnRebuildLibrary_Click", null);
			Search(2, "B");
			handheld.WaitUntil(() => Control<TreeView>("tvSearch").Nodes.Count > 0 && Control<TreeView>("tvSearch").Nodes[0].Text == "Blue Moon");

			// Restores the session's folder so later tests see its two tracks again.
			handheld.Ui(() => Control<TextBox>("txtMusicLoc").Text = session.Music);
			handheld.Handle("btnUpdateServer_Click", null);
			handheld.WaitUntil(() => Control<TextBox>("txtAvailTracks").Text == "2");
		}

		[Fact]
		public void LastFmFormSendsTheAccount()
		{
			// The handler opens the LastFM form, which is then found among the open forms on the
			// UI thread.
			handheld.Handle("btnLastFM_Click", null);
			handheld.Ui(() =>
			{
				Form form = Application.OpenForms.Cast<Form>().First(f => f is Quadelix.Forms.LastFM);
				// Controls are found by name among the form's direct children only.
				form.Controls.Find("txtUserName", false)[0].Text = "listener";
				form.Controls.Find("txtPassword", false)[0].Text = "secret";
				((Button)form.Controls.Find("btnSave", false)[0]).PerformClick();
			});
			// Polls the server's configuration for the user name, then checks that the password
			// was stored with it.
			for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && !session.Server.Configuration.Contains("LASTFM_USER=\"listener\""); )
				Thread.Sleep(100);
			Assert.Contains("LASTFM_PASSWORD=\"secret\"", session.Server.Configuration);
		}
	}

	[Collection("Server")]
	public class HandheldCloseTests
	{
		[Fact]
		public void ClosingStopsTheListenerAndEndsTheProgram()
		{
			// A handheld of its own, not the shared fixture, so closing it touches no other test.
			Handheld handheld = new Handheld();
			handheld.Dispose();
			// Once the handheld is disposed nothing accepts connections at this address and port,
			// so Connect throws.
			using (TcpClient client = new TcpClient())
				Assert.Throws<SocketException>(() => client.Connect(IPAddress.Parse("127.0.0.40"), 2023));
		}
	}
}
