using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebExample
{
	/// <summary>
	/// Serves the web example: an ASP.NET application domain over this folder, fed by an
	/// HttpListener. WebExample.exe [port] (8080 when not given) listens on 127.0.0.1 until Enter
	/// or Ctrl+C.
	/// </summary>
	public class WebHost : MarshalByRefObject
	{
		private HttpListener _listener;

		public static void Main(string[] args)
		{
			string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			string prefix = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080") + "/";
			Start(folder, prefix);
			Console.WriteLine("Serving " + folder + " at " + prefix);
			if (Console.ReadLine() == null)
				Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>Creates the application over the folder and serves it at the prefix.</summary>
		public static WebHost Start(string folder, string prefix)
		{
			WebHost host = (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", folder);
			host.Listen(prefix);
			return host;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		public void Listen(string prefix)
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add(prefix);
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(state => HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)));
			}
		}
	}
}
