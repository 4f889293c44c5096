using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Quadelix.Errors
{
	/// <summary>
	/// Static class to create a text log file and write the passed in messages to the log file.
	/// </summary>
	public static class ErrorLog
	{
		/// <summary>
		/// Writes the passed exception to the error log file..
		/// </summary>
		/// <param name="e">The exception to be written to the logfile</param>
		public static void WriteToLog(Exception e)
		{
			// An IOException, such as the file being held by another writer, is retried every
			// 50 ms for up to a second; a lasting one, such as a missing folder, drops the entry.
			for (int attempt = 0; attempt < 20; attempt++)
			{
				try
				{
					// Appends to err.log in the application path, creating it if missing. Each
					// exception is written between Start and End lines.
					StreamWriter writer = new StreamWriter(Applocator.AppPath + "err.log",true);
					WriteToLog(writer,"Start of Error");
					processException(e,writer);
					WriteToLog(writer,"End of Error");
					writer.Close();
					return;
				}
				catch(IOException)
				{
					Thread.Sleep(50);
				}
			}
		}

		/// <summary>
		/// Appends the passed in message to the given file
		/// </summary>
		/// <param name="message"></param>
		/// <param name="file"></param>
		public static void WriteToLog(string message, string file)
		{
			// Opens the file in append mode and creates it if it does not exist.
			StreamWriter writer = new StreamWriter(file,true);
			WriteToLog(writer,message);
			writer.Close();
		}

		/// <summary>
		/// Writes the passed in message to the 'err.log' error file
		/// </summary>
		/// <param name="message"></param>
		public static void WriteToLog(string message)
		{
			WriteToLog(message,Applocator.AppPath + "err.log");
		}

		/// <summary>
		/// Writes the passed message to the current err.log file.
		/// </summary>
		/// <param name="writer">The StreamWriter for the current err.log</param>
		/// <param name="message">The string message to be written to the err.log</param>
		public static void WriteToLog(StreamWriter writer, string message)
		{
			writer.WriteLine(message);
		}

		/// <summary>
		/// Follows the InnerException chain, so a wrapped exception prints the outer message first
		/// and then each cause.
		/// </summary>
		private static void processException( Exception e , StreamWriter streamWriter )
		{
			streamWriter.WriteLine("Date:"+DateTime.Now.ToString());
			streamWriter.WriteLine("Error StreamSource:"+ e.Source);
			streamWriter.WriteLine("Description:"+ e.Message);
			streamWriter.WriteLine("Stack:"+ e.StackTrace);
			streamWriter.WriteLine(" ");

			if(e.InnerException != null)
				processException(e.InnerException,streamWriter);
		}
	}
}
