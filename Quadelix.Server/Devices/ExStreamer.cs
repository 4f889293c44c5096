using System;
using Quadelix.Devices.Streams;

namespace Quadelix.Devices {
	public class ExStreamer : Player{
		public ExStreamer(DeviceConfiguration configuration, IStreamTransmitter transmitter)
			: base(configuration, transmitter) {}
		protected override void Configure() {
			// Every finished source runs these handlers: the first submits the finished track to
			// Last.fm, the second advances the queue and starts the next track.
			StreamManager.OnSourcePlayed += new EventHandler(StreamSource_onSourcePlayed);
			StreamManager.OnSourcePlayed += new EventHandler(ExStreamer_OnSourcePlayed);
		}

		private void ExStreamer_OnSourcePlayed(object sender, EventArgs e) {
			// Move to next track
			++MusicQueue.ActiveTrack;
			
			// If tracks exist
			if(MusicQueue.Items.Count > 0) {
				// Change provider type
				if(StreamSource.SourceType != MusicQueue.CurrentTrack.QueueType) {
					// The transmitter's feed is rebuilt over the new provider's GetData; without
					// this it keeps reading the replaced provider.
					StreamSource = SourceFactory.GetProvider(MusicQueue.CurrentTrack.QueueType);
					(StreamManager as ExStreamerTransmitter).StreamSource = new FeedStream(StreamSource.GetData);
				}

				// Load source
				StreamSource.LoadSource(MusicQueue.CurrentTrack);
			
				// Change state
				PlayerState = DeviceState.Playing;
				
				// Tell Manager what is playing
				CommunicateNextTrack();
			
			// End of queue
			}else{
				StreamManager.Stop();
            }
        }
	}
}
