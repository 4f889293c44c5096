/*
 * Picks the stream provider for a queue item's type: File gives a FileSource and ShoutcastUrl
 * gives a ShoutcastSource.
 */
namespace Quadelix.Devices.Streams
{
    public static class SourceFactory
    {
        public static IStreamProvider GetProvider(ItemType itemType)
        {
            // Any other item type matches no case and returns null.
            IStreamProvider ret = null;
            switch (itemType)
            {
                
                case ItemType.File:
                    ret = new FileSource();
                    break;
                case ItemType.ShoutcastUrl:
                    ret = new ShoutcastSource();
                    break;
            }
            return ret;
        }
    }
}
