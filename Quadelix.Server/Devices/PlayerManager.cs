using Quadelix.Devices.Streams;
using Quadelix.Communication;
using Quadelix.Errors;

namespace Quadelix.Devices
{
    /// <summary>
    /// Keeps the players in the device list and finds them by device name or IP address.
    /// </summary>
    public class PlayerManager : DeviceManager
    {
        /// <summary>
        /// Raised when a player has completed a track, so the computer can queue another
        /// </summary>
        public event TrackFinishedEventHandler OnTrackFinished;

        /// <summary>
        /// Writes an xml list of the current device details as part of a message
        /// </summary>
        /// <param name="messageGenerator">The message generator to write the device list to</param>
        public void GetXmlDeviceList(ref MessageGenerator messageGenerator)
        {
            for (int i = 0; i < DeviceCount; i++)
            {
                // Slots of deleted players stay empty.
                if (DeviceList[i] == null) continue;
                // Each device writes its own "Devices" command, followed by its name and address.
                messageGenerator.Command("Devices", true);
                messageGenerator.CommandData("DeviceName", DeviceList[i].DeviceName);
                messageGenerator.CommandData("NetworkAddress", DeviceList[i].NetworkAddress.ToString());
            }
        }

        /// <summary>
        /// Retrieves a player based on its name
        /// </summary>
        /// <param name="target">The name of the player to retrieve</param>
        /// <returns></returns>
        public Player GetPlayer(string target)
        {
            Player p = null;
            // Find returns -1 when nothing matches. The "as" cast gives null for a device that is
            // not a Player.
            int i = Find(target, DeviceSearchCriteria.DeviceName);
            if (i > -1)
            {
                p = (DeviceList[i] as Player);
            }
            return p;
        }

        /// <summary>
        /// Add a new player to the manager
        /// Checks whether it already exists so duplicates are not created
        /// </summary>
        /// <param name="ipAddress">The ip address of the device</param>
        /// <param name="deviceName">The friendly name of the device</param>
        /// <param name="deviceType">The type of the device</param>
        /// <param name="deviceFamily">The family of device</param>
        public void AddPlayer(string ipAddress, string deviceName, string deviceType, string deviceFamily)
        {
            // Duplicates are checked by IP address only, so a second name at an address already
            // known is ignored.
            if (!DeviceExists(ipAddress, DeviceSearchCriteria.IpAddress))
            {
                Player p = PlayerFactory.CreatePlayer(ipAddress, deviceName, deviceType,deviceFamily);
                // The factory has logged why it made no player.
                if (p != null)
                {
                    // This adds the handlers subscribed at this moment. Handlers added to
                    // OnTrackFinished later do not reach players that were already added.
                    p.OnPlayNextTrack += OnTrackFinished;
                    DeviceList.Add(p);
                }
            }
        }

        /// <summary>
        /// Sends queue management orders to the target player
        /// </summary>
        /// <param name="action">Move or copy the queue</param>
        /// <param name="source">The device to take the positions from</param>
        /// <param name="target">The device to take the new positions</param>
        public void ManagePlayerQueues(string action, string source, string target)
        {
            Player sourcePlayer = this[source, DeviceSearchCriteria.DeviceName];
            Player targetPlayer = this[target, DeviceSearchCriteria.DeviceName];
            // A name that matches no player leaves the queues as they are.
            if (sourcePlayer == null || targetPlayer == null)
                return;
            // Each item is copied as a new QueueItem so the two queues share no objects. The
            // copies go after the target's existing items.
            foreach (QueueItem q in sourcePlayer.MusicQueue.Items)
            {
                QueueItem copy = new QueueItem(q.QueueType, q.QueueName, q.QueueFile);
                targetPlayer.MusicQueue.Add(copy);
            }
            // Any action other than exactly "Move" leaves the source queue intact, which acts as a
            // copy.
            if (action == "Move") sourcePlayer.EmptyQueue();
        }

        /// <summary>
        /// Sends the recieved message to the correct player for processing
        /// </summary>
        /// <param name="message">The parsed message</param>
        /// <param name="target">Who the message is meant for</param>
        public void ProcessMessage(Message message, string target)
        {
            //try and find the device
            int i = Find(target, Quadelix.Devices.DeviceSearchCriteria.DeviceName);
            //if it wasn't found then try again, but search by ip
            if (i == -1) i = Find(target, Quadelix.Devices.DeviceSearchCriteria.IpAddress);
            // A target that matches neither a name nor an address is dropped without notice.
            if (i > -1)
            {//Found the player, so wossup..
                ((Player)DeviceList[i]).ProcessMessage(message);
            }
        }

        /// <summary>
        /// Sends the device status to the calling function
        /// </summary>
        /// <param name="deviceName">The device name</param>
        public void SendPlayerStatus(string deviceName)
        {
            // Without subscribers this does nothing.
            if (OnTrackFinished != null) OnTrackFinished(deviceName);
        }

        /// <summary>
        /// Gets a player based upon a search criteria and string
        /// </summary>
        /// <param name="sSearch">The value to search for</param>
        /// <param name="edsc">The search criteria</param>
        /// <returns>A music player</returns>
        public Player this[string sSearch, DeviceSearchCriteria edsc]
        {
            get
            {
                int i = Find(sSearch, edsc);
                Player player = null;
                if (i > -1) player = DeviceList[i] as Player;
                return player;
            }
            // Replaces the matching device, or appends the value when none matches.
            set
            {
                int i = Find(sSearch, edsc);
                if (i > -1) DeviceList[i] = value;
                else DeviceList.Add(value);
            }
        }

        /// <summary>
        /// Gets the player based on its index within the device index list
        /// </summary>
        /// <param name="iDeviceNo">The index into the device list of the player/device</param>
        /// <returns>A music player</returns>
        public Player this[int iDeviceNo]
        {
            get
            {
                Player player = null;
                // An out-of-range index gives null instead of throwing.
                if (iDeviceNo > -1 && iDeviceNo < DeviceCount) player = DeviceList[iDeviceNo] as Player;
                return player;
            }
            set
            {
                // Any index at or past the end appends, so the player lands at the current count
                // rather than at iDeviceNo.
                if (iDeviceNo >= DeviceList.Count && iDeviceNo > -1) DeviceList.Add(value);
                else DeviceList[iDeviceNo] = value;
            }
        }
    }
}
