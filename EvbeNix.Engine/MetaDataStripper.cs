using System.IO;
using System.Text;

namespace EvbeNix.Engine
{
  /// <summary>
  /// Takes the inline metadata out of the packets of one ICY stream, in order, keeping its
  /// place between packets.
  /// </summary>
  public class MetaDataStripper
  {
    private int metaInterval;
    private int totalProcessed;
    private int startPos = 0, endPos = 0;
    // Starting at -1 makes the first packet always reset the metadata state.
    private int seqNo = -1;

    /// <summary>
    /// Writes the packet's audio to audio and gives the text of a metadata block that ends in
    /// this packet, else null. Returns false when the stream has lost its place.
    /// </summary>
    public bool Strip(Packet p, Stream audio, out string metadata)
    {
      metadata = null;
      byte[] msg = p.GetData();
      int length = msg.Length;

      // A new sequence number restarts the byte count with that packet's interval.
      if (p.SequenceNumber != seqNo)
      {
        seqNo = p.SequenceNumber;
        metaInterval = p.MetaInterval;
        startPos = 0;
        endPos = 0;
        totalProcessed = 0;
      }
      // After every metaInterval audio bytes comes one length byte, then length * 16 bytes
      // of text. Example: interval 8192 and 4096-byte packets; the third packet makes the
      // total 12288, extra is 4096, so the length byte is msg[0]; with value 2 the text is
      // msg[1..32] and audio resumes at 33.
      if (metaInterval > 0)
      {
        totalProcessed += length;
        if (totalProcessed > metaInterval)
        {
          // figure out actual no. of bytes to write and cut off
          int extra = totalProcessed - metaInterval;
          endPos = msg.Length - extra;

          // The length byte must lie inside this packet; otherwise recording stops rather
          // than writing misaligned audio.
          if (endPos < 0 || endPos >= length)
            return false;

          // get meta length byte
          int metaLen = msg[endPos];
          // calc. start position for subsequent data
          startPos = endPos + (metaLen << 4) + 1;
          totalProcessed = length;
        }

        // From here totalProcessed counts only audio past the last metadata block, 4063 in
        // the example above.
        totalProcessed -= startPos;
        audio.Write(msg, 0, endPos);

        if (startPos <= length)
        {
          audio.Write(msg, startPos, length - startPos);

          // A length byte of zero means no text to parse.
          if (startPos > endPos + 1)
          {
            metadata = Encoding.ASCII.GetString(msg, endPos + 1, startPos - endPos - 1);
          }

          startPos = 0;
          endPos = 0;

        }
        else
        {
          // The metadata block runs past this packet; the bytes still to skip become the
          // start offset of the next packet.
          startPos -= length;
          endPos = 0;
          totalProcessed = 0;
        }
      }
      else
      {
        // An interval of zero means no inline metadata, so packets are written whole.
        audio.Write(msg, 0, msg.Length);
      }
      return true;
    }
  }
}
