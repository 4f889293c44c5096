namespace Quadelix.Devices
{
	/// <summary>
	/// Supplies the data of a queued item to a stream in chunks.
	/// </summary>
	public interface IStreamProvider
	{
		/// <summary>
		/// The thread id lets a provider tell requests from a superseded sender apart.
		/// </summary>
		byte[] GetData(int byteLength, int currentThreadId);
		void LoadSource(Quadelix.Devices.Streams.QueueItem currentTrack);
		void Close();
		Quadelix.Devices.Streams.ItemType SourceType
		{
			get;
		}
	}
}
