/*
 * Builds the music library as XML and caches it as musiclibrary.xml in the application folder.
 * Loader supplies static text helpers that share one-character buffers: Clean strips characters
 * unfit for file names and several punctuation codes, and GetSearchID reduces a name to a
 * two-digit letter code. FileLibraryLoader.GetLibrary reads the cached file when it exists.
 * Otherwise it walks the configured music folder for mp3 files, gathers their tags into _Tracks,
 * and serializes them to a temporary file. It then regroups that file into Artists, Artist, Album
 * and Track nodes and saves the result as the cache. The music folder lives in the shared
 * configuration under MusicLibrary.
 */
namespace Quadelix.Library
{
	using System;
	using System.Xml;
	using System.Xml.Xsl;
	using System.Xml.Serialization;
	using System.Xml.Schema;
	using System.Text;
	using System.IO;
	using Quadelix.Errors;
	using System.Security.Cryptography;
	using System.Reflection;
	using System.Data;
	using Quadelix.Devices;

	public abstract class Loader
	{
		private static System.Text.ASCIIEncoding _Encoding = new System.Text.ASCIIEncoding();
		private static byte[] _WorkingByte = new byte[1];
		private static char[] _WorkingChar = new char[1];

        /// <summary>
        /// Uppercases, cleans, then codes the first letter; "the who" becomes "THE WHO" and then
        /// "84".
        /// </summary>
        public static string GetSearchID(string data)
        {
            string sData = Clean(data.ToUpper());
            return ConvertCharToAscii(sData);
        }

        /// <summary>
        /// Returns the code of the first character clamped to 65..90: an empty string or a leading
        /// digit or space gives "65", and anything above 90 gives "90".
        /// </summary>
        public static string ConvertCharToAscii(string workingData)
        {
            string retValue = string.Empty;
            int asciiCode = 0;

            if (workingData.Length > 0)
                asciiCode = GetAsciiInt(workingData.Substring(0, 1));

            if (asciiCode < 65)
                retValue = "65";
            else if (asciiCode > 90 || asciiCode == 62)
                retValue = "90";
            else
                retValue = asciiCode.ToString();

            return retValue;
        }

		/// <summary>
		/// ASCIIEncoding turns any character outside ASCII into '?' (63), so an accented letter
		/// comes back as 63; Clean then drops it, and ConvertCharToAscii turns it into "65".
		/// </summary>
		private static int GetAsciiInt(string c)
		{
			Loader._WorkingChar[0] = Convert.ToChar(c);
			Loader._Encoding.GetBytes(_WorkingChar, 0, 1, _WorkingByte, 0);
			return Convert.ToInt32(_WorkingByte[0]);
		}

		/// <summary>
		/// Works in two passes: the first removes every character Path.GetInvalidFileNameChars
		/// lists, a set that depends on the platform, rescanning after each removal; the second
		/// drops characters by code.
		/// </summary>
		protected static string Clean(string s)
		{
			char[] charsToRemove = Path.GetInvalidFileNameChars();
			int index = s.IndexOfAny(charsToRemove);
			while (index >= 0)
			{
				s = s.Remove(index, 1);
				index = s.ToString().IndexOfAny(charsToRemove);
			}

			// Example: "Track 1: Intro?" loses ':' and '?' whichever pass removes them, giving
			// "Track 1 Intro".
			index = s.Length;
			string workingS = "";
			for (int i = 0; i < index; i++)
			{
				string workingChar = s.Substring(i, 1);
				int aschiiValue = GetAsciiInt(workingChar);
				// Keeps codes 32..57 ('9' included) and 65 upward.
				if (aschiiValue > 31 &&
					(aschiiValue < 58 || aschiiValue > 64))
					workingS += workingChar;
			}
			return workingS;
		}

		/// <summary>
		/// Passed to XmlSchema.Read as its validation callback; because it does nothing, problems
		/// reported while reading a schema are ignored.
		/// </summary>
		public void SchemaValidationHandler(object sender, EventArgs e)
		{
		}

        protected Loader()
        {
        }
	}

	public class FileLibraryLoader : Loader, ILibraryLoader
    {
        /// <summary>
        /// Filled by FindMusic through AddFile, then serialized by LoadTracks when the library is
        /// rebuilt.
        /// </summary>
        private TrackCollection _Tracks = new TrackCollection();

		public FileLibraryLoader()
		{
		}

		/// <summary>
		/// Stores the folder in the shared configuration, where GetMusicFolder and
		/// FileLibraryLocation read it.
		/// </summary>
		public FileLibraryLoader(string musicFolder)
		{
			DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = musicFolder;
		}

