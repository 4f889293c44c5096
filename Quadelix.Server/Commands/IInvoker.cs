/*
 * Contract for command handlers that are located from a Type, take a message's parameters, and act
 * on one object passed by ref.
 */
using System;
using Quadelix.Devices;
using Quadelix.Communication;

namespace Quadelix.Commands
{
	public interface IInvoker
	{
		void LocateFromType(Type type);
		void GetItemParameters(Message message, string sourceIPAddress, string target);
		void Invoke(ref PlayerManager pm);
		void Invoke(ref ControlManager cm);
		void Invoke(ref MusicServer ms);
		void Invoke(ref Player p);
		void Invoke(ref Object o);

	}
}
