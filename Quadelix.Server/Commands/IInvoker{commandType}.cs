/*
 * Declares a generic contract for finding, preparing from a message, and running a command object
 * of the given type.
 */
using System;
using Quadelix.Communication;
using Quadelix.Errors;
using Quadelix.Devices.Streams;
using Quadelix.Library;
using System.Net.Sockets;
using Quadelix.Devices;

namespace Quadelix.Commands
{
    #region Interfaces
    public interface IInvoker<commandType>
    {
        void LocateFromType(Type type);
        void GetItemParameters(Message message, string sourceIPAddress, string target);
        /// <summary>
        /// The command is passed by ref, so an implementation may replace the caller's instance.
        /// </summary>
        void Invoke(ref commandType commandObject);

    }
    #endregion
}