		public string FileLibraryLocation
		{
			get { return GetMusicFolder(); }
		}

		public XmlDocument GetLibrary()
		{
			return GetLibrary(false);
		}

		/// <summary>
		/// With rebuild true the cached file is deleted first, so LoadTracks finds no file and
		/// rescans the music folder.
		/// </summary>
		public XmlDocument GetLibrary(bool rebuild)
		{
			if (rebuild) DeleteLibrary(this.LibraryFile);
			return LoadTracks();
		}

        public static void DeleteLibrary(string file)
        {
            // The path is the application folder joined with a backslash; a missing file is left
            // alone.
            FileInfo info = new FileInfo(Applocator.AppPath + "\\" + file);
            if (info.Exists) info.Delete();
        }

		/// <summary>
		/// get the path to the Music Folder
		/// </summary>
		public static string GetMusicFolder()
		{
			// first try the settings file for the location
			string musicFolder = Quadelix.Devices.DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"];

			if (musicFolder.Length == 0)
			{
				// then try the "fallback" option which is the application folder
				musicFolder = Library.Applocator.AppPath;

				// save the fallback to the config
				Quadelix.Devices.DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = musicFolder;
			}
			return musicFolder;
		}

		static void saveMusicFolder(string musicFolder)
		{
			Quadelix.Devices.DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = musicFolder;
		}

		private XmlDocument LoadTracks()
		{
			string file = Applocator.AppPath + "\\" + LibraryFile;
			XmlDocument musicLibrary = null;
			if (File.Exists(file))
			{
				StreamReader sr = null;
				try
				{
					// The embedded schema is only attached to the document's Schemas here; loading
					// the file does not check it against the schema.
					Stream xsd = Assembly.GetExecutingAssembly().GetManifestResourceStream("Quadelix.Classes.Xml.musiclibrary.xsd");
                    System.Xml.XmlReader xr = System.Xml.XmlReader.Create(xsd);
                    XmlSchema schema = XmlSchema.Read(xr, new ValidationEventHandler(SchemaValidationHandler));

					try
					{
						sr = new StreamReader(file);
						musicLibrary = new XmlDocument();
						// With no resolver, LoadXml fetches no external DTD or entity.
						musicLibrary.XmlResolver = null;
						musicLibrary.LoadXml(sr.ReadToEnd());
						sr.Close();
						musicLibrary.Schemas.Add(schema);
					}
					catch (Exception er)
					{
						// An unreadable cache is logged and deleted; the recursive call then finds
						// no file and takes the rebuild branch, so one bad file costs one rescan.
						ErrorLog.WriteToLog(er);
						File.Delete(file);
						musicLibrary = LoadTracks();
					}
				}
				catch (Exception)
				{
					// Reached when the schema could not be read or the retry above threw; if this
					// second retry throws as well, including when sr was never opened, the result
					// is an empty <Artists/> library.
					try
					{
						sr.Close();
						File.Delete(file);
						musicLibrary = LoadTracks();
					}
					catch
					{
						musicLibrary = new XmlDocument();
						musicLibrary.LoadXml("<Artists/>");
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(FileLibraryLocation)) 
					FindMusic(GetMusicFolder());

				// The tracks are serialized so that OrganiseTracks can read them back through a
				// DataSet as its Track table.
				XmlSerializer serializer = new XmlSerializer(typeof(TrackCollection));
				// The sorting file goes beside the program, where the library is saved too.
				FileInfo tempFile = new FileInfo(Applocator.AppPath + "xmlFile.xml");
				if (tempFile.Exists) tempFile.Delete();
				FileStream fs = tempFile.Create();
				serializer.Serialize(fs, _Tracks);
				fs.Close();
				musicLibrary = OrganiseTracks(tempFile.FullName);
				// The grouped document, not the flat track list, is what gets cached, so later
				// runs load the grouped form directly.
				musicLibrary.Save(Applocator.AppPath + "\\" + LibraryFile);
				tempFile.Delete();
			}

			return musicLibrary;
		}

		XmlDocument OrganiseTracks(string fileName)
		{


            var reOrganisedDocument = new XmlDocument();
            XmlNode artistNode = null;
            XmlNode albumNode = null;

            reOrganisedDocument.LoadXml("<Artists/>");

            DataSet ds = new DataSet();
            ds.ReadXml(fileName);

            DataView view = new DataView(ds.Tables["Track"]);
            // Grouping below depends on this order: an artist or album node is reused only while
            // consecutive rows match, so unsorted rows would split one artist into several nodes.
            if (view.Count > 0) view.Sort = "Artist ASC, Album ASC";

            // Null matches no row, so the first row opens its artist and album nodes.
            string oldArtist = null;
            string oldAlbum = null;
            foreach (DataRowView row in view)
            {
                // Artist is compared after Clean only, and album after Clean and ToUpper. So
                // consecutive "Abbey Road" and "ABBEY ROAD" share one album node named after the
                // first, while "queen" and "Queen" open two artist nodes.
                string artist = Clean(row["Artist"].ToString());
                string album = Clean(row["Album"].ToString()).ToUpper();

                // has the artist changed, if so change to new artist
                if (artist != oldArtist)
                {
                    artistNode = reOrganisedDocument.CreateNode(XmlNodeType.Element, "Artist", "");
                    artistNode.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Name"), Clean(row["Artist"].ToString())));
                    // Search is the letter code from GetSearchID and SortText is the cleaned
                    // uppercase name; "Queen" gives Search "81" and SortText "QUEEN".
                    artistNode.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Search"), GetSearchID(row["Artist"].ToString().ToUpper())));
                    artistNode.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("SortText"), Clean(row["Artist"].ToString().ToUpper())));

                    reOrganisedDocument.DocumentElement.AppendChild(artistNode);
                    oldArtist = artist;
                    // A new artist opens its own album node, even for an album name the last
                    // artist had.
                    oldAlbum = null;
                }

                // has album changed
                if (album != oldAlbum)
                {
                    albumNode = reOrganisedDocument.CreateNode(XmlNodeType.Element, "Album", "");
                    albumNode.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Name"), Clean(row["Album"].ToString())));
                    albumNode.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Search"), GetSearchID(row["Album"].ToString().ToUpper())));
                    albumNode.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("SortText"), Clean(row["Album"].ToString().ToUpper())));

