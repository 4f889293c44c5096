/*
 * Plays MP3 audio that arrives over a binary TCP connection and takes control messages over a text
 * TCP connection. Each new binary connection replaces the current playback. Text messages can
 * change the volume or stop the audio, and they also record the sender's IP address. When a track
 * ends, that address is sent a "Next" command. A heartbeat timer calls MusicServer.Find
 * repeatedly, and Close shuts down the listeners, the timer and the playback.
 */
using Quadelix.Communication;
using Quadelix.Devices;
using Quadelix.Errors;
using Quadelix.Mp3Player;
using System;
using System.Timers;
using System.Net;
using System.Net.Sockets;

namespace Quadelix
{
    public class Controller: IDisposable
    {
        private const String PCCLIENT = "PCClient";

        private TcpBinaryReceiver _TCPBinaryReceiver;
        TcpBinaryReceiver TCPBinaryReceiver
        {
            get { return _TCPBinaryReceiver; }
            set { _TCPBinaryReceiver = value; }
        }//TCPBinaryReceiver

        private TcpAsciiReceiver _TCPAsciiReceiver;
        TcpAsciiReceiver TCPAsciiReceiver
        {
            get { return _TCPAsciiReceiver; }
            set { _TCPAsciiReceiver = value; }
        }//TCPAsciiReceiver


        private Mp3Out _MP3Player;
        Mp3Out Mp3Player
        {
            get { return _MP3Player; }
            set { _MP3Player = value; }
        }//Mp3Player

        private System.Timers.Timer _Heartbeat;
        System.Timers.Timer Heartbeat
        {
            get { return _Heartbeat; }
            set { _Heartbeat = value; }
        }//Heartbeat

        private int _Volume;
        /// <summary>
        /// The setter stores the value and also pushes it to the current player, so changes apply
        /// to audio already playing. Later players receive the stored value when Play is called.
        /// </summary>
        public int Volume
        {
            get { return _Volume; }
            set {
                _Volume = value;
                if (Mp3Player != null)
                    Mp3Player.Volume = Volume; 
            }
        }//Volume

        private string _SourceIPAddress;

        //----------------------------------------------------------------
        #region Initialization
        //----------------------------------------------------------------
        public Controller()
        {
            TCPBinaryReceiver = new TcpBinaryReceiver();
            // Each handler is attached before its Listen call, so a message that arrives as soon
            // as listening starts is already handled.
            TCPBinaryReceiver.OnBinaryMessageReceived += new BinaryMessageReceivedEventHandler(TCPReceiver_onBinaryMessageReceived);
            TCPBinaryReceiver.Listen();

            TCPAsciiReceiver = new TcpAsciiReceiver(DevicePort.PCClient);
            TCPAsciiReceiver.OnMessageReceived += new MessageReceivedEventHandler(TCPAsciiReceiver_onMessageReceived);
            TCPAsciiReceiver.Listen();

            Heartbeat = new System.Timers.Timer();
            Heartbeat.Elapsed += new ElapsedEventHandler(Heartbeat_Elapsed);
            Heartbeat.Interval = 500;
            Heartbeat.Enabled = true;
            // No player exists yet, so this only stores the value for the first playback.
            Volume = 10;
        }
        /// <summary>
        /// The timer is stopped around the Find call so a slow search cannot overlap the next tick.
        /// The interval doubles only while it is below 15000 ms: 500, 1000, 2000, 4000, 8000,
        /// 16000. After that it stays at 16000 ms.
        /// </summary>
        private void Heartbeat_Elapsed(System.Object sender, ElapsedEventArgs e)
        {
            Heartbeat.Stop();
            MusicServer.Find();
            if (Heartbeat.Interval < 15000)
                Heartbeat.Interval *= 2;
            Heartbeat.Start();
        }

        /// <summary>
        /// Every text message overwrites the stored source IP, which Player_OnPlayerStopped later
        /// uses. Message types without a case here are ignored.
        /// </summary>
        private void TCPAsciiReceiver_onMessageReceived(string s)
        {
            int newVolume;
            MessageProcessor processor = new MessageProcessor(s);
            _SourceIPAddress = processor.SourceIP;
            foreach(Message message in processor.MessageList)
            {
                switch(message.MessageType)
                {
                    case "Volume":
                        string vol = message.GetAttribute("Volume");
                        // Any value that parses as an integer is accepted, with no range applied.
                        if (!String.IsNullOrEmpty(vol) && Int32.TryParse(vol, out newVolume))
                            Volume = newVolume;
                        break;
                    // Pause and Stop do the same thing here: both stop the managed stream.
                    case "Pause":
                        if (Mp3Player != null && Mp3Player.ManagedStream != null)
                            Mp3Player.ManagedStream.Stop();
                        break;
                    case "Stop":
                        if (Mp3Player != null && Mp3Player.ManagedStream != null)
                            Mp3Player.ManagedStream.Stop();
                        break;
                }//switch
            }//foreach
        }//TCPAsciiReceiver_onMessageReceived
        /// <summary>
        /// Writes the given text and the exception to the error log before closing the controller.
        /// </summary>
        private void TerminalFailure(Exception e, String message)
        {
            ErrorLog.WriteToLog(message);
            ErrorLog.WriteToLog(e);
            ErrorLog.WriteToLog("Shutting down");
            Close();
        }

        private void TCPReceiver_onBinaryMessageReceived(NetworkStream networkStream)
        {
            try
            {
                // The previous stream is stopped and disposed before its reference is replaced, so
                // two tracks never play at once.
                if (this.Mp3Player != null && Mp3Player.ManagedStream != null)
                {
                    Mp3Player.ManagedStream.Stop();
                    Mp3Player.ManagedStream.Dispose();
                }
                this.Mp3Player = new Mp3Out(networkStream);
                // The current volume and the stop callback are passed in, which ties the end of
                // the track to the "Next" request.
                Mp3Player.Play(Volume, this.Player_OnPlayerStopped);
            }
            catch(Exception e)
            {
                // The failure is wrapped with context and logged, not rethrown.
                ErrorLog.WriteToLog(new Exception("Error while receiving binary message", e));
            }
        }//TCPReceiver_onBinaryMessageReceived
        private void Player_OnPlayerStopped(object sender, EventArgs e)
        {
            // The server address comes from the most recent text message; before any has come
            // there is no server to ask.
            if (_SourceIPAddress == null)
                return;
            MessageGenerator messageGen = new MessageGenerator();
            // IPAddress.Parse throws if the stored text is not a valid address.
            messageGen.NewMessage(IPAddress.Parse(_SourceIPAddress), DevicePort.Server, Applocator.LocalNetworkAddress);
            messageGen.Command("Next");
            messageGen.SendMessage();
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// The listeners and the timer are used without null checks, so they must have been created
        /// by the constructor.
        /// </summary>
        public void Close()
        {
            TCPBinaryReceiver.StopListening();
            TCPAsciiReceiver.StopListening();            
            Heartbeat.Stop();
            Heartbeat.Close();
            if (this.Mp3Player != null && Mp3Player.ManagedStream != null)
                Mp3Player.ManagedStream.Stop();
        }
        /// <summary>
        /// Collection of the object runs Close as well.
        /// </summary>
        ~Controller()
        {
            Close();
        }

        #region IDisposable Members

        /// <summary>
        /// Only the heartbeat timer is disposed here. The listeners and playback are stopped
        /// through Close.
        /// </summary>
        public void Dispose()
        {
            Heartbeat.Dispose();
        }

        #endregion
        #endregion

    }
}
