/*
 * Holds the radio stations and genres that serialize as a Radio document, and finds a station by
 * its exact name. GetStation wraps the name in a StationFinder so it can be passed as the
 * predicate to List.Find. StationValidator separately checks a station XML node's br, lc and mt
 * attributes against a minimum bit rate, a minimum listener count and the audio/mpeg type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace Quadelix.Library
{
    [Serializable()]
    [XmlRoot("Radio")]
    public class StationCollection
    {

		#region Properties

		/// <summary>
        /// Holds all of the stations available in the library
        /// </summary>
        [XmlArrayItem("Station", typeof(RadioStation))]
        [XmlArray]
        public List<RadioStation> Stations
		{
			get
			{
                return _Stations;
			}
			set
			{
                _Stations = value;
			}
		}

        [XmlArrayItem("Genre", typeof(Genre))]
        [XmlArray("GenreList")]
        public List<Genre> Genres
        {
            get { return _Genres; }
            set { _Genres = value; }
        }

		#endregion
        
        #region Private Fields
        /// <summary>
        /// A collection of stations that make up the radio libary available
        /// </summary>
        private List<RadioStation> _Stations = new List<RadioStation>();


        private List<Genre> _Genres = new List<Genre>();
        #endregion

        public RadioStation GetStation(string stationName)
        {
            StationFinder sf = new StationFinder(stationName);
            // Returns the first station whose Name equals the name exactly, with case counting, or
            // null when none matches.
            return _Stations.Find(sf.Find);           
            
        }
    }

    public class StationFinder
    {
        private string _StationName;

        public StationFinder(string stationName)
        {
            _StationName = stationName;
        }

        public bool Find(RadioStation station)
        {
            return station.Name == _StationName;
        }
    }

    class StationValidator
    {
        public static bool MeetsRequirements(string minBitRate, string minListeners, XmlNode stationNode)
        {
            bool bitrateOK = ValidatePair(stationNode, minBitRate, "br");
            bool listenersOK = ValidatePair(stationNode, minListeners, "lc");
            // A missing mt attribute reads as "Not MPEG", so such a node fails this check.
            bool mpegCompliant = (GetAttributeValue(stationNode, "mt", "Not MPEG") == "audio/mpeg");

            // All three checks must pass. For example, br 128 against a minimum of 96, lc 10
            // against 5, and mt audio/mpeg gives true.
            return (bitrateOK && listenersOK) ? mpegCompliant : false;
        }

        private static string GetAttributeValue(XmlNode stationNode, string attributeName, string nullValueOutput)
        {
            string result = "";
            XmlNode n = stationNode.Attributes.GetNamedItem(attributeName);
            if (n != null)
                result = n.Value;
            else
                result = nullValueOutput;
            return result;
        }

        private static bool ValidatePair(XmlNode stationNode, string comparision, string attrToCompare)
        {
            int requirement;
            int actual = 0;
            // A missing attribute counts as 0, and so does an unparseable one, because TryParse
            // sets 0 on failure.
            int.TryParse(GetAttributeValue(stationNode, attrToCompare, "0"), out actual);
            // An empty or unparseable requirement also becomes 0, which any actual value of 0 or
            // more meets.
            int.TryParse(comparision, out requirement);
            return (actual >= requirement);
        }
    }
}
