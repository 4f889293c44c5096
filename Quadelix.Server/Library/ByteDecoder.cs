/*
 * Hands out one UTF-8 decoder, created on first use and then shared by every caller, so any
 * partial-character state it keeps carries over between callers.
 */
using System.Text;

namespace Quadelix.Library
{
    public static class ByteDecoder
    {
        public static System.Text.Decoder _Decoder;

        public static Decoder CharDecoder
        {
            get
            {
                if (_Decoder == null)
                    _Decoder = System.Text.Encoding.UTF8.GetDecoder();
                return _Decoder;
            }
        }
    }
}
