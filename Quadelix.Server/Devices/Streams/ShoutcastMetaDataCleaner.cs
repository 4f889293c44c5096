using System.IO;
using EvbeNix.Engine;

namespace Quadelix.Devices.Streams
{
    /// <summary>
    /// Takes the inline metadata out of the packets of the station being played, keeping its place
    /// in the stream between packets until Reset starts a new stream.
    /// </summary>
    public static class ShoutcastMetaDataCleaner
    {
        private static MetaDataStripper _Stripper = new MetaDataStripper();

        /// <summary>
        /// The packet's audio; empty when it held only metadata or the stream lost its place.
        /// </summary>
        public static byte[] CleanData(Packet packet)
        {
            MemoryStream audio = new MemoryStream();
            string metadata;
            _Stripper.Strip(packet, audio, out metadata);
            return audio.ToArray();
        }

        public static void Reset()
        {
            _Stripper = new MetaDataStripper();
        }
    }
}
