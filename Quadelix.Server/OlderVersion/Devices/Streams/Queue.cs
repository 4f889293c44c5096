/*
 * Holds an ordered list of queue items and a cursor, ActiveTrack, into it. Every positional lookup
 * goes through GetSpecific, which answers any out-of-range index with the first item. So
 * PreviousTrack on the first item and NextTrack on the last both wrap to item 0, and null comes
 * back only from an empty queue. The ActiveTrack getter pulls a cursor that has run off either end
 * back to 0, and Delete shifts the cursor so it stays on the item it pointed at. GetProvider hands
 * the current track to a new FileSource.
 */
using System;
using System.Collections.Generic;

namespace Quadelix.Devices.Streams
{
    public class Queue
    {
        private List<QueueItem> _Queue = new List<QueueItem>();
        public List<QueueItem> Items
        {
            get { return _Queue; }
        }

        private int _ActiveTrack = 0;

        public QueueItem CurrentTrack
        {
            get { return GetSpecific(ActiveTrack); }
        }

        public QueueItem PreviousTrack
        {
            get { return GetSpecific(ActiveTrack - 1); }
        }

        public QueueItem NextTrack
        {
            get { return GetSpecific(ActiveTrack + 1); }
        }

        public QueueItem GetNext(QueueItem item)
        {
            QueueItem queue = null;
            int position = GetTrackPosition(item);
            // The item after the one given.
            if (position > -1)
                queue = GetSpecific(position + 1);
            return queue;
        }

        /// <summary>
        /// Counts up from -1 and stops on the first item with an equal QueueFile; on an empty list
        /// the loop never runs and -1 is returned.
        /// </summary>
        private int GetTrackPosition(QueueItem item)
        {
            int trackIndex = -1;
            foreach (QueueItem queue in this.Items)
            {
                trackIndex++;
                if (queue.QueueFile == item.QueueFile)
                    break;
            }
            return trackIndex;
        }
        
        /// <summary>
        /// Example: with three items, positions 0 to 2 return that item, while -1 or 3 return item
        /// 0.
        /// </summary>
        private QueueItem GetSpecific(int position)
        {
            QueueItem item = null;
            if (Count > 0)
            {
                if (position < Items.Count && position > -1)
                    item = Items[position];
                else
                    item = Items[0];
            }
            return item;
        }

        public int ActiveTrack
        {
            get
            {
                // The clamp is written back to the field, so with five items a cursor of 7 becomes
                // 0 for good, not just for this read.
                if (_ActiveTrack < 0 )
                    _ActiveTrack = 0;
                if (_ActiveTrack > Items.Count - 1)
                    _ActiveTrack = 0;

                return _ActiveTrack;
            }
            set { _ActiveTrack = value; }
        }


        public QueueItem NowPlaying 
        {
            get
            {
                QueueItem now = null;
                lock (_Queue)
                {
                    if (TracksAvailable)
                        now = _Queue[ActiveTrack];
                } 
                return now;
            }
        }
        public bool TracksAvailable
        {
            get { return _Queue.Count > 0; }
        }

        public int Count 
        {
            get { return _Queue.Count; }
        }

        public void Add(QueueItem queueItem)
        {
            Items.Add(queueItem);
        }

        public bool Delete(string position, out bool activeTrackDeleted)
        {
            int pos = Convert.ToInt32(position);
            bool ok = false;
            activeTrackDeleted = false;
            try
            {
                // Example: with the cursor at 2, deleting 1 gives cursor 1, still on the same
                // item; deleting 2 gives cursor 1 and reports the active track deleted; deleting 0
                // with the cursor at 0 leaves -1, which the getter turns into 0.
                if (pos < _ActiveTrack)
                    _ActiveTrack--;
                else if (pos == _ActiveTrack)
                {
                    _ActiveTrack--;
                    activeTrackDeleted = true;
                }
                Items.RemoveAt(pos);
                ok = true;
            }
            catch
            {
                ok = false;
            }

            return ok;
        }


        public IStreamProvider GetProvider()
        {
            FileSource fs = new FileSource();
            fs.LoadSource(CurrentTrack);
            return fs;
        }
    }
}
