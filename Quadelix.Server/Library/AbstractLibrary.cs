/*
 * Base for libraries held as one XML document. It stores the document, the file name it is saved
 * under, the loader that builds it and an optional update timer. It writes the document to disk
 * and shuts the timer down on disposal.
 */
using System;
using System.Timers;
using System.Xml;

namespace Quadelix.Library
{
    public abstract class AbstractLibrary:IDisposable
    {      
        private string _LibraryName;
        private XmlDocument _Library;
        private ILibraryLoader _Loader;
        private System.Timers.Timer _UpdateTimer;

        protected XmlDocument MusicLibrary
        {
            get { return _Library; }
            set { _Library = value; }
        }

        protected string LibraryName
        {
            get { return _LibraryName; }
            set { _LibraryName = value; }
        }

        protected ILibraryLoader Loader
        {
            get { return _Loader; }
            set { _Loader = value; }
        }

        public System.Timers.Timer UpdateTimer
        {
            get { return _UpdateTimer; }
            set { _UpdateTimer = value; }
        }

        /// <summary>
        /// Empty here, and the base never attaches it to the timer, so a subclass both overrides it
        /// and subscribes it.
        /// </summary>
        protected virtual void UpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        protected void SaveMusicLibrary()
        {
            // Locks on the document while saving. The path is AppPath and LibraryName joined with
            // no separator added, and a null or empty name skips the save.
            lock (_Library)
            {
                if (!string.IsNullOrEmpty(LibraryName))
                    _Library.Save(Applocator.AppPath + LibraryName);
            }
        }

        public virtual void Dispose()
        {
            if (UpdateTimer != null)
            {
                UpdateTimer.Enabled = false;
                UpdateTimer.Dispose();
            }
        }

    }
}
