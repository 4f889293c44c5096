using System;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace WebExample
{
	/// <summary>
	/// Stands in for the Windows authentication of the web server that the ADF pages run behind:
	/// the user is the one named in the request's Basic credentials (the password is not checked);
	/// a request without them stays anonymous.
	/// </summary>
	public class WindowsUserModule : IHttpModule
	{
		public void Init(HttpApplication application)
		{
			application.AuthenticateRequest += delegate(object sender, EventArgs e)
			{
				HttpContext context = ((HttpApplication)sender).Context;
				string authorization = context.Request.Headers["Authorization"];
				if (authorization == null || !authorization.StartsWith("Basic "))
					return;
				string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
				context.User = new GenericPrincipal(new GenericIdentity(credentials.Split(':')[0], "Basic"), new string[0]);
			};
		}

		public void Dispose()
		{
		}
	}
}
