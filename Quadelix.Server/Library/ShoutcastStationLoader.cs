/*
 * Builds and caches the radio library as RadioLibrary.xml in the application folder. Build loads
 * the genre list from the Genres setting and fetches each genre's station list through the
 * StationList template. It keeps stations that pass StationValidator with the configured minimum
 * bit rate and listener count, merges them by cleaned name, and serializes the collection.
 * GetLibrary rebuilds when the file is missing or a rebuild is asked for, then loads the file and
 * attaches the schema from an embedded resource.
 */
namespace Quadelix.Library
{
  using System;
  using System.Xml;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using System.IO;
  using System.Reflection;
  using Quadelix.Errors;


  public class ShoutcastStationLoader : Loader, ILibraryLoader
  {    
    public static void Build(string libraryFile)
    {
      StationCollection collection = new StationCollection();

      string sMinBitRate = DeviceConfigurationCollection.ActiveConfigurationCollection["MinBitRate"];
      string sMinListeners = DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"];

      // The update time is stamped before any download, and replaced with the long date alone if
      // the genre list cannot be loaded.
      DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"] = DateTime.Now.ToString();

      XmlDocument knownGenres = new XmlDocument();                  
      try
      {
        knownGenres.Load(Quadelix.Properties.Settings.Default.Genres);        

        foreach (XmlNode genre in knownGenres.SelectNodes("/genrelist/genre"))
        {
          XmlAttributeCollection attribs = genre.Attributes;
          // The cleaned name goes into the Genre, but the raw name attribute is what goes into the
          // station-list query below.
          string sGenreName = Clean(attribs.GetNamedItem("name").Value);

          Genre data = new Genre();
          data.Type = sGenreName;
          data.Search = Loader.GetSearchID(sGenreName.ToUpper());
          GenreSearch genreSearch = new GenreSearch(data.Type);
        
          collection.Genres.Add(data);

          XmlDocument stationListForGenre = new XmlDocument();          

          string sQuery = "";
          // A genre whose station list fails to load or parse is logged with its query and
          // skipped; the other genres continue.
          try
          {
            sQuery = String.Format(Quadelix.Properties.Settings.Default.StationList, attribs.GetNamedItem("name").Value);
            stationListForGenre.Load(sQuery);
            foreach (XmlNode station in stationListForGenre.SelectNodes("/stationlist/station"))
            {
              try
              {
                if (StationValidator.MeetsRequirements(sMinBitRate, sMinListeners, station))
                {
                  string sStationName = Loader.Clean(station.Attributes["name"].Value);
                  // A station found under an earlier genre is reused rather than added again, so
                  // its Genres list collects each genre it qualifies under.
                  RadioStation stationItem = collection.GetStation(sStationName);
                  if (stationItem == null)
                  {
                                      
                    stationItem = new RadioStation();
                    stationItem.Name = sStationName;
                    stationItem.Search = Loader.GetSearchID(sStationName.ToUpper());
                    // The playlist address is built from the station's id attribute, while its
                    // Name comes from the cleaned name attribute.
                    stationItem.SourceURL = String.Format(Quadelix.Properties.Settings.Default.StationPlaylist, station.Attributes["id"].Value);
                    collection.Stations.Add(stationItem);
                  }
                  if (collection.Genres.Find(genreSearch.Find) != null)
                    stationItem.Genres.Add(data);
                }
              }
              catch (Exception localException)
              {
                // A station node that fails is logged with its XML and skipped without stopping
                // the genre.
                Exception ex = new Exception("unable to process station node: " + station.OuterXml, localException);                
                ErrorLog.WriteToLog(ex);
              }
            }
          }
          catch (Exception localException)
          {

            Exception ex = new Exception("Unable to load genre Xml.  Not well formed  Address used:" + sQuery , localException);
            ErrorLog.WriteToLog(ex);
          }
        }
      }
      catch (Exception ex)
      {
        ErrorLog.WriteToLog(ex);
        DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"] = DateTime.Now.ToLongDateString();
      }	    
      
      // The collection is written even after failures, so a partial or empty library still
      // replaces the file, and GetLibrary does not rebuild it until asked.
      XmlSerializer xmlSer = new XmlSerializer(typeof(StationCollection));
      ShoutcastStationLoader stationLoader = new ShoutcastStationLoader();
      FileInfo ofNewFile = new FileInfo(Applocator.AppPath + @"\" + stationLoader.LibraryFile);
      FileStream writer = ofNewFile.Create();
      xmlSer.Serialize(writer, collection);
      writer.Close();
    }        

    public XmlDocument GetLibrary(bool rebuild)
    { 
      FileInfo file = new FileInfo(Applocator.AppPath + @"\" + LibraryFile);
      
      if (file.Exists && rebuild)
        file.Delete();

      // Refresh makes Exists reflect the deletion above, so a requested rebuild always runs Build.
      file.Refresh();
      if (!file.Exists)
        Build(LibraryFile);


      XmlDocument radioData = new XmlDocument();
      radioData.Load(file.FullName);

      try
      {
        XmlReader reader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream("Quadelix.Xml.RadioLibrary.xsd"));
        XmlSchema schema = XmlSchema.Read(reader, new ValidationEventHandler(SchemaValidationHandler));
        radioData.Schemas.Add(schema);     

      }
      catch(Exception)
      {
        // The rebuild is tried once and its document returned; a schema that cannot be read
        // fails again, and the rebuilt document is kept without it.
        if (!rebuild)
        {
          File.Delete(file.FullName);
          return GetLibrary(true);
        }
      }           
      return radioData;
    }
    
    public string LibraryFile
    {
      get
      {
        return "RadioLibrary.xml";
      }
    }

    #region ILibraryLoader Members

    public XmlDocument GetLibrary()
    {
      return GetLibrary(false);
    }
    #endregion
  }
}
