using System;

using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.IO;
using Quadelix.Devices;
using Quadelix.Errors;
namespace Quadelix
{
    #region AppLocator
    public static class Applocator
    {
        public static string AppPath
        {
            get
            {
                Assembly thisAssem = Assembly.GetExecutingAssembly();

                string appPath = thisAssem.CodeBase;
                string folderPath = Path.GetDirectoryName(appPath);
                // CodeBase is a file URI; dropping the first six characters of its directory
                // removes the "file:" scheme prefix and a slash left after GetDirectoryName.
                return folderPath.Substring(6, folderPath.Length - 6);
            }
        }
        /// <summary>
        /// Retrieve the last IPv4 address listed for the local host
        /// </summary>
        public static string LocalNetworkAddress
        {
            get
            {
                // Stays null when the host has no IPv4 address or the lookup fails; callers
                // parsing the result then fail.
                string sIp = null;
                string sHostname=null;
                try
                {

                    sHostname = Dns.GetHostName();
                    IPHostEntry localMachine = Dns.GetHostEntry(sHostname);
                    foreach (IPAddress ip in localMachine.AddressList)
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                            sIp = ip.ToString();
                }
                catch (Exception E)
                {
                    ErrorLog.WriteToLog(E);
                }
                
                return sIp;
            }
        }
    }

    #endregion







}
