using System;
using System.Collections.Generic;
using System.IO;

namespace Quadelix.Devices.Streams
{
    /// <summary>
    /// Pulls fixed-size blocks from a FeedStream delegate. Written bytes fill a block buffer, full
    /// blocks are queued, and reads drain the queue. When the feed ends, the last partial block is
    /// padded with zeros.
    /// </summary>
    public class PumpedStream : Stream
    {
        private const int BUFFERSIZE = 16384;
        private byte[] _WriteBuffer;
        private byte[] _ReadBuffer;
        private int _ReaderStartingPosition;
        private FeedStream _StreamSource;
        private Queue<byte[]> _StreamCache = new Queue<byte[]>();
        private int _ByteArrayLength = BUFFERSIZE;
        private int _PumpFilled = 0;
        private int _CurrentThread = 0;
        private int _WriterStartingPosition = 0;
        private bool _AtEnd = false;
        private int _ByteLength = 0;
        private int _BytePosition = 0;

        public PumpedStream(FeedStream streamSource, int currentThread)
        {
            _CurrentThread = currentThread;
            _StreamSource = streamSource;
            // Both buffers take the size PumpSize has at construction, which is BUFFERSIZE.
            _WriteBuffer = new byte[PumpSize];
            _ReadBuffer = new byte[PumpSize];
            // Setting the read position at the end of the buffer means "nothing left to read", so
            // the first Read primes the pump.
            _ReaderStartingPosition = _ReadBuffer.Length;
        }

        public int PumpSize
        {
            get { return _ByteArrayLength; }
            set { _ByteArrayLength = value; }
        }

        public override bool CanRead
        {
            get
            {
                //if the cache is empty, then we need to prime the pump
                if (_StreamCache.Count == 0) { PrimePump(); }
                // Checking CanRead can pull from the feed. It reports true while blocks are queued
                // or Position is below Length.
                return _StreamCache.Count > 0 || _BytePosition < _ByteLength;
            }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            // The cache is created at declaration and never set to null here, so this is always
            // true.
            get { return _StreamCache != null; }
        }

        public override void Flush()
        {
            // Flush discards queued blocks that have not been read yet.
            _StreamCache.Clear();
        }

        public override long Length
        {
            // Counts bytes queued as blocks so far, zero padding included, not the whole feed.
            get { return _ByteLength; }
        }

        public override long Position
        {
            get
            {
                return _BytePosition;
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        private void PrimePump()
        {
            byte[] data = _StreamSource.Invoke(PumpSize, _CurrentThread);
            // Keeps pulling until at least one full block is queued, or until the feed returns
            // null or nothing.
            while (_StreamCache.Count == 0 || (data != null && data.Length > 0))
            {
                if (data != null && data.Length > 0) { Write(data, 0, data.Length); }

                if (_StreamCache.Count == 0 && (data != null && data.Length > 0))
                { data = _StreamSource.Invoke(PumpSize, _CurrentThread); }
                else { data = new byte[0]; }

                if (data.Length == 0)
                {
                    break;
                }
            }

            //If the pump is primed and we didn't get what we needed, convert the remainder to 0s

            if (_StreamCache.Count == 0 && _WriterStartingPosition > 0)
            {
                // Runs only when the feed is exhausted with a partial block pending. With nothing
                // pending, _AtEnd stays false.
                FinishPump();
            }
        }

        private void LoadReadBuffer()
        {
            if (_StreamCache.Count > 0)
            {
                byte[] cached = _StreamCache.Dequeue();
                Array.Copy(cached, _ReadBuffer, cached.Length);
            }
            else { _ReadBuffer = new byte[0]; }
            // When the cache is empty the read buffer becomes zero-length, so position 0 equals
            // its length and marks it as exhausted.
            _ReaderStartingPosition = 0;
        }

        private void FinishPump()
        {
            // Pads the partial block to PumpSize and counts the padding in Length. For example,
            // 10000 bytes in a 16384-byte block get 6384 zeros.
            for (int i = _WriterStartingPosition; i < PumpSize; i++)
            {
                _WriteBuffer[i] = 0;
                _ByteLength++;
            }
            _StreamCache.Enqueue(_WriteBuffer);
            _WriteBuffer = new byte[PumpSize];
            _WriterStartingPosition = 0;
            // From here on, Read no longer primes the pump.
            _AtEnd = true;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            //assume we've won and can copy all the data back to the read buffer
            int i = 0;

            while (i < count)
            {
                //Harvest some more data from the stream and populate the cache
                if (_StreamCache.Count == 0 && _ReaderStartingPosition == _ReadBuffer.Length && i != count && !_AtEnd)
                {
                    PrimePump();
                }

                if ((_ReaderStartingPosition != _ReadBuffer.Length) || _StreamCache.Count > 0)
                {
                    if (_ReaderStartingPosition == _ReadBuffer.Length)
                    {
                        //we need to read data from the cache
                        LoadReadBuffer();
                    }
                    int length = count - i;

                    //if the remaining data is egt the length of the buffer
                    //then fill it otherwise just copy the rest of the data in
                    if (!(_ReaderStartingPosition + length < _ReadBuffer.Length)) { length = _ReadBuffer.Length - _ReaderStartingPosition; }

                    try
                    {
                        Array.Copy(_ReadBuffer, _ReaderStartingPosition, buffer, offset + i, length);
                        _ReaderStartingPosition += length;
                        i = length + i;
                        _BytePosition += i;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    //Bastard, that didn't go as we hoped, we are at the end of the 
                    //cache and at the end of the read buffer, but we haven;t filled our 
                    //request
                    if (_BytePosition < BUFFERSIZE)
                    {
                        // Only the rest of the request is padded, after what was copied.
                        for (int j = i; j < count; j++)
                        {
                            buffer[offset + j] = 0;
                            i++;
                        }
                        _BytePosition += i;
                    }
                    break;
                }
            }
            return i;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SetLength(long value)
        {
        }

        /// <summary>
        /// Each time the block reaches PumpSize it is queued. For example, writing 20000 bytes into
        /// an empty 16384-byte block queues one block and leaves 3616 pending.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            //overall goal is write to the Write Buffer until it is full, then write this
            //write the write buffer to the cache and start again
            while (buffer != null && count > 0)
            {
                //copy in either the number of bytes left, or enough to bring the buffer to full capacity
                int length = Math.Min(count, _ByteArrayLength - _PumpFilled);
                Array.Copy(buffer, offset, _WriteBuffer, _PumpFilled, length);
                _PumpFilled += length;
                offset += length;
                count -= length;

                if (_PumpFilled == _ByteArrayLength)
                {//we filled the buffer, so lets write it to the cache and clear for the next block
                    // Length grows here only by whole blocks.
                    _ByteLength += _ByteArrayLength;
                    _StreamCache.Enqueue(_WriteBuffer);
                    _PumpFilled = 0;
                    // The queued array now belongs to the cache, so writing continues in a fresh
                    // array.
                    _WriteBuffer = new byte[_ByteArrayLength];
                }
                // The pump is finished from where the writer has got to.
                _WriterStartingPosition = _PumpFilled;
            }
        }
    }
}
