using System;

namespace Quadelix.Library
{
    /// <summary>
    /// Reads an MP3 file's tags, handing the parsing on to TagLib#. FrameSize is the number of
    /// bytes of ID3v2 tag before the audio starts (0 when there is none).
    /// </summary>
    public class Mp3TagReader
    {
        private string _FileLocation;
        private string _Title;
        private string _Artist;
        private string _Album;
        private string _Track;
        private int _FrameSize;

        public Mp3TagReader(string fileLocation)
        {
            _FileLocation = fileLocation;
        }

        public string FileLocation
        {
            get { return _FileLocation; }
        }

        public string Title
        {
            get { return _Title; }
        }

        public string Artist
        {
            get { return _Artist; }
        }

        public string Album
        {
            get { return _Album; }
        }

        public string Track
        {
            get { return _Track; }
        }

        public int FrameSize
        {
            get { return _FrameSize; }
        }

        /// <summary>
        /// A file whose tags cannot be parsed reads as untagged.
        /// </summary>
        public void Read()
        {
            try
            {
                using (TagLib.File file = TagLib.File.Create(FileLocation, "audio/mpeg", TagLib.ReadStyle.None))
                {
                    _Title = file.Tag.Title;
                    _Artist = file.Tag.FirstPerformer;
                    _Album = file.Tag.Album;
                    _Track = file.Tag.Track > 0 ? file.Tag.Track.ToString() : "";
                    _FrameSize = (int)file.InvariantStartPosition;
                }
            }
            catch (TagLib.CorruptFileException)
            {
                _FrameSize = 0;
            }
        }
    }
}
