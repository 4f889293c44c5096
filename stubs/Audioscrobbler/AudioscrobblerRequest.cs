// Stand-in for Audioscrobbler.NET (no registry serves it), the client of Last.fm's submission
// service, which is not rebuilt: each submission is appended as one tab-separated line (user,
// artist, album, title, time played) to scrobbles.log in the folder named by the environment
// variable SCROBBLE_OUTPUT (else the current folder).
using System;
using System.Globalization;
using System.IO;

namespace Audioscrobbler.NET
{
	public class AudioscrobblerRequest
	{
		private readonly string userName;

		public AudioscrobblerRequest(string password, string userName)
		{
			this.userName = userName;
		}

		public void SubmitTrack(AudioscrobblerTrack track)
		{
			File.AppendAllText(Path.Combine(Environment.GetEnvironmentVariable("SCROBBLE_OUTPUT") ?? "", "scrobbles.log"),
				string.Join("\t", userName, track.ArtistName, track.AlbumName, track.TrackName,
					track.TrackPlayed.ToString("s", CultureInfo.InvariantCulture)) + Environment.NewLine);
		}
	}

	public class AudioscrobblerTrack
	{
		public string AlbumName { get; set; }
		public string ArtistName { get; set; }
		public string TrackName { get; set; }
		public DateTime TrackPlayed { get; set; }
	}

	public class AudioscrobblerException : Exception
	{
		public AudioscrobblerException(string message) : base(message)
		{
		}
	}
}
