using System.IO;

namespace Quadelix.Tests
{
	/// <summary>
	/// Writes small MP3 files for the tests: silent MPEG-1 Layer III frames (128 kbit/s,
	/// 44.1 kHz, stereo).
	/// </summary>
	public static class Mp3Files
	{
		public const int FrameLength = 417;

		public static byte[] SilentFrames(int count)
		{
			byte[] frames = new byte[count * FrameLength];
			for (int i = 0; i < count; i++)
			{
				frames[i * FrameLength] = 0xFF;
				frames[i * FrameLength + 1] = 0xFB;
				frames[i * FrameLength + 2] = 0x90;
			}
			return frames;
		}

		public static string WriteSilent(string path, int frames)
		{
			File.WriteAllBytes(path, SilentFrames(frames));
			return path;
		}
	}
}
