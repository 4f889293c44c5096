/*
 * Base list of devices for the managers, with lookup by name or IP address, deletion and shutdown.
 * Find returns a list index or -1, and the other methods use that index. A deleted device leaves a
 * null slot, which lookups and Close skip.
 */
using System.Collections.Generic;

namespace Quadelix.Devices
{
	public abstract class DeviceManager
    {
        private DeviceConfigurationCollection _ConfigurationBroker;

        private List<Device> _Devices = new List<Device>();
        protected List<Device> DeviceList
        {
            get { return _Devices; }
        }

        protected DeviceConfigurationCollection Broker
        {
            get { return _ConfigurationBroker; }
            set { _ConfigurationBroker = value; }
        }


		public int DeviceCount
		{
			get { return DeviceList.Count; }
		}

		public bool Delete(string searchCriteria, DeviceSearchCriteria searchType)
		{
			bool status = false;
			int deviceLocation = this.Find(searchCriteria, searchType);
			if (deviceLocation > -1) status = Delete(deviceLocation);
			return status;
		}

		public bool Delete(string deviceName)
		{
			return Delete(deviceName, DeviceSearchCriteria.DeviceName);
		}

		/// <summary>
		/// The device is closed and its slot set to null rather than removed, so other devices keep
		/// their indices and DeviceCount still counts the slot.
		/// </summary>
		private bool Delete(int location)
		{
			bool status = true;
			try
			{
				// close the device and then remove the reference
				DeviceList[location].Close();
				DeviceList[location] = null;
			}
			catch
			{
				status = true;			
			}
			return status;		
			
		}

		public int Find(string searchCriteria, DeviceSearchCriteria criteriaType)
		{
			// Any other criteria value leaves the result at -1.
			int retValue = -1; // assume it doesn't exist
			switch (criteriaType)
			{
				case DeviceSearchCriteria.DeviceName:
					retValue = FindByDevice(searchCriteria);
					break;
				case DeviceSearchCriteria.IpAddress:
					retValue = FindByIP(searchCriteria);
					break;
			}

			return retValue;
		}

		private int FindByDevice(string deviceName)
		{
            // The counter advances on every slot, null ones included, so for the list [A, null, B]
            // a search for B returns 2.
            var retValue = 0;
            var exists = false;

            foreach (var device in DeviceList)
            {
                if (device != null && device.DeviceName == deviceName) 
                {
                    exists = true;
                    break;
                }
                retValue++;
            }
            if (!exists) retValue = -1;
			return retValue;
		}

		private int FindByIP(string ipAddress)
		{
            var retValue = 0;
            var exists = false;

            foreach (var device in DeviceList)
            {
                if (device != null && device.IPString == ipAddress) 
                {
                    exists = true;
                    break;
                }
                retValue++;
            }

            if (!exists) retValue = -1;

			return retValue;
		}

		public bool DeviceExists(string searchCriteria, DeviceSearchCriteria searchType)
		{
			return (Find(searchCriteria, searchType) > -1);
		}

		public void AddDevice(Device device)
		{
			// Duplicates are judged by IPString alone, so a second device with the same address is
			// not added and no error is given.
			if (!DeviceExists(device.IPString, DeviceSearchCriteria.IpAddress))
				DeviceList.Add(device);
		}

		public void Close()
		{
			// Devices are closed but stay in the list.
			for (int i = 0; i < this.DeviceCount; i++)
			{
				if (DeviceList[i] != null)
					DeviceList[i].Close();
			}
		}
    }
}
