/*
 * Shared device enums and delegates: network ports, BarixControl command codes, device search
 * modes, playback states, and callback signatures for new devices, stream feeding and finished
 * tracks.
 */
using System.Net;

namespace Quadelix.Devices
{
    public enum DevicePort : int
    {
        Server = 2021,
        Udp = 9000,
        PCClient = 2023,
        PCClientBinary = 2024,
        Monitoring = 2025,
        ExStreamerUDP = 12301,
        /// <summary>
        /// ExStreamerTransmitter opens its TcpBinarySender to the device on this port.
        /// </summary>
        ExStreamerTCP = 2020
    }

	public enum BarixControl
	{
		ToggleMute = 8,
		VolumeInc = 19,
		VolumeDec = 20,
		BalanceRight = 21,
		BalanceLeft = 22,
		BassInc = 23,
		BassDec = 24,
		TrebleInc = 25,
		TrebleDec = 26,
		Pause = 39,
		ClearBuffer = 44,
		Discover = 65535
	}

    public enum DeviceSearchCriteria
    {
        IpAddress,
        DeviceName
    }

	public enum DeviceState
	{
		Disconnected,
		Connected,
		Playing,
		Paused,
		Pausing,
		Stopped, 
		Stopping
	}

	public delegate void AddNewDeviceEventHandler(IPAddress targetIPAddress, string deviceName, DevicePort devicePort);

	/// <summary>
	/// ExStreamerTransmitter asks for 20480 bytes at a time, passing its thread counter; an empty
	/// array ends its send loop.
	/// </summary>
	public delegate byte[] FeedStream(int byteLength, int currentThreadId);

	public delegate void TrackFinishedEventHandler(string deviceName);

}
