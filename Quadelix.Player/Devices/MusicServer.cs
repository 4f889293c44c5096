/*
 * Broadcasts a UDP announcement that identifies this machine as a player client, carrying its
 * device name and local network address. The parameterless overload falls back to the local
 * address as the name; any failure is logged rather than thrown.
 */
using System;
using System.Net;
using Quadelix.Communication;
using Quadelix.Errors;

namespace Quadelix.Devices
{
  public static class MusicServer
  {
    /// <summary>
    /// Finds this instance.
    /// </summary>
    public static void Find()
    {
      // With no name given, the local network address doubles as the device name.
      var deviceName = Applocator.LocalNetworkAddress;
      Find(deviceName);
    }

    /// <summary>
    /// Finds the specifed instance.
    /// </summary>
    /// <param name="deviceName">Name of the device.</param>
    public static void Find(string deviceName)
    {
      var ipAddress = Applocator.LocalNetworkAddress;

      try
      {
        var newMessage = MessageGenerator.Sender;
        // Sent to the broadcast address, so any listener on this port within the subnet can
        // receive it.
        newMessage.NewMessage(IPAddress.Broadcast, DevicePort.Udp, ipAddress, "SERVER");
        newMessage.Command("AnnounceClient");
        newMessage.CommandData("DeviceFamily", "Player");
        newMessage.CommandData("DeviceName", deviceName);
        newMessage.CommandData("IPAddress", ipAddress);
        newMessage.CommandData("DeviceType", "PCClient");
        newMessage.SendMessage(MessageType.Udp);
      }
      catch (Exception e)
      {
        // Callers get no signal that the announcement failed.
        ErrorLog.WriteToLog(e);
      }
    }
  }
}
