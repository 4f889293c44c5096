/*
 * Keeps the server's list of controller devices on top of DeviceManager, registering each one once
 * and notifying listeners whenever a controller is added or found again.
 */
namespace Quadelix.Devices
{
	public class ControlManager : DeviceManager
	{
        public event AddNewDeviceEventHandler OnAddNewController;

		/// <summary>
		/// Initializes the ControlManager class
		/// </summary>
		public ControlManager(DeviceConfigurationCollection configurationBroker)
		{
			Broker = configurationBroker;
		}

		/// <summary>
		/// The configuration is loaded before the existence check, so a Controller is built even
		/// when an existing entry is used instead. Whether new or existing, OnAddNewController then
		/// fires with the controller's address, its name and the PCClient port.
		/// </summary>
		public void Add(string ipAddress, DeviceSearchCriteria searchType, string deviceName)
		{
			// load the configuration for the device
            Controller controller = new Controller(Broker.GetConfiguration(ipAddress, "Controller", "Controller"));

			if (!this.DeviceExists(ipAddress, searchType))
			{
				controller.DeviceName = deviceName;				
				controller.DeviceType = "Controller";
				AddDevice(controller);
			}
			else
				controller = DeviceList[this.Find(ipAddress, searchType)] as Controller;
			

			if (OnAddNewController != null)
				OnAddNewController(controller.NetworkAddress, controller.DeviceName, DevicePort.PCClient);
		}

		public Controller this[string searchValue, DeviceSearchCriteria searchType]
		{
			get
			{
				int deviceNumber = Find(searchValue, searchType);
				Controller value = null;
				// Returns null when no device matches; the setter below does nothing in that case.
				if (deviceNumber > -1) value = this[deviceNumber];
				return value;
			}
			set
			{
				int deviceNumber = Find(searchValue, searchType);
				if (deviceNumber > -1) this[deviceNumber] = value as Controller;
			}
		}

		public Controller this[int deviceNumber]
		{
            get 
            {
                Controller controller = null;
                if (deviceNumber > -1 && deviceNumber < DeviceCount ) 
                    controller = DeviceList[deviceNumber] as Controller;
                return controller;
            }
            // An in-range index replaces that slot. Any other index, even -1, appends the value if
            // it is a Controller and otherwise ignores it.
            set 
            {
                if (deviceNumber > -1 && deviceNumber < DeviceCount ) 
                    DeviceList[deviceNumber] = value;
                else
                {
                    Controller newController = value as Controller;
                    if (newController != null)
                        DeviceList.Add(newController);
                }
            }			
		}
    }
}
