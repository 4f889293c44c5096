/*
 * Sends audio to a device at one IP address through a RAOPClient, passing each buffer through
 * BitBuffer.EncodeALAC first. The constructor creates and connects the client. After a failed
 * send, the old client is disconnected and a new one connected to the same address. Close sets a
 * local flag that makes every later Send return false. IsClosed also reports closed when the
 * client's JackStatus is 0. UpdateVolume maps an integer level onto the client's Volume.
 */
#region AddReference Directives
using System;
using System.Net;
using JustePort;

#endregion

namespace Quadelix.Communication
{
    public class AirPortExpressBinarySender : ITcpBinarySender, IDisposable
    {
        private RAOPClient _RAOPClient;
        private IPAddress _Address;
        private bool _IsClosed = false;

        public AirPortExpressBinarySender(IPAddress address)
        {
            _Address = address;
            InitialiseClient(address);
        }

        private void InitialiseClient(IPAddress address)
        {
            // Any previous client is disconnected before it is replaced, so a reconnect does not
            // leave the old connection open.
            if (_RAOPClient != null)
                _RAOPClient.Disconnect();
            _RAOPClient = new RAOPClient(address.ToString());
            _RAOPClient.Connect();
        }

        #region ITcpBinarySender Members

        public bool Close()
        {
            // The flag is set before disconnecting, so even if Disconnect throws, Send refuses
            // further data.
            _IsClosed = true;

            bool success = true;

            try
            {
                // A JackStatus of 0 is treated as already disconnected, matching the test in
                // IsClosed.
                if( _RAOPClient.JackStatus > 0)
                    _RAOPClient.Disconnect();

            }
            catch (Exception ex)
            {
                Errors.ErrorLog.WriteToLog(ex);
                success = false;
            }

            return success;
        }

        public IPAddress IpAddress
        {
            get { return _Address; }
        }

        public DevicePort Port
        {
            get
            {
                return DevicePort.AirPortExpress;
            }
        }

        public bool Send(byte[] bytes)
        {
            bool success = true;

            if (!_IsClosed)
            {
                try
                {
                    byte[] encodedBuffer = BitBuffer.EncodeALAC(bytes);
                    _RAOPClient.SendSample(encodedBuffer, 0, encodedBuffer.Length);
                }
                catch (Exception ex)
                {
                    Errors.ErrorLog.WriteToLog(ex);
                    // The client is rebuilt for later sends, but this chunk is not resent and the
                    // call still returns false.
                    InitialiseClient(_Address);
                    success = false;
                }
            }
            else
                success = false;

            return success;
        }

        public void Flush()
        {
            _RAOPClient.Flush();
        }

        public bool IsClosed
        {
            get
            {
                //Return Value
                return (_RAOPClient.JackStatus == 0) || (_IsClosed);
            }
            private set
            {
                _IsClosed = value;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Close is skipped when the sender already counts as closed, including when JackStatus
            // is 0.
            if (!IsClosed)
                Close();
        }

        #endregion


        public void UpdateVolume(int newVolume)
        {
            // The level is scaled so that the range 0 to 20 maps onto -144 to 0. For example, 10
            // gives vol -72, so Volume becomes -144 - (-72) = -72; 20 gives 0, and 0 gives -144.
            double vol = ((double)newVolume) * -7.2;
            // With a client present this test passes whether or not Close has been called.
            if ((!IsClosed) || (_RAOPClient != null))
                _RAOPClient.Volume = -144 - Math.Round(vol, 0);
        }
    }
}
