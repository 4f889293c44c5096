/*
 * Adapts one HttpListenerContext to ASP.NET's worker request. The constructor reads the whole
 * request body up front, and the Get overrides answer from the listener request. The Send
 * overrides only buffer the status, headers and body in fields, and EndOfRequest copies them to
 * the listener response. Nothing reaches the client before ASP.NET ends the request, which is why
 * FlushResponse can stay empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace WebExample
{
	/// <summary>
	/// One request of the HttpListener handed to ASP.NET: the request line, headers and body go in,
	/// and the status, headers and body that ASP.NET sends are gathered and written back at the end.
	/// </summary>
	public class ListenerWorkerRequest : SimpleWorkerRequest
	{
		private readonly HttpListenerContext _context;
		private readonly byte[] _body;
		private readonly MemoryStream _output = new MemoryStream();
		/// <summary>
		/// Stays 200 OK when ASP.NET never calls SendStatus.
		/// </summary>
		private int _status = 200;
		private string _statusDescription = "OK";
		private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

		public ListenerWorkerRequest(HttpListenerContext context)
			: base(PageOf(context.Request.Url), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
		{
			_context = context;
			using (MemoryStream body = new MemoryStream())
			{
				// The whole body is read here, which is why IsEntireEntityBodyIsPreloaded says
				// true and ReadEntityBody has nothing left to give.
				context.Request.InputStream.CopyTo(body);
				_body = body.ToArray();
			}
		}

		/// <summary>The page below the application root; the root itself is Default.aspx.</summary>
		private static string PageOf(Uri url)
		{
			// For /Controls.aspx?x=1 this gives Controls.aspx, and for / the empty rest becomes
			// Default.aspx; escapes such as %20 are decoded first.
			string page = Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/');
			return page.Length == 0 ? "Default.aspx" : page;
		}

		public override string GetUriPath()
		{
			return "/" + PageOf(_context.Request.Url);
		}

		public override string GetFilePath()
		{
			return GetUriPath();
		}

		public override string GetPathInfo()
		{
			return "";
		}

		public override string GetFilePathTranslated()
		{
			return Path.Combine(GetAppPathTranslated(), PageOf(_context.Request.Url));
		}

		public override string GetRawUrl()
		{
			return _context.Request.Url.PathAndQuery;
		}

		public override string GetHttpVerbName()
		{
			return _context.Request.HttpMethod;
		}

		public override string GetHttpVersion()
		{
			// A ProtocolVersion of 1.1 gives HTTP/1.1.
			return "HTTP/" + _context.Request.ProtocolVersion;
		}

		public override string GetRemoteAddress()
		{
			return _context.Request.RemoteEndPoint.Address.ToString();
		}

		public override int GetRemotePort()
		{
			return _context.Request.RemoteEndPoint.Port;
		}

		public override string GetLocalAddress()
		{
			return _context.Request.LocalEndPoint.Address.ToString();
		}

		public override int GetLocalPort()
		{
			return _context.Request.LocalEndPoint.Port;
		}

		public override string GetServerName()
		{
			return _context.Request.Url.Host;
		}

		public override string GetKnownRequestHeader(int index)
		{
			return _context.Request.Headers[GetKnownRequestHeaderName(index)];
		}

		public override string GetUnknownRequestHeader(string name)
		{
			return _context.Request.Headers[name];
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			List<string[]> headers = new List<string[]>();
			// Headers that ASP.NET knows by index are left out here, because GetKnownRequestHeader
			// already serves them.
			foreach (string name in _context.Request.Headers.AllKeys)
				if (GetKnownRequestHeaderIndex(name) < 0)
					headers.Add(new[] { name, _context.Request.Headers[name] });
			return headers.ToArray();
		}

		public override byte[] GetPreloadedEntityBody()
		{
			return _body;
		}

		public override bool IsEntireEntityBodyIsPreloaded()
		{
			return true;
		}

		public override int ReadEntityBody(byte[] buffer, int size)
		{
			return 0;
		}

		public override void SendStatus(int statusCode, string statusDescription)
		{
			_status = statusCode;
			_statusDescription = statusDescription;
		}

		public override void SendKnownResponseHeader(int index, string value)
		{
			SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public override void SendResponseFromMemory(byte[] data, int length)
		{
			_output.Write(data, 0, length);
		}

		public override void SendResponseFromFile(string filename, long offset, long length)
		{
			using (FileStream file = File.OpenRead(filename))
			{
				file.Seek(offset, SeekOrigin.Begin);
				// A negative length means the rest of the file: a 1000-byte file read from offset
				// 200 gives 800 bytes, and only the bytes that Read returns are kept.
				byte[] data = new byte[length < 0 ? file.Length - offset : length];
				int read = file.Read(data, 0, data.Length);
				_output.Write(data, 0, read);
			}
		}

		public override void FlushResponse(bool finalFlush)
		{
		}

		public override void EndOfRequest()
		{
			HttpListenerResponse response = _context.Response;
			response.StatusCode = _status;
			response.StatusDescription = _statusDescription;
			foreach (KeyValuePair<string, string> header in _headers)
			{
				// Length, transfer and connection headers are dropped because the listener
				// response handles them itself, with the length taken from the buffered body
				// below; type and location go through their own properties.
				switch (header.Key.ToLowerInvariant())
				{
					case "content-length":
					case "transfer-encoding":
					case "connection":
					case "keep-alive":
						break;
					case "content-type":
						response.ContentType = header.Value;
						break;
					case "location":
						response.RedirectLocation = header.Value;
						break;
					default:
						response.Headers.Add(header.Key, header.Value);
						break;
				}
			}
			response.ContentLength64 = _output.Length;
			// GetBuffer can be longer than the data in the stream, so only Length bytes are
			// written.
			response.OutputStream.Write(_output.GetBuffer(), 0, (int)_output.Length);
			// Closing the response sends it and ends this request on the listener.
			response.Close();
		}
	}
}
