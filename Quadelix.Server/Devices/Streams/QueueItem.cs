namespace Quadelix.Devices.Streams
{
    /// <summary>
    /// One entry of a player's queue: its kind, the name shown to controllers and the file or
    /// station playlist address that is played.
    /// </summary>
    public class QueueItem
    {
        private ItemType _QueueType;
        private string _QueueName;
        private string _QueueFile;

        public QueueItem(ItemType queueType, string queueName, string queueFile)
        {
            _QueueType = queueType;
            _QueueName = queueName;
            _QueueFile = queueFile;
        }

        public ItemType QueueType
        {
            get { return _QueueType; }
        }

        public string QueueName
        {
            get { return _QueueName; }
        }

        public string QueueFile
        {
            get { return _QueueFile; }
        }
    }
}
