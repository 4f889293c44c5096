using System.IO;
using System.Xml;
using System;
using System.Xml.XPath;
using System.Xml.Xsl;
using Quadelix.Errors;
using System.Xml.Serialization;
using System.Reflection;
using Quadelix.Library.FileSystem;

namespace Quadelix.Library
{
    /// <summary>
    /// Provides the functionality required to load and manage a music library based upon the file system
    /// </summary>
    public class FileLibrary : AbstractLibrary, ILibrary, IDisposable
    {
        /// <summary>
        /// Provides the ability to monitor changes on the file system
        /// </summary>
        FileMonitor Monitor
        {
            get { return _Monitor; }
        }
        private FileMonitor _Monitor = new FileMonitor();

        /// <summary>
        /// Initialises the FileLibrary - Loads the library to the system and sets the monitor running
        /// </summary>
        public FileLibrary()
        {
            // The loader must exist before the library name and content are read from it. Reload
            // passes true to GetLibrary instead.
            Loader = new FileLibraryLoader();
            LibraryName = Loader.LibraryFile;
            MusicLibrary = Loader.GetLibrary(false);
            // The monitor only records changes. They are applied to the library by the update
            // timer, which MonitoringOn creates.
            Monitor.Enable();
        }        

        /// <summary>
        /// An update event
        /// </summary>
        /// <param name="sender">The timer that raised the event</param>
        /// <param name="e">The timer event data</param>
        protected override void UpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {

                if (Monitor.OutstandingActions > 0)
                {
                    // Timer events run on pool threads, so the timer is paused to keep a slow
                    // update from overlapping the next 5-second tick. Both the success and failure
                    // paths re-enable it.
                    UpdateTimer.Enabled = false;
                    FileUpdater.Update(MusicLibrary.CreateNavigator(), Monitor);
                    SaveMusicLibrary();
                    UpdateTimer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                UpdateTimer.Enabled = true;
                ErrorLog.WriteToLog(new Exception("Unable to write new files to the music library", ex));
            }
        }

        /// <summary>
        /// Gets a string that represents the music folder used for the library
        /// </summary>
        public string MusicFolder
        {
            get { return FileLibraryLoader.GetMusicFolder(); }
        }

        /// <summary>
        /// The number of tracks available within the library
        /// </summary>
        public int Available
        {
            get
            {
                // "//Track" counts Track elements at any depth in the document.
                XmlNodeList xn = MusicLibrary.DocumentElement.SelectNodes("//Track");
                int available = 0;
                if (xn != null)
                    available = xn.Count;
                return available;
            }
        }

        /// <summary>
        /// Switches monitoring of changes to the library on the file system
        /// </summary>
        public void MonitoringOn()
        {
            // The old timer is disposed so repeated calls never leave two timers firing.
            if (UpdateTimer != null) UpdateTimer.Dispose();
            UpdateTimer = new System.Timers.Timer();
            UpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(UpdateTimer_Elapsed);
            UpdateTimer.Interval = 5000;
            UpdateTimer.Enabled = true;
            UpdateTimer.Start();
        }

        /// <summary>
        /// Switches monitoring off
        /// </summary>
        public void MonitoringOff()
        {
            try
            {
                // Failure to disable the timer is logged rather than thrown.
                UpdateTimer.Enabled = false;
            }
            catch (Exception)
            {
                ErrorLog.WriteToLog(new Exception("Can't turn monitoring off in FileLibrary"));
            }
        }

        /// <summary>
        /// Searches the music library for search criteria
        /// </summary>
        /// <param name="searchVariable">The string to search for</param>
        /// <param name="searchType">The type of search to perform</param>
        /// <returns>A list of tracks that match the search input</returns>
        public string Search(string searchVariable, string searchType)
        {

            XslCompiledTransform xslTransform = new XslCompiledTransform();
            // The stylesheet is read from the embedded resource on every search. The inputs reach
            // it as the parameters sSearch and sSearchType.
            XmlTextReader xmlTextReader = new XmlTextReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quadelix.Xml.MusicSearch.xslt"));
            xslTransform.Load(xmlTextReader);
            StringWriter sw = new StringWriter();
            XPathNavigator nav = MusicLibrary.CreateNavigator();
            XsltArgumentList xslArgList = new XsltArgumentList();
            xslArgList.AddParam("sSearch", "", searchVariable);
            xslArgList.AddParam("sSearchType", "", searchType);
            xslTransform.Transform(nav, xslArgList, sw);
            return sw.ToString();
        }

        public void Reload()
        {
            FileLibraryLoader loader = new FileLibraryLoader();
            // A fresh loader is used here, so Loader and LibraryName keep their earlier values.
            MusicLibrary = loader.GetLibrary(true);
            // The music folder may have changed, so the watcher starts again on it.
            _Monitor.Dispose();
            _Monitor = new FileMonitor();
            _Monitor.Enable();
        }

        public override void Dispose()
        {
            // The library is saved before the monitor and base are disposed.
            if (MusicLibrary != null) SaveMusicLibrary();
            Monitor.Dispose();
            base.Dispose();
        }



        /// <summary>
        /// True only for "File", "Track", "Album" and "Artist", matched case-sensitively.
        /// </summary>
        public bool IsAppropriate(string searchType)
        {
            bool retVar = false;
            switch (searchType)
            {
                case("File"):retVar = true;
                    break;
                case("Track"):retVar = true;
                    break;
                case("Album"):retVar = true;
                    break;
                case("Artist"):retVar = true;
                    break;
                default:break;
            }
            return retVar;
        }
    }    
}
