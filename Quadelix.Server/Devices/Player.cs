/*
 * Plays a queue of tracks on one device by pairing a stream source, which reads a track's data,
 * with a transmitter, which sends it. ProcessMessage maps message types onto queue edits, playback
 * commands, setting changes and address changes. When the transmitter reports a track played out,
 * two handlers run in subscription order. The first may submit the finished track to Last.fm; the
 * second advances the queue, loads the next item and raises OnPlayNextTrack with the device name,
 * or stops when the queue has no items. PlayerState follows the playback commands, and Play
 * resumes instead of restarting when paused.
 */
using System;
using System.Collections.Generic;
using Quadelix;
using System.Data;
using System.Net;
using Quadelix.Communication;
using Quadelix.Devices.Streams;

namespace Quadelix.Devices
{
    public class Player : Device
    {
        private TrackFinishedEventHandler StreamFinished;

        public event TrackFinishedEventHandler OnPlayNextTrack
        {
            add { StreamFinished += value; }
            remove { StreamFinished -= value; }
        }

        protected void CommunicateNextTrack()
        {
            // The delegate is invoked without a null check, so a handler must be attached to
            // OnPlayNextTrack before NextTrack, PreviousTrack or a played-out track reach this
            // call.
            StreamFinished(DeviceName);
        }

        protected DeviceState _DeviceState = DeviceState.Disconnected;
        /// <summary>
        /// RemoveFromQueue locks this object while deleting; the other queue edits in this class do
        /// not take the lock.
        /// </summary>
        private Queue _Queue = new Queue();
        private IStreamTransmitter _Sender;
        private IStreamProvider _Source;

        protected IStreamTransmitter StreamManager
        {
         get { return _Sender; }
         set { _Sender = value; }
        }
        
        protected IStreamProvider StreamSource
        {
            get { return _Source; }
            set { _Source = value; }
        }
        

        protected override void LoadDeviceConfiguration()
        {
            base.LoadDeviceConfiguration();

            //If this device is a base type, then we need to populate some basic values

            if (Configuration.AudioItemCount() == 0)
            {

                Configuration.SetItem("Bass", "0", "Min", "Audio");
                Configuration.SetItem("Bass", "10", "Max", "Audio");
                Configuration.SetItem("Bass", "0", "Default", "Audio");
                Configuration.SetItem("Bass", "0", "Value", "Audio");

                Configuration.SetItem("Balance", "-10", "Min", "Audio");
                Configuration.SetItem("Balance", "10", "Max", "Audio");
                Configuration.SetItem("Balance", "0", "Default", "Audio");
                Configuration.SetItem("Balance", "0", "Value", "Audio");

                Configuration.SetItem("Volume", "0", "Min", "Audio");
                Configuration.SetItem("Volume", "20", "Max", "Audio");
                Configuration.SetItem("Volume", "10", "Default", "Audio");
                Configuration.SetItem("Volume", "10", "Value", "Audio");

                Configuration.SetItem("Treble", "0", "Min", "Audio");
                Configuration.SetItem("Treble", "10", "Max", "Audio");
                Configuration.SetItem("Treble", "0", "Default", "Audio");
                Configuration.SetItem("Treble", "0", "Value", "Audio");
            }
        }

        public DeviceState PlayerState
        {
            get { return _DeviceState; }
            set { _DeviceState = value; }
        }

        public int ActiveTrack
        {
            get { return MusicQueue.ActiveTrack; }
            set { MusicQueue.ActiveTrack = value; }
        }

        public Queue MusicQueue
        {
            get { return _Queue; }
            protected set { _Queue = value; }
        }

        public Player(DeviceConfiguration configuration, IStreamTransmitter transmitter) 
            : base(configuration)
        {
            // Every player starts with a FileSource, which is replaced when a track of another
            // type comes up.
            StreamSource = new FileSource();
            StreamManager = transmitter;
            // Configure must run after StreamManager is set, because it subscribes to the
            // transmitter's event; it runs again whenever the transmitter is replaced.
            Configure();
        }

