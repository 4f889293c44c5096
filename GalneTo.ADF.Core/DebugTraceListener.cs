/*
 * Routes Enterprise Library log output to the console. TraceData turns each entry into text and
 * passes it to WriteLine. Write and WriteLine print straight to standard output.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using System.Diagnostics;
using Csla;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace GalneTo.ADF.Core
{
    /// <summary>
    /// Enterprise Library CustomTraceListener that writes to the console.
    /// </summary>
    [ConfigurationElementType(typeof(Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.CustomTraceListenerData))]
    public class DebugTraceListener : CustomTraceListener
    {
        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // A LogEntry is formatted only when a Formatter is configured. Otherwise the entry,
            // like any other data, falls back to ToString.
            if (data is LogEntry && Formatter != null)
            {
                WriteLine(Formatter.Format(data as LogEntry));
            }
            else
            {
                WriteLine(data.ToString());
            }
        }

        /// <summary>
        /// Unlike WriteLine, this adds no newline.
        /// </summary>
        public override void Write(string message)
        {
            Console.Write(message);
            
        }

        public override void WriteLine(string message)
        {
            Console.WriteLine(message);
        }

    } 
}
