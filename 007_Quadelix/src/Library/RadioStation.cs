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
        private List<Genre> _Genres = new List<Genre>();

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Search")]
        public string Search { get; set; }

        [XmlAttribute("SourceURL")]
        public string SourceURL { get; set; }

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
        [XmlAttribute("Type")]
        public string Type { get; set; }

        [XmlAttribute("Search")]
        public string Search { get; set; }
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
