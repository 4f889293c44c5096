/*
 * Keeps a play queue as a list of QueueItem with an index for the active track. Lookups by
 * position go through GetSpecific, which returns null for an empty queue and the first item for
 * any position outside the list. So NextTrack after the last item and PreviousTrack at the first
 * item both give item 0. The ActiveTrack getter also resets an out-of-range index to 0, which
 * brings the index back after Delete moves it below the start.
 */
namespace Quadelix.Devices.Streams
{
  using System;
  using System.Collections.Generic;


  public class Queue
  {    
    private List<QueueItem> _Queue = new List<QueueItem>();
    private int _ActiveTrack;

    public List<QueueItem> Items
    {
      get { return _Queue; }
    }    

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
      QueueItem resultantItem = null;
      int position = GetTrackPosition(item);
      // The item after the one given.
      if(position > -1)
        resultantItem = GetSpecific(position + 1);

      return resultantItem;
    }

    /// <summary>
    /// Items are matched by QueueFile, and the first match wins. If none matches, the loop runs out
    /// at the last index, so the result is Count - 1; -1 comes back only for an empty queue.
    /// </summary>
    private int GetTrackPosition(QueueItem item)
    {
      int position = -1;
      foreach(QueueItem current in Items)
      {
        position++;
        if(current.QueueFile == item.QueueFile)
        {
          break;
        }
      }
      return position;
    }

    private QueueItem GetSpecific(int position)
    {
      QueueItem resultantItem = null;
      if(Count > 0)
      {
        if(position < Items.Count && position > -1)
          resultantItem = Items[position];
        else
          resultantItem = Items[0];
      }
      return resultantItem;
    }
    

    public int ActiveTrack
    {
      get 
      {
        if(_ActiveTrack < 0 || _ActiveTrack > Items.Count - 1)
          _ActiveTrack = 0;

        return _ActiveTrack; 
      }
      set { _ActiveTrack = value; }
    }
    

    public QueueItem NowPlaying
    {
      get 
      {
        QueueItem resultantItem = null;

        lock(this._Queue)
        {
          if(TracksAvailable)
            resultantItem = _Queue[ActiveTrack];
        }

        return resultantItem; 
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
      // A non-numeric position throws here, outside the try, instead of returning false.
      int iPosition = Convert.ToInt32(position);
      bool deleted = false;
      activeTrackDeleted = false;
      try
      {
        // Keeps the same track active when an earlier one is removed: with active 2 and position
        // "0", active becomes 1 and still points at that track. Removing the active track itself
        // moves the index to the track before it, or from 0 to -1, which ActiveTrack reads as 0.
        if(iPosition < _ActiveTrack)
          _ActiveTrack--;
        else if(iPosition == _ActiveTrack)
        {
          _ActiveTrack--;
          activeTrackDeleted = true;
        }
        Items.RemoveAt(iPosition);
        deleted = true;
      }catch
      {
        deleted = false;
      }
      return deleted;      
    }

    public IStreamProvider GetProvider()
    {
      FileSource source = new FileSource();
      source.LoadSource(this.CurrentTrack);
      return source;
    }

  }
}
