using System;
using System.IO;
using System.Threading;
using Quadelix.Mp3Player;

namespace Mp3File
{
	/// <summary>
	/// Mp3File.exe file.mp3 [volume]: plays the file through wave out until it has played out.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: Mp3File.exe <file.mp3> [volume]");
				return;
			}
			MP3Player player = new MP3Player(new FileInfo(args[0]));
			player.Play(args.Length > 1 ? int.Parse(args[1]) : 10);
			while (!player.Player.Stopped)
				Thread.Sleep(100);
			player.Stop();
			Console.WriteLine("played " + args[0]);
		}
	}
}
