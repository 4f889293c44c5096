using System.Xml;

namespace Quadelix.Library
{
	/// <summary>
	/// Loads a library document, building it first where required.
	/// </summary>
	public interface ILibraryLoader
	{
		/// <summary>
		/// Passing true discards any existing file and builds it again.
		/// </summary>
		XmlDocument GetLibrary(bool rebuild);
		XmlDocument GetLibrary();
		string LibraryFile
		{
			get;
		}
	}
}
