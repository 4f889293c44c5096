/*
 * Base for command handlers. It holds a handler name, its XML command node and an argument array.
 * It resolves argument values from an incoming message by a source-type tag, and logs failures
 * together with the name and arguments. GetParamValue is static and reads only its inputs.
 * RaiseError reads InvokerName and Parameters, so a subclass sets Parameters before any error is
 * raised.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Text;
using Quadelix.Library;
using Quadelix.Devices;
using Quadelix.Errors;
using Quadelix.Communication;

namespace Quadelix.Commands
{
	public abstract class Invoker
	{
		private string _InvokerName = "";
		private XmlNode _Commands;
		private object[] _Params;

		protected string InvokerName
		{
			get { return _InvokerName; }
			set { _InvokerName = value; }
		}

		protected object[] Parameters
		{
			get { return _Params; }
			set { _Params = value; }
		}

		protected XmlNode Commands
		{
			get { return _Commands; }
			set { _Commands = value; }
		}

		/// <summary>
		/// Picks a value by the type tag. For example, ("MessageProperty", "SourceIP") gives
		/// sourceIPAddress, and any other MessageProperty name gives target. For SearchCriteria,
		/// "IpAddress" maps to the enum's IpAddress and any other name to DeviceName. An
		/// unrecognised type returns null.
		/// </summary>
		protected static object GetParamValue(string type, string name, Message message, string sourceIPAddress, string target)
		{
			object value = null;

			switch (type)
			{
				case "MessageAttribute":
					value = message.GetAttribute(name);
					break;
				case "MessageProperty":
					if (name == "SourceIP")
						value = sourceIPAddress;
					else
						value = target;
					break;
				case "SearchCriteria":
					if (name == "IpAddress")
						value = DeviceSearchCriteria.IpAddress;
					else
						value = DeviceSearchCriteria.DeviceName;
					break;
			}

			return value;
		}

		private static string GetParameterDetails(ParameterInfo param)
		{
            string details = "";
            if (param != null)
            {
                details += "Name:" + param.Name;
                details += " Type:" + param.ParameterType.ToString();
                details += Convert.ToString(param);
            }

            return details;
		}

		private static string GetPropertyDetails(PropertyInfo property)
		{
            string details = "";
            if (property != null)
            {
                details += "Name:" + property.Name;
                details += " Type:" + property.PropertyType.ToString();
                details += Convert.ToString(property);
            }

            return details;
        }

		/// <summary>
		/// Builds a message that starts with InvokerName. Each argument that is a PropertyInfo adds
		/// its name, type and text, a string argument is added as it stands, and other kinds are
		/// skipped. It then logs the message with e as the inner exception and does not rethrow.
		/// </summary>
		protected void RaiseError(Exception e)
		{
			StringBuilder details = new StringBuilder(InvokerName);
            foreach (object param in Parameters)
            {
                string paramDetails = GetPropertyDetails(param as PropertyInfo);
                if (string.IsNullOrEmpty(paramDetails)) paramDetails = param as string;
                if (paramDetails != null) details.Append(" " + paramDetails);
            }

            Exception ourError = new Exception(details.ToString(), e);
            ErrorLog.WriteToLog(ourError);
		}
	}

}
