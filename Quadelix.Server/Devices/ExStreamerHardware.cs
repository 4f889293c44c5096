/*
 * Turns a named control setting into the one-line text command the ExStreamer reads, and sends it
 * by UDP to the device's address. SendHWCommand is the only public entry point. GetBarixCommand
 * maps the name to a command letter and formats the value, and every command it builds ends with a
 * newline.
 */
using System;
using System.Net;
using Quadelix.Communication;

namespace Quadelix.Devices
{
    public class ExStreamerHardware
    {
        /// <summary>
        /// Sends the command text over UDP to the ExStreamer's port; an unrecognised item name sends an empty
        /// string.
        /// </summary>
        public static void SendHWCommand(string itemName, string itemValue, IPAddress targetIPAddress)
        {
            UdpSender.SendTo(GetBarixCommand(itemName, itemValue), (int)DevicePort.ExStreamerUDP, targetIPAddress);
        }

        /// <summary>
        /// Matching on itemName is exact and case-sensitive; Pause, Stop and Start ignore
        /// itemValue.
        /// </summary>
        private static string GetBarixCommand(string itemName, string itemValue)
        {
            string hardwareCommand = "";
            
            switch(itemName)
            {
                case "Volume":
                    // Volume is sent with at least two digits: "7" becomes "v=07\n", while "45"
                    // stays "v=45\n".
                    if(itemValue.Length == 1) itemValue = "0" + itemValue;
                    hardwareCommand = "v=" + itemValue + "\n";                     
                    break;
                case "Balance":
                    int iBalance = Convert.ToInt32(itemValue);
                    // Zero and negatives go left with the minus sign stripped: "-3" gives
                    // "b=L3\n", "0" gives "b=L0\n" and "4" gives "b=R4\n". itemValue must be
                    // integer text for Convert.ToInt32.
                    if(iBalance < 1)
                    {
                        itemValue = "L" + itemValue.Replace("-", "");
                    }else
                    {                        
                        itemValue = "R" + itemValue;
                    }                    
                    hardwareCommand = "b=" + itemValue + "\n"; 
                    break;
                case "Bass":
                    hardwareCommand = "B=" + itemValue + "\n"; 
                    break;
                case "Treble":
                    hardwareCommand = "t=" + itemValue + "\n"; 
                    break;
                case "Pause":
                    hardwareCommand = "c=3\n"; 
                    break;
                case "Stop":
                    hardwareCommand = "c=2\n"; 
                    break;
                case "Start":
                    hardwareCommand = "c=1\n"; 
                    break;
            }
            
            return hardwareCommand;
        }
    }
}
