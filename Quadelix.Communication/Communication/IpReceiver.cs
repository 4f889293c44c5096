using System;
using System.Threading;
namespace Quadelix.Communication
{
	/// <summary>
	/// Base for listeners on the numeric value of a DevicePort. The work runs on a thread pool
	/// thread until StopListening.
	/// </summary>
	public abstract class IpReceiver
	{
		#region Fields

		private int _Port;
		private bool _IsActive = true;
		#endregion

		#region Properties
	
		protected int Port
		{
			get {return _Port;}
			private set {_Port = value;}
		}

		public bool IsListening
		{
			get {return _IsActive;}
			private set {_IsActive = value;}
		}
		#endregion

		#region Constructors

		protected IpReceiver(DevicePort port)
		{
			this.Port = Convert.ToInt32(port);
		}
		#endregion

		#region Working Methods
		/// <summary>
		/// Returns at once, because StartListening runs later on a pool thread.
		/// </summary>
		public void Listen(string threadName)
		{
			WaitCallback net_thread = new WaitCallback(StartListening);
			ThreadPool.QueueUserWorkItem( net_thread );
		}

		public virtual void Listen()
		{
			this.Listen("Receiver Thread");
		}

		/// <summary>
		/// Runs on a thread pool thread; the 'state' parameter is required
		/// by the WaitCallback delegate.
		/// </summary>
		/// <param name="stateInfo">State passed by the thread pool</param>
		protected virtual void StartListening(object stateInfo)
		{
			// Setting the flag here lets a receiver listen again after StopListening.
			this.IsListening = true;
		}

		/// <summary>
		/// Only clears the flag. The derived receive loop ends at its next check.
		/// </summary>
		public virtual void StopListening()
		{
			this.IsListening = false;
		}
		#endregion
	}
}
