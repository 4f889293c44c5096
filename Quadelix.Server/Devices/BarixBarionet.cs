/*
 * Shared device types: ways to search for a device, device play states, Barix control codes,
 * setting names, and a delegate carrying a new device's address, name and port.
 */
using System.Net;
using System.Net.Sockets;
using Quadelix.Communication;
using Quadelix.Errors;

namespace Quadelix.Devices
{
    public enum DeviceSearchCriteria { IpAddress, DeviceName }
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
    /// Each member has an explicit value, so reordering members does not change the numbers they
    /// stand for.
    /// </summary>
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

    /// <summary>
    /// The members have no explicit values, so their numbers follow declaration order.
    /// </summary>
    public enum WhichSetting { Port, Now, MuteScreen, MuteSlider, AltMute, VolumeSlider, BalanceSlider, BassSlider, TrebleSlider, BalanceText, BassText, TrebleText, SpecifyVol, Vol }
}
