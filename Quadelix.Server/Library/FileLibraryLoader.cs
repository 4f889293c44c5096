/*
 * Produces the music library as an XML document of Artist, Album and Track elements, cached as
 * musiclibrary.xml in the application folder. GetLibrary deletes the cache first when asked to
 * rebuild, then LoadTracks either reads the cached file or, when none exists, scans the configured
 * music folder. In a scan, FindMusic walks the folder recursively and AddFile turns each .mp3
 * file's tags into an AudioTrack in _Tracks. The collection is then serialized to a temporary
 * file, regrouped by OrganiseTracks by artist and album, and saved as the new cache. The folder
 * path is shared through the "MusicLibrary" key of the active configuration collection.
 */
namespace Quadelix.Library
{
  using System;
  using System.Linq;
  using System.IO;
  using System.Xml;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using System.Reflection;
  using System.Data;  
  using Quadelix.Errors;

  public class FileLibraryLoader : Loader, ILibraryLoader
  {
    private TrackCollection _Tracks = new TrackCollection();
    
    public FileLibraryLoader() { }
    
    /// <summary>
    /// Writes the folder into the shared configuration collection, so it changes the folder for
    /// every reader of that key, not only for this instance.
    /// </summary>
    public FileLibraryLoader(string musicFolder)
    {
      DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = musicFolder;
    }
    
