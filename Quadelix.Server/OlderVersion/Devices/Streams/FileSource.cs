/*
 * Serves a queued file as chunks of bytes. LoadSource checks the drive and the file, then reads
 * the whole file into memory and closes it. GetData gives the next chunk only to the caller with
 * the highest thread id seen so far.
 */
using System;
using System.IO;

namespace Quadelix.Devices.Streams
{
    public class FileSource : IStreamProvider
    {
        private FileStream _Stream;
        private int _CurrentConsumingThread;
        private byte[] _WorkingBuffer = new byte[2048];

        private MemoryStream _SecondaryBuffer;
        private MemoryStream SecondaryBuffer
        {
            get { return _SecondaryBuffer; }
            set { _SecondaryBuffer = value; }
        }

        private int CurrentConsumingThread
        {
            get { return _CurrentConsumingThread; }
            set { _CurrentConsumingThread = value; }
        }

        public FileSource()
        {
           
        }

        public void LoadSource(QueueItem currentTrack)
        {

            FileInfo fInfo = new FileInfo(currentTrack.QueueFile);
            DirectoryInfo di = fInfo.Directory;
            DriveInfo drive = new DriveInfo(di.Root.FullName);
            // The drive is checked first so a missing removable drive gets its own message. Either
            // failure throws IOException and leaves the previous buffer in place.
            if (drive.IsReady)
            {
                if (fInfo.Exists)
                {
                    _Stream = fInfo.OpenRead();
                    FillBuffer();
                }
                else
                {
                    IOException ie = new IOException("Unable to find file: " + fInfo.FullName + ".  File loading aborted");
                    throw ie;
                }
            }
            else
            {
                IOException ie = new IOException("Unable to find drive: " + fInfo.FullName + ".  File loading aborted.  Is this drive removable?");
                throw ie;
            }
        }

        private void FillBuffer()
        {
            // One read fills an array the length of the file, which is then copied into a new,
            // rewound MemoryStream; any earlier buffer is disposed first.
            byte[] data = new byte[_Stream.Length];
            _Stream.Read(data, 0, data.Length);
            if (SecondaryBuffer != null)
            {
                SecondaryBuffer.Close();
                SecondaryBuffer.Dispose();
            }
            SecondaryBuffer = new MemoryStream();
            SecondaryBuffer.Write(data, 0, data.Length);
            SecondaryBuffer.Position = 0;
            _Stream.Close();

        }

        public byte[] GetData(int byteLength, int currentThreadId)
        {
            // Ids only move upward: if consumer 5 is reading and 7 calls, 7 takes over, and later
            // calls from 5 get an empty array.
            if (CurrentConsumingThread < currentThreadId)
                CurrentConsumingThread = currentThreadId;

            if (CurrentConsumingThread == currentThreadId)
            {
                int remSize = Convert.ToInt32(SecondaryBuffer.Length - SecondaryBuffer.Position);
                // Requests are cut to what remains: asking for 2048 bytes with 1000 left returns
                // 1000, and at the end an empty array comes back.
                if (byteLength > remSize)
                    byteLength = remSize;

                if (_WorkingBuffer == null)
                    _WorkingBuffer = new byte[2048];

                // The array is reused while the size stays the same, so a caller must use or copy
                // the data before calling again.
                if (_WorkingBuffer.Length != byteLength)
                    _WorkingBuffer = new byte[byteLength];
                SecondaryBuffer.Read(_WorkingBuffer, 0, _WorkingBuffer.Length);
            }
            else
                _WorkingBuffer = new byte[0];

            return _WorkingBuffer;
        }

        public void Close()
        {
            if(SecondaryBuffer != null)
            SecondaryBuffer.Close();
        }

        public ItemType SourceType
        {
            get { return Streams.ItemType.File; }
        }
    }
}
