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

        public Mp3TagReader(string fileLocation)
        {
            _FileLocation = fileLocation;
        }

        public string FileLocation
        {
            get { return _FileLocation; }
        }

        public string Title { get; private set; }
        public string Artist { get; private set; }
        public string Album { get; private set; }
        public string Track { get; private set; }
        public int FrameSize { get; private set; }

        /// <summary>
        /// A file whose tags cannot be parsed reads as untagged.
        /// </summary>
        public void Read()
        {
            try
            {
                using (TagLib.File file = TagLib.File.Create(FileLocation, "audio/mpeg", TagLib.ReadStyle.None))
                {
                    Title = file.Tag.Title;
                    Artist = file.Tag.FirstPerformer;
                    Album = file.Tag.Album;
                    Track = file.Tag.Track > 0 ? file.Tag.Track.ToString() : "";
                    FrameSize = (int)file.InvariantStartPosition;
                }
            }
            catch (TagLib.CorruptFileException)
            {
                FrameSize = 0;
            }
        }
    }
}