    public static void DeleteLibrary(string file)
    {
      // Does nothing when the file is absent, so the next LoadTracks call simply scans.
      FileInfo musicLibrary = new FileInfo(Applocator.AppPath + @"\" + file);
      if (musicLibrary.Exists)
        musicLibrary.Delete();
    }    

    public static string GetMusicFolder()
    {
      string musicFolder;
      string folder = DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"];
      // An empty setting falls back to the application folder and stores it, so later calls and
      // other readers see that path.
      if (folder.Length == 0)
      {
        musicFolder = Applocator.AppPath;
        DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = musicFolder;
      }
      else
      {
        musicFolder = folder;
      }            
      return musicFolder;
    }

    public string FileLibraryLocation
    {
       get
       {
         return GetMusicFolder();
       }
    }

    private static void saveMusicFolder(string musicFolder)
    {
      DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = musicFolder;
    }

    private XmlDocument LoadTracks()
    {
      string musicFile = Applocator.AppPath + @"\" + LibraryFile;      

      XmlDocument tracks = null;
      if (File.Exists(musicFile))
      {
        StreamReader sr = null;
        try
        {
          Stream stream =  Assembly.GetExecutingAssembly().GetManifestResourceStream("Quadelix.Xml.musiclibrary.xsd");          
          XmlReader reader = XmlReader.Create(stream);
          XmlSchema schema = XmlSchema.Read(reader, new ValidationEventHandler(SchemaValidationHandler));

          try
          {
            sr = new StreamReader(musicFile);
            tracks = new XmlDocument();
            tracks.LoadXml(sr.ReadToEnd());
            sr.Close();
            tracks.Schemas.Add(schema);            
          }
          catch (Exception ex)
          {                        
            ErrorLog.WriteToLog(ex);
            File.Delete(musicFile);            
            // A file that cannot be read is logged and deleted; the recursive call then finds no
            // file and rebuilds by scanning.
            tracks = LoadTracks();
          }
        }
        catch (Exception ex)
        {
          ErrorLog.WriteToLog(ex);
          // If this recovery fails as well, the result is a document holding only an empty Artists
          // root.
          try
          {
            sr.Close();
            File.Delete(musicFile);
            tracks = LoadTracks();
          }
          catch
          {
            tracks = new XmlDocument();
            tracks.LoadXml("<Artists/>");
          }
        }
      }
      else
      {
        // A scan starts from no tracks, so a loader that scans again lists each once.
        _Tracks.Tracks.Clear();
        if (!string.IsNullOrEmpty(FileLibraryLocation))
          FindMusic(GetMusicFolder());

        // The tracks are serialized to a temporary file that OrganiseTracks reads back into a
        // DataSet for sorting; the file is deleted once the cache is saved.
        XmlSerializer trackSerializer = new XmlSerializer(typeof(TrackCollection));

        FileInfo outFile = new FileInfo(Applocator.AppPath + "xmlFile.xml");
        if (outFile.Exists)
          outFile.Delete();

        FileStream fs = outFile.Create();
        trackSerializer.Serialize(fs, _Tracks);
        fs.Close();

        tracks = OrganiseTracks(outFile.FullName);
        tracks.Save(Applocator.AppPath + @"\" + LibraryFile);
        outFile.Delete();
      }
      return tracks;
    }

    /// <summary>
    /// Builds the nested document from the flat track rows. It walks them in artist-then-album
    /// order and opens a new Artist or Album node whenever the cleaned value differs from the row
    /// before.
    /// </summary>
    private XmlDocument OrganiseTracks(string fileName)
    {
      XmlDocument document = new XmlDocument();
      
      XmlNode artistNode = null;
      XmlNode albumNode = null;

      document.LoadXml("<Artists/>");
      DataSet dsTracks = new DataSet();
      dsTracks.ReadXml(fileName);

      DataView dataview = new DataView(dsTracks.Tables["Track"]);
      // The view sorts without regard to case by default, but the comparisons below are
      // case-sensitive for artists and use upper case for albums. Rows for "Abba" and "ABBA" sort
      // together, yet open a new Artist node each time the spelling changes between neighbouring
      // rows. Albums "Gold" and "GOLD" of one artist share a node named after the first such row.
      if (dataview.Count > 0)
        dataview.Sort = "Artist ASC, Album ASC";
            
      // Null matches no row, so the first row opens its artist and album nodes.
      string artist = null;
      string album = null;

      foreach (DataRowView row in dataview)
      {
        string currentText = Loader.Clean(row["Artist"].ToString());
        string currentAlbum = Loader.Clean(row["Album"].ToString()).ToUpper();

        if (currentText != artist)
        {
          artistNode = document.CreateNode(XmlNodeType.Element, "Artist", "");
          artistNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Name"), Loader.Clean(row["Artist"].ToString())));                    
          // Search holds the numeric code of the first letter as made by GetSearchID, for example
          // "65" for an artist starting with A.
          artistNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Search"), Loader.GetSearchID(row["Artist"].ToString().ToUpper())));                    
          artistNode.Attributes.Append(CreateAttribute(document.CreateAttribute("SortText"), Loader.Clean(row["Artist"].ToString().ToUpper())));                              
          document.DocumentElement.AppendChild(artistNode);
          artist = currentText;
          // A new artist opens its own album node, even for an album name the last artist had.
          album = null;
        }
        if (currentAlbum != album)
        {
          albumNode = document.CreateNode(XmlNodeType.Element, "Album", "");
          albumNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Name"), Loader.Clean(row["Album"].ToString())));                    
          albumNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Search"), Loader.GetSearchID(row["Album"].ToString().ToUpper())));                              
          albumNode.Attributes.Append(CreateAttribute(document.CreateAttribute("SortText"), Loader.Clean(row["Album"].ToString().ToUpper())));                              
          artistNode.AppendChild(albumNode);
          album = currentAlbum;
       }

        XmlNode trackNode = document.CreateNode(XmlNodeType.Element, "Track", "");
        
        trackNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Artist"), Loader.Clean(row["Artist"].ToString())));
        // Id and SourceURL are copied as read; the text fields pass through Clean, which drops
        // characters that could not appear in a file name.
        trackNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Id"), row["Id"].ToString()));        
        trackNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Name"), Loader.Clean(row["Name"].ToString())));        
        trackNode.Attributes.Append(CreateAttribute(document.CreateAttribute("Search"), Loader.GetSearchID(row["Search"].ToString())));        
        trackNode.Attributes.Append(CreateAttribute(document.CreateAttribute("SortText"), Loader.Clean(row["SortText"].ToString())));             
        trackNode.Attributes.Append(CreateAttribute(document.CreateAttribute("SourceURL"), row["SourceURL"].ToString())); 
        albumNode.AppendChild(trackNode);
      }
      return document;
    }
    
    private XmlAttribute CreateAttribute(XmlAttribute attribute, string value)
    {
      attribute.Value = value;
      return attribute;
    }


    /// <summary>
    /// Reads the file's tags first, then hands the reader to a new AudioTrack and keeps the track
    /// in _Tracks for the next serialization.
    /// </summary>
    private void AddFile(Mp3TagReader mp3File)
    {
      mp3File.Read(); 

      AudioTrack track = new AudioTrack();

      track.Load(mp3File);

      _Tracks.Tracks.Add(track);
      
    }
    
    /// <summary>
    /// Adds the .mp3 files of a folder before descending into each subfolder. An exception from a
    /// folder that cannot be read is not caught here or in LoadTracks, so it passes out of
    /// GetLibrary.
    /// </summary>
    private void FindMusic(string sFolder)
    {      
      DirectoryInfo objCurrentFolder = new DirectoryInfo(sFolder);

      FileInfo[] filesInCurrentFolder = objCurrentFolder.GetFiles("*.mp3");
      foreach (FileInfo fi in filesInCurrentFolder)
      {
        AddFile(new Mp3TagReader(fi.FullName));
      }

      DirectoryInfo[] foldersInCurrentFolder = objCurrentFolder.GetDirectories();
      foreach (DirectoryInfo objFolder in foldersInCurrentFolder)
      {
        FindMusic(objFolder.FullName);
       }
    }

    #region ILibraryLoader Members

    public XmlDocument GetLibrary()
    {
      return GetLibrary(false);
    }

    /// <summary>
    /// With rebuild set, deleting the cache makes LoadTracks take its scanning branch.
    /// </summary>
    public XmlDocument GetLibrary(bool rebuild)
    {      
      if (rebuild)
        DeleteLibrary(LibraryFile);      

      return LoadTracks();
    }

    public void LoadTracks(XmlDocument musicLibrary)
    { }

    public string LibraryFile
    {
      get
      {
        return "musiclibrary.xml";
      }
    }

    #endregion
  }  
}