        protected virtual void Configure()
        {
            // The scrobbling handler is attached first so that it sees the finished track before
            // the second handler advances the queue.
            StreamManager.OnSourcePlayed += new EventHandler(StreamSource_onSourcePlayed);
            StreamManager.OnSourcePlayed += new EventHandler(StreamManager_OnSourcePlayed);
        }

        public void EmptyQueue()
        {
            MusicQueue.Items.Clear();
        }

        public void RemoveFromQueue(string sPosition)
        {
            bool stopping = false;

            lock (MusicQueue)
            {
                // When Delete sets stopping, Stop runs only after the lock is released.
                MusicQueue.Delete(sPosition, out stopping);
            }

            if (stopping)
                Stop();
        }

        public void ProcessMessage(Message mMessage)
        {
            switch (mMessage.MessageType)
            {
                case "QueueAddItem":
                    // The item is appended to the end of the queue; playback is not started.
                    ItemType eType = ItemTypeRetreiver.GetItemType(mMessage.GetAttribute("SearchType"));
                    MusicQueue.Items.Add(new QueueItem(eType, mMessage.GetAttribute("FileDescription"), mMessage.GetAttribute("FileName")));
                    break;

                case "QueueRemoveItem":
                    RemoveFromQueue(mMessage.GetAttribute("QueuePosition"));
                    break;

                case "EmptyQueue":
                    // Playback stops before the items are cleared, unlike EmptyQueue(), which only
                    // clears.
                    Stop();
                    this.MusicQueue.Items.Clear();
                    break;

                case "Play":
                    Play();
                    break;

                case "Pause":
                    Pause();
                    break;

                case "Resume":
                    Resume();
                    break;

                case "Stop":
                    Stop();
                    break;

                case "Next":
                    NextTrack();
                    break;

                case "Previous":
                    PreviousTrack();
                    break;

                case "ModifyConfig":
                    ModifyConfig(mMessage.GetAttribute("ItemName"), mMessage.GetAttribute("ItemValue"));
                    break;

                case "MoveToTrack":
                    // Only the index changes; the current stream keeps playing. Convert.ToInt32
                    // yields 0 for a missing attribute and throws FormatException on non-numeric
                    // text.
                    this.MusicQueue.ActiveTrack = Convert.ToInt32(mMessage.GetAttribute("TrackNo"));
                    break;

                case "ChangeName":
                    this.DeviceName = mMessage.GetAttribute("NewDeviceName");
                    break;

                case "UpdateIPAddress":
                    // IPAddress.Parse throws on malformed text before any state changes.
                    IPAddress newAddress = IPAddress.Parse(mMessage.GetAttribute("IPAddress"));
                    this.NetworkAddress = newAddress;
                    // The transmitter is made again for the new address, with a new source, as
                    // the new transmitter's reader ids start again at 0. The player is left
                    // stopped, so the next Play streams the current track to the new address.
                    StreamManager.Close();
                    PlayerState = DeviceState.Stopped;
                    StreamManager = PlayerFactory.GetTransmitter(DeviceType, IPString);
                    StreamSource.Close();
                    StreamSource = SourceFactory.GetProvider(StreamSource.SourceType);
                    Configure();
                    break;
            }
        }

        /// <summary>
        /// Runs first when the transmitter has played a track out, while the queue still points at
        /// that track, and submits it to Last.fm when an account is set; the handler after it
        /// moves the queue on. A queue emptied or moved away meanwhile has no track to submit.
        /// </summary>
        protected void StreamSource_onSourcePlayed(object sender, EventArgs e)
        {
            DeviceConfigurationCollection dcc = DeviceConfigurationCollection.ActiveConfigurationCollection;

            // Only File items are submitted, and only when both the user and password values are
            // non-empty.
            if (MusicQueue.CurrentTrack != null && MusicQueue.CurrentTrack.QueueType == ItemType.File && dcc["LASTFM_USER"].Length > 0 && dcc["LASTFM_PASSWORD"].Length > 0)               
                Scrobble.Send(dcc["LASTFM_USER"], dcc["LASTFM_PASSWORD"], MusicQueue.CurrentTrack.QueueFile);
        }