                    artistNode.AppendChild(albumNode);
                    oldAlbum = album;
                }

                // add the track to the album
                XmlNode track = reOrganisedDocument.CreateNode(XmlNodeType.Element, "Track", "");
                track.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Artist"), Clean(row["Artist"].ToString())));
                // Id and SourceURL are copied as stored, without Clean, so a file path keeps the
                // ':' and separator characters Clean would strip.
                track.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Id"), row["Id"].ToString()));
					

                track.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Name"), Clean(row["Name"].ToString())));
                // Unlike the artist and album codes, the track's Search column is passed without
                // ToUpper; GetSearchID uppercases it anyway.
                track.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("Search"), GetSearchID(row["Search"].ToString())));
                track.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("SortText"), Clean(row["SortText"].ToString())));
                track.Attributes.Append(CreateAttribute(reOrganisedDocument.CreateAttribute("SourceURL"), row["SourceURL"].ToString()));

                albumNode.AppendChild(track); 
                }
            
            return reOrganisedDocument;

		}

		/// <summary>
		/// Sets the value and returns the same attribute so it can be created and appended in one
		/// expression.
		/// </summary>
		XmlAttribute CreateAttribute(XmlAttribute attribute, string value)
		{
			attribute.Value = value;
			return attribute;
		}

		private void AddFile(Mp3TagReader mp3File)
		{
			// Read runs before Load, which takes the reader as its source for the track's fields.
			mp3File.Read();
			AudioTrack track = new AudioTrack();
			track.Load(mp3File);
			_Tracks.Tracks.Add(track);
		}

		private void FindMusic(string sFolder)
		{
			// Depth first: the mp3 files of a folder are added before any of its subfolders is
			// searched, so tracks arrive grouped by folder.
			DirectoryInfo folder = new DirectoryInfo(sFolder);
			FileInfo[] files = folder.GetFiles("*.mp3");
			foreach (FileInfo file in files)
			{
				AddFile(new Mp3TagReader(file.FullName));
			}

			DirectoryInfo[] folders = folder.GetDirectories();
			foreach (DirectoryInfo directory in folders)
			{
				FindMusic(directory.FullName);
			}
		}
		#region ILibraryLoader
        public void LoadTracks(XmlDocument musicLibrary)
        {
        }

        /// <summary>
        /// The cache file name, resolved against the application folder by DeleteLibrary,
        /// LoadTracks and GetLibrary.
        /// </summary>
        public string LibraryFile
        {
            get { return "musiclibrary.xml"; }
        }

        #endregion
    }
}
