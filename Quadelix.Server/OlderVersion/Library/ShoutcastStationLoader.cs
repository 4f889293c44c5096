/*
 * Builds and loads the radio station library. Build reads the genre list from settings and loads
 * each genre's station list from a formatted address. It keeps stations that meet the configured
 * minimum bit rate and listener count, merges repeats by cleaned name, and serializes the
 * collection to RadioLibrary.xml in the application folder. GetLibrary builds that file when it is
 * missing or a rebuild is asked for, then loads it and attaches the embedded schema. If the schema
 * cannot be read, it deletes the file and rebuilds once.
 */
using System;

namespace Quadelix.Library
{
	using Quadelix.Library;
	using System.IO;
	using System.Xml;
	using System.Xml.Serialization;
	using Quadelix.Properties;
	using Quadelix.Errors;

	public class ShoutcastStationLoader : Loader, ILibraryLoader
	{
		public static void Build(string libraryFile)
		{

			StationCollection libraryCollection = new StationCollection();
			string minBitRate = DeviceConfigurationCollection.ActiveConfigurationCollection["MinBitRate"];
			string minListeners = DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"];
			// The update time is recorded before any station is fetched, so it is set even if
			// every fetch fails.
			DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"] = DateTime.Now.ToString();
			
			XmlDocument stationsDoc = new XmlDocument();
			XmlDocument doc3 = new XmlDocument();
			doc3.LoadXml("<Radio/>");
			XmlNode documentElement2 = doc3.DocumentElement;

			XmlDocument GenreDoc = new XmlDocument();
			GenreDoc.XmlResolver = null;

			try
			{
				GenreDoc.Load(new Settings().Genres);
				foreach (XmlNode GenreNode in GenreDoc.SelectNodes("/genrelist/genre"))
				{
					XmlAttributeCollection attributes = GenreNode.Attributes;

					string sGenre = Loader.Clean(attributes.GetNamedItem("name").Value);
					Genre gr = new Genre();
					gr.Type =sGenre;

					gr.Search = GetSearchID(sGenre.ToUpper());
					GenreSearch gs = new GenreSearch(gr.Type);
					libraryCollection.Genres.Add(gr);
					
					XmlDocument StationsDoc2 = new XmlDocument();
					StationsDoc2.XmlResolver = null;

					string address = "";

					try
					{

						// The raw genre name attribute, not the cleaned one, fills the StationList
						// format placeholder.
						address = String.Format(Settings.Default.StationList, attributes.GetNamedItem("name").Value);
						StationsDoc2.Load(address);
						foreach (XmlNode station in StationsDoc2.SelectNodes("/stationlist/station"))
						{
							try
							{
								if (StationValidator.MeetsRequirements(minBitRate, minListeners, station))
								{
									string s = Loader.Clean(station.Attributes["name"].Value);
									// A station listed under several genres is stored once, keyed
									// by cleaned name; the first genre's station id sets its
									// SourceURL, and later genres may be added to its Genres.
									RadioStation ss = libraryCollection.GetStation(s);
									if (ss == null)
									{
										ss = new RadioStation();
										ss.Name = s;

										ss.Search = GetSearchID(s.ToUpper());
										ss.SourceURL = string.Format("http://www.shoutcast.com/sbin/shoutcast-playlist.pls?rn={0}&file=filename.pls", station.Attributes["id"].Value);
										libraryCollection.Stations.Add(ss);
									}
									//If this stations meets this genre's requirements then add the genre to it's collection.
									if (libraryCollection.Genres.Find(gs.Find) != null) ss.Genres.Add(gr);
								}
							}
							catch(Exception ex)
							{
								// A bad station node is logged with its XML and skipped, and the
								// rest of this genre continues.
								Exception dodgyStationNode = new Exception("unable to process station node: " + station.OuterXml, ex);
								ErrorLog.WriteToLog(dodgyStationNode);
							}
						}
					}
					catch (Exception ex)
					{
						// A station list that fails to load is logged with its address, and the
						// loop moves on to the next genre.
						Exception poorGenreList = new Exception("Unable to load genre Xml.  Not well formed  Address used:" + address, ex);
						ErrorLog.WriteToLog(poorGenreList);
					}
				}
			}
			catch (Exception ex)
			{
				// A genre list that fails to load ends the loop, but whatever was gathered is
				// still serialized below.
				ErrorLog.WriteToLog(ex);
			}

			XmlSerializer SerializerObj = new XmlSerializer(typeof(StationCollection));

			ShoutcastStationLoader ssl = new ShoutcastStationLoader();
			// The instance only supplies the LibraryFile name; Create overwrites any existing
			// file.
			FileInfo fi = new FileInfo(Applocator.AppPath + "\\" + ssl.LibraryFile);
			FileStream fs = fi.Create();

			SerializerObj.Serialize(fs, libraryCollection);
			fs.Close();
		}

		public XmlDocument GetLibrary(bool rebuild)
		{
			FileInfo fi = new FileInfo(Applocator.AppPath + "\\" + LibraryFile);
			// Refresh updates the cached Exists, so a deleted or absent file leads to Build.
			if (fi.Exists && rebuild) fi.Delete();
			fi.Refresh();
			if (!fi.Exists) Build(LibraryFile);
			
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(fi.FullName);


			//if we end up with an "old" format radio library xml then schema validation will fail. 
			try
			{
				XmlReader reader1 = XmlReader.Create(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quadelix.Classes.Xml.RadioLibrary.xsd"));
				System.Xml.Schema.XmlSchema schema = System.Xml.Schema.XmlSchema.Read(reader1, SchemaValidationHandler);
				xmlDoc.Schemas.Add(schema);
			}
			catch (Exception)
			{
				// A schema that cannot be loaded is treated as an outdated library and triggers a
				// full rebuild, once, whose document is returned; a schema that fails again leaves
				// the rebuilt document without it.
				if (!rebuild)
				{
					File.Delete(fi.FullName);
					// The recursive call passes true, so a second schema failure returns the
					// rebuilt document instead of recursing again.
					return GetLibrary(true);
				}
			}

			return xmlDoc;
		}

		public XmlDocument GetLibrary()
		{
			return this.GetLibrary(false);
		}


		public string LibraryFile
		{
			// The name is relative; Build and GetLibrary both join it to Applocator.AppPath.
			get { return "RadioLibrary.xml"; }
		}


	}
}
