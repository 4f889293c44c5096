/*
 * Kinds of source a queue item can be: file or Shoutcast URL.
 */
namespace Quadelix.Devices.Streams
{
    public enum ItemType
    {
        File,
        ShoutcastUrl
    }
}
