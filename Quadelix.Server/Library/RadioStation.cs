using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Quadelix.Library
{
    /// <summary>
    /// A station of the radio library: its name, the search code of its first letter, the
    /// address of its playlist and the genres it is listed under.
    /// </summary>
    [Serializable()]
    public class RadioStation
    {
        private string _Name;
        private string _Search;
        private string _SourceURL;
        private List<Genre> _Genres = new List<Genre>();

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [XmlAttribute("Search")]
        public string Search
        {
            get { return _Search; }
            set { _Search = value; }
        }

        [XmlAttribute("SourceURL")]
        public string SourceURL
        {
            get { return _SourceURL; }
            set { _SourceURL = value; }
        }

        [XmlArrayItem("Genre", typeof(Genre))]
        public List<Genre> Genres
        {
            get { return _Genres; }
            set { _Genres = value; }
        }
    }

    /// <summary>
    /// A genre of the station directory and the search code of its first letter.
    /// </summary>
    [Serializable()]
    public class Genre
    {
        private string _Type;
        private string _Search;

        [XmlAttribute("Type")]
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        [XmlAttribute("Search")]
        public string Search
        {
            get { return _Search; }
            set { _Search = value; }
        }
    }

    /// <summary>
    /// Finds a genre by its type, as a List.Find predicate.
    /// </summary>
    public class GenreSearch
    {
        private string _Type;

        public GenreSearch(string type)
        {
            _Type = type;
        }

        public bool Find(Genre genre)
        {
            return genre.Type == _Type;
        }
    }
}
