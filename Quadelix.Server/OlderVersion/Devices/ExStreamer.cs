/*
 * A player for a device fed by an ExStreamerTransmitter. It moves to the next queued track itself
 * when the transmitter reports a finished source, and forwards configuration changes to the
 * hardware.
 */
using System;
using Quadelix.Communication;
using Quadelix.Devices.Streams;

namespace Quadelix.Devices
{
    public class ExStreamer : Player
    {
        public ExStreamer(DeviceConfiguration configuration) : base(configuration)
        {
            StreamManager = new ExStreamerTransmitter();
            StreamManager.OnSourcePlayed += new EventHandler(StreamManager_OnSourcePlayed);
        }
       
        /// <summary>
        /// Unlike Player.Play, this keeps the transmitter running and only changes what it reads
        /// from.
        /// </summary>
        private void StreamManager_OnSourcePlayed(object sender, EventArgs e)
        {
           MusicQueue.ActiveTrack++;
            // An empty queue stops the transmitter instead.
            if (MusicQueue.Items.Count > 0)
            {
                CommunicateNextTrack();
                if (StreamSource.SourceType != MusicQueue.CurrentTrack.QueueType)
                {
                    StreamSource = SourceFactory.GetProvider(MusicQueue.CurrentTrack.QueueType);
                    ExStreamerTransmitter exT = StreamManager as ExStreamerTransmitter;
                    // A new provider must be wired into the transmitter, because the transmitter's
                    // feed still points at the old provider's GetData.
                    exT.StreamSource = new FeedStream(StreamSource.GetData);
                }
                StreamSource.LoadSource(MusicQueue.CurrentTrack);
                PlayerState = DeviceState.Playing;
            }
            else
                StreamManager.Stop();
        }

        public override void Close()
        {
            Stop();
            base.Close();
        }

        public override void Resume()
        {
            base.Resume();
        }

       

        public override void ModifyConfig(string itemName, string itemValue)
        {
            Configuration.SetItem(itemName, itemValue, "Value", "Audio");
            // The value is stored in the Audio section first, then sent to the device at its
            // network address.
            ExStreamerHardware.SendHWCommand(itemName, itemValue, this.NetworkAddress);
        }  
    }

    
}
