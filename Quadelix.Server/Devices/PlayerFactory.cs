/*
 * Builds a Player for a device from its entry in the active configuration collection, choosing
 * both the player class and its stream transmitter by device type. CreatePlayer looks up the
 * configuration. GetPlayer picks ExStreamer for "ExStreamer" and the plain Player for any other
 * type, and GetTransmitter supplies the transmitter for the configured IP address.
 */
namespace Quadelix.Devices
{
  using System;
  using System.Net;
  using Quadelix.Devices.Streams;
  using Quadelix.Errors;

  public static class PlayerFactory
  {
    public static Player CreatePlayer(string ipAddress, string deviceName, string deviceType, string deviceFamily)
    {
      Player player = null;
      // Any failure in the lookup or construction, including an address that IPAddress.Parse
      // rejects, is logged with all four inputs, and the method then returns null.
      try
      {
        DeviceConfiguration configuration = DeviceConfigurationCollection.ActiveConfigurationCollection.GetConfiguration(ipAddress, deviceFamily, deviceType, deviceName);
        player = GetPlayer(deviceType, configuration);
      }
      catch (Exception ex)
      {
        ErrorLog.WriteToLog("unable to create player.  Params and error following");
        ErrorLog.WriteToLog("ipAddress:" + ipAddress);
        ErrorLog.WriteToLog("deviceFamily:" + deviceFamily);
        ErrorLog.WriteToLog("deviceType:" + deviceType);
        ErrorLog.WriteToLog("deviceName:" + deviceName);
        ErrorLog.WriteToLog(ex);
      }
      return player;
    }

    private static Player GetPlayer(string playerType, DeviceConfiguration configuration)
    {
      Player player = null;
      switch (playerType)
      {
        case "ExStreamer":
          player = new ExStreamer(configuration, GetTransmitter(playerType, configuration.IPAddress));
          break;
        default:
          player = new Player(configuration, GetTransmitter(playerType, configuration.IPAddress));
          break;
      }
      return player;
    }

    internal static IStreamTransmitter GetTransmitter(string deviceType, string networkAddress)
    {
      IStreamTransmitter transmitter = null;
      // Only ExStreamer, PCClient and AirportExpress get a transmitter; any other type yields
      // null, which GetPlayer passes to the player as is.
      switch (deviceType)
      {
        case "ExStreamer":
          transmitter = new ExStreamerTransmitter(IPAddress.Parse(networkAddress));
          break;
        case "PCClient":
          transmitter = new PCClientTransmitter(IPAddress.Parse(networkAddress));
          break;
        case "AirportExpress":
          transmitter = new AirportExpressTransmitter(IPAddress.Parse(networkAddress));
          break;
      }
      return transmitter;
    }
  }
}
