using System;

namespace Quadelix.Library
{
	/// <summary>
	/// A searchable library whose contents can be reloaded and monitored for changes.
	/// </summary>
	internal interface ILibrary : IDisposable
	{
		string Search(string searchVariable, string searchType);
		void Reload();
		void MonitoringOn();
		void MonitoringOff();
		/// <summary>
		/// Decides whether this library handles the given search or library type string.
		/// </summary>
		bool IsAppropriate(string searchType);
		/// <summary>
		/// Number of items this library currently holds.
		/// </summary>
		int Available
		{
			get;
		}
	}
}
