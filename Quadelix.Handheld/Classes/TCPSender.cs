using System;
using System.Net;
using System.Net.Sockets;
using System.Text;


namespace Quadelix.Classes
{
    /// <summary>
    /// This class is responsible for sending tcpMessages. Basically, this class
    /// accepts three inputs, the string of the data to be sent (sDataToSend), the 
    /// destination IP address (a .net object, can be built using the IPAddress.parse(string) method)
    /// and the destination port of the client.
    /// </summary>
    public class TCPSender
    {
        /// <summary>
        /// Constructor of the TCP sender class
        /// </summary>
        public TCPSender()
        {
        }

            /// <summary>
            /// This method sends the given datastring to the ip address specified on the specified port
            /// </summary>
            /// <param name="sDataToSend">string of the data to send</param>
            /// <param name="ipAddress">ipaddress (.net) of the destination client</param>
            /// <param name="iPort">port of the destination client</param>
            /// <returns default="false">Indicates if the send went out or not</returns>
        public bool send(string sDataToSend, IPAddress ipAddress, int iPort)
        {
            // This stays false unless every step, from connect through close, finishes.
            bool isSent = false;
            try
            {
                //setup the tcp client adjunct with the ip address and port number
                TcpClient tClient = new TcpClient();
                // Connect blocks until the connection is made or fails, so calling send from the
                // UI thread can freeze it.
                tClient.Connect(ipAddress, iPort);

                //get the network stream object
                NetworkStream nStream = tClient.GetStream();

                //setup the message in bytes using the ascii encoding
                byte[] btMessage = Encoding.ASCII.GetBytes(sDataToSend);// create a message

                //write the message onto the wire, close and move on
                nStream.Write(btMessage, 0, btMessage.Length); //send the message
                // Closing the stream is what tells the receiver the message is complete, since
                // TCPReceiver reads until the stream ends.
                nStream.Close();
                tClient.Close();
                // This is set only after both closes succeed. An error at any step returns false,
                // and the exception text is dropped.
                isSent = true;

            }
            //if something is wrong, return false

            catch (Exception e)
            {
                string s = e.Message;
            }

            return isSent;
        }
    }
}
