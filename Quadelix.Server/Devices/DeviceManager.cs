/*
 * Holds a list of devices and finds, adds, closes and deletes them by device name or by IP string.
 * Find turns a search kind into a list index, returning -1 when nothing matches, and the other
 * members build on it. Delete closes a device and sets its slot to null instead of removing it, so
 * later devices keep their indexes and every search skips null slots. AddDevice refuses a second
 * device with the same IP string.
 */
using System.Collections.Generic;

namespace Quadelix.Devices
{
    public abstract class DeviceManager
    {
        /// <summary>
        /// Slots may be null after Delete, and DeviceCount still counts them.
        /// </summary>
        private List<Device> _Devices = new List<Device>();

        protected List<Device> DeviceList
        {
            get { return _Devices; }
        }

        public int DeviceCount
        {
            get
            {
                return DeviceList.Count;
            }
        }

        public bool Delete(string searchCriteria, DeviceSearchCriteria searchType)
        {
            bool success = false;
            // Only the first match is deleted.
            int location = Find(searchCriteria, searchType);
            if (location > -1)
                success = Delete(location);
            
            return success;
        }

        public bool Delete(string deviceName)
        {
            return Delete(deviceName, DeviceSearchCriteria.DeviceName);
        }

        private bool Delete(int location)
        {
            bool success = true;

            try
            {
                // If Close throws, the slot is left as it was and false is returned.
                DeviceList[location].Close();
                // Nulling keeps indexes stable. For example, deleting index 1 of [a, b, c] leaves
                // [a, null, c] with DeviceCount still 3.
                DeviceList[location] = null;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        public int Find(string searchCriteria, DeviceSearchCriteria criteriaType)
        {
            int iReturnValue = -1;

            // Any other criteria value leaves the result at -1.
            switch (criteriaType)
            {
                case DeviceSearchCriteria.DeviceName:
                    iReturnValue = FindByDevice(searchCriteria);
                    break;

                case DeviceSearchCriteria.IpAddress:
                    iReturnValue = FindByIP(searchCriteria);
                    break;
            }

            return iReturnValue;
        }

        private int FindByDevice(string deviceName)
        {
            // Every entry, null ones included, advances the counter, so the result is the real
            // list position. For example, searching [a, null, c] for c yields 2.
            int iLocation = 0;
            bool blFound = false;

            foreach (Device device in DeviceList)
            {
                // The name comparison is an exact, case-sensitive string equality.
                if (device != null && device.DeviceName == deviceName)
                {
                    blFound = true;

                    break;
                }
                else
                {
                    iLocation += 1;
                }
            }

            if (!blFound)
                iLocation = -1;

            return iLocation;
        }

        private int FindByIP(string ipAddress)
        {
            int iLocation = 0;
            bool blFound = false;

            foreach (Device device in DeviceList)
            {
                // Addresses are compared as text, so the same address written differently does not
                // match.
                if (device != null && device.IPString == ipAddress)
                {
                    blFound = true;

                    break;
                }
                else
                {
                    iLocation += 1;
                }
            }

            if (!blFound)
                iLocation = -1;

            return iLocation;
        }

        public bool DeviceExists(string searchCriteria, DeviceSearchCriteria searchType)
        {
            return (Find(searchCriteria, searchType) > -1);
        }

        public void AddDevice(Device device)
        {
            // A device whose IP string is already listed is dropped without notice; duplicate
            // names are allowed.
            if (!DeviceExists(device.IPString, DeviceSearchCriteria.IpAddress))
                DeviceList.Add(device);
        }

        public void Close()
        {
            for (int counter = 0; counter < DeviceCount; counter++)
            {
                // Null slots are skipped, and closed devices stay in the list.
                if (DeviceList[counter] != null)
                    DeviceList[counter].Close();
            }
        }
    }
}
