using System;

using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.IO;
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

                string appPath = new Uri(thisAssem.CodeBase).LocalPath;
                // CodeBase is a file URI; its local path's folder ends with a separator, so that
                // callers can append a file name with or without one of their own.
                return Path.GetDirectoryName(appPath) + Path.DirectorySeparatorChar;
            }
        }
        /// <summary>
        /// The LocalNetworkAddress setting when it is set, else the last IPv4 address listed for
        /// the local host
        /// </summary>
        public static string LocalNetworkAddress
        {
            get
            {
                if (Properties.Settings.Default.LocalNetworkAddress.Length > 0)
                    return Properties.Settings.Default.LocalNetworkAddress;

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
