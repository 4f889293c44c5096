/*
 * Holds one player's state, parsed from an XML status message and exposed through read-only
 * properties. Update is the only method that changes it. It first reads the attributes of the
 * first Player element into the name, address, active track, state, music folder, track list and
 * radio limits. It then reads every ConfigItem element for bass, balance, volume and treble. A
 * value absent from a message keeps whatever an earlier call set, so successive calls merge into
 * the snapshot rather than replace it. getDS turns the numeric DeviceState text into the enum.
 */
using System;
using System.Xml;
namespace Quadelix.Classes.Device
{
    // This class is used to update all the user controls with the relevant data.
    public class InterfaceData
    {
         /// <summary>
         /// Fields hold their type defaults (null, 0, the enum default) until an Update call
         /// carries the matching attribute or config item.
         /// </summary>
         private string _MusicFolder;
            private string _AvailableTracks;
            private string _AvailableStations;
            private int _MinBitRate, _MinListeners;
            private DeviceState _State;
            private string _CurrentPlayerName;
            private string _CurrentPlayerAddress;
            /// <summary>
            /// Volume, bass, treble and balance come from ConfigItem elements, not from Player
            /// attributes.
            /// </summary>
            private int _CurrentPlayerVolume;
            private int _CurrentPlayerBass;
            private int _CurrentPlayerTreble;
            private int _CurrentPlayerBalance;
            private int _CurrentTrack ;

            public DeviceState State
            {
                get { return _State; }
            }

            public int ActiveTrack
            {
                get { return _CurrentTrack; }
            }

            public int CurrentPlayerBass
            {
                get { return _CurrentPlayerBass; }
            }

            public int CurrentPlayerTreble
            {
                get { return _CurrentPlayerTreble; }
            }

            public int CurrentPlayerBalance
            {
                get { return _CurrentPlayerBalance; }
            }

            public string CurrentPlayerAddress
            {
                get { return _CurrentPlayerAddress; }
            }

            public int CurrentPlayerVolume
            {
                get { return _CurrentPlayerVolume; }
            }            

            public int MinBitRate
            {
                get { return _MinBitRate; }
            }

            public int MinListeners
            {
                get { return _MinListeners; }
            }
            
            public string CurrentPlayerName
            {
                get { return _CurrentPlayerName; }
            }
            
            public string MusicFolder
            {
                get { return _MusicFolder; }
            }

            public string AvailableTracks
            {
                get { return _AvailableTracks; }
            }

            public string AvailableStations
            {
                get { return _AvailableStations; }
            }
            
            // return the devicestate for the given device
            private DeviceState getDS(string sState)
            {
                // Set default state to  disconnected
                DeviceState tmpState = DeviceState.Disconnected;

                // Only the texts "0" to "4" map to distinct states; any other text, for example
                // "7", falls to default and reads as Disconnected, the same as "0".
                switch (sState)
                {
                    case "0":
                        tmpState = DeviceState.Disconnected;
                        break;
                    case "1":
                        tmpState = DeviceState.Connected;
                        break;
                    case "2":
                        tmpState = DeviceState.Playing;
                        break;
                    case "3":
                        tmpState = DeviceState.Paused;
                        break;
                    case "4":
                        tmpState = DeviceState.Stopped;
                        break;
                    default:
                        tmpState = DeviceState.Disconnected;
                        break;

                }
                return tmpState;
            }          
            
            // Update the Interface data with the XML from the given string - performs various xml methods.
            public void Update(string xmlString)
            {
                XmlDocument xmlDoc = new XmlDocument();
                // LoadXml throws XmlException on malformed text before any field is touched, so a
                // bad message leaves the previous snapshot as it was.
                xmlDoc.LoadXml(xmlString);
                // The //Player XPath finds the first Player element at any depth in document
                // order; the message must contain one, because a null result fails at the
                // attribute loop below.
                XmlNode messageDetails = xmlDoc.DocumentElement.SelectSingleNode("//Player");

                // process player attributes
                foreach (XmlNode xNode in messageDetails.Attributes)
                {
                   // Attributes not named here are skipped, and one missing from the message
                   // leaves its field unchanged; e.g. a Player with only DeviceState="2" sets
                   // State to Playing and nothing else.
                   switch (xNode.Name)
                    {
                        case "NetworkAddress":
                            _CurrentPlayerAddress = xNode.Value;
                            break;
                        case "ActiveTrack":
                            // Convert.ToInt32 throws FormatException on non-numeric text, and
                            // fields already set earlier in this loop stay changed.
                            _CurrentTrack = Convert.ToInt32(xNode.Value);
                            break;
                        case "DeviceState":
                            _State = getDS(xNode.Value);
                            break;
                        case "DeviceName":
                            _CurrentPlayerName = xNode.Value;
                            break;
                        case "MusicFolder":
                            _MusicFolder = xNode.Value;
                            break;
                        case "AvailableTracks":
                            _AvailableTracks = xNode.Value;
                            break;
                        case "MinBitRate":
                            _MinBitRate = Convert.ToInt32(xNode.Value);
                            break;
                        case "MinListeners":
                            _MinListeners = Convert.ToInt32(xNode.Value);
                            break;
                    }
                }
                // process all configitems   
                XmlNodeList configNodes = xmlDoc.DocumentElement.SelectNodes("//ConfigItem");
                // Every ConfigItem in the document is read; if two share a Name, the later one in
                // document order wins.
                foreach (XmlNode xNode in configNodes)
                {
                    // Each ConfigItem has to carry a Name attribute; names other than the four
                    // below are ignored.
                    switch (xNode.Attributes.GetNamedItem("Name").Value)
                    {
                        case "Bass":
                            _CurrentPlayerBass = getConfigValue(xNode);
                            break;
                        case "Balance":
                            _CurrentPlayerBalance = getConfigValue(xNode);
                            break;
                        case "Volume":
                            _CurrentPlayerVolume = getConfigValue(xNode);
                            break;
                        case "Treble":
                            _CurrentPlayerTreble = getConfigValue(xNode);
                            break;
                    }     
                } 

            }

            // read the numeric Value attribute of a config item
            private int getConfigValue(XmlNode xNode)
            {
                // Value="12" gives 12, and an item with no Value attribute gives 0, which
                // overwrites the earlier setting.
                XmlNode valueNode = xNode.Attributes.GetNamedItem("Value");
                return valueNode == null ? 0 : Convert.ToInt32(valueNode.Value);
            }
            
    }
}
