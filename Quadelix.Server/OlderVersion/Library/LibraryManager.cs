using System.Collections.Generic;

namespace Quadelix.Library
{
	/// <summary>
	/// Maintain a collection of ILibrary objects - grant access to others taking into account that it is the only class to call ILibrary.dispose and that other can't affect the status of ILibrary members.  
	/// </summary>
	internal class LibraryManager
	{
		/// <summary>
		/// Within this class track the collection of ILibrary objects.
		/// </summary>
		private List<ILibrary> _Libraries = new List<ILibrary>();
		
		/// <summary>
		/// Create the ILibrary objects and keep herd over them.  
		/// </summary>
		internal LibraryManager() 
		{
			_Libraries.Add(new FileLibrary());
			_Libraries.Add(new RadioLibrary());

			// Every library is monitored from construction until Close.
			foreach (ILibrary l in _Libraries) l.MonitoringOn();
		}

		/// <summary>
		/// When a client tells us to close it's resource's - close them 
		/// after turning monitoring off.  
		/// </summary>
		internal void Close()
		{
			//Turn off the library monitoring.
			foreach (ILibrary l in _Libraries)
			{
				// Monitoring is stopped before disposal so no change notification reaches a
				// disposed library.
				l.MonitoringOff();
				l.Dispose();
			}
		}

		internal void Reload()
		{
			// Reload applies only to the file library.
			ILibrary l = FindAppropriateLibrary("File");
			l.Reload();
		}

		/// <summary>
		/// Find an ILibrary object that is appropriate to this kind of search.
		/// </summary>
		private ILibrary FindAppropriateLibrary(string search)
		{
			LibraryLocator ll = new LibraryLocator(search);
			// Returns the first library that accepts the search string, or null when none does,
			// which the callers then dereference.
			return _Libraries.Find(ll.IsAppropriate);
		}

		/// <summary>
		/// Ask each library to Rebuild its resources off either From File or the Web.
		/// </summary>
		internal void RebuildLibrary(string newLibraryPath, string minBitRate, string minListeners)
		{
			// Settings are written before the reloads because the radio build reads MinBitRate and
			// MinListeners from this configuration.
			DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"] = newLibraryPath;
			DeviceConfigurationCollection.ActiveConfigurationCollection["MinListeners"] = minListeners;
			DeviceConfigurationCollection.ActiveConfigurationCollection["MinBitRate"] = minBitRate;

			ILibrary l = FindAppropriateLibrary("File");
			l.Reload();
			l = FindAppropriateLibrary("Radio");
			l.Reload();
		}


		/// <summary>
		/// Search for details of any library item containing the searchVariable. 
		/// </summary>
		internal string Search(string searchVariable, string searchType)
		{
			ILibrary l = FindAppropriateLibrary(searchType);
			// The search text is converted the same way catalogue names are before being passed to
			// the library.
			searchVariable = Loader.ConvertCharToAscii(searchVariable);
			return l.Search(searchVariable, searchType);
		}

		//======================================Properties========================================
		/// <summary>
		/// RE-Get the MusicLibrary public property from that of the ActiveConfiguration.  
		/// </summary>
		internal string MusicFolder
		{
			get { return DeviceConfigurationCollection.ActiveConfigurationCollection["MusicLibrary"]; }
		}
		/// <summary>
		/// Ask the ILibrary for the number of tracks it has available.
		/// </summary>
		internal int AvailableTracks
		{
			get 
			{
				return ReturnAvailable("File");
			}
		}
		/// <summary>
		/// Ask the ILibrary for the number of stations it has available.
		/// </summary>
		internal int AvailableStations
		{
			get 
			{ 
				return ReturnAvailable("Radio"); 
			}
		}
		/// <summary>
		/// The type string picks the library, as in Search.
		/// </summary>
		private int ReturnAvailable(string libraryType)
		{
			ILibrary l = FindAppropriateLibrary(libraryType);
			return l.Available;
		}
	}
}
