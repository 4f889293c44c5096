/*
 * Keeps one shared XML document loaded from Configuration.xml in the application folder, and
 * writes it back in full after each change. Attributes on the root element act as global settings
 * through the string indexer, and InitialiseConfiguration fills in their defaults. Child elements
 * describe devices or device classes. The GetConfiguration overloads find these elements, or
 * create and save them, and return a DeviceConfiguration wrapper over the live node. Enumerating
 * the collection yields a wrapper for each child of the root in document order.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Quadelix.Devices;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Quadelix.Errors;
namespace Quadelix
{
    public class DeviceConfigurationCollection: System.Collections.IEnumerable
    {
        private static DeviceConfigurationCollection _Broker;
        /// <summary>
        /// Created on first access and reused afterwards, so every caller shares one document and
        /// one file.
        /// </summary>
        public static DeviceConfigurationCollection ActiveConfigurationCollection
        {
            get
            {
                if (_Broker == null)
                    _Broker = new DeviceConfigurationCollection();
                return _Broker;
            }
        }

        private XmlDocument Configuration
        {
            get { return m_xdConfig; }
            set { m_xdConfig = value;}
        }

        private XmlDocument m_xdConfig = new XmlDocument();

        public string this[string attribute]
        {
            get 
            {
                 // A missing attribute and an empty one both read as the empty string.
                 string res =string.Empty;
                 XmlNode xnode =Configuration.DocumentElement.Attributes.GetNamedItem(attribute);
                 if (xnode != null)
                     res = xnode.Value;
                return res;
            }
            set 
            {
                 // Writing creates the attribute when it is absent and then rewrites the whole
                 // file, so each assignment costs a save.
                 XmlNode xnode = Configuration.DocumentElement.Attributes.GetNamedItem(attribute);
                 if (xnode == null)
                 {
                     XmlAttribute xnew = Configuration.CreateAttribute(attribute);
                     Configuration.DocumentElement.Attributes.Append(xnew);
                     xnode = Configuration.DocumentElement.Attributes.GetNamedItem(attribute);
                 }
                 xnode.Value = value;
                SaveConfiguration();
            }
        }
        private DeviceConfigurationCollection()
        {

            
            Configuration = LoadXmlDocument();
        }

        public DeviceConfiguration GetConfiguration(string sIPAddress, string sClass, string sDeviceType)
        {
            // Matches the first element named sClass anywhere in the document whose ipAddress and
            // deviceType both equal the given values.
            string XPath = "//" + sClass +"[@ipAddress='"+sIPAddress+"' and @deviceType='"+sDeviceType+"']";
            XmlNode xn = null;
            try
            {
                xn = Configuration.DocumentElement.SelectSingleNode(XPath);

                if (xn == null)
                {
                    // A new device element goes directly under the root with deviceName set to the
                    // IP address, and the file is saved at once.
                    xn = Configuration.CreateNode(XmlNodeType.Element, sClass, null);
                    Configuration.DocumentElement.AppendChild(xn);
                    XmlWorker xw = new XmlWorker(xn);
                    xw.AddAttributetoCurrentElement("ipAddress", sIPAddress);
                    xw.AddAttributetoCurrentElement("deviceType", sDeviceType);
                    xw.AddAttributetoCurrentElement("deviceName", sIPAddress);  
                    SaveConfiguration();
                }
            }
            catch (Exception E)
            {
                ErrorLog.WriteToLog(E);
                // After a failure the method still returns a wrapper over whatever node it had,
                // which is null if the lookup itself threw.
                ErrorLog.WriteToLog("Xpath Query used:" + XPath);
            }

            return new DeviceConfiguration(xn);
        }




        public DeviceConfiguration GetConfiguration(string sIPAddress, string sClass, string sDeviceType, string deviceName)
        {
            DeviceConfiguration dc = GetConfiguration(sIPAddress,sClass,sDeviceType);
            // The given name overwrites the stored one on every call, and the file is saved even
            // when the name did not change.
            dc.DeviceName = deviceName;
            SaveConfiguration();
            return dc;
        }

        public DeviceConfiguration GetConfiguration(string sClass)
        {
            // Takes the first element with that name at any depth; if there is none, an empty one
            // with no attributes is appended under the root.
            XmlNode xn = Configuration.DocumentElement.SelectSingleNode("//" + sClass);
            if (xn == null)
            {
                xn = Configuration.CreateNode(XmlNodeType.Element, sClass, null);
                Configuration.DocumentElement.AppendChild(xn);
                SaveConfiguration();
            }

            return new DeviceConfiguration(xn);

        }


        private static XmlDocument LoadXmlDocument()
        {
            FileInfo fi = new FileInfo(Applocator.AppPath + "\\Configuration.xml");
            // A missing file is created empty, and empty content loads as a bare
            // MasterConfiguration root, so a first run starts with no settings or devices.
            if (!fi.Exists)
            {
                FileStream fs = fi.Create();
                fs.Close();
            }
            StreamReader sr = fi.OpenText();
            string s = sr.ReadToEnd();
            sr.Close();

            if ((s == null) || (s.Length == 0))
                s = "<MasterConfiguration/>";

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(s);
            return xDoc;
        }

        public void SaveConfiguration()
        {

            // Rewrites the entire file from the in-memory document, so edits made through
            // DeviceConfiguration wrappers on live nodes are written too.
            StreamWriter sw = new StreamWriter(Applocator.AppPath + "\\Configuration.xml");
            sw.WriteLine(Configuration.OuterXml);
            sw.Close();
        }

        public static void InitialiseConfiguration()
        {
            SortedList<string, string> defaultItems=new SortedList<string,string>();
            defaultItems.Add("MinListeners", "0");
            defaultItems.Add("MinBitRate", "0");
            defaultItems.Add("MusicLibrary", Applocator.AppPath);
            defaultItems.Add("RadioLibraryUpdated", DateTime.MinValue.ToShortDateString());
            defaultItems.Add("LASTFM_USER", "");
            defaultItems.Add("LASTFM_PASSWORD", "");
            DeviceConfigurationCollection dcfg = DeviceConfigurationCollection.ActiveConfigurationCollection;
            // Only missing or empty keys get their default, so stored values survive; keys whose
            // default is empty are rewritten, with a save, on every call.
            foreach(KeyValuePair<string,string> item in defaultItems)
                if (dcfg[item.Key] == string.Empty)
                    dcfg[item.Key] = item.Value;

        }
        #region IEnumerable Members
        public IEnumerator GetEnumerator()
        {

            return new ConfigurationBrokerEnumerator(Configuration);
        }
        #endregion

    }

    internal class ConfigurationBrokerEnumerator : IEnumerator
    {


        int m_iCurrentNode=-1;
        int m_iFinalNode;
        XmlDocument m_xDoc;

        private XmlDocument XmlConfigurationFile
        {
            get { return m_xDoc; }
            set { m_xDoc = value; }
        }
        private int CurrentNode
        {
            get { return m_iCurrentNode; }
            set { m_iCurrentNode = value; }
        }
        private int FinalNode
        {
            get { return m_iFinalNode; }
            set { m_iFinalNode = value; }
        }


        #region IEnumerator Members
        public ConfigurationBrokerEnumerator(XmlDocument xConfig)
        {
            XmlConfigurationFile = xConfig;           
            CurrentNode = -1;
            // The last index is fixed here, so children added after the enumerator is created are
            // not visited.
            FinalNode = xConfig.DocumentElement.ChildNodes.Count-1;
        }

        public void Reset()
        {
            CurrentNode = -1;
        }

        public object Current
        {
            get
            {
                // Builds a fresh wrapper over the child at the current index on each read; the
                // index is valid only after MoveNext has returned true.
                return new DeviceConfiguration(XmlConfigurationFile.DocumentElement.ChildNodes[CurrentNode]);
            }
        }

        public bool MoveNext()
        {
            bool res = false;
            if (CurrentNode < FinalNode)
            {
                CurrentNode++;
                return true;
            }

            return res;

        }

        #endregion
    }


}
