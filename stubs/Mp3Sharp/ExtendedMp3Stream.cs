// Stand-in for Mp3Sharp (no registry serves it): a stream that reads MP3 from its source and
// gives 16-bit little-endian PCM, stereo interleaved (a mono source is doubled), at the source's
// sample rate. The decoding is handed on to NLayer.
using System;
using System.IO;
using System.Net.Sockets;
using NLayer;

namespace Mp3Sharp
{
	public class ExtendedMp3Stream : Stream
	{
		private readonly Stream source;
		private MpegFile decoder;
		private int channels;
		private readonly float[] samples = new float[4608];
		private byte[] pcm = new byte[0];
		private int pcmOffset;

		public ExtendedMp3Stream(Stream source)
		{
			this.source = source;
		}

		/// <summary>True once the source has no more frames to decode.</summary>
		public bool EndOfStream { get; private set; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			int written = 0;
			while (written < count && (pcmOffset < pcm.Length || Decode()))
			{
				int n = Math.Min(count - written, pcm.Length - pcmOffset);
				Buffer.BlockCopy(pcm, pcmOffset, buffer, offset + written, n);
				pcmOffset += n;
				written += n;
			}
			return written;
		}

		private bool Decode()
		{
			if (EndOfStream)
				return false;
			int read = 0;
			try
			{
				if (decoder == null)
				{
					decoder = new MpegFile(new ForwardStream(source));
					channels = decoder.Channels;
				}
				read = decoder.ReadSamples(samples, 0, samples.Length);
			}
			catch (Exception)
			{
				// A source with no frames left to find, or one that was closed, ends the stream.
			}
			if (read == 0)
			{
				EndOfStream = true;
				return false;
			}

			int copies = channels == 1 ? 2 : 1;
			pcm = new byte[read * 2 * copies];
			for (int i = 0; i < read; i++)
			{
				short value = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, samples[i] * 32767f));
				for (int c = 0; c < copies; c++)
				{
					pcm[(i * copies + c) * 2] = (byte)value;
					pcm[(i * copies + c) * 2 + 1] = (byte)(value >> 8);
				}
			}
			pcmOffset = 0;
			return true;
		}

		public override void Close()
		{
			source.Close();
			base.Close();
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

		/// <summary>
		/// The source read forward only, with its position counted, as the decoder asks for it.
		/// </summary>
		private sealed class ForwardStream : Stream
		{
			private readonly Stream inner;
			private long position;

			public ForwardStream(Stream inner) { this.inner = inner; }

			/// <summary>
			/// Reads at the start of a buffer of its own, as Mp3Sharp does, since some sources
			/// fill from the start of the buffer they are given.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count)
			{
				byte[] read = new byte[count];
				int n = inner.Read(read, 0, count);
				Buffer.BlockCopy(read, 0, buffer, offset, n);
				position += n;
				return n;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { return position; } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}

	/// <summary>An MP3 stream received over the network.</summary>
	public class NetworkMp3Stream : ExtendedMp3Stream
	{
		public NetworkMp3Stream(NetworkStream source) : base(source)
		{
		}
	}
}
