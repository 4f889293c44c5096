/*
 * Represents the music server as a Device that fronts a LibraryManager and sends search results
 * over TCP to the address given with each query. ActivateLibrary must run before Reload, Search or
 * RebuildLibrary, because they call through MusicLibrary without a null check. Close shuts down
 * the base device first and then the library, if one was created.
 */
namespace Quadelix.Devices
{
  using System;
  using Quadelix.Library;
  using System.Net;
  using Quadelix.Communication;
  

  public class MusicServer : Device
  {
    private LibraryManager _MusicLibrary;
       
    public event EventHandler OnRequestDeviceInformation;

    public MusicServer(DeviceConfiguration configuration) : base(configuration) 
    {
      DeviceName = "Music Server";
      DeviceType = "MusicServer";
    }

    
    /// <summary>
    /// Stores the credentials in the shared active configuration collection rather than on this
    /// instance, so every reader of those keys sees them.
    /// </summary>
    public void ConfigureLastFM(string userName, string password)
    {
      DeviceConfigurationCollection.ActiveConfigurationCollection["LASTFM_USER"] = userName;
      DeviceConfigurationCollection.ActiveConfigurationCollection["LASTFM_PASSWORD"] = password;
    }

    public void ActivateLibrary()
    {
      MusicLibrary = new LibraryManager();
    }

    public void Reload()
    {
      MusicLibrary.Reload();
    }

    public void Search(string query, string sortType, string sourceIP)
    {
      string results = MusicLibrary.Search(query, sortType);      
      // Results go to the PCClient port at sourceIP, which must parse as an IP address.
      TcpSender.Send(results, IPAddress.Parse(sourceIP), DevicePort.PCClient);
    }

    public void RebuildLibrary(string newLibraryPath, string minBitRate, string minListeners)
    {
      MusicLibrary.RebuildLibrary(newLibraryPath, minBitRate, minListeners); 
    }

    public override void Close()
    {      
      base.Close();
      if(MusicLibrary != null)
        MusicLibrary.Close();
    }    

    internal LibraryManager MusicLibrary
    {
      get { return _MusicLibrary; }
      set { _MusicLibrary = value; }
    }

    public void RequestDeviceInformation()
    {
      if(OnRequestDeviceInformation != null)
        OnRequestDeviceInformation(this, EventArgs.Empty);
    }    
  }
}
