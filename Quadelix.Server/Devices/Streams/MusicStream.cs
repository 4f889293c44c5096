/*
 * Holds the state shared by stream classes. The constructor sets only the target address. The
 * port, feed source, streaming flag, binary TCP sender and thread counter start at their defaults
 * and are set later through properties: protected ones for subclasses, public ones for
 * StreamSource and IsStreaming.
 */
namespace Quadelix.Devices.Streams
{
  using System.Net;
  using Quadelix.Communication;

  public abstract class MusicStream
  {
    public MusicStream(IPAddress networkAddress)
    {
      TargetIPAddress = networkAddress;
    }

    private int _LatestThread = 0;
    private IPAddress _TargetIPAddress;
    private DevicePort _TargetPort;
    private FeedStream _StreamSource;
    private bool _IsStreaming;
    private ITcpBinarySender _Sender;

    protected int LatestThread
    { get { return _LatestThread; } set { _LatestThread = value; } }
    protected IPAddress TargetIPAddress
    { get { return _TargetIPAddress; } set { _TargetIPAddress = value; } }
    protected DevicePort TargetPort
    { get { return _TargetPort; } set { _TargetPort = value; } }

    protected ITcpBinarySender BinarySender
    { get { return _Sender; } set { _Sender = value; } }

    public FeedStream StreamSource
    { get { return _StreamSource; } set { _StreamSource = value; } }

    public bool IsStreaming
    { get { return _IsStreaming; } set { _IsStreaming = value; } }
  }
}
