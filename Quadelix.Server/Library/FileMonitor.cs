/*
 * Watches the music folder and its subfolders for .mp3 files being created or deleted, and queues
 * each event as a FileAction holding the path and the kind of change. FileSystemWatcher raises
 * events on thread-pool threads, so queue reads and writes take a monitor lock on the queue with a
 * three-second timeout. When the lock is not obtained, the count reads 0, no action is returned,
 * or Add returns false and the event is lost. NextAction hands actions out in arrival order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Quadelix.Library
{
    /// <summary>
    /// A FileAction is fixed at construction, since both properties only have getters.
    /// </summary>
    class FileAction
    {
        private string _FileLocation;
        private FileWas _FileWas;

        internal string FileLocation 
        {
            get {return _FileLocation ;}


        }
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
    public class FileMonitor : IDisposable
    {
        private FileSystemWatcher _Watcher;
        private Queue<FileAction> _Actions = new Queue<FileAction>();

        private Queue<FileAction> Actions
        {
            get { return _Actions; }
        }

        internal int OutstandingActions
        {
            get 
            {
                int iNoOfActions = 0;

                // A result of 0 means either an empty queue or a lock not obtained within 3000 ms.
                if  (Monitor.TryEnter(_Actions, 3000))
                {
                    iNoOfActions = Actions.Count;
                    Monitor.Exit(_Actions);
                }

                return iNoOfActions; 
            }
        }

        internal FileAction NextAction
        { 
            get 
            {
                FileAction fileAction = null;

                // A null result means either an empty queue or a timed-out lock.
                if (Monitor.TryEnter(_Actions, 3000))
                {
                    if (Actions.Count > 0)
                        fileAction = Actions.Dequeue();
                    Monitor.Exit(_Actions);
                }

                return fileAction; 
            }
        }

        internal bool Add(FileAction fileAction)
        {
            bool success = false;

            if (Monitor.TryEnter(_Actions, 3000))
            {
                _Actions.Enqueue(fileAction);
                Monitor.Exit(_Actions);
                success = true;
            }

            return success;
        }

        public void Enable()
        {
            // The watcher and its handlers are created once; later calls only re-enable it, so
            // handlers are never attached twice.
            if (_Watcher == null)
            {
                DirectoryInfo diMusicFolder = new DirectoryInfo(FileLibraryLoader.GetMusicFolder());

                // Only Created and Deleted are subscribed, so a file renamed to or from .mp3 is
                // not queued.
                _Watcher = new FileSystemWatcher(diMusicFolder.FullName, "*.mp3");
                _Watcher.Created += new FileSystemEventHandler(_Watcher_Created);
                _Watcher.Deleted += new FileSystemEventHandler(_Watcher_Deleted);
            }

            _Watcher.IncludeSubdirectories = true;
            _Watcher.EnableRaisingEvents = true;
        }

        void _Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                // Add's result is ignored, so an event that cannot get the lock within three
                // seconds is dropped.
                Add(new FileAction(e.FullPath, FileWas.Deleted));
            }
        }

        void _Watcher_Created(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                Add(new FileAction(e.FullPath, FileWas.Created));
            }
        }

        public void Disable()
        {
            // Disable keeps the watcher and any queued actions, and Enable turns raising back on.
            if (_Watcher != null)
            _Watcher.EnableRaisingEvents = false;
        }

        public void Dispose()
        {
            if (_Watcher != null)
            {
                _Watcher.EnableRaisingEvents = false;
                _Watcher.Dispose();
            }
            // Queued actions are discarded on dispose.
            Actions.Clear();
        }
    }
}
