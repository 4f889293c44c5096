// Stand-in for CSLA .NET (see DataPortal.cs): the list base classes, binding lists over a List.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Csla
{
	/// <summary>
	/// An editable list: an item removed is marked deleted and kept in DeletedList until the list
	/// is saved, which calls the list's DataPortal_Update.
	/// </summary>
	[Serializable]
	public abstract class BusinessListBase<T, C> : BindingList<C>
		where T : BusinessListBase<T, C>
		where C : Core.BusinessBase
	{
		private readonly List<C> _DeletedList = new List<C>();

		protected List<C> DeletedList
		{
			get { return _DeletedList; }
		}

		public bool IsDirty
		{
			get
			{
				if (_DeletedList.Count > 0)
					return true;
				foreach (C item in this)
					if (item.IsDirty)
						return true;
				return false;
			}
		}

		public bool IsValid
		{
			get
			{
				foreach (C item in this)
					if (!item.IsValid)
						return false;
				return true;
			}
		}

		protected override void RemoveItem(int index)
		{
			C item = this[index];
			item.DeleteChild();
			_DeletedList.Add(item);
			base.RemoveItem(index);
		}

		public virtual T Save()
		{
			if (!IsValid)
				throw new Validation.ValidationException("Object is not valid and can not be saved");
			DataPortal.Update(this, "DataPortal_Update");
			return (T)this;
		}

		protected virtual void DataPortal_Update()
		{
			throw new NotSupportedException("DataPortal_Update is not implemented");
		}
	}

	/// <summary>A read-only list: items can only be added while IsReadOnly is off.</summary>
	[Serializable]
	public abstract class ReadOnlyListBase<T, C> : BindingList<C> where T : ReadOnlyListBase<T, C>
	{
		protected ReadOnlyListBase()
		{
			IsReadOnly = true;
		}

		public bool IsReadOnly { get; protected set; }

		protected override void InsertItem(int index, C item)
		{
			if (IsReadOnly)
				throw new NotSupportedException("The list is read only");
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			if (IsReadOnly)
				throw new NotSupportedException("The list is read only");
			base.RemoveItem(index);
		}
	}

	/// <summary>A read-only list of key and value pairs.</summary>
	[Serializable]
	public abstract class NameValueListBase<K, V> : ReadOnlyListBase<NameValueListBase<K, V>, NameValueListBase<K, V>.NameValuePair>
	{
		[Serializable]
		public class NameValuePair
		{
			public NameValuePair(K key, V value)
			{
				Key = key;
				Value = value;
			}

			public K Key { get; private set; }
			public V Value { get; private set; }
		}

		/// <summary>The value of the first pair with that key; the default when there is none.</summary>
		public V Value(K key)
		{
			foreach (NameValuePair pair in this)
				if (pair.Key.Equals(key))
					return pair.Value;
			return default(V);
		}

		public bool ContainsKey(K key)
		{
			foreach (NameValuePair pair in this)
				if (pair.Key.Equals(key))
					return true;
			return false;
		}
	}
}
