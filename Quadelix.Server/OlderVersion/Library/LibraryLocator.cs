using System;

namespace Quadelix.Library
{
	/// <summary>
	/// Locate an appropriate ILibrary object so that the action can be handled appropriately.
	/// </summary>
	internal class LibraryLocator
	{
		/// <summary>
		/// SearchCriteria will determine which ILibrary to return. 
		/// </summary>
		private string _SearchCriteria;

		/// <summary>
		/// Record the type of Library that the Manager is after->This class doesn't know or care about the type of library.
		/// </summary>
		internal LibraryLocator(string searchCriteria)
		{
			// The string is passed through unchanged; each library decides what it accepts.
			_SearchCriteria = searchCriteria;
		}

		/// <summary>
		/// Work out whether this ILibrary Object is Appropriate for the type of search that it has been asked to search.  
		/// </summary>
		internal bool IsAppropriate(ILibrary library)
		{

			// Used as a Predicate for List.Find, so the first matching library wins.
			return library.IsAppropriate(_SearchCriteria);
		}

	}

	
}