        protected void StreamManager_OnSourcePlayed(object sender, EventArgs e)
        {
            // The index moves first, so CurrentTrack below is the following item; for example,
            // ActiveTrack 2 becomes 3.
            MusicQueue.ActiveTrack += 1;

            // The test is on the item count, not on whether the new index still falls inside the
            // queue.
            if (MusicQueue.Items.Count > 0)
            {
                if (StreamSource.SourceType != MusicQueue.CurrentTrack.QueueType)
                {
                    StreamSource = SourceFactory.GetProvider(MusicQueue.CurrentTrack.QueueType);
                    // A new FeedStream is needed because the old one is bound to the replaced
                    // source's GetData.
                    StreamManager.StreamSource = new FeedStream(StreamSource.GetData);
                }
                // A source of the same type is reused and reloaded with the new track.
                StreamSource.LoadSource(MusicQueue.CurrentTrack);

                PlayerState = DeviceState.Playing;

                CommunicateNextTrack();
            }
            else
            {
                StreamManager.Stop();
            }
        }

        public virtual void Play()
        {
            // The stored volume is reapplied before starting, so a new or reconnected sender
            // receives it.
            string volume = Configuration.GetItem("Volume", "Audio");
            ModifyConfig("Volume", volume);

            if (PlayerState == DeviceState.Paused)
                Resume();
            else
            {
                // Stop runs first so that any running stream is halted before the state is set to
                // Playing and a new feed starts at the current track.
                Stop();
                PlayerState = DeviceState.Playing;

                if (StreamSource.SourceType != MusicQueue.CurrentTrack.QueueType)
                {
                    StreamSource = SourceFactory.GetProvider(MusicQueue.CurrentTrack.QueueType);
                }

                StreamSource.LoadSource(MusicQueue.CurrentTrack);
                StreamManager.Start(new FeedStream(StreamSource.GetData));
            }
        }

        public virtual void Stop()
        {
            PlayerState = DeviceState.Stopped;
            StreamManager.Stop();
        }

        public virtual void Pause()
        {
            // Pause acts only from Playing and Resume only from Paused; any other state is
            // ignored.
            if (PlayerState == DeviceState.Playing)
            {
                PlayerState = DeviceState.Paused;
                StreamManager.Pause();
            }
        }

        public virtual void Resume()
        {
            if (PlayerState == DeviceState.Paused)
            {
                PlayerState = DeviceState.Playing;
                StreamManager.Resume();
            }
        }

        public virtual void NextTrack()
        {
            Stop();
            MusicQueue.ActiveTrack += 1;

            // Listeners are told of the new index before the 250 ms pause and the restart.
            CommunicateNextTrack();
            System.Threading.Thread.Sleep(250);
            Play();
        }

        public virtual void PreviousTrack()
        {
            Stop();
            MusicQueue.ActiveTrack -= 1;

            CommunicateNextTrack();
            System.Threading.Thread.Sleep(250);
            Play();
        }

        public virtual void ModifyConfig(string itemName, string itemValue)
        {
            // The value is stored before it is forwarded; the AirPort Express transmitter acts
            // only on "Volume" and ignores other names.
            Configuration.SetItem(itemName, itemValue, "Value", "Audio");
            StreamManager.ChangeSetting(itemName, itemValue);
        }

        public override void Close()
        {
            // Stop runs before the transmitter and source are closed, so streaming halts first;
            // Stop uses StreamManager without the null check below.
            Stop();

            if (StreamManager != null)
                StreamManager.Close();

            if (StreamSource != null)
                StreamSource.Close();

            base.Close();
        }
    }
}
