using System;
using Quadelix.Library;
using System.IO;

namespace Quadelix.Devices.Streams
{
    /// <summary>
    /// Loads a whole MP3 into memory with the tag bytes skipped, then serves it in chunks to the
    /// current reader thread.
    /// </summary>
    public class FileSource : IStreamProvider
    {
        private byte[] _WorkingBuffer = new byte[2048];
        private FileStream _Stream;
        private int _CurrentConsumingThread;

        private MemoryStream SecondaryBuffer
        {
            get { return _SecondaryBuffer; }
            set { _SecondaryBuffer = value; }
        }
        private MemoryStream _SecondaryBuffer;

        /// <summary>
        /// We need to keep a tab on what thread we're consuming and use that so that the buffer knows when
        /// to switch tracks and when it should be reprocessing the current track.
        /// </summary>
        private int CurrentConsumingThread
        {
            get { return _CurrentConsumingThread; }
            set { _CurrentConsumingThread = value; }
            
        }

        public FileSource()
        {
        }

        #region IStreamProvider Members

        public void LoadSource(QueueItem currentTrack)
        {
            //Grab the directory
            FileInfo fileToLoad = new FileInfo(currentTrack.QueueFile);

            // Paths outside the configured music folder are refused before the file system is
            // touched.
            if (!IsInsideMusicFolder(fileToLoad))
            {
                IOException outsideException = new IOException("File is not within the music folder: " + fileToLoad.FullName + ".  File loading aborted");
                throw outsideException;
            }

            DirectoryInfo folderInfo = fileToLoad.Directory;
            DriveInfo driveInfo = new DriveInfo(folderInfo.Root.FullName);

            //Check that the drive the file is on is actually ready and the file exists.
            if (driveInfo.IsReady)
            {
                if (fileToLoad.Exists)
                {
                    //Load the file details.
                    Mp3TagReader tagReader = new Mp3TagReader(fileToLoad.FullName);
                    tagReader.Read();
                    int frameSize = tagReader.FrameSize;

                    _Stream = fileToLoad.OpenRead();
                    FillBuffer(frameSize);
                }
                else
                {
                    IOException newException = new IOException("Unable to find file: " + fileToLoad.FullName + ".  File loading aborted");
                    throw newException;
                }
            }
            else
            {
                IOException newException = new IOException("Unable to find drive: " + fileToLoad.FullName + ".  File loading aborted.  Is this drive removable?");
                throw newException;
            }
        }

        private static bool IsInsideMusicFolder(FileInfo file)
        {
            string root = new DirectoryInfo(FileLibraryLoader.GetMusicFolder()).FullName;
            // The trailing separator stops a sibling folder from matching. With root "C:\Music",
            // "C:\Music2\a.mp3" would otherwise pass.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            return file.FullName.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void FillBuffer(int frameSize)
        {
            // Buffer size is file length minus tag size. A 5,000,000 byte file with 4,096 tag
            // bytes gives 4,995,904 bytes.
            byte[] buffer = new byte[_Stream.Length - frameSize]; //Jump the tags off.

            // This first read only moves the file position past the tags; its bytes are
            // overwritten by the next read.
            _Stream.Read(buffer, 0, frameSize);
            _Stream.Read(buffer, 0, buffer.Length);

            if (SecondaryBuffer != null)
            {
                SecondaryBuffer.Close();
                SecondaryBuffer.Dispose();
            }

            SecondaryBuffer = new MemoryStream();
            SecondaryBuffer.Write(buffer, 0, buffer.Length);
            SecondaryBuffer.Position = 0;

            _Stream.Close();
        }

        /// <summary>
        /// Only the newest thread id is served. An older thread gets an empty array, which its loop
        /// treats as end of stream.
        /// </summary>
        public byte[] GetData(int byteLength, int currentThreadId)
        {
            //Start reading from the active buffer -- we might be doing something else in the mean
            //time so we don't disrupt any processes there
            if (CurrentConsumingThread < currentThreadId)
                CurrentConsumingThread = currentThreadId;

            // A reader with a newer id takes over; an older id never gets data back.
            if (CurrentConsumingThread == currentThreadId && SecondaryBuffer != null && SecondaryBuffer.CanRead)
            {
                int iBufferSize = Convert.ToInt32(SecondaryBuffer.Length - SecondaryBuffer.Position);

                //Make sure we're not reading too much
                if (byteLength > iBufferSize)
                {
                    byteLength = iBufferSize; 
                }

                //Init some buffers
                if (_WorkingBuffer == null)
                    _WorkingBuffer = new byte[2048];

                // The returned array is reused, so callers must use it before calling again.
                if (_WorkingBuffer.Length != byteLength)
                    _WorkingBuffer = new byte[byteLength];

                //Read data from the buffer;
                if (SecondaryBuffer != null && SecondaryBuffer.CanRead)
                    SecondaryBuffer.Read(_WorkingBuffer, 0, _WorkingBuffer.Length);

            }
            else
            {
                //Something bad has happened so lets just empty the buffer...
                _WorkingBuffer = new byte[0];
            }
            return _WorkingBuffer;
        }

        #endregion

        public void Close()
        {

            if (SecondaryBuffer != null)
            {
                SecondaryBuffer.Close();
            }
        }

        public ItemType SourceType
        {
            get { return ItemType.File; }
        }
    }
}
