using System;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using GARTATRO.Utils;

namespace EvbeNix.Engine
{
	//Class that takes the reference of the I/O object and binds 
	//the file writing with the network receiving asynchronously!
	public class WinampAgent : IAgent, IDisposable
	{
		private Thread netThread;
		private Thread diskThread;
		private SyncBucket bucket;
		private DiskWriterSync disk;
		private NetworkReceiverSync nr;
		private IObserver observer;
		private Proxy.ProxyInfo proxyInfo;
		/// <summary>
		/// Default user agent; the one-argument constructor keeps it when passed null.
		/// </summary>
		private string agent = "WinampMPEG/5.0";


    public int QueueLength
    {
      get { return (bucket != null) ? bucket.QueueLength : 0;  }
    }

    public int ReceivedBytes
    {
      get { return (bucket != null) ? bucket.TotalReceived : 0; }
    }
				
		public WinampAgent(){}
		
    public WinampAgent(string agent) 
		{
      if (agent != null)
        this.agent = agent;
    }

    public void Execute(RipInfo ripInfo)
    {
      Execute(ripInfo.Destination, ripInfo.Url, ripInfo.Split, null, ripInfo.ExcludeMetadata);
    }

    public void Execute(RipInfo ripInfo, Proxy.ProxyInfo proxyInfo)
    {
      Execute(ripInfo.Destination, ripInfo.Url, ripInfo.Split, proxyInfo, ripInfo.ExcludeMetadata);
    }

    public void Execute(string destination, string source)
    {
      Execute(destination, source, true, null, null);
    }

    public void Execute(string destination, string source, bool splitFiles)
    {
      Execute(destination, source, splitFiles, null, null);
    }

    public void Execute(string destination, string source, Proxy.ProxyInfo proxyInfo)
    {
      Execute(destination, source, true, proxyInfo, null);
    }

    public void Execute(string destination, string source, bool splitFiles, Proxy.ProxyInfo proxyInfo)
    {
      Execute(destination, source, splitFiles, proxyInfo, null);
    }

    public void Execute(string destination, string source, bool splitFiles, Proxy.ProxyInfo proxyInfo, string excludeMeta)
    {
      // The check runs before the old receiver and writer are disposed, so a missing directory
      // throws and leaves any running recording untouched.
      CheckDestinationValid(destination);

			//Dispose previously created sync objects before creating others
			if(nr != null) nr.Dispose();
			if(disk != null) disk.Dispose();
		
			// Each run gets a fresh bucket; earlier threads only leave their loops once their own
			// bucket is marked invalid.
			bucket = new SyncBucket();	
      nr = new NetworkReceiverSync(source, agent, bucket, proxyInfo);
			disk = new DiskWriterSync(destination, bucket, splitFiles, excludeMeta);		
			
      //Subscribe to stream events from files ops
      nr.StreamEvent += new NetworkReceiverSync.StreamEventHandler(nr_StreamEvent);
      disk.StreamEvent += new DiskWriterSync.StreamEventHandler(disk_StreamEvent);

			this.proxyInfo = proxyInfo;
      StartThreads();		
    }
		
		//Tells the agent that the thread has been stopped!
		public void Stop()
		{
			// Only flags the bucket; both threads stop at their next IsValid check, so this
			// returns before they have exited.
			bucket.IsValid = false;
		}

    public void SetObserver(IObserver observer)
		{
			this.observer = observer;
		}

    private static void CheckDestinationValid(string destination)
    {
      if (!Directory.Exists(destination))
        throw new DirectoryNotFoundException();
    }
		
		private void StartThreads()
		{
			netThread = new Thread(new ThreadStart(this.nr.FetchData));
			diskThread = new Thread(new ThreadStart(this.disk.ProcessData));
			
			// Background threads do not keep the process alive after the application exits.
			netThread.IsBackground = true;
			diskThread.IsBackground = true;
			
			netThread.Start();
			diskThread.Start();
		}

    private void RestartAfterRedirect(string newLocation)
    {
      // Start the recording in the same way as before, but use new URL.
      Execute(disk.Destination, newLocation, disk.SplitFiles, this.proxyInfo, disk.ExcludeMeta);
    }

    private void Reconnect()
    {
      // Start the recording in the same way as before, but use same URL.
      Execute(disk.Destination, nr.OriginalSource, disk.SplitFiles, this.proxyInfo, disk.ExcludeMeta);
    }

    private void nr_StreamEvent(object sender, StreamEventArgs args)
    {
      switch (args.Type)
      {
        case StreamOperationType.ConnectError:
          bucket.IsValid = false;
          break;
      // The old bucket is invalidated first so the current threads wind down before Execute starts
      // new ones on the redirect target.
      case StreamOperationType.ConnectRedirect:
          bucket.IsValid = false;
          RestartAfterRedirect(args.Message);
          break;
      case StreamOperationType.StationName:
          if (disk != null)
            disk.StationName = args.Message;
          break;
      case StreamOperationType.BitRate:
          if (disk != null)
            disk.BitRate = Convert.ToInt32(args.Message, System.Globalization.CultureInfo.InvariantCulture);
          break;
      case StreamOperationType.StreamError:
          if (AttemptReconnect(args))
          {
            Reconnect();
            // Returning skips the observer, so a timeout that leads to a reconnect is not reported
            // as an error.
            return;
          }
        break;
      }

      //Relay the event back to the UI there is someone listening
      UpdateObserver(args);
    }

    /// <summary>
    /// Only a socket timeout triggers a reconnect; every other stream error goes to the observer
    /// unchanged.
    /// </summary>
    private bool AttemptReconnect(StreamEventArgs args)
    {
      if (args.Type == StreamOperationType.StreamError)
      {
        var ex = args.Exception;
        if (ex is SocketException)
        {
          SocketException se = ex as SocketException;
          if (se.ErrorCode == (int)SocketError.TimedOut)
            return true;
        }
      }

      return false;
    }

    private void UpdateObserver(StreamEventArgs args)
    {
      if (observer != null)
      {
        observer.Update(args);
      }
    }

    /// <summary>
    /// Writer events are relayed as they are; unlike receiver events they never trigger a restart.
    /// </summary>
    private void disk_StreamEvent(object sender, StreamEventArgs args)
    {
      //Relay the event back to the UI there is someone listening
      if (observer != null)
      {
        observer.Update(args);
      }
    }

		//Implement IDisposable.
    public void Dispose()
    {
			Dispose(true);
			GC.SuppressFinalize(this);
    }
    
		// Dispose(bool disposing) executes in two distinct scenarios.
	    // If disposing equals true, the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed.
	    // If disposing equals false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. Only unmanaged resources can be disposed.
	    protected virtual void Dispose(bool disposing)
	    {
	        if(disposing) 
	        {
	            // If disposing equals true, dispose all managed and unmanaged resources.
				if (nr != null) nr.Dispose();
				if (disk != null) disk.Dispose();
	        }		
	    }	
	}
}
