using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace WebExample.Tests
{
	/// <summary>Serves the web example, as its host does, for the whole test run.</summary>
	public class SiteFixture : IDisposable
	{
		public const string Root = "http://127.0.0.1:8090/";
		private readonly WebHost _host;

		public SiteFixture()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(folder, "Enterprise.sln")))
				folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
			_host = WebHost.Start(Path.Combine(folder, "examples", "web"), Root);
		}

		public void Dispose()
		{
			_host.Stop();
		}
	}

	[CollectionDefinition("Site", DisableParallelization = true)]
	public class SiteCollection : ICollectionFixture<SiteFixture>
	{
	}

	/// <summary>What came back from the site.</summary>
	public class Page
	{
		public int Status;
		public string Location;
		public string ContentType;
		public byte[] Body;

		public string Html
		{
			get { return Encoding.UTF8.GetString(Body); }
		}

		/// <summary>The text of the span with the given id.</summary>
		public string Span(string id)
		{
			return WebUtility.HtmlDecode(Regex.Match(Html, "<span id=\"" + id + "\">(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);
		}

		/// <summary>The whole tag of the element with the given id or name.</summary>
		public string Tag(string id)
		{
			return Regex.Match(Html, "<[^>]*(?:id|name)=\"" + id + "\"[^>]*>").Value;
		}

		/// <summary>The values of the options that the list shows, the selected one marked with *.</summary>
		public string[] Options(string name)
		{
			string select = Regex.Match(Html, "<select name=\"" + name + "\".*?</select>", RegexOptions.Singleline).Value;
			List<string> options = new List<string>();
			foreach (Match option in Regex.Matches(select, "<option( selected=\"selected\")? value=\"([^\"]*)\""))
				options.Add(option.Groups[2].Value + (option.Groups[1].Success ? "*" : ""));
			return options.ToArray();
		}
	}

	/// <summary>
	/// A browser of one session: gets pages and posts their forms back. It uses nothing of
	/// System.Web, which would put the web configuration in place of this program's.
	/// </summary>
	public class Browser
	{
		private readonly CookieContainer _cookies = new CookieContainer();
		private readonly string _user;
		private readonly string _userAgent;

		/// <summary>A browser of the given user (as Basic credentials) and user agent, when given.</summary>
		public Browser(string user = null, string userAgent = null)
		{
			_user = user;
			_userAgent = userAgent;
		}

		public Page Get(string path)
		{
			return Send(path, null);
		}

		/// <summary>Posts the form of the page back, its hidden fields with the given name/value pairs.</summary>
		public Page Post(string path, Page page, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match hidden in Regex.Matches(page.Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> field in form)
				body.Append((body.Length == 0 ? "" : "&") + Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value));
			return Send(path, Encoding.ASCII.GetBytes(body.ToString()));
		}

		private Page Send(string path, byte[] form)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SiteFixture.Root + path);
			request.CookieContainer = _cookies;
			request.AllowAutoRedirect = false;
			request.UserAgent = _userAgent;
			if (_user != null)
				request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_user + ":"));
			if (form != null)
			{
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				using (Stream stream = request.GetRequestStream())
					stream.Write(form, 0, form.Length);
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				response = (HttpWebResponse)e.Response;
			}
			using (response)
			using (MemoryStream body = new MemoryStream())
			{
				response.GetResponseStream().CopyTo(body);
				return new Page { Status = (int)response.StatusCode, Location = response.Headers["Location"], ContentType = response.ContentType, Body = body.ToArray() };
			}
		}
	}
}
