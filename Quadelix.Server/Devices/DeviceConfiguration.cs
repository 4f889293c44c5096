/*
 * Wraps one device element of the configuration XML through an XmlWorker. The element's name is
 * the device family, and its ipAddress, deviceType and deviceName attributes identify the device.
 * Named settings live in child AudioConfigItem and DeviceConfigItem elements, which SetItem
 * writes, GetItem reads and GetXmlConfigList lists into a message. Changes land on the live node,
 * and nothing in this class saves the file.
 */
using System.Xml;
using System.Xml.XPath;
using Quadelix.Communication;
namespace Quadelix.Devices
{
    public class DeviceConfiguration
    {
        public string DeviceFamily
        {
            get { return xConfig.GetElement.Name; }
        }

        public string IPAddress           
        {
            get 
            {
                return XmlWorker.GetAttribute("ipAddress",xConfig.GetElement );
            }
            set 
            {
                    xConfig.UpdateCurrentAttribute("ipAddress", value);
            }
        }

        public string DeviceType           
        {
            get 
            {
                return XmlWorker.GetAttribute("deviceType", xConfig.GetElement);
            }
            set 
            {
                    xConfig.UpdateCurrentAttribute("deviceType", value);
            }
        }

        public string DeviceName           
        {
            get 
            {
                return XmlWorker.GetAttribute("deviceName",xConfig.GetElement);
            }
            set 
            {
                    xConfig.UpdateCurrentAttribute("deviceName", value);
            }
        }

        private XmlWorker xConfig;


        public void GetXmlConfigList(ref MessageGenerator mGen)
        {
            mGen.AdHocXml.AddElement("DeviceConfiguration");
            foreach (XmlNode xnAudioItem in xConfig.GetElement.SelectNodes("./AudioConfigItem"))
            {
                mGen.AdHocXml.AddElement("ConfigItem");
                // Each AudioConfigItem must carry Name, Value, Min and Max, because GetNamedItem
                // returns null for a missing one and reading its Value then throws.
                mGen.AdHocXml.AddAttributetoCurrentElement("Name", xnAudioItem.Attributes.GetNamedItem("Name").Value);
                mGen.AdHocXml.AddAttributetoCurrentElement("Value", xnAudioItem.Attributes.GetNamedItem("Value").Value);
                mGen.AdHocXml.AddAttributetoCurrentElement("Min", xnAudioItem.Attributes.GetNamedItem("Min").Value);
                mGen.AdHocXml.AddAttributetoCurrentElement("Max", xnAudioItem.Attributes.GetNamedItem("Max").Value);
            }
        }
        public int AudioItemCount()
        {
            XmlNodeList xList = xConfig.GetElement.SelectNodes("./AudioConfigItem");
            return xList.Count;
        }
        public int DeviceItemCount()
        {
            xConfig.MoveToRoot();
            XmlNodeList xList = xConfig.GetElement.SelectNodes("./DeviceConfigItem");
            return xList.Count;
        }
        public int ItemCount()
        {
            return DeviceItemCount() + AudioItemCount();
        }
        public DeviceConfiguration(XmlNode xnConfiguration)
        {
            xConfig = new XmlWorker(xnConfiguration);
        }

        public void SetItem(string sItemName, string sItemValue, string sItemAttribute, string sNodeType)
        {
            string XPath; 
            XmlElement xItem;
            XmlElement xInserted;
            // The query starts at the document root, so it matches the item under any element of
            // this family whose deviceType and ipAddress match, not only under this node. For
            // example, family Player, type T1, node type Audio and name Volume give
            // //Player[@deviceType='T1' and @ipAddress='...']/AudioConfigItem[@Name="Volume"].
            XPath="//"+DeviceFamily+"[@deviceType='"+DeviceType + "' and @ipAddress='"+IPAddress+"']/"+sNodeType+"ConfigItem[@Name=\""+sItemName+"\"]";
            xItem = xConfig.RetrieveNode(XPath) as XmlElement;
            // sItemAttribute names the attribute to write, so the same call can set Value or
            // another field of an existing item; Name is rewritten with its own value.
            if (xItem != null)
            {
                xConfig.UpdateCurrentAttribute("Name", sItemName, xItem);
                xConfig.UpdateCurrentAttribute(sItemAttribute, sItemValue, xItem);
            }
            else
            {

                // A missing item becomes a new child of this device's element that holds only Name
                // and the given attribute.
                xInserted = xConfig.AddElement(sNodeType + "ConfigItem", xConfig.GetElement);
                XmlWorker.AddAttributetoCurrentElement("Name",sItemName,xInserted);
                XmlWorker.AddAttributetoCurrentElement(sItemAttribute,sItemValue,xInserted);
            }

        }

        public string GetItem(string sItemName, string sNodeType)
        {

            string XPath;
            string sRetVal;
            XmlNode xnItem;
            // The query is built the same way as in SetItem, so items are matched by node type and
            // name.
            XPath = "//" + DeviceFamily + "[@deviceType='" + DeviceType + "' and @ipAddress='" + IPAddress + "']/" + sNodeType + "ConfigItem[@Name=\"" + sItemName + "\"]";
            sRetVal = "";
            xnItem = xConfig.RetrieveNode(XPath);
            if (xnItem != null)
            {
                try
                {
                    // Always reads the Value attribute, whichever attribute SetItem wrote; a
                    // missing item or a failed read returns the empty string.
                    sRetVal = XmlWorker.GetAttribute("Value", xnItem);
                }
                catch 
                {
                    sRetVal = "";
                }
            }
            else
            {
                sRetVal = "";
            }
            return sRetVal;
        }
    }
}
