using System;
using System.Net;
using Quadelix.Communication;
using System.Threading;
using Quadelix.Errors;
using Mp3Sharp;
using Quadelix.Devices;

namespace Quadelix.Devices.Streams
{
    /// <summary>
    /// Decodes MP3 on its own thread and pushes PCM to a wireless speaker. LatestThread tells each
    /// loop whether it has been superseded.
    /// </summary>
    public class AirportExpressTransmitter : MusicStream, IStreamTransmitter
    {
        private DeviceState _DeviceState = DeviceState.Stopped;
        private Thread _PlayingThread;

        public AirportExpressTransmitter(IPAddress networkaddress) : base(networkaddress)
        {
        }

        protected DeviceState DeviceState
        {
            get { return _DeviceState; }
            set { _DeviceState = value; }
        }

        #region IStreamTransmitter Members

        public void Start(FeedStream streamSource)
        {
            StreamSource = streamSource;
            // Resume starts a new streaming thread only when the state is not already Playing.
            Resume();
        }

        private void StartStream()
        {
            if (BinarySender == null || BinarySender.IsClosed)
                BinarySender = new AirPortExpressBinarySender(TargetIPAddress);

            PumpedStream plannedSource = new PumpedStream(StreamSource, LatestThread);

            ExtendedMp3Stream mp3Stream = new ExtendedMp3Stream(plannedSource);
            // Capturing LatestThread here lets the loop quit once a newer stream replaces this
            // one.
            int currentThread = LatestThread;
            try
            {
                DeviceState = Devices.DeviceState.Playing;

                bool callback = (OnSourcePlayed != null);

                if (BinarySender == null || BinarySender.IsClosed)
                    BinarySender = new AirPortExpressBinarySender(TargetIPAddress);

                byte[] buffer = new byte[plannedSource.PumpSize];
                int x = mp3Stream.Read(buffer, 0, plannedSource.PumpSize);

                //Loop around until we're finished, or we need to change the playing track
                while (x != 0 && DeviceState == Devices.DeviceState.Playing && currentThread == LatestThread)
                {
                    if (BinarySender == null || BinarySender.IsClosed)
                        BinarySender = new AirPortExpressBinarySender(TargetIPAddress);

                    // Only the bytes read are sent; a short read at a track's end leaves older
                    // bytes after them in the buffer.
                    byte[] chunk = buffer;
                    if (x < buffer.Length)
                    {
                        chunk = new byte[x];
                        Array.Copy(buffer, chunk, x);
                    }
                    BinarySender.Send(chunk);

                    x = mp3Stream.Read(buffer, 0, plannedSource.PumpSize);

                    //We didn't finish, just stopped because we need to change track
                    if (callback && x == 0 && currentThread == LatestThread)
                    {
                        // The handler loads the next track into the shared source. The new pumped
                        // stream then reads from it, so audio from the old track does not run on
                        // into the new one.
                        OnSourcePlayed(this, EventArgs.Empty);
                        currentThread = LatestThread;
                        //We changedTracks, but need to make sure we pre-load out next source so stop the current track playing from overlapping.
                        plannedSource = new PumpedStream(StreamSource, LatestThread);
                        mp3Stream = new ExtendedMp3Stream(plannedSource);
                        x = mp3Stream.Read(buffer, 0, plannedSource.PumpSize);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WriteToLog(ex);
                // Any failure ends this thread's streaming; the sender is closed so the next start
                // reconnects.
                if (BinarySender != null && !BinarySender.IsClosed)
                    BinarySender.Close();

                IsStreaming = false;
            }
        }

        public void Pause()
        {
            FlushStream(Devices.DeviceState.Paused);
        }

        public void Resume()
        {
            if (DeviceState != Devices.DeviceState.Playing)
            {
                // Each Resume creates a new thread that plays from the current source, because
                // Pause only changes state and flushes.
                _PlayingThread = new Thread(new ThreadStart(StartStream));
                _PlayingThread.Priority = ThreadPriority.AboveNormal; 
                _PlayingThread.Start();
            }
        }

        public void Stop()
        {
            IsStreaming = false;
            FlushStream(Devices.DeviceState.Stopped);
        }

        private void FlushStream(DeviceState newState)
        {
            // The state is set before flushing, so the streaming loop stops pushing data as soon
            // as it checks the state again. Its thread is also superseded, so a stream started
            // before it has checked cannot bring it back.
            DeviceState = newState;
            LatestThread++;

            AirPortExpressBinarySender bs = BinarySender as AirPortExpressBinarySender;
            if (bs != null)
                bs.Flush();
        }

        public event EventHandler OnSourcePlayed;

        #endregion

        #region IDisposable Members

        public void Close()
        {
            Stop();

            //Wait for 100ms whilst we let the thread shutdown
            if (_PlayingThread != null)
                _PlayingThread.Join(100);
        }

        #endregion


        public void ChangeSetting(string itemName, string itemValue)
        {
            if (itemName == "Volume" )
            {
                if ( BinarySender != null && !BinarySender.IsClosed)
                {
                    AirPortExpressBinarySender abs = BinarySender as AirPortExpressBinarySender;
                    int intVolume = 0;
                    // Volume values that are not numbers are ignored, and so is any change made
                    // while no open sender exists.
                    if (abs != null && Int32.TryParse(itemValue, out intVolume))
                        abs.UpdateVolume(intVolume);
                }
            }
        }

    }
}
