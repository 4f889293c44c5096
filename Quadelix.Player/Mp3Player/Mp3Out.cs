using System;
using System.Runtime.InteropServices;
using Quadelix.Errors;
using Mp3Sharp;
using WaveLib;

namespace Quadelix.Mp3Player
{
  /// <summary>
  /// Decodes an MP3 source and feeds the PCM output to the sound card through a wave-out callback.
  /// </summary>
  public class Mp3Out
  {
    private WaveOutPlayer _Player;
    private ExtendedMp3Stream _MP3Source;
    private int _Volume;

    /// <summary>
    /// Gets or sets the volume.
    /// </summary>
    /// <value>
    /// The volume.
    /// </value>
    public int Volume
    {
      get { return _Volume; }
      set
      {
        // The stored value is applied to the player on each Play, so a volume set before playback
        // is kept.
        _Volume = value;
        if (ManagedStream != null)
          ManagedStream.Volume = _Volume;
      }
    }

    /// <summary>
    /// Gets or sets the play device.
    /// </summary>
    /// <value>
    /// The play device.
    /// </value>
    public WaveOutPlayer ManagedStream
    {
      get { return _Player; }
      set { _Player = value; }
    }

    /// <summary>
    /// Gets or sets the mp3 source.
    /// </summary>
    /// <value>
    /// The mp3 source.
    /// </value>
    public ExtendedMp3Stream MP3Source
    {
      get { return _MP3Source; }
      set { _MP3Source = value; }
    }

    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Mp3Out"/> class.
    /// </summary>
    /// <param name="stream">The stream.</param>
    public Mp3Out(System.Net.Sockets.NetworkStream stream)
    {
      MP3Source = new NetworkMp3Stream(stream);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mp3Out"/> class.
    /// </summary>
    /// <param name="stream">The stream.</param>
    public Mp3Out(System.IO.FileStream stream)
    {
      MP3Source = new ExtendedMp3Stream(stream);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mp3Out"/> class.
    /// </summary>
    /// <param name="fileLocation">The file location.</param>
    public Mp3Out(System.IO.FileInfo fileLocation)
    {
      // The opened stream is held by the MP3 source, and nothing in this class closes it.
      var stream = fileLocation.OpenRead();
      MP3Source = new ExtendedMp3Stream(stream);
    }
    #endregion

    /// <summary>
    /// Plays the mp3 source on the default wave out device.
    /// </summary>
    /// <param name="onStopped">on stopped.</param>
    public void Play(EventHandler onStopped)
    {
      // A call while a player is still running does nothing, and its onStopped handler is not
      // attached.
      if (ManagedStream == null || ManagedStream.Stopped)
      {
        WaveFormat fmt = new WaveFormat(44100, 16, 2); //create format

        // Three 16384-byte buffers of 44.1 kHz 16-bit stereo hold about 0.28 seconds of audio
        // together (3 × 16384 / 176400 bytes per second).
        ManagedStream = new WaveOutPlayer(-1, fmt, 16384, 3, Filler);
        // The handler is attached before playback starts, so an immediate stop still reaches it.
        ManagedStream.OnStopped += onStopped;
        ManagedStream.Play(Volume);
      }
    }

    /// <summary>
    /// Plays the mp3 source with the given volume level.
    /// </summary>
    /// <param name="volume">The volume level.</param>
    /// <param name="onStopped">on stopped.</param>
    public void Play(int volume, EventHandler onStopped)
    {
      Volume = volume;
      Play(onStopped);
    }

    /// <summary>
    /// Callback routine used to fill the audio buffer
    /// </summary>
    private void Filler(IntPtr data, int size)
    {
      // Every requested byte must be written, because the device plays whatever the buffer holds.
      if (size > 0)
      {
        byte[] arrData = new byte[size];
        if (!MP3Source.EndOfStream)
        {
          int pos = 0;
          while (pos < size)
          {
            try
            {
              int count = 0;
              try
              {
                // One read may return fewer bytes than asked, so the loop keeps reading until the
                // buffer is full.
                count = MP3Source.Read(arrData, pos, size - pos);
              }
              catch (Exception)
              {
                count = 0;
              }
              // A read that fails or returns nothing ends the fill for this buffer.
              if (count == 0)
              {
                byte[] padding = new byte[(size - pos)];
                for (int i = 0; i < size - pos; i++)
                {
                  padding[i] = 0;
                }
                Array.Copy(arrData, pos, padding, 0, padding.Length);
                pos = size;
                break;
              }
              pos += count;
            }
            catch (Exception)
            {
            }
          }
        }
        else
        {
          // Once the source is exhausted, silence is supplied so the device keeps running without
          // noise.
          for (int i = 0; i < arrData.Length; i++)
          {
            arrData[i] = 0;
          }
        }
        try
        {
          if (arrData != null && arrData.Length > 0)
          {
            Marshal.Copy(arrData, 0, data, arrData.Length);
          }
        }
        catch (Exception e)
        {
          ErrorLog.WriteToLog(new Exception("unable to write final byte array to buffer", e));
        }
      }
    }
  }
}
