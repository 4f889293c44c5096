namespace EvbeNix.Engine
{
	/// <summary>
	/// What a StreamEventArgs reports.
	/// </summary>
	public enum StreamOperationType
	{
		Connecting,
		ConnectError,
		ConnectRedirect,
		Streaming,
		StreamError,
		IcyInterval,
		StationName,
		BitRate,
		FileChange
	}
}
