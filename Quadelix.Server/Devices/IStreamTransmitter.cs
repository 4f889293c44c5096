/*
 * Contracts for audio sources and transmitters. FeedStream has the same parameters and return type
 * as IStreamProvider.GetData, so a provider's GetData can be handed to a transmitter's Start as
 * its stream source.
 */
using System;
using Quadelix.Devices.Streams;

namespace Quadelix.Devices
{
    public delegate byte[] FeedStream(int byteLength, int currentThreadId);
    public delegate void TrackFinishedEventHandler(string deviceName);

    public interface IStreamProvider
    {
        byte[] GetData(int byteLength, int currentThreadId);
        void LoadSource(QueueItem currentTrack);
        void Close();
        ItemType SourceType { get; }
    }

    public interface IStreamTransmitter
    {
        FeedStream StreamSource { get; set; }
        void Start(FeedStream streamSource);
        void Pause();
        void Resume();
        void Stop();
        /// <summary>
        /// Raised by a transmitter when its source has been played.
        /// </summary>
        event EventHandler OnSourcePlayed;
        void Close();
        void ChangeSetting(string itemName, string itemValue);
    }
}
