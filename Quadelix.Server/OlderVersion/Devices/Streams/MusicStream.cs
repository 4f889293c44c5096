/*
 * Abstract base holding the state of a sender that streams data to a device. It keeps the target
 * address and port, the feed delegate data is pulled from, a TCP binary sender, a latest-thread
 * value starting at 0 and an IsStreaming flag. It has no behaviour of its own.
 */
using System.Net;


namespace Quadelix.Devices.Streams
{
    public abstract class MusicStream
    {
        private int _LatestThread = 0;

        protected int LatestThread
        {
            get { return _LatestThread; }
            set { _LatestThread = value; }
        }
        private IPAddress _TargetIPAddress;

        protected IPAddress TargetIPAddress
        {
            get { return _TargetIPAddress; }
            set { _TargetIPAddress = value; }
        }
        private DevicePort _TargetPort;

        protected DevicePort TargetPort
        {
            get { return _TargetPort; }
            set { _TargetPort = value; }
        }
        private FeedStream _StreamSource;

        private Quadelix.Communication.TcpBinarySender _Sender;
        protected Quadelix.Communication.TcpBinarySender BinarySender
        {
            get { return _Sender; }
            set { _Sender = value; }
        }

        /// <summary>
        /// Public and settable, so the feed can be swapped while streaming.
        /// </summary>
        public FeedStream StreamSource
        {
            get { return _StreamSource; }
            set { _StreamSource = value; }
        }

        private bool _IsStreaming;
        public bool IsStreaming
        {
            get { return _IsStreaming; }
            set { _IsStreaming = value; }
        }
        
    }

}
