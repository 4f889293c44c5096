/*
 * Plays a Shoutcast stream as an audio source. LoadSource reads a playlist, keeps the first line
 * holding "http", and starts a background thread in which a receiver fills a bucket with packets.
 * GetData takes one packet at a time, strips its metadata and returns the audio bytes, but only to
 * the consumer with the highest thread id seen so far. LoadSource must run before GetData, since
 * the bucket is created there. Close marks the bucket invalid, which ends waiting readers, and
 * disposes the receiver.
 */
using System;
using Quadelix.Errors;
using Quadelix.Devices.Streams;
using System.Net;
using System.IO;
using EvbeNix.Engine;
using System.Threading;

namespace Quadelix.Devices.Streams
{
    public class ShoutcastSource : IStreamProvider, IDisposable
    {
        public byte[] GetData(int byteLength, int currentThreadId)
        {
            // Each call has its own buffer, as an old and a new consumer may call at once.
            byte[] workingBuffer;
            // The highest id seen wins: if consumer 3 has been reading and consumer 5 calls, the
            // current id becomes 5 and later calls from 3 get an empty array.
            if (CurrentConsumingThread < currentThreadId) CurrentConsumingThread = currentThreadId;

            if (CurrentConsumingThread == currentThreadId)
                {
                    while (_Bucket.QueueLength == 0 && _Bucket.IsValid) Thread.Sleep(50);
                    // A stream that has ended gives nothing more, which ends this source.
                    if (_Bucket.QueueLength == 0) return new byte[0];
                    // One packet is taken per call, so the result's length follows the cleaned
                    // packet, not byteLength.
                    Packet pack = _Bucket.PourBucket();
                    workingBuffer = ShoutcastMetaDataCleaner.CleanData(pack);
                    // A packet holding only metadata cleans to nothing, so the method calls itself
                    // again until real audio comes back or the stream ends.
                    if (workingBuffer.Length == 0)
                        workingBuffer = GetData(byteLength, currentThreadId); // keep calling it until we get something back other than silence
                }
                else
                {
                    workingBuffer = new byte[0]; // this is pretty much useless, it won't transmit... silence, because we never let smaller thread numbers come through
                }

            return workingBuffer;
        }

        int _CurrentConsumingThread;
        /// <summary>
        /// Starts at 0 and only ever rises, since GetData raises it to any larger id it is given.
        /// </summary>
        int CurrentConsumingThread
        {
            get { return _CurrentConsumingThread; }
            set { _CurrentConsumingThread = value; }
        }

        public void LoadSource(QueueItem currentTrack)
        {
            WebRequest playlist = WebRequest.Create(currentTrack.QueueFile);
            WebResponse playlistResponse = playlist.GetResponse();
            Stream playlistStream = playlistResponse.GetResponseStream();
            StreamReader playlistStreamReader = new StreamReader(playlistStream);
            string url = "";

            // A line such as "File1=" followed by a URL keeps only the part from "http" on, so the
            // playlist's key prefix is dropped.
            while (playlistStreamReader.Peek() > 0)
            {
                url = playlistStreamReader.ReadLine();
                if (url.IndexOf("http") > -1)
                {
                    url = url.Substring(url.IndexOf("http", 0));
                    break;
                }
                else url = "";
            }
            // The playlist's connection is released, or later loads wait for a free one.
            playlistStreamReader.Close();
            playlistResponse.Close();

            // If no line held "http", url is empty here and the error is logged instead of
            // starting a stream.
            if (url.Length > 0)
            {
                // The cleaner is reset before any packet of the new stream arrives.
                ShoutcastMetaDataCleaner.Reset();

                if (_Receiver != null)
	                _Receiver.Dispose();
                // Each load gets a fresh bucket, after the previous receiver has been disposed.
                _Bucket = new SyncBucket();
                _Receiver = new NetworkReceiverSync(url, "Quadelix", _Bucket, null);

                // Join has no timeout here, so loading blocks until the previous fetch thread
                // ends.
                if (_NetThread != null && _NetThread.IsAlive)
                    _NetThread.Join();
                _NetThread = null;

                _NetThread = new Thread(_Receiver.FetchData);
                // As a background thread, it does not keep the process alive on exit.
                _NetThread.IsBackground = true;
                _NetThread.Priority = ThreadPriority.AboveNormal;
                _NetThread.Start();
            }
            else
            {
                ErrorLog.WriteToLog("shoutcast playlist url provided by site incorrect!");
            }
        }

       SyncBucket _Bucket;
        NetworkReceiverSync _Receiver;
        Thread _NetThread;

        public void Close()
        {
            // Waits up to one second for the fetch thread before the bucket and receiver are shut
            // down.
            if (_NetThread != null)
                _NetThread.Join(1000);
                
            // With IsValid false, the wait loop in GetData stops sleeping and returns an empty
            // array.
            if (_Bucket != null)
                _Bucket.IsValid = false;
            if (_Receiver != null)
                _Receiver.Dispose();
        }

        public void Dispose()
        {
            Close();
        }

        public ItemType SourceType
        {
            get { return ItemType.ShoutcastUrl; }
        }
    }
}
