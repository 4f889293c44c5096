using System;

using Quadelix.Classes.Messages;

namespace Quadelix.Classes.Device
{
    public class MusicServer : Device
    {
        private string m_sIPString = "";
        public MusicServer()
        {
            DeviceName = "Controller";
            IPString = LocalIPAddress.GetIPAddress();
        }

        public string IPString
        {
            set
            {
                m_sIPString = value;
            }
            get
            {
                  return m_sIPString;
            }

        }

        /// <summary>
        /// Searches the current network looking for any devices that are available.
        /// </summary>
        public void find()
        {
            
            try
            {
                Quadelix.Classes.Messages.messageGenerator mGen = new messageGenerator(IPString);
                mGen.newMessage(System.Net.IPAddress.Broadcast, (int)DevicePort.UDP);
                mGen.Command("Announce");
                mGen.CommandData("DeviceName", "Controller");
                mGen.CommandData("IPAddress", IPString);
                mGen.SendMessageUDP();
            }
            catch(Exception ex)
            {
                string ErrorMessage = ex.Message;
            }   
        }

        /// <summary>
        /// Sends an initial search request to the MusicServer - allows searching of the available database.
        /// </summary>
        /// <param name="sSearch"></param>
        public void musicSearch(string sSearch)
        {        
        }
        
    }
}
