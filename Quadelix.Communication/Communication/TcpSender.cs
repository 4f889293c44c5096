/*
 * Sends strings, byte arrays, streams and files to a device over TCP. Before connecting, every
 * path pings the target through IpIsActive and returns false, or null, when there is no reply.
 * Strings go through a new TcpClient for each call as ASCII. Binary data goes through a
 * TcpBinarySender that is opened and closed within the call. Send(ipAddress, port) instead returns
 * an unconnected sender that the caller must check for null and close.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Quadelix.Errors;

namespace Quadelix.Communication
{
	/// <summary>
	/// Sends data to devices over tcp
	/// </summary>
	public static class TcpSender
	{
		/// <summary>
		/// Send Ascii data
		/// </summary>
		/// <param name="dataToSend">Data to be sent</param>
		/// <param name="ipAddress">Address the data is to be sent to</param>
		/// <param name="port">Port to send data to</param>
		public static bool Send(string dataToSend, IPAddress ipAddress, DevicePort port)
		{
			return Send(dataToSend, ipAddress, port,true);
		}

		public static bool Send(string dataToSend, IPAddress ipAddress, DevicePort port, bool multithread)
		{
			return SendAsciiData(dataToSend, ipAddress, port, true , true);
		}
		
		public static bool Send(string dataToSend, IPAddress ipAddress, DevicePort port, bool multithread, bool forwardData)
		{
			return SendAsciiData(dataToSend, ipAddress, port, false , forwardData);
		}

		public static bool Send(Stream fileToSend, IPAddress ipAddress, DevicePort port)
		{	
			byte[] bStream = new byte[fileToSend.Length];
			// Convert.ToInt32 throws an OverflowException for a stream longer than int.MaxValue
			// bytes.
			fileToSend.Read(bStream,0,Convert.ToInt32(fileToSend.Length));

			return Send(bStream,ipAddress, port);
		}

		public static bool Send(byte[] bytestream, IPAddress ipAddress, DevicePort port)
		{
			return BinarySend(bytestream,ipAddress, port);
		}

		public static TcpBinarySender Send(IPAddress ipAddress, DevicePort port)
		{
			TcpBinarySender sender = null;
			if (TcpSender.IpIsActive(ipAddress))
				sender = new TcpBinarySender(ipAddress , port);
			return sender;
		}

		public static bool Send(FileInfo file, IPAddress ipAddress, DevicePort port)
		{
			bool success = false;

			//Add a quick check to see if the file exists!
			if (file != null && file.Exists)
			{				
				// The finally block closes the file even when the send throws.
				Stream fileToSend = file.Open(FileMode.Open, FileAccess.Read);
				try
				{
					success = Send(fileToSend, ipAddress, port);
				}
				finally
				{
					fileToSend.Close();
				}
			}

			return success;
		}

		private static bool BinarySend(byte[] byteStream, IPAddress ipAddress, DevicePort port)
		{
			bool returnValue = false;

			if (TcpSender.IpIsActive(ipAddress))
			{
				TcpBinarySender tcpSender = new TcpBinarySender(ipAddress, port);
				returnValue = tcpSender.Send(byteStream);
				// Closing after the one send means each call makes and ends its own connection.
				tcpSender.Close();
			}

			return returnValue;
		}

		private static bool SendAsciiData(string dataToSend, IPAddress ipAddress, DevicePort port ,
			bool multiThreaded, bool forwardData)
		{
			// Track incoming and outgoing data via UDP
			if (new Properties.Settings().IPMonitor)
			{
				// The monitoring copy goes out before the TCP send, so it is sent even when the
				// device cannot be reached.
				UdpSender.Monitor(dataToSend, (int)DevicePort.Monitoring, true);
			}

			// Send data to IP Address

			return TcpSender.SendAsciiData(dataToSend, ipAddress, port);
		}

		private static bool SendAsciiData(string dataToSend, IPAddress ipAddress, DevicePort port)
		{
			bool returnValue = false;
			TcpClient sender;

			if (TcpSender.IpIsActive(ipAddress))
			{
				sender = new TcpClient();
				// Limits a blocking write to 1000 ms.
				sender.SendTimeout = 1000;
				try
				{
					sender.Connect(ipAddress, Convert.ToInt32(port));

					NetworkStream stream = sender.GetStream();

					//Send as ASCII
					Byte[] bTransmittedData = Encoding.ASCII.GetBytes(dataToSend);
					stream.Write(bTransmittedData, 0, bTransmittedData.Length);

					stream.Dispose();
					returnValue = true;
				}
				catch(Exception e)
				{
					// A SocketException, such as a refused connection, is dropped without logging.
					// Any other exception is logged with the data, address and port. Neither is
					// rethrown, and both leave the result false.
					if (! (e is SocketException))
					{
						//Throw a more generic descriptive error
						StringBuilder messageBuilder = new StringBuilder();

						messageBuilder.Append("SendAsciiData: dataToSend=");
						messageBuilder.Append(dataToSend);
						messageBuilder.Append(" ipAddress=");
						messageBuilder.Append(ipAddress.ToString());
						messageBuilder.Append(" port=");
						messageBuilder.Append(Convert.ToString(port));

						Exception baseException = new Exception(messageBuilder.ToString() , e);
						ErrorLog.WriteToLog(baseException);
					}
				}
				finally
				{
					// Runs after success or failure, so the client is closed on every path once
					// the ping has succeeded.
					if (sender.Connected)
					{
						NetworkStream stream = sender.GetStream();
						if (stream != null)
							stream.Dispose();
					}

					sender.Close();
				}
			}

			return returnValue;
		}

		public static bool IpIsActive(IPAddress ipAddress)
		{

			Ping pingSender = new Ping();

			// Send the ping
			PingReply reply = pingSender.Send(ipAddress);
			// Any status other than Success, such as TimedOut, counts as inactive, and the caller
			// skips the send.
			return reply.Status == IPStatus.Success;
		}
	}
}
