// Stand-in for Enterprise Library's Logging block (no registry serves it): Logger.Write hands a
// LogEntry to the listeners that the configuration section loggingConfiguration names for each
// of the entry's categories:
//   <loggingConfiguration>
//     <listeners><add name="Console" type="Namespace.Listener, Assembly" />
//                <add name="DatabaseFile" type="...FlatFileTraceListener, ..." fileName="logs\Database.log" /></listeners>
//     <categorySources><add name="Application"><listeners><add name="Console" /></listeners></add></categorySources>
//   </loggingConfiguration>
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
	public class LogEntry
	{
		public LogEntry()
		{
			Categories = new List<string>();
			// TimeStamp is local time here and cannot be set afterwards. Enterprise Library's
			// LogEntry stamps UTC time and lets callers change it.
			TimeStamp = DateTime.Now;
			Severity = TraceEventType.Information;
		}

		public ICollection<string> Categories { get; private set; }
		public int EventId { get; set; }
		public int Priority { get; set; }
		public string Message { get; set; }
		public TraceEventType Severity { get; set; }
		public DateTime TimeStamp { get; private set; }

		public override string ToString()
		{
			return TimeStamp.ToString("yyyy-MM-dd HH:mm:ss") + " " + Severity + " [" + string.Join(",", Categories) + "] " + EventId + ": " + Message;
		}
	}

	public static class Logger
	{
		private static Dictionary<string, List<TraceListener>> _Categories;

		public static void Write(LogEntry entry)
		{
			Dictionary<string, List<TraceListener>> categories = Categories();
			foreach (string category in entry.Categories)
			{
				List<TraceListener> listeners;
				// An entry whose category has no source in the configuration is dropped here
				// without notice. Enterprise Library sends such entries to its special sources for
				// unprocessed categories and errors.
				if (categories.TryGetValue(category, out listeners))
					foreach (TraceListener listener in listeners)
						lock (listener)
						{
							listener.TraceData(new TraceEventCache(), category, entry.Severity, entry.EventId, entry);
							listener.Flush();
						}
			}
		}

		private static Dictionary<string, List<TraceListener>> Categories()
		{
			if (_Categories == null)
			{
				Dictionary<string, List<TraceListener>> categories = new Dictionary<string, List<TraceListener>>();
				XmlNode section = ConfigurationManager.GetSection("loggingConfiguration") as XmlNode;
				if (section != null)
				{
					Dictionary<string, TraceListener> listeners = new Dictionary<string, TraceListener>();
					foreach (XmlElement listener in section.SelectNodes("listeners/add"))
						listeners[listener.GetAttribute("name")] = Create(listener);
					foreach (XmlElement category in section.SelectNodes("categorySources/add"))
					{
						List<TraceListener> list = new List<TraceListener>();
						foreach (XmlElement reference in category.SelectNodes("listeners/add"))
							list.Add(listeners[reference.GetAttribute("name")]);
						categories[category.GetAttribute("name")] = list;
					}
				}
				_Categories = categories;
			}
			return _Categories;
		}

		private static TraceListener Create(XmlElement listener)
		{
			Type type = Type.GetType(listener.GetAttribute("type"), true);
			if (type == typeof(TraceListeners.FlatFileTraceListener))
				return new TraceListeners.FlatFileTraceListener(listener.GetAttribute("fileName"));
			return (TraceListener)Activator.CreateInstance(type);
		}
	}
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
	/// <summary>The loggingConfiguration section, handed on as its XML.</summary>
	public class LoggingSettings : IConfigurationSectionHandler
	{
		/// <summary>
		/// Enterprise Library's LoggingSettings is a typed configuration section. This handler only
		/// passes the raw XML on, and Logger.Categories reads that XML itself.
		/// </summary>
		public object Create(object parent, object configContext, XmlNode section)
		{
			return section;
		}
	}

	public class CustomTraceListenerData
	{
	}
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
	public interface ILogFormatter
	{
		string Format(LogEntry entry);
	}

	/// <summary>A listener written for the logging block; it is given no formatter here.</summary>
	public abstract class CustomTraceListener : TraceListener
	{
		public ILogFormatter Formatter { get; set; }
	}

	/// <summary>Appends each entry as a line to a file; the file's folder is made when missing.</summary>
	public class FlatFileTraceListener : TraceListener
	{
		private readonly string _FileName;

		public FlatFileTraceListener(string fileName)
		{
			_FileName = fileName;
		}

		public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
		{
			// Writes only the entry's ToString line. No formatter, header or footer is applied,
			// unlike Enterprise Library's flat file listener, which formats each entry with its
			// configured formatter.
			WriteLine(data.ToString());
		}

		public override void Write(string message)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_FileName)));
			File.AppendAllText(_FileName, message);
		}

		public override void WriteLine(string message)
		{
			Write(message + Environment.NewLine);
		}
	}
}

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ConfigurationElementTypeAttribute : Attribute
	{
		public ConfigurationElementTypeAttribute(Type configurationType)
		{
			ConfigurationType = configurationType;
		}

		public Type ConfigurationType { get; private set; }
	}
}
