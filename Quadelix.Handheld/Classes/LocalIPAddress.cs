using System;
using System.Net;


namespace Quadelix.Classes
{
    /// <summary>
    /// Class to get the local network ip address
    /// </summary>
    public class LocalIPAddress
    {

        #region IntegratedMethodForIPManagement
        internal static string GetIPAddress()
        {
            // The LocalAddress setting (app.config) names the address when it is set.
            string sConfigured = System.Configuration.ConfigurationManager.AppSettings["LocalAddress"];
            if (!string.IsNullOrEmpty(sConfigured))
                return sConfigured;

            //get hostname of this machine
            string strHostName = Dns.GetHostName();
            string strIpAddress = null;

            // Find host by name
            // iphostentry contains an IPAddress
            IPHostEntry iphostentry = Dns.GetHostEntry(strHostName);

            
            // The first address in the list that passes the check is used. If none passes, the
            // method returns null.
            foreach (IPAddress ipaddress in iphostentry.AddressList)
            {
                string[] sIps = ipaddress.ToString().Split('.');

                // The third octet is compared with "55" to skip those addresses. For an address
                // without dots, such as IPv6, Split gives one part and the length check skips it.
                // An address split into exactly two parts would throw.
                if ((sIps.Length > 1) && (sIps[2] != "55"))
                {
                    strIpAddress = ipaddress.ToString();
                    break;
                }
            }
            return strIpAddress;
        }
        #endregion
    }
}
