/*
 * A device that records when it was discovered, which defaults to the local time at construction
 * and can be replaced.
 */
using System;

namespace Quadelix.Devices
{
    public class Controller : Device
    {
        private DateTime _Discovered = DateTime.Now;
        public Controller(DeviceConfiguration configuration) : base(configuration)
        {
        }

        public DateTime Discovered
        {
            get { return _Discovered; }
            set { _Discovered = value; }
        } 

    }
}
