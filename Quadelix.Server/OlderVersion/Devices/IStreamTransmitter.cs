using System;

namespace Quadelix.Devices
{
	/// <summary>
	/// Sends a stream to a device at a given address.
	/// </summary>
	public interface IStreamTransmitter
	{
		/// <summary>
		/// The feed delegate supplies the audio; Resume fails until Start has set it.
		/// </summary>
		void Start(FeedStream streamSource, System.Net.IPAddress ipAddress);
		void Pause();
		void Resume();
		void Stop();
		/// <summary>
		/// Raised when the current source has no more data.
		/// </summary>
		event EventHandler OnSourcePlayed;
	}
}
