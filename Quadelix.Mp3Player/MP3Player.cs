/*
 * Decodes MP3 data from a network stream, file stream or file and plays it through a
 * WaveOutPlayer. Play creates the player only when State is Stopped and hands it Filler, which the
 * player calls with a native buffer pointer and size to get PCM bytes read from MP3Source. State
 * is shared between the control methods and Filler: Pause only changes State, which makes Filler
 * stop reading, and Stop disposes the player so the next Play builds a new one.
 */
using System;
using WaveLib;
using Mp3Sharp;
using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;

namespace Quadelix.Mp3Player
{
    public enum MP3State
    {
        Stopped,
        Paused,
        Playing
    }


    public class MP3Player
    {
        private MP3State _PlayerState = MP3State.Stopped;
        private WaveOutPlayer _Player;
        private ExtendedMp3Stream _MP3Source;
        private int _Volume;

        #region Properties

        public MP3State State
        {
            get { return _PlayerState;}
            private set { this._PlayerState = value; }
        }

        public int Volume 
        {
            get { return this._Volume; }
            set 
            { 
                // The value is kept even when no player exists, so the next Play passes it on.
                this._Volume = value; 
                if (this.Player!=null)
                    this.Player.Volume = this._Volume;
            }
        }

        public WaveOutPlayer Player
        {
            get { return _Player; }
            set { _Player = value; }
        }

        public ExtendedMp3Stream MP3Source
        {
            get { return _MP3Source; }
            set { _MP3Source = value; }
        }

        #endregion

        #region CTors

        public MP3Player(NetworkStream stream) 
        {
            MP3Source = new NetworkMp3Stream(stream);
        }

        public MP3Player(FileStream stream)
        {
            MP3Source = new ExtendedMp3Stream(stream);
        }

        public MP3Player(FileInfo fileLocation)
        {
            FileStream fs = fileLocation.OpenRead();
            MP3Source = new ExtendedMp3Stream(fs);
        }

        #endregion

        #region Control Methods

        public void Play() 
        {
            // From Paused the existing player is reused and the source goes on from its current
            // position.
            if (this.State == MP3State.Stopped)
            {
                // The output format is fixed at 44100 Hz, 16-bit, 2 channels, whatever the source
                // holds.
                WaveFormat wave = new WaveFormat(44100, 16, 2);
                Player = new WaveOutPlayer(-1, wave, 16384, 3,
                    new BufferFillEventHandler(Filler));
            }

            State = MP3State.Playing;
            Player.Play(Volume);
        }

        public void Play(int volume)
        {
            // Play starts at the stored volume; the new value then reaches the now existing
            // player.
            Play();
            Volume = volume;
            
        }

        public void Stop()
        {
            // A source that has played out is released; one stopped early stays open, so Play
            // goes on from where it stopped.
            if (MP3Source != null && MP3Source.EndOfStream)
                MP3Source.Close();

            if (Player != null)
            {
                try
                {
                    // The finally clears Player even if Dispose throws, though State then stays as
                    // it was.
                    Player.Dispose();
                }
                finally
                {
                    Player = null;
                }
            }
            State = MP3State.Stopped;
        }

        public void Pause() 
        {
            // The player keeps running; Filler sees a state other than Playing and hands it
            // unfilled, zeroed buffers.
            State = MP3State.Paused;
        }

        #endregion

        #region Private Filler method

        private void Filler(IntPtr data, int size)
        {
            byte[] buffer = new byte[size];
            if (!this.MP3Source.EndOfStream)
            {
                // The loop also ends when State leaves Playing, so a pause leaves the unread tail
                // of buffer as the zeros it was created with, which plays as silence.
                for (int i = 0; i < size && State == MP3State.Playing; )
                {
                    // Read may return fewer bytes than asked, so the loop keeps the offset: with
                    // size 16384 and 4000 bytes read, the next call asks for 12384 at offset 4000.
                    int rc = MP3Source.Read(buffer, i, size - i);

                    // A zero count with the stream not yet ended just retries the read.
                    if (rc == 0 && this.MP3Source.EndOfStream)
                    {
                        // We need pad the rest of buffer here if needed
                        byte[] rawByteTempArray = new byte[size - i];
                        int tempArrayLength = size - i;
                        for (int j = 0; j < tempArrayLength; j++)
                        {
                            rawByteTempArray[j] = 0;
                        }


                        System.Array.Copy(rawByteTempArray, 0, buffer, i, rawByteTempArray.Length);

                        i = size; // done
                    }
                    else
                    {
                        i += rc;
                    }

                }
            }
            else
            {
                // After the end every buffer is zeros, so the device keeps playing silence until
                // Stop.
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = 0;
                }
            }

            // The managed bytes are copied into the native memory the player supplied.
            Marshal.Copy(buffer, 0, data, buffer.Length);

        }

        #endregion
    }
}
