namespace Quadelix.Devices.Streams
{
    /// <summary>
    /// Turns the search type a controller sends with a queued item (Tracks, Albums, Artists,
    /// Genres, Stations) into the kind of source that plays it.
    /// </summary>
    public static class ItemTypeRetreiver
    {
        public static ItemType GetItemType(string searchType)
        {
            switch (searchType)
            {
                case "Stations":
                case "Genres":
                    return ItemType.ShoutcastUrl;
                default:
                    return ItemType.File;
            }
        }
    }
}
