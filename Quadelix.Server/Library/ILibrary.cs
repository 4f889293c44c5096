/*
 * Contracts for a media library: a loader gives the library as an XML document, optionally
 * rebuilt, and a library can be searched, reloaded and have file monitoring turned on or off.
 */
using System;
using System.Xml;
using Quadelix.Devices;

namespace Quadelix.Library
{
    enum FileWas { Created, Deleted }

    public interface ILibraryLoader
    {
        /// <summary>
        /// The rebuild flag selects between a stored library and a freshly built one.
        /// </summary>
        XmlDocument GetLibrary(bool rebuild);
        XmlDocument GetLibrary();

        string LibraryFile { get; }
    }

    interface ILibrary : IDisposable
    {
        string Search(string searchVariable, string searchType);
        void Reload();
        void MonitoringOn();
        void MonitoringOff();
        bool IsAppropriate(string searchType);
        int Available { get; }
    }
}
