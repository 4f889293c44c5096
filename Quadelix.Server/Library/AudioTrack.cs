using System;
using System.Xml;
using System.Xml.Serialization;

namespace Quadelix.Library
{

    /// <summary>
    /// A Track is the atomic unit of a library. It holds data that describes the
    /// place that the track can be found on the system, alondside other relevant
    /// pieces of information.
    /// The location of the track on disk is held within the 'SourceURL' attribute
    /// the actual name of the track is within the 'Name' attribute
    /// Tracks are organised using the 'SortText' attribute and 'Id' field.
    /// </summary>
    [Serializable()]
    [XmlRoot("Track")]
    public class AudioTrack
    {
        #region Public Methods

        /// <summary>
        /// Loads a Track based on the information that is stored within the MP3 file that it represents
        /// i.e. the values from the ID3 tag
        /// </summary>
        /// <param name="file">The mp3 file to load</param>
        public void Load(Mp3TagReader file)
        {//attempt to pick up the track number from the file, which we call the id
            int trackNumber;
            bool trackExists = !string.IsNullOrEmpty(file.Track);
            bool attempt = Int32.TryParse(file.Track, out trackNumber);
            // Id is -1 when the tag has no track number or it does not parse as an integer, e.g.
            // "3/12".
            if (!trackExists || !attempt) trackNumber = -1;
            Id = trackNumber;
            //use the mp3 file class to help load the other data
            Name = file.Title;
            Artist = file.Artist;
            SourceURL = file.FileLocation;
            Album = file.Album;
            // The Name setter has already replaced an empty title with "UNKNOWN" and set SortText,
            // so Search follows suit.
            Search = Name.ToUpper();
        }

        /// <summary>
        /// Loads the fields of an audio tracks based upon explicitly defined data
        /// </summary>
        /// <param name="Id">The id of the track</param>
        /// <param name="name">The name of the track</param>
        /// <param name="artist">The artist of the track</param>
        /// <param name="sourceURL">where the track represented by the id can be found on disk</param>
        public void Load(int Id, string name, string artist, string sourceURL)
        {
            this.Id = Id;
            this.Name = name;
            // Name must be set before Search so an empty name yields "UNKNOWN". This overload
            // leaves Album unchanged.
            this.Search = Name.ToUpper();
            this.Artist = artist;
            this.SourceURL = sourceURL;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Holds the name of the album that this track comes from
        /// </summary>
        [XmlAttribute("Album")]
        public string Album
        {
            get { return _Album; }
            set
            {
                // After setting, Album is never null or empty.
                if (String.IsNullOrEmpty(value)) _Album = "UNKNOWN";
                else _Album = value;
            }
        }

        /// <summary>
        /// Holds the Id of the track within the music library index, not a database ID, but reflects the number of tracks it appears
        /// after within an album within the library
        /// </summary>
        [XmlAttribute("Id")]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        /// <summary>
        /// Holds the name of the track
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (String.IsNullOrEmpty(value)) _Name = "UNKNOWN";
                else _Name = value;
                // Setting Name always overwrites SortText, including any value assigned to
                // SortText earlier.
                SortText = Name.ToUpper();
            }

        }

        /// <summary>
        /// Holds the name of the track in upper format, e.g. Rob Da Bank 54 would be ROB DA BANK 54
        /// </summary>
        [XmlAttribute("Search")]
        public string Search
        {
            get
            {
                return _Search;
            }
            set
            {
                // A null value throws, since ToUpper is called on it. Upper-casing uses the
                // current culture.
                _Search = value.ToUpper();
            }
        }

        /// <summary>
        /// Holds the name of the track in upper format, e.g. Rob Da Bank 54 would be ROB DA BANK 54
        /// </summary>
        [XmlAttribute("SortText")]
        public string SortText
        {
            get
            {
                return _SortText;
            }
            set
            {
                _SortText = value.ToUpper();
            }
        }

        /// <summary>
        /// Holds the path and file name to the track on disk
        /// </summary>
        [XmlAttribute("SourceURL")]
        public string SourceURL
        {
            get
            {
                return _SourceURL;
            }
            set
            {
                _SourceURL = value;
            }
        }

        /// <summary>
        /// Holds the name of the artist that this track belongs to according to the ID3 tag
        /// </summary>
        [XmlAttribute("Artist")]
        public string Artist
        {
            get { return _Artist; }
            set
            {
                if (String.IsNullOrEmpty(value)) _Artist = "UNKNOWN";
                else _Artist = value;
            }
        }
        #endregion

        #region Private Fields

        private int _Id;
        private string _Name;
        private string _Search;
        private string _SortText;
        private string _SourceURL;
        private string _Artist;
        private string _Album;
        #endregion
    }
}
