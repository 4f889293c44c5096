using System;
using System.Net;
using System.Threading;
using Quadelix.Communication;
using Quadelix.Errors;

namespace Quadelix.Devices.Streams
{
    /// <summary>
    /// Streams to the PC player: each start sends the track's MP3 over one connection to the
    /// player's binary port; Pause, Stop and Volume go to its message port as commands. The player
    /// asks for the next track itself (Next) when one has played out.
    /// </summary>
    public class PCClientTransmitter : MusicStream, IStreamTransmitter
    {
        private Thread _PlayingThread;

        public PCClientTransmitter(IPAddress networkAddress) : base(networkAddress)
        {
            TargetPort = DevicePort.PCClientBinary;
        }

        public event EventHandler OnSourcePlayed;

        public void Start(FeedStream streamSource)
        {
            StreamSource = streamSource;
            Resume();
        }

        /// <summary>
        /// Sends what the source still holds, on a new connection.
        /// </summary>
        public void Resume()
        {
            if (IsStreaming)
                return;
            IsStreaming = true;
            int currentThread = ++LatestThread;
            _PlayingThread = new Thread(delegate() { SendStream(currentThread); });
            _PlayingThread.IsBackground = true;
            _PlayingThread.Start();
        }

        private void SendStream(int currentThread)
        {
            TcpBinarySender sender = new TcpBinarySender(TargetIPAddress, TargetPort);
            BinarySender = sender;
            try
            {
                byte[] data = StreamSource(20480, currentThread);
                while (data.Length != 0 && currentThread == LatestThread && sender.Send(data))
                    data = StreamSource(20480, currentThread);
            }
            catch (Exception ex)
            {
                ErrorLog.WriteToLog(ex);
            }
            finally
            {
                sender.Close();
            }
        }

        public void Pause()
        {
            EndStream("Pause");
        }

        public void Stop()
        {
            EndStream("Stop");
        }

        /// <summary>
        /// The player is told only when something was started since the last stop: it may still
        /// be playing what it was sent.
        /// </summary>
        private void EndStream(string command)
        {
            LatestThread++;
            if (IsStreaming)
                SendCommand(command, null);
            IsStreaming = false;
        }

        public void ChangeSetting(string itemName, string itemValue)
        {
            if (itemName == "Volume")
                SendCommand("Volume", itemValue);
        }

        private void SendCommand(string command, string volume)
        {
            MessageGenerator message = new MessageGenerator();
            message.NewMessage(TargetIPAddress, DevicePort.PCClient, Applocator.LocalNetworkAddress, "SERVER");
            message.Command(command);
            if (volume != null)
                message.CommandData("Volume", volume);
            message.SendMessage();
        }

        public void Close()
        {
            Stop();
            if (_PlayingThread != null)
                _PlayingThread.Join(100);
        }
    }
}
