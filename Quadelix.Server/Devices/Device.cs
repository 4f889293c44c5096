using System.Configuration;
using System.Net;

namespace Quadelix.Devices
{
	/// <summary>
	/// Base for devices whose name, type and address are all kept in a DeviceConfiguration. Every
	/// property reads and writes through it, so a configuration must be set before any of them is
	/// used.
	/// </summary>
	public abstract class Device
	{
		#region Fields

		private DeviceConfiguration _Configuration = null;
		#endregion

		#region Constructors

		protected Device(DeviceConfiguration configuration)
		{
			// This must come first, because DeviceName and NetworkAddress below read through the
			// configuration.
			this.Configuration = configuration;

			// A device with an empty name takes the text of its address as its name.
			if ( (this.DeviceName.Length==0) && (this.NetworkAddress!=null) )
				this.DeviceName = this.NetworkAddress.ToString();

			// This virtual call runs from the base constructor, so an override runs before the
			// derived constructor's own body.
			LoadDeviceConfiguration();
		}
		#endregion

		#region Properties
		public string IPString
		{
			get {return this.Configuration.IPAddress;  }
		}

		public string DeviceType
		{
			get {return this.Configuration.DeviceType;}
			set {this.Configuration.DeviceType=value;}
		}

		public DeviceConfiguration Configuration
		{
			get { return _Configuration; }
			set { _Configuration = value; }
		}

		/// <summary>
		/// Gets/Sets the network address of the device
		/// </summary>
		public IPAddress NetworkAddress
		{
			get 
			{
				IPAddress returnValue = null;

				//If no address is configured then just return null.
				if (IPString != null && IPString.Length>0)
					returnValue = IPAddress.Parse(IPString);
				
				return returnValue;
			}
			set 
			{
				string iPAddressString;
				// Null clears the configured address, so the getter returns null again.
				if(value==null)
				{
					iPAddressString=string.Empty;
					this.Configuration.IPAddress = null;
				}
				else
				{
					iPAddressString = value.ToString();
					this.Configuration.IPAddress = iPAddressString;
				}
			}
		}

		/// <summary>
		/// Gets/Sets the deviceName
		/// </summary>
		public string DeviceName
		{
			get {return this.Configuration.DeviceName;}
			set {this.Configuration.DeviceName = value;}
		}
		#endregion

		#region Working Methods

		protected virtual void LoadDeviceConfiguration()
		{
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Does any closing down tidiness when we are closing
		/// the current device down.
		/// 
		/// This method should also be called by any overriden
		/// Close methods.
		/// </summary>
		public virtual void Close()
		{
		}
		#endregion
	}
}
