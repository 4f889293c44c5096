/*
 * Submits one played MP3 to Last.fm through Audioscrobbler.NET. It reads album, artist and title
 * from the file's tags, stamps the play with the current local time and submits the track. A
 * failure in either step is written to the error log and not rethrown, so the caller's handler
 * continues after a failed submission.
 */
using System;
using Audioscrobbler.NET;
using Quadelix.Errors;
using Quadelix.Library;

namespace Quadelix.Devices.Streams
{
    public static class Scrobble
    {
        public static void Send(string userName, string password, string fileName)
        {
            // The request takes the password before the user name.
            AudioscrobblerRequest request = new AudioscrobblerRequest(password, userName);

            Mp3TagReader tagReader = new Mp3TagReader(fileName);
            AudioscrobblerTrack track = new AudioscrobblerTrack();
            
            try
            {
                tagReader.Read();

                track.AlbumName = tagReader.Album;
                track.ArtistName = tagReader.Artist;
                track.TrackName = tagReader.Title;
                track.TrackPlayed = DateTime.Now;
            }
            catch (Exception ex)
            {
                // After a tag-reading failure the track is still submitted, carrying only the
                // fields set before the exception.
                ErrorLog.WriteToLog(new Exception("Unable to initialise scrobbling", ex));
            }

            try
            {
                request.SubmitTrack(track);
            }
            catch (AudioscrobblerException ex)
            {
                // Audioscrobbler errors are logged separately from all other exceptions, under
                // their own message.
                ErrorLog.WriteToLog(new Exception("Unable to add track to AudioScrobbler", ex));
            }
            catch (Exception ex)
            {
                ErrorLog.WriteToLog(new Exception("Non AudioScrobbler Specific Error!", ex));
            }
        }
    }
}
