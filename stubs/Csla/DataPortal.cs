// Stand-in for CSLA .NET (no registry serves the version these objects were written for): the
// members the business objects call, doing their work in this process. The data portal creates
// an object through its non-public constructor and calls its DataPortal_XYZ method, inside a
// TransactionScope when the method is marked [Transactional(TransactionScope)].
using System;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Transactions;

namespace Csla
{
	public static class ApplicationContext
	{
		/// <summary>The user the objects act for: the thread's principal.</summary>
		public static IPrincipal User
		{
			get { return Thread.CurrentPrincipal; }
			set { Thread.CurrentPrincipal = value; }
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RunLocalAttribute : Attribute
	{
	}

	public enum TransactionalTypes
	{
		Manual,
		TransactionScope
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class TransactionalAttribute : Attribute
	{
		public TransactionalAttribute(TransactionalTypes transactionType)
		{
			TransactionType = transactionType;
		}

		public TransactionalTypes TransactionType { get; private set; }
	}

	public static class DataPortal
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Fetch<T>(object criteria)
		{
			T obj = Construct<T>();
			MarkOld(obj);
			Call(obj, "DataPortal_Fetch", criteria);
			return obj;
		}

		public static T Fetch<T>()
		{
			T obj = Construct<T>();
			MarkOld(obj);
			Call(obj, "DataPortal_Fetch");
			return obj;
		}

		public static T Create<T>()
		{
			T obj = Construct<T>();
			Core.BusinessBase business = obj as Core.BusinessBase;
			if (business != null)
				business.MarkNew();
			Call(obj, "DataPortal_Create");
			return obj;
		}

		/// <summary>The object to delete is of the type that declares the criteria class.</summary>
		public static void Delete(object criteria)
		{
			object obj = Activator.CreateInstance(criteria.GetType().DeclaringType, true);
			Call(obj, "DataPortal_Delete", criteria);
		}

		public static T Execute<T>(T command) where T : CommandBase
		{
			Call(command, "DataPortal_Execute");
			return command;
		}

		internal static void Update(object obj, string method)
		{
			Call(obj, method);
		}

		private static T Construct<T>()
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}

		private static void MarkOld(object obj)
		{
			Core.BusinessBase business = obj as Core.BusinessBase;
			if (business != null)
				business.MarkOld();
		}

		private static void Call(object obj, string name, params object[] arguments)
		{
			MethodInfo method = Find(obj.GetType(), name, arguments);
			if (method == null)
				throw new NotSupportedException(name + " is not implemented by " + obj.GetType().Name);
			TransactionalAttribute transactional = (TransactionalAttribute)Attribute.GetCustomAttribute(method, typeof(TransactionalAttribute));
			try
			{
				if (transactional != null && transactional.TransactionType == TransactionalTypes.TransactionScope)
				{
					using (TransactionScope scope = new TransactionScope())
					{
						method.Invoke(obj, arguments);
						scope.Complete();
					}
				}
				else
				{
					method.Invoke(obj, arguments);
				}
			}
			catch (TargetInvocationException e)
			{
				throw new DataPortalException(name + " failed: " + e.InnerException.Message, e.InnerException);
			}
		}

		private static MethodInfo Find(Type type, string name, object[] arguments)
		{
			for (; type != null; type = type.BaseType)
				foreach (MethodInfo method in type.GetMethods(Members | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] parameters = method.GetParameters();
					if (method.Name == name && parameters.Length == arguments.Length &&
						(arguments.Length == 0 || parameters[0].ParameterType.IsInstanceOfType(arguments[0])))
						return method;
				}
			return null;
		}
	}

	public class DataPortalException : Exception
	{
		public DataPortalException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>The exception the business object's method threw.</summary>
		public Exception BusinessException
		{
			get { return InnerException; }
		}
	}

	/// <summary>A command that runs its DataPortal_Execute through the data portal.</summary>
	[Serializable]
	public abstract class CommandBase
	{
		protected virtual void DataPortal_Execute()
		{
			throw new NotSupportedException("DataPortal_Execute is not implemented");
		}
	}
}
