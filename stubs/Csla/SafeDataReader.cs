// Stand-in for CSLA .NET (see DataPortal.cs): a data reader that reads a NULL as an empty value.
using System;
using System.Data;

namespace Csla.Data
{
	/// <summary>
	/// CSLA's SafeDataReader implements IDataReader; this one implements only IDisposable, so it
	/// cannot stand where an IDataReader is expected.
	/// </summary>
	public class SafeDataReader : IDisposable
	{
		private readonly IDataReader _Reader;

		public SafeDataReader(IDataReader reader)
		{
			_Reader = reader;
		}

		public bool Read()
		{
			return _Reader.Read();
		}

		private bool IsNull(string name, out int ordinal)
		{
			ordinal = _Reader.GetOrdinal(name);
			return _Reader.IsDBNull(ordinal);
		}

		public string GetString(string name)
		{
			int i;
			return IsNull(name, out i) ? string.Empty : _Reader.GetString(i);
		}

		public int GetInt32(string name)
		{
			int i;
			return IsNull(name, out i) ? 0 : Convert.ToInt32(_Reader.GetValue(i));
		}

		public short GetInt16(string name)
		{
			int i;
			return IsNull(name, out i) ? (short)0 : Convert.ToInt16(_Reader.GetValue(i));
		}

		public bool GetBoolean(string name)
		{
			int i;
			return !IsNull(name, out i) && Convert.ToBoolean(_Reader.GetValue(i));
		}

		public object GetValue(string name)
		{
			int i;
			return IsNull(name, out i) ? null : _Reader.GetValue(i);
		}

		public void Dispose()
		{
			_Reader.Dispose();
		}
	}
}
