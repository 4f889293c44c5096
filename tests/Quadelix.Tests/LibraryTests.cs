/*
 * Checks how the server builds the music library from tags, saves it to musiclibrary.xml and keeps
 * it current. Each test starts a Server on a fresh folder from MusicFolder, then reads the saved
 * file or searches through a FakeController. Where the server works in the background, the tests
 * poll with Wait.Until. Search clears earlier messages first, so its wait matches only its own
 * reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;

namespace Quadelix.Tests
{
	[Collection("Server")]
	public class LibraryTests
	{
		static string MusicFolder()
		{
			// Three tracks: two by Aardvark Band on the album Arrival under Rock/Arrival, and one
			// by Beta Group at the top level.
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "music-" + Guid.NewGuid().ToString("N"))).FullName;
			Directory.CreateDirectory(Path.Combine(folder, "Rock", "Arrival"));
			Mp3Files.WriteTagged(Path.Combine(folder, "Rock", "Arrival", "01.mp3"), "Alpha Song", "Aardvark Band", "Arrival", 1);
			Mp3Files.WriteTagged(Path.Combine(folder, "Rock", "Arrival", "02.mp3"), "Another Way", "Aardvark Band", "Arrival", 2);
			Mp3Files.WriteTagged(Path.Combine(folder, "Blue Sky.mp3"), "Blue Sky", "Beta Group", "Autumn Days", 1);
			return folder;
		}

		static XmlDocument SavedLibrary()
		{
			// The library file is written into the server's AppPath.
			return ManagerTests.Load(File.ReadAllText(Server.AppPath + "musiclibrary.xml"));
		}

		static string Search(FakeController controller, string letter, string sortType)
		{
			// Clears earlier messages so WaitFor cannot return the reply to a previous search.
			controller.Clear();
			controller.Send(FakeController.Command("Search", "Query", letter, "SortType", sortType));
			return controller.WaitFor(m => m.Contains("Action=\"Search\""));
		}

		[Fact]
		public void LibraryIsBuiltFromTheTagsSavedAndLoadedAtTheNextStart()
		{
			string folder = MusicFolder();
			// The next artist has an album of the same name.
			Mp3Files.WriteTagged(Path.Combine(folder, "Live.mp3"), "Arrival Live", "Beta Group", "Arrival", 1);
			using (Server server = new Server(musicFolder: folder))
			{
				XmlDocument library = SavedLibrary();
				// Tracks nest under their artist, then their album.
				XmlElement track = (XmlElement)library.SelectSingleNode("/Artists/Artist[@Name='Aardvark Band']/Album[@Name='Arrival']/Track[@Name='Another Way']");
				// SourceURL holds the full path of the file.
				Assert.Equal(Path.Combine(folder, "Rock", "Arrival", "02.mp3"), track.GetAttribute("SourceURL"));
				Assert.Equal("2", track.GetAttribute("Id"));
				Assert.Equal(4, library.SelectNodes("//Track").Count);
				// Beta Group's tracks come from two albums and are listed in this order.
				Assert.Equal(new[] { "Arrival Live", "Blue Sky" }, library.SelectNodes("/Artists/Artist[@Name='Beta Group']//Track/@Name").Cast<XmlNode>().Select(n => n.Value).ToArray());

				// Loaded from the saved file, not the folder: a file gone meanwhile is still listed.
				File.Delete(Path.Combine(folder, "Blue Sky.mp3"));
				// After the restart the count stays at 4, although one file is gone.
				server.Restart();
				Assert.Equal(4, SavedLibrary().SelectNodes("//Track").Count);
			}
		}

		[Fact]
		public void SearchByEachTypeSendsTheMatchingTree()
		{
			using (new Server(musicFolder: MusicFolder()))
			using (FakeController controller = new FakeController("127.0.0.24"))
			{
				controller.Announce();

				XmlDocument artists = ManagerTests.Load(Search(controller, "A", "Artist"));
				Assert.Equal("true", artists.SelectSingleNode("/*/Command[@Action='Search']/@AddHocUsed").Value);
				Assert.Equal(new[] { "Alpha Song", "Another Way" },
					artists.SelectNodes("/*/Command/Artist[@Name='Aardvark Band']/Album[@Name='Arrival']/Track/@Name").Cast<XmlNode>().Select(n => n.Value).ToArray());
				// Each track in the reply carries a path to its file.
				Assert.NotEmpty(artists.SelectSingleNode("//Track/@SourceURL").Value);

				// A lower-case a finds albums starting with A, so the letter matches either case.
				XmlDocument albums = ManagerTests.Load(Search(controller, "a", "Album"));
				Assert.Equal(new[] { "Arrival", "Autumn Days" }, albums.SelectNodes("/*/Command/Album/@Name").Cast<XmlNode>().Select(n => n.Value).ToArray());

				XmlDocument tracks = ManagerTests.Load(Search(controller, "B", "Track"));
				Assert.Equal("Blue Sky", tracks.SelectSingleNode("/*/Command/Track/@Name").Value);
				// Only one track starts with B.
				Assert.Single(tracks.SelectNodes("//Track"));

				XmlDocument genres = ManagerTests.Load(Search(controller, "R", "Genre"));
				Assert.Equal("Rock", genres.SelectSingleNode("/*/Command/Genre/@Name").Value);
				// Genre results also hold stations, such as Loopback Rock under Rock.
				Assert.Equal("Loopback Rock", genres.SelectSingleNode("/*/Command/Genre/Station/@Name").Value);
			}
		}

		[Fact]
		public void AddedAndDeletedFilesChangeTheLibraryAndItsFile()
		{
			string folder = MusicFolder();
			using (new Server(musicFolder: folder))
			{
				// Files are added and removed while the server runs; the library file has to
				// follow without a rebuild.
				Mp3Files.WriteTagged(Path.Combine(folder, "Rock", "Delta Dawn.mp3"), "Delta Dawn", "Delta Crew", "Dusk", 1);
				File.Delete(Path.Combine(folder, "Blue Sky.mp3"));

				Wait.Until(() => SavedLibrary().SelectSingleNode("//Artist[@Name='Delta Crew']/Album[@Name='Dusk']/Track[@Name='Delta Dawn']") != null);
				// Beta Group had only the deleted track, so the artist goes as well.
				Assert.Null(SavedLibrary().SelectSingleNode("//Artist[@Name='Beta Group']"));
				Assert.Equal(3, SavedLibrary().SelectNodes("//Track").Count);
			}
		}

		[Fact]
		public void UpdateMusicServerStoresTheSettingsAndRebuildsFromTheNewFolder()
		{
			// Started without a music folder; UpdateMusicServer supplies one.
			using (Server server = new Server())
			using (FakeController controller = new FakeController("127.0.0.25"))
			{
				string folder = MusicFolder();
				controller.Send(FakeController.Command("UpdateMusicServer", "MusicFolder", folder, "MinBitRate", "100", "MinListeners", "10"));
				// Checks that the file exists first, so SavedLibrary does not read a missing file.
				Wait.Until(() => File.Exists(Server.AppPath + "musiclibrary.xml") && SavedLibrary().SelectNodes("//Track").Count == 3);
				XmlElement configuration = ManagerTests.Load(server.Configuration).DocumentElement;
				Assert.Equal(folder, configuration.GetAttribute("MusicLibrary"));
				Assert.Equal("100", configuration.GetAttribute("MinBitRate"));
				Assert.Equal("10", configuration.GetAttribute("MinListeners"));

				// The new folder is the one watched.
				Mp3Files.WriteTagged(Path.Combine(folder, "Delta Dawn.mp3"), "Delta Dawn", "Delta Crew", "Dusk", 1);
				Wait.Until(() => SavedLibrary().SelectSingleNode("//Track[@Name='Delta Dawn']") != null);

				// A changed tag is not a created or deleted file; RebuildLibrary reads the folder again.
				Mp3Files.WriteTagged(Path.Combine(folder, "Blue Sky.mp3"), "Blue Moon", "Beta Group", "Autumn Days", 1);
				controller.Send(FakeController.Command("RebuildLibrary"));
				Wait.Until(() => SavedLibrary().SelectSingleNode("//Track[@Name='Blue Moon']") != null);
			}
		}
	}
}
