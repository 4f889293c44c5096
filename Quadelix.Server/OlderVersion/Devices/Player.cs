/*
 * Plays a device's music queue. ProcessMessage maps incoming message types to queue edits and
 * transport calls. Play, Stop, Pause and Resume update PlayerState and hand the audio to a stream
 * provider, which reads the current track, and a transmitter, which sends that data to
 * NetworkAddress. A track change moves MusicQueue.ActiveTrack, raises OnPlayNextTrack with the
 * device name and calls Play again. The constructor sets only a provider, so a subclass must
 * assign StreamManager before any transport call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Quadelix.Communication;
using Quadelix.Devices.Streams;

namespace Quadelix.Devices
{
    public class Player : Device
    {
        private IStreamTransmitter _Sender;
        private IStreamProvider _Source;
        
        /// <summary>
        /// Raised directly by CommunicateNextTrack, so a handler must be attached before any track
        /// change.
        /// </summary>
        public event TrackFinishedEventHandler OnPlayNextTrack;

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

            // Defaults are added only when no audio items exist, so stored settings are kept. Each
            // setting gets Min, Max, Default and Value; for example Volume runs 0 to 20 starting
            // at 10, and Balance runs -10 to 10 starting at 0.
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

        /// <summary>
        /// Stays Disconnected until a transport call changes it.
        /// </summary>
        protected DeviceState _DeviceState = DeviceState.Disconnected;

        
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

        private Queue _Queue = new Queue();
        public Queue MusicQueue
        {
            get { return _Queue; }
            protected set { _Queue = value; }
        }

        public Player(DeviceConfiguration configuration) : base(configuration)
        {
            // FileSource is the first provider; Play replaces it when the current track's type
            // differs.
            StreamSource = new FileSource();
            
        }
 
        /// <summary>
        /// Clears the queue without stopping playback, unlike the EmptyQueue message, which stops
        /// first.
        /// </summary>
        public void EmptyQueue()
        {
            MusicQueue.Items.Clear();
        }

        public void RemoveFromQueue(string sPosition)
        {
            bool tOK;
            lock (MusicQueue)
            {
                // The lock covers only the delete; playback stops when Delete reports true through
                // its out flag.
                MusicQueue.Delete(sPosition, out tOK);
            }
            if (tOK)
                Stop();
        }

        public void ProcessMessage(Message mMessage)
        {
            // Message types not listed are ignored.
            switch (mMessage.MessageType)
            {
                
                case "QueueAddItem":
                    ItemType it = ItemTypeRetreiver.GetItemType(mMessage.GetAttribute("SearchType"));
                    MusicQueue.Items.Add(new QueueItem(it, mMessage.GetAttribute("FileDescription"), mMessage.GetAttribute("FileName")));
                    break;
                case "QueueRemoveItem":
                    RemoveFromQueue(mMessage.GetAttribute("QueuePosition"));
                    break;
                case "EmptyQueue":
                    Stop();
                    MusicQueue.Items.Clear();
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
                    // Only changes the index; nothing here restarts playback.
                    MusicQueue.ActiveTrack = Convert.ToInt32(mMessage.GetAttribute("TrackNo"));
                    break;
                case "ChangeName":
                    DeviceName = mMessage.GetAttribute("NewDeviceName");
                    break;
                case "UpdateIPAddress":
                    // IPAddress.Parse throws FormatException on text that is not an address, which
                    // leaves NetworkAddress unchanged.
                    IPAddress address = IPAddress.Parse(mMessage.GetAttribute("IPAddress"));
                    NetworkAddress = address;
                    break;
            }
        }


        protected void StreamSource_onSourcePlayed(object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(250);
            MusicQueue.ActiveTrack++;
            CommunicateNextTrack();
            Play();
        }

        public virtual void Play()
        {
            // From Paused, Play resumes instead of reloading the track.
            if (PlayerState == DeviceState.Paused)
                Resume();
            else
            {
                // The running transmission stops before the provider is swapped or reloaded. Stop
                // sets Stopped, which is overwritten with Playing on the next line.
                Stop();
                PlayerState = DeviceState.Playing;
                if (StreamSource.SourceType != MusicQueue.CurrentTrack.QueueType)
                    StreamSource = SourceFactory.GetProvider(MusicQueue.CurrentTrack.QueueType);
               
                StreamSource.LoadSource(MusicQueue.CurrentTrack);
                
                // Each start wraps the provider's GetData in a new FeedStream and targets the
                // device's current NetworkAddress.
                StreamManager.Start(new FeedStream(StreamSource.GetData), NetworkAddress);
            }
        }

        public virtual void Stop()
        {
            PlayerState = DeviceState.Stopped;
            StreamManager.Stop();
        }

        public virtual void Pause()
        {
            // Pause acts only from Playing and Resume only from Paused; in any other state both do
            // nothing.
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
            // For example, ActiveTrack 2 becomes 3, the listener is told, and after a 250 ms wait
            // Play loads the track at index 3.
            MusicQueue.ActiveTrack++;
            CommunicateNextTrack();
            System.Threading.Thread.Sleep(250);
            Play();
        }

        protected void CommunicateNextTrack()
        {
            OnPlayNextTrack(DeviceName);
        }
       
        public virtual void PreviousTrack()
        {
            Stop();
            MusicQueue.ActiveTrack--;
            CommunicateNextTrack();
            System.Threading.Thread.Sleep(250);
           Play();
        }


        public virtual void ModifyConfig(string itemName, string itemValue)
        {
            
        }

    }
}
