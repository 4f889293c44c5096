using System;

namespace Quadelix.Classes
{
    /// <summary>
    /// The connection states of the controller
    /// </summary>
    internal enum ControllerConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }

    /// <summary>
    /// This class controls the current state of the controller
    /// </summary>
    public class ControllerState
    {
        //state of the class
        private ControllerConnectionState _ControllerConnectionState = ControllerConnectionState.Disconnected;

        //time the status was last changed
        private DateTime _StatusChangeAttempt = DateTime.MinValue;

        //constructor,setting the current connection state of the controller and the time of this attempt
        internal ControllerState()
        {
            // Setting the state through the property also stamps the time, so a new instance
            // refuses a connection attempt for its first 15 seconds.
            this.ControllerConnectionState = ControllerConnectionState.Disconnected;
        }

        //getter and setter for the class field
        internal ControllerConnectionState ControllerConnectionState
        {
            get
            {
                return _ControllerConnectionState;
            }
            set
            {
                _ControllerConnectionState = value;

                //set the last attempted time of a connection change to now
                StatusChangeAttempt = DateTime.Now;
            }
        }

        //getter and setter for the statuschange variable
        internal DateTime StatusChangeAttempt
        {
            get
            {
                return _StatusChangeAttempt;
            }
            private set
            {
                _StatusChangeAttempt = value;
            }
        }

        /// <summary>
        /// This method is used to check if an attempt should be made to connect to the device
        /// </summary>
        /// <returns></returns>
        internal bool AllowConnectionAttempt()
        {
            // This returns true only when more than 15 seconds have passed since the last state
            // change. For example, a change at 10:00:00 allows a new attempt from just after
            // 10:00:15.
            return (StatusChangeAttempt.AddSeconds(15) < DateTime.Now);
        }

    }
}
