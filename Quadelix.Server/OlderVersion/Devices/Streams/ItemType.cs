namespace Quadelix.Devices.Streams
{
	/// <summary>
	/// The kind of source an item in the play queue comes from.
	/// </summary>
	public enum ItemType : int
	{
		/// <summary>
		/// Numeric values are explicit so stored or sent queue item types keep their meaning.
		/// </summary>
		File = 0,
		ShoutcastUrl = 1
	}
}
