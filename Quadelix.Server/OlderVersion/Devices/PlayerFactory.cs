/*
 * Builds a player by reflection from a device type name, passing the configuration looked up from
 * the broker to a one-argument constructor.
 */
using System;

namespace Quadelix.Devices
{
    public static class PlayerFactory
    {
        public static Player CreatePlayer(DeviceConfigurationCollection broker, string ipAddress, string deviceName, string deviceType, string deviceFamily)
        {
            Player ret = null;
            try
            {
                object[] parms = new object[1];
                parms[0] = broker.GetConfiguration(ipAddress.ToString(), deviceFamily, deviceType, deviceName);
                // A deviceType of "ExStreamer" resolves to Quadelix.Devices.ExStreamer. An unknown
                // name gives a null type, which makes CreateInstance throw and go to the catch.
                object o = Activator.CreateInstance(Type.GetType("Quadelix.Devices." + deviceType), parms);

                // A created object that is not a Player becomes null without anything being
                // logged.
                ret = o as Player;

            }
            catch (Exception e)
            {
                // Any failure logs the inputs and the exception, and the method returns null.
                Errors.ErrorLog.WriteToLog("unable to create player.  Params and error following");
                Errors.ErrorLog.WriteToLog("ipAddress:" + ipAddress);
                Errors.ErrorLog.WriteToLog("deviceFamily:" + deviceFamily);
                Errors.ErrorLog.WriteToLog("deviceType:" + deviceType);
                Errors.ErrorLog.WriteToLog("deviceName:" + deviceName);
                Errors.ErrorLog.WriteToLog(e);
            }

            return ret;
        }

    }
}
