/*
 * Watches the configured music folder and its subfolders for mp3 files being created or deleted.
 * Each event is recorded as a FileAction in a queue for a consumer to drain. Enable creates the
 * watcher once and can be called again after Disable, which only pauses events. Dispose stops and
 * frees the watcher and empties the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quadelix.Library
{
    enum FileWas
    {
        Created, Changed, Deleted
    }

    /// <summary>
    /// Immutable record of one path and what happened to it; only the constructor sets the fields.
    /// </summary>
    struct FileAction
    {
        private string _FileLocation;

        internal string FileLocation
        {
            get { return _FileLocation; }
        }

        private FileWas _FileWas;

        internal FileWas FileWas
        {
            get { return _FileWas; }
        }

        internal FileAction(string fileLocation, FileWas fileWas)
        {
            _FileLocation = fileLocation;
            _FileWas = fileWas;
        }
    }

    class FileMonitor : IDisposable
    {
        private Queue<FileAction> _Actions = new Queue<FileAction>();

        internal Queue<FileAction> Actions
        {
            get { return _Actions; }
        }

        private FileSystemWatcher _Watcher;

        public void Enable()
        {
            if (_Watcher == null)
            {
                DirectoryInfo di = new DirectoryInfo(FileLibraryLoader.GetMusicFolder());
                // The folder is read once, when the watcher is first created, so a later change to
                // the music folder setting is not picked up by Enable.
                _Watcher = new FileSystemWatcher(di.FullName, "*.mp3");
                _Watcher.Created += new FileSystemEventHandler(_Watcher_Created);
                _Watcher.Deleted += new FileSystemEventHandler(_Watcher_Deleted);
            }
            _Watcher.IncludeSubdirectories = true;
            _Watcher.EnableRaisingEvents = true;
        }

        private void _Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            // Only Created and Deleted handlers are attached, so Changed is never queued.
            if (e.ChangeType == WatcherChangeTypes.Deleted) Actions.Enqueue(new FileAction(e.FullPath, FileWas.Deleted));
        }

        private void _Watcher_Created(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Created) Actions.Enqueue(new FileAction(e.FullPath, FileWas.Created));
        }

		public void Disable()
        {
            if (_Watcher != null) _Watcher.EnableRaisingEvents = false;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_Watcher != null)
            {
                _Watcher.EnableRaisingEvents = false;
                _Watcher.Dispose();
            }
            Actions.Clear();
        }

        #endregion
    }
}
