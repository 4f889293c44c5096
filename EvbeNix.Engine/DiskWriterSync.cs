/*
 * Drains packets from a SyncBucket shared with another thread and has a MetaDataStripper write
 * each packet's audio into the current output stream while handing back any stream metadata.
 * Output starts in temp.mp3 under the destination; the first non-blank title switches to a file in
 * a subfolder named after StationName. Without splitting, that single file is named "station" and
 * keeps all later audio. With splitting, each new title gets its own file, and the finished file
 * first receives a 128-byte ID3v1 tag built from the previous title. The loop ends when the
 * bucket's IsValid is cleared or stripping fails, and the current file is then flushed and closed.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using GARTATRO.Utils;

namespace EvbeNix.Engine
{
  public class DiskWriterSync : IDisposable
  {
    private const string RIPPED_BY = "Ripped by EvbeNix.";
    private const byte GENRE = 0x0c;	//other

    public delegate void StreamEventHandler(object sender, StreamEventArgs e);
    public event StreamEventHandler StreamEvent;
    private Stream fs = null;
    private SyncBucket bucket;
    /// <summary>
    /// Last title a file was opened for; null until the first title arrives, and AddMp3Tag reads it
    /// to tag the file being closed.
    /// </summary>
    private string prevTitle;
    private string destination;
    private string stationName = null;
    private string excludeMeta;
    /// <summary>
    /// The exclusion list split on ';', e.g. "Ad;News" gives {"Ad","News"}; empty entries are
    /// skipped when matching.
    /// </summary>
    private string[] excludeArray;
    private int bitRate = 0;
    private bool splitFiles;

    public DiskWriterSync(string destination, SyncBucket bucket, bool splitFiles, string excludeMeta)
    {
      if(bucket == null) throw new ArgumentException("Initialize download bucket!");
      if (!Directory.Exists(destination))
        throw new ArgumentException("The specified directory doesn't exist!");

        // Paths are built by plain concatenation, so destination must end with a separator, e.g.
        // "C:\rips\" gives "C:\rips\temp.mp3".
        fs = File.Open(destination + "temp.mp3", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
			
			this.bucket = bucket;

      this.destination = destination;
      this.splitFiles = splitFiles;
      this.excludeMeta = excludeMeta;
      if (this.excludeMeta == null)
        this.excludeMeta = String.Empty;
      this.excludeArray = this.excludeMeta.Split(';');

      Trace.WriteLine(DateTime.Now.ToLongTimeString() + " DW\tDisk Writer Initialized\t" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));			
    }
		
		public string StationName
		{
			get{return stationName;}
      set { stationName = value; }
		}

    public int BitRate
    {
      get { return bitRate; }
      set { bitRate = value; }
    }

    public string Destination { get { return destination; } }

    public bool SplitFiles { get { return splitFiles; } }

    public string ExcludeMeta { get { return excludeMeta; } }

    /// <summary>
    /// Main method called by the new thread after it gets fired to catch the incoming packets!
    /// </summary>
		
    public void ProcessData()
    {	
      try
      {
        Packet p = null;
        MetaDataStripper stripper = new MetaDataStripper();

        // IsValid can be cleared from another thread, which ends the loop; a null packet is just
        // skipped and the bucket is polled again.
        while (bucket.IsValid)
        {
          p = bucket.PourBucket();

          if (p == null)
          {
            Trace.WriteLine(DateTime.Now.ToLongTimeString() + " DW\tPacket null\t" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            continue;
          }
          else
          {
            Trace.WriteLine(DateTime.Now.ToLongTimeString() + " DW\tPacket Received\t" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            string metadata;
            // A false result clears IsValid on the shared bucket, so the other holders of the
            // bucket see the session as ended.
            if (!stripper.Strip(p, fs, out metadata))
            {
              Trace.WriteLine(DateTime.Now.ToLongTimeString() + " DW\tMetadata offset out of range\t" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
              bucket.IsValid = false;
              break;
            }
            if (metadata != null)
              ProcessMetaData(metadata);
          }
        }
      }
      finally
      {
        // Runs even if stripping throws, so whichever file is current at that point is closed.
        if (fs != null)
        {
          fs.Flush();
          fs.Close();
        }
        Trace.WriteLine(DateTime.Now.ToLongTimeString() + " DW\tEXITING DWRITER :)\t" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
      }		
    }

    public static void PrintDebug(string message)
    {
      Debug.WriteLine(message);
    }

    private void ProcessMetaData(string metadata)
    {
      metadata = Utils.ParseString(metadata, "='", "';");

      if (metadata.Trim().Length == 0)
        return;

    // Without splitting, the first title opens a file named "station" in the station folder,
    // which keeps the later titles too.
    if (!splitFiles && prevTitle == null)
      {
        Trace.WriteLine(DateTime.Now.ToLongTimeString() + " DW\tNewFile: " + destination + Utils.SanitizeFileName(stationName) + ".mp3\t" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // The audio before the first title stays in temp.mp3.
        if (fs != null)
          fs.Close();
        // prevTitle is set just below, so this branch runs once; later titles leave the station
        // file unchanged.
        fs = CreateFile("station");
        // Seeking to the end makes a reopened existing file get appended to, not overwritten.
        fs.Seek(0, SeekOrigin.End);
        OnStreamEvent(new StreamEventArgs(StreamOperationType.FileChange, stationName));
        prevTitle = stationName;
      }
      else if (splitFiles && prevTitle != metadata)
      {
        // A title containing any exclusion entry as a substring keeps audio flowing into the
        // current file, and since prevTitle is unchanged the next title is checked again.
        foreach (string str in excludeArray)
        {
          if (str != null && str.Length > 0)
          {
            if (metadata.IndexOf(str) != (-1))
              return;
          }
        }

        if (fs != null)
        {
          // prevTitle still holds the old title here, so the tag describes the file being closed;
          // on the first split title fs is temp.mp3 and prevTitle is null, so no tag is written.
          AddMp3Tag();
          fs.Close();
        }
        Trace.WriteLine(DateTime.Now.ToLongTimeString() + " DW\tNew File: " + destination + Utils.SanitizeFileName(stationName) + "\\" + Utils.SanitizeFileName(metadata) + ".mp3\t" + System.DateTime.Now);
        fs = CreateFile(metadata);
        fs.Seek(0, SeekOrigin.End);
        OnStreamEvent(new StreamEventArgs(StreamOperationType.FileChange, metadata));
        prevTitle = metadata;
      }            
    }

    private FileStream CreateFile(string title)
    {     
      string station = Utils.SanitizeFileName(stationName);
      title = Utils.SanitizeFileName(title);
      // The station subfolder is created on demand the first time a file is opened in it.
      if (!Directory.Exists(destination + station))
        Directory.CreateDirectory(destination + station);
      return File.Open(destination + station + "\\" + title + ".mp3", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
    }

    private void AddMp3Tag()
    {
      if (prevTitle == null || prevTitle.Length == 0)
        return;

      ASCIIEncoding ascii = new ASCIIEncoding();
      int offset = 0;
      byte[] data = new byte[128];
      byte[] temp = null;

      data[offset + 0] = (byte)'T';
      data[offset + 1] = (byte)'A';
      data[offset + 2] = (byte)'G';

      offset += 3;	// set to 3					// 0

      // Split the Artist and Title
      string artist = Utils.ParseString(prevTitle, "", "-").Trim();
      string track = Utils.ParseString(prevTitle, "-", "").Trim();

      temp = ascii.GetBytes(track);
      // At most 30 bytes are copied; shorter text leaves the rest of the zero-filled array as
      // padding.
      Buffer.BlockCopy(temp, 0, data, offset, Math.Min(temp.Length, 30));

      offset += 30;	// set to 33					// 3
      temp = ascii.GetBytes(artist);
      Buffer.BlockCopy(temp, 0, data, offset, Math.Min(temp.Length, 30));

      // The album field (63) and year field (93) are left as zeros.
      offset += 30;	// set to 63					// 33
      offset += 30;	// set to 93					// 63
      offset += 4;	// set to 97					// 93

      temp = ascii.GetBytes(RIPPED_BY);
      // The 18-byte constant fits inside the 30-byte comment field.
      Buffer.BlockCopy(temp, 0, data, offset, temp.Length);

      offset += 30;	// set to 127					// 97
      data[offset] = GENRE;

      // Written at the stream's current position, which after appending audio is the end of the
      // file.
      if(fs != null) fs.Write(data, 0, data.Length);
    }	

    protected void OnStreamEvent(StreamEventArgs args)
    {
      if (StreamEvent != null)
        StreamEvent(this, args);
    }
    #region IDisposable

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

      ~DiskWriterSync()
    {
        Dispose(false);
    }

    /// <summary>
    /// Only the output stream is released; the finalizer path releases nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (fs != null)
        {
          fs.Close();
          fs = null;
        }
      }
    }
    #endregion
  }
}
