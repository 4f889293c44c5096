using System;
using System.Collections;
using System.Threading;

namespace EvbeNix.Engine
{
	/// <summary>
	/// To be used by NetworkReceiver, a syncronized shared queue.
	/// </summary>
	public class SyncBucket
	{
		//---------------------------------------------------------------------------------
		#region SyncBucket Definitions
		//Attributes

		int totalReceived = 0;
		/// <summary>
		/// Queue access and the Wait/Pulse handshake all use this one lock.
		/// </summary>
		object syncObj = new object();
		Queue queue = new Queue();
		bool isValid = true;
		#endregion // class attributes
		#region SyncBucket Methods
		//Constructor
		//---------------------------------------------------------------------------------
		public SyncBucket()
		{
		}	// end SyncBucket Constructor


		//---------------------------------------------------------------------------------
		public bool IsValid 
		{
			get{ return isValid; }

			set
			{
				isValid = value;

				// If !isValid, we should free threads waiting on the queue.
				if(!isValid)
				{
					lock(syncObj)
					{
						Monitor.Pulse(syncObj);
					}
				}
			}
		}	// end IsValid

		
		//---------------------------------------------------------------------------------
		/// <summary>
		/// Counts the number of bytes received.
		/// </summary>
		/// <returns>number of bytes received so far.</returns>
		public int TotalReceived
		{
			get { return totalReceived; }
		}	// end TotalReceived()

		
		//---------------------------------------------------------------------------------
		/// <summary>
		/// The number of packets currently in the queue.
		/// </summary>
		public int QueueLength
		{
			get
			{
				int packets = queue.Count;

				// Wait up to 10 seconds for the queue lock
				if(Monitor.TryEnter(syncObj, new TimeSpan(0, 0, 10)))
				{
					packets = queue.Count;
					Monitor.Exit(syncObj);
				}
				else
				{
					packets = queue.Count;
				}

				return packets;
			}
		}	// end QueueLength


		//---------------------------------------------------------------------------------
		/// <summary>
		///	Producer method.
		/// Adds a new packet to the queue.
		/// </summary>
		/// <param name="packet">A packet to add to the queue.</param>
		public void FillBucket(Packet packet)
		{
			if (packet == null) 
				throw new ArgumentNullException("packet", "Packet cannot be null");

			lock(syncObj)
			{
				queue.Enqueue(packet);

				// Counts payload bytes ever queued, not bytes currently held.
				if (packet.GetData() != null) 
					totalReceived += packet.GetData().Length;

				// Pulses only on the change from empty, the only state in which a consumer waits.
				if (queue.Count == 1) 
					Monitor.Pulse(syncObj);
			}
		}	// end FillBucket()


		//---------------------------------------------------------------------------------
		/// <summary>
		/// Consumer method.
		/// </summary>
		/// <returns></returns>
		public Packet PourBucket()
		{
			lock (syncObj)
			{
				if (queue.Count == 0) 
				{
					// This waits once, without looping. After a pulse from IsValid being cleared
					// the queue can still be empty, so callers must handle null.
					Monitor.Wait(syncObj);
				}

				if(queue.Count != 0)
					return (Packet)queue.Dequeue();
				else
					return null;
			}
		}	// end PourBucket()
		#endregion // SyncBucket methods
		//---------------------------------------------------------------------------------

	}	// end SyncBucket
}		// end Namespace
