using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quadelix.Library
{
    /// <summary>
    /// Serialises as an Artists root holding a Tracks array of Track elements. The list starts
    /// empty rather than null.
    /// </summary>
    [Serializable()]
    [XmlRoot("Artists")]
    public class TrackCollection
    {
		#region Properties
		/// <summary>
        /// Holds all of the tracks available in the library
        /// </summary>
        [XmlArray("Tracks")]
        [XmlArrayItem("Track", typeof(AudioTrack))]
        public List<AudioTrack> Tracks
		{
			get
			{
                return _Tracks;
			}
			set
			{
                _Tracks = value;
			}
		}
		#endregion

        #region Private Fields
        /// <summary>
        /// A collection of tracks that make up the track libary available
        /// <see cref="Track"/>
        /// <seealso cref="Libary"/>
        /// </summary>
        private List<AudioTrack> _Tracks = new List<AudioTrack>();
        #endregion
	}
}
