/*
 * Manages the file library and the radio library together. Monitoring is turned on for both at
 * construction, and turned off with disposal in Close. Each operation picks its library by a
 * search word through FindAppropriateLibrary, which wraps the word in a LibraryLocator. It returns
 * the first library in the list whose IsAppropriate accepts the word, or null when none does.
 */
namespace Quadelix.Library
{
  using System.Collections.Generic;
  using Quadelix.Library;
  
  
  using Quadelix.Library.FileSystem;  

  internal class LibraryManager
  {
    private List<ILibrary> _Libraries = new List<ILibrary>();
    
    internal LibraryManager()
    {
      _Libraries.Add(new FileLibrary());
      _Libraries.Add(new RadioLibrary());

      foreach(ILibrary library in _Libraries)
        library.MonitoringOn();
    }
    
    internal void Close()
    {
      foreach(ILibrary library in _Libraries)
      {
        library.MonitoringOff();
        library.Dispose();        
      }
    }    

    internal void Reload()
    {
      ILibrary library = FindAppropriateLibrary("File");
      library.Reload();
    }

    private ILibrary FindAppropriateLibrary(string search)
    {
      LibraryLocator locator = new LibraryLocator(search);
      
      return _Libraries.Find(locator.IsAppropriate);      
    }

    internal void RebuildLibrary(string newLibraryPath, string minBitRate, string minListeners)
    {
      // The settings are written before the reloads, so a rebuild that reads them from this
      // collection, as ShoutcastStationLoader.Build does, sees the new values. The file library is
      // reloaded first, then the radio library.
      DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = newLibraryPath;
      DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"] = minListeners;
      DeviceConfigurationCollection.ActiveConfigurationCollection["MinBitRate"] = minBitRate;

      ILibrary library = FindAppropriateLibrary("File");
      library.Reload();

      library = FindAppropriateLibrary("Radio");
      library.Reload();

    }

    internal string Search(string searchVariable, string searchType)
    {
      ILibrary library = FindAppropriateLibrary(searchType);
      // The query is reduced to the numeric code of its upper-cased first character, the same
      // form stored in Search attributes.
      searchVariable = Loader.ConvertCharToAscii(searchVariable.ToUpper());
      // An empty query reduces to "65", as does any first character below 'A'.
      return library.Search(searchVariable, searchType);      
    }

    internal string MusicFolder
    {
      get { return DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"]; }
    }

    internal int AvailableTracks
    {
      get { return ReturnAvailable("File"); }
    }

    internal int AvailableStations 
    {
      get { return ReturnAvailable("Radio"); }
    }

    private int ReturnAvailable(string libraryType)
    {
      ILibrary library = FindAppropriateLibrary(libraryType);
      return library.Available;    
    }    
  }

  /// <summary>
  /// Carries the search word into List.Find, whose predicate takes only the library, by exposing
  /// IsAppropriate as a one-argument method.
  /// </summary>
  internal class LibraryLocator
  {
    private string _SearchCriteria;

    internal LibraryLocator(string searchCriteria)
    {
      _SearchCriteria = searchCriteria;
    }

    internal bool IsAppropriate(ILibrary library)
    {
      return library.IsAppropriate(_SearchCriteria);
    }
  }
}
