using System;
using System.Collections;

namespace Quadelix.Communication
{
	/// <summary>
	/// A single message and its named attributes
	/// </summary>
	public class Message : IEnumerable
	{
		#region Fields

		/// <summary>
		/// Keyed by attribute name, holding one value per name.
		/// </summary>
		private Hashtable _Attributes = new Hashtable();
		#endregion

		#region Properties
		protected Hashtable Attributes
		{
			get { return _Attributes; }
		}

		public String MessageType
		{
			get { return GetAttribute("MessageType"); }
			// Kept as an ordinary attribute, so AddAttribute(x, "MessageType") changes it too.
			set {  AddAttribute(value, "MessageType");}
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// The value comes first and the name second. A later call with the same name replaces the
		/// value.
		/// </summary>
		public void AddAttribute(String keyValue, String keyName)
		{
			if (this.Attributes.ContainsKey(keyName))
				this.Attributes[keyName] = keyValue;
			else
				this.Attributes.Add(keyName, keyValue);
		}

		public string GetAttribute(string keyName)
		{
			// Returns null for a missing name, unlike XmlWorker.GetAttribute.
			string value=null;
			if (Attributes.ContainsKey(keyName))
				value= this.Attributes[keyName].ToString();

			return value;
		}

		/// <summary>
		/// The enumerator over the attributes of the message.
		/// </summary>
		/// <returns>The attribute enumerator</returns>
		public IEnumerator GetEnumerator()
		{
			// Yields DictionaryEntry items in no defined order.
			return this.Attributes.GetEnumerator();
		}
		#endregion
	}
}
