/*
 * Each test runs a minimal SMTP listener that records everything a client sends. The tests check
 * the mails the Email helpers produce and the error raised when the mail server parameter is
 * missing. Envelope lines and message text land in one string per mail, which the assertions
 * search.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace GalneTo.ADF.Core.Tests
{
	/// <summary>Sends through a small SMTP listener on 127.0.0.1:25, the parameters' mail server.</summary>
	[Collection("Database")]
	public class MailTests : IDisposable
	{
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 25);
		readonly List<string> mails = new List<string>();

		/// <summary>
		/// xunit makes a new instance for each test, so each test gets its own listener. Dispose
		/// stops it, which ends the accept loop through the caught exception.
		/// </summary>
		public MailTests()
		{
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Stop();
		}

		void Serve()
		{
			try
			{
				while (true)
					using (TcpClient client = listener.AcceptTcpClient())
					using (StreamReader reader = new StreamReader(client.GetStream()))
					using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
					{
						writer.WriteLine("220 localhost");
						// Every line before DATA is added to mail, which is why the recorded text
						// holds MAIL FROM and RCPT TO. The lines up to the lone "." are the
						// message itself. Each command is answered 250 (DATA after its 354), and
						// QUIT gets 221.
						string line, mail = "";
						while ((line = reader.ReadLine()) != null)
						{
							if (line.StartsWith("DATA"))
							{
								writer.WriteLine("354 go on");
								while ((line = reader.ReadLine()) != ".")
									mail += line + "\n";
								lock (mails)
									mails.Add(mail);
							}
							else if (line.StartsWith("QUIT"))
							{
								writer.WriteLine("221 bye");
								break;
							}
							else
							{
								mail += line + "\n";
							}
							writer.WriteLine("250 ok");
						}
					}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		[Fact]
		public void EachSendFamilyDeliversTheMail()
		{
			string attachment = Path.GetTempFileName();
			File.WriteAllText(attachment, "report body");
			Email.Send("Plain", "plain body", "ops@localhost");
			Email.Send("Html", "<b>bold</b>", "ops@localhost", true);
			Email.Send("Attached", "see file", "ops@localhost", false, new StringCollection { attachment });
			Email.Send("Sender", "from someone", "someone@localhost", "ops@localhost");

			Assert.Equal(4, mails.Count);
			Assert.Contains("MAIL FROM:<adf@localhost>", mails[0]);
			Assert.Contains("RCPT TO:<ops@localhost>", mails[0]);
			Assert.Contains("plain body", mails[0]);
			Assert.Contains("text/html", mails[1]);
			Assert.Contains(Path.GetFileName(attachment), mails[2]);
			// Rewriting the attachment throws an IOException if the sent message still holds the
			// file open.
			File.WriteAllText(attachment, "next report");
			Assert.Contains("MAIL FROM:<someone@localhost>", mails[3]);
			Assert.Equal("<A href=\"x.aspx\">Report</A>", Email.MakeHyperlink("Report", "x.aspx"));
		}

		[Fact]
		public void MissingMailServerParameterIsAConfigurationError()
		{
			// Clearing the cached server through reflection makes Send look the parameter up
			// again. Row 1020 is moved to 9020 so that lookup finds nothing, and both are put back
			// in finally.
			FieldInfo server = typeof(Email).GetField("_SmtpServer", BindingFlags.NonPublic | BindingFlags.Static);
			object cached = server.GetValue(null);
			server.SetValue(null, null);
			Db.Scalar("UPDATE SystemParameter SET SystemParameterID = 9020 WHERE SystemParameterID = @p0", 1020);
			try
			{
				Assert.Throws<ConfigurationErrorsException>(() => Email.Send("Plain", "body", "someone@localhost", "ops@localhost"));
			}
			finally
			{
				Db.Scalar("UPDATE SystemParameter SET SystemParameterID = 1020 WHERE SystemParameterID = @p0", 9020);
				server.SetValue(null, cached);
			}
		}
	}
}
