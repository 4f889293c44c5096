/*
 * Carries the kind of stream event, a text message and, for streaming errors, the exception raised
 * to StreamEvent subscribers.
 */
using System;

namespace EvbeNix.Engine
{
	public class StreamEventArgs : EventArgs
	{
		public StreamEventArgs()
		{
		}
		
		public StreamEventArgs(StreamOperationType type, string message)
		{
			this.type = type;
			this.message = message;
		}

		public StreamEventArgs(StreamOperationType type, string message, Exception ex)
		{
			this.type = type;
			this.message = message;
			this.exception = ex;
		}

		public StreamOperationType Type
		{
			get { return type; }
			set { type = value; }
		}

		private StreamOperationType type;

		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		private string message;

		/// <summary>
		/// Stays null unless the three-argument constructor or the setter supplies it;
		/// NetworkReceiverSync supplies it only for StreamError.
		/// </summary>
		public Exception Exception
		{
			get { return exception; }
			set { exception = value; }
		}

		private Exception exception;
	}
}
