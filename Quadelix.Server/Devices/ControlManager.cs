/*
 * Keeps controllers in the device list inherited from DeviceManager and announces each one passed
 * to Add. Add builds a Controller from the active configuration collection. It stores the new
 * controller only when no device with that IP address is listed; otherwise it takes the stored
 * entry. Either way it raises OnAddNewController with the controller's address and name. Two
 * indexers read or write controllers by a name or address search, or by list position.
 */
using Quadelix;
using Quadelix.Communication;

namespace Quadelix.Devices
{
    public class ControlManager : DeviceManager
    {
        private AddNewDeviceEventHandler AddNewControllerEvent;

        public event AddNewDeviceEventHandler OnAddNewController
        {
            add { AddNewControllerEvent += value; }
            remove { AddNewControllerEvent -= value; }
        }

        public void Add(string ipAddress, DeviceSearchCriteria searchType, string deviceName)
        {
            // A Controller is built on every call, even when the address is already listed and
            // this object is then discarded.
            Controller newController = new Controller(DeviceConfigurationCollection.ActiveConfigurationCollection.GetConfiguration(ipAddress, "Controller", "Controller"));

            if (!DeviceExists(ipAddress, searchType))
            {
                newController.DeviceName = deviceName;
                newController.DeviceType = "Controller";
                AddDevice(newController);
            }
            else
            {
                // The stored entry keeps its existing name; deviceName is not applied. If the
                // entry is not a Controller, `as` yields null and the event call below
                // dereferences it.
                newController = DeviceList[Find(ipAddress, searchType)] as Controller;
            }

            // The event fires on both paths, so adding a known address announces it again; the
            // port is always DevicePort.PCClient.
            if (AddNewControllerEvent != null)
                AddNewControllerEvent(newController.NetworkAddress, newController.DeviceName, DevicePort.PCClient);
            
        }

        public Controller this[string searchValue, DeviceSearchCriteria searchType]
        {
            get
            {
                int iLocation = Find(searchValue, searchType);

                Controller newController = null;

                // Find returns -1 on no match, which leaves the result null.
                if (iLocation > -1)
                    newController = this[iLocation];

                return newController;
            }
            set
            {

                int iLocation = Find(searchValue, searchType);

                // Setting through a key that matches nothing does nothing.
                if (iLocation > -1)
                    this[iLocation] = value;
            }
        }

        public Controller this[int deviceNumber]
        {
            get
            {
                Controller newController = null;

                // An out-of-range index, a slot nulled by Delete, or an entry of another Device
                // type all yield null.
                if (deviceNumber > -1 && deviceNumber < DeviceCount)
                    newController = DeviceList[deviceNumber] as Controller;

                return newController;
            }
            set
            {
                // An out-of-range index appends a non-null value instead of failing, with no
                // duplicate-address check. For example, index 5 with 3 devices appends at index 3.
                if (deviceNumber > -1 && deviceNumber < DeviceCount)
                    DeviceList[deviceNumber] = value;
                else
                    if (value != null)
                    DeviceList.Add(value);
            }
        }
    }
}
