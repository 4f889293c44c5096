using System;
using System.IO;
using System.Text;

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

		/// <summary>One second of two tones, 96 kbit/s, 44.1 kHz, stereo (tone.mp3 beside the tests).</summary>
		public static byte[] Tone()
		{
			return File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tone.mp3"));
		}

		/// <summary>
		/// An ID3v2.3 tag with title, artist, album and track number, then the audio given, else
		/// that many silent frames.
		/// </summary>
		public static string WriteTagged(string path, string title, string artist, string album, int track, int frames = 20, byte[] audio = null)
		{
			MemoryStream tagFrames = new MemoryStream();
			string[,] fields = { { "TIT2", title }, { "TPE1", artist }, { "TALB", album }, { "TRCK", track.ToString() } };
			for (int i = 0; i < fields.GetLength(0); i++)
			{
				byte[] text = Encoding.GetEncoding(28591).GetBytes(fields[i, 1]);
				tagFrames.Write(Encoding.ASCII.GetBytes(fields[i, 0]), 0, 4);
				tagFrames.Write(new byte[] { 0, 0, (byte)((text.Length + 1) >> 8), (byte)(text.Length + 1), 0, 0, 0 }, 0, 7);
				tagFrames.Write(text, 0, text.Length);
			}
			int size = (int)tagFrames.Length;
			using (FileStream file = File.Create(path))
			{
				file.Write(new byte[] { (byte)'I', (byte)'D', (byte)'3', 3, 0, 0, 0, 0, (byte)(size >> 7), (byte)(size & 0x7F) }, 0, 10);
				tagFrames.WriteTo(file);
				audio = audio ?? SilentFrames(frames);
				file.Write(audio, 0, audio.Length);
			}
			return path;
		}
	}
}
