using System;
using Quadelix.Communication;
using Quadelix.Errors;

namespace Quadelix.Devices.Streams
{
	/// <summary>
	/// Represents a device that can play ExStreamer streams e.g. Barix Exstreamer devices.
	/// </summary>
	public class ExStreamerTransmitter : MusicStream, IStreamTransmitter
	{
		private System.Threading.Thread _PlayingThread;
		private DeviceState _DeviceState = DeviceState.Stopped;

		/// <summary>
		/// The new modifier hides the base state, so members here and in the base class track
		/// different state values.
		/// </summary>
		protected DeviceState DeviceState
		{
			get { return _DeviceState; }
			set { _DeviceState = value; }
		}


		public ExStreamerTransmitter(System.Net.IPAddress ipAddress) : base(ipAddress)
		{
		}

		public void Start(FeedStream streamSource)
		{
			//Don't open the port until we want to start streaming, that way we decrease the chance of an old stream becoming jammed onto our new stream. 
			if (BinarySender == null || BinarySender.IsClosed) BinarySender = new TcpBinarySender(TargetIPAddress, DevicePort.ExStreamerTCP);
			StreamSource = streamSource;
			Resume();
		}

		/// <summary>
		/// Settings go to the device as hardware commands.
		/// </summary>
		public void ChangeSetting(string itemName, string itemValue)
		{
			ExStreamerHardware.SendHWCommand(itemName, itemValue, TargetIPAddress);
		}

		public void Close()
		{
			Stop();
			if (_PlayingThread != null) _PlayingThread.Join(100);
		}
		public void Pause()
		{
			if (DeviceState == DeviceState.Playing)
			{
				DeviceState = DeviceState.Paused;
				// Bumping LatestThread makes the running send loop see a stale id and exit after
				// its current chunk.
				LatestThread++;
				ExStreamerHardware.SendHWCommand("Pause", "", TargetIPAddress);
			}
		}
		public void Resume()
		{
			if (base.StreamSource == null)
			{
				System.Exception e = new Exception("Resume called  before Start has been called");
				throw e;
			}
			// Only a non-playing transmitter starts a thread, so repeated Resume calls do not
			// start parallel senders.
			if (DeviceState != DeviceState.Playing)
			{
				//start a thread;
				if (_PlayingThread != null) _PlayingThread.Join(10);
				_PlayingThread = new System.Threading.Thread(StartStream);
				_PlayingThread.Priority = System.Threading.ThreadPriority.AboveNormal;
				_PlayingThread.Start();
			}
		}
		public void Stop()
		{
			DeviceState = DeviceState.Stopped;
			
			//Close the port we are sending this stream through...
			if (BinarySender != null && !BinarySender.IsClosed)
			{
				// The generation is bumped before the port closes so the send loop stops asking
				// the source for data.
				LatestThread++;
				ExStreamerHardware.SendHWCommand("Stop", "", TargetIPAddress);
				//send the command to the device before we close the port.
				BinarySender.Close();
			}
		}

		private void StartStream()
		{
			try
			{
				DeviceState = DeviceState.Playing;
				
				// Captured once; this thread keeps sending only while no later Pause, Stop or
				// Start has bumped the id.
				int currentThread = LatestThread;

				bool notifySubscribers = (this.OnSourcePlayedEvent != null);

				if (BinarySender == null || BinarySender.IsClosed) BinarySender = new TcpBinarySender(TargetIPAddress, DevicePort.ExStreamerTCP);
				// Data is pulled in 20480-byte requests; an empty array means the source is
				// finished.
				byte[] data = StreamSource(20480, currentThread);

				//Issue command to device telling it to prepare to receive the stream.
				ExStreamerHardware.SendHWCommand("Start", "", TargetIPAddress);
				while (DeviceState == DeviceState.Playing && data.Length != 0 && currentThread == LatestThread)
				{
					if (BinarySender == null || BinarySender.IsClosed) BinarySender = new TcpBinarySender(TargetIPAddress, DevicePort.ExStreamerTCP);

					BinarySender.Send(data);
					data = StreamSource(20480, currentThread);
					// Fires only when this thread's source ran dry, not when a newer thread took
					// over. The handler loads the next track, which this loop then sends on.
					if (notifySubscribers && data.Length == 0 && currentThread == LatestThread)
					{
						OnSourcePlayedEvent(this, EventArgs.Empty);
						data = StreamSource(20480, currentThread);
					}
				}
				/*If we got to here then the queue has ended, or playing stopped or moved on*/


			}
			catch (Exception ex)
			{
				ErrorLog.WriteToLog(ex);
				if (BinarySender != null && !BinarySender.IsClosed) BinarySender.Close();
				IsStreaming = false;
			}
		}

		/// <summary>
		/// Private backing delegate so the event can be raised here while outsiders can only
		/// subscribe.
		/// </summary>
		private EventHandler OnSourcePlayedEvent;
		public event EventHandler OnSourcePlayed
		{
			add
			{
				OnSourcePlayedEvent += value;
			}
			remove
			{
				OnSourcePlayedEvent -= value;
			}
		}
	
	}
}
