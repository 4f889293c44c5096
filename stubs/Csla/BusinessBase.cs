// Stand-in for CSLA .NET (see DataPortal.cs): the editable and read-only base classes.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Csla.Validation;

namespace Csla.Core
{
	/// <summary>
	/// An editable object's state: new until saved or fetched, dirty once changed, and marked for
	/// deletion until saved. An object made with new is new and dirty.
	/// </summary>
	[Serializable]
	public abstract class BusinessBase
	{
		private readonly ValidationRules _ValidationRules;

		protected BusinessBase()
		{
			IsNew = true;
			IsDirty = true;
			_ValidationRules = new ValidationRules(this);
			AddBusinessRules();
			AddAuthorizationRules();
		}

		[Browsable(false)]
		public bool IsNew { get; private set; }
		[Browsable(false)]
		public bool IsDirty { get; private set; }
		[Browsable(false)]
		public bool IsDeleted { get; private set; }
		[Browsable(false)]
		public bool IsChild { get; private set; }

		/// <summary>True when no validation rule is broken.</summary>
		[Browsable(false)]
		public virtual bool IsValid
		{
			get { return _ValidationRules.IsValid; }
		}

		protected ValidationRules ValidationRules
		{
			get { return _ValidationRules; }
		}

		protected virtual void AddBusinessRules()
		{
		}

		protected virtual void AddAuthorizationRules()
		{
		}

		protected internal void MarkOld()
		{
			IsNew = false;
			IsDirty = false;
		}

		protected internal void MarkNew()
		{
			IsNew = true;
			IsDirty = true;
			IsDeleted = false;
		}

		protected void MarkAsChild()
		{
			IsChild = true;
		}

		protected void MarkDirty()
		{
			IsDirty = true;
		}

		/// <summary>Marks the object for deletion when it is next saved.</summary>
		public void Delete()
		{
			IsDeleted = true;
			IsDirty = true;
		}

		internal void DeleteChild()
		{
			Delete();
		}

		/// <summary>
		/// Called by a property setter: checks that property's rules and marks the object dirty.
		/// </summary>
		protected void PropertyHasChanged([CallerMemberName] string propertyName = "")
		{
			_ValidationRules.CheckRules(propertyName);
			MarkDirty();
		}

		protected virtual void DataPortal_Create()
		{
			ValidationRules.CheckRules();
		}

		protected virtual void DataPortal_Insert()
		{
			throw new NotSupportedException("DataPortal_Insert is not implemented");
		}

		protected virtual void DataPortal_Update()
		{
			throw new NotSupportedException("DataPortal_Update is not implemented");
		}

		protected virtual void DataPortal_DeleteSelf()
		{
			throw new NotSupportedException("DataPortal_DeleteSelf is not implemented");
		}

		public abstract object GetIdValue();
	}
}

namespace Csla
{
	[Serializable]
	public abstract class BusinessBase<T> : Core.BusinessBase where T : BusinessBase<T>
	{
		/// <summary>
		/// Deletes, inserts or updates the object as its state asks, then marks it old (a deleted
		/// one new); an object that breaks a rule is not saved.
		/// </summary>
		public virtual T Save()
		{
			if (IsChild)
				throw new NotSupportedException("A child object is saved with its parent");
			if (!IsDeleted && !IsValid)
				throw new Validation.ValidationException("Object is not valid and can not be saved" + Environment.NewLine + ValidationRules.BrokenRules);
			if (IsDeleted)
			{
				if (!IsNew)
					DataPortal.Update(this, "DataPortal_DeleteSelf");
				MarkNew();
			}
			else if (IsNew)
			{
				DataPortal.Update(this, "DataPortal_Insert");
				MarkOld();
			}
			else
			{
				DataPortal.Update(this, "DataPortal_Update");
				MarkOld();
			}
			return (T)this;
		}
	}

	[Serializable]
	public abstract class ReadOnlyBase<T> where T : ReadOnlyBase<T>
	{
		protected ReadOnlyBase()
		{
			AddAuthorizationRules();
		}

		protected virtual void AddAuthorizationRules()
		{
		}

		public abstract object GetIdValue();
	}
}
