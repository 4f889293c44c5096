using System.Xml;
using System.Xml.XPath;

namespace Quadelix.Library.FileSystem
{
    /// <summary>
    /// Brings the library document up to date with the files the monitor saw created or deleted:
    /// a created file's track goes under its artist and album, which are added when missing; a
    /// deleted file's track goes, and so do an album and an artist left empty.
    /// </summary>
    internal static class FileUpdater
    {
        internal static void Update(XPathNavigator library, FileMonitor monitor)
        {
            XmlDocument document = (XmlDocument)library.UnderlyingObject;
            FileAction action;
            while ((action = monitor.NextAction) != null)
            {
                if (action.FileWas == FileWas.Created)
                    Add(document, action.FileLocation);
                else
                    Remove(document, action.FileLocation);
            }
        }

        private static void Add(XmlDocument document, string fileLocation)
        {
            Mp3TagReader tags = new Mp3TagReader(fileLocation);
            tags.Read();
            AudioTrack track = new AudioTrack();
            track.Load(tags);

            XmlElement artist = Child(document.DocumentElement, "Artist", Loader.Clean(track.Artist));
            XmlElement album = Child(artist, "Album", Loader.Clean(track.Album));
            XmlElement trackNode = document.CreateElement("Track");
            trackNode.SetAttribute("Artist", Loader.Clean(track.Artist));
            trackNode.SetAttribute("Id", track.Id.ToString());
            trackNode.SetAttribute("Name", Loader.Clean(track.Name));
            trackNode.SetAttribute("Search", Loader.GetSearchID(track.Search));
            trackNode.SetAttribute("SortText", Loader.Clean(track.SortText));
            trackNode.SetAttribute("SourceURL", track.SourceURL);
            album.AppendChild(trackNode);
        }

        /// <summary>
        /// The Artist or Album element of that name, made when there is none.
        /// </summary>
        private static XmlElement Child(XmlElement parent, string elementName, string name)
        {
            foreach (XmlElement child in parent.SelectNodes(elementName))
                if (child.GetAttribute("Name").ToUpper() == name.ToUpper())
                    return child;

            XmlElement element = parent.OwnerDocument.CreateElement(elementName);
            element.SetAttribute("Name", name);
            element.SetAttribute("Search", Loader.GetSearchID(name.ToUpper()));
            element.SetAttribute("SortText", Loader.Clean(name.ToUpper()));
            parent.AppendChild(element);
            return element;
        }

        private static void Remove(XmlDocument document, string fileLocation)
        {
            foreach (XmlElement track in document.SelectNodes("//Track"))
            {
                if (track.GetAttribute("SourceURL") != fileLocation)
                    continue;
                XmlNode album = track.ParentNode;
                XmlNode artist = album.ParentNode;
                album.RemoveChild(track);
                if (!album.HasChildNodes)
                    artist.RemoveChild(album);
                if (!artist.HasChildNodes)
                    artist.ParentNode.RemoveChild(artist);
            }
        }
    }
}
