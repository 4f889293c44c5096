using System;

namespace Quadelix.Errors
{
    /// <summary>
    /// Raised when a command cannot be routed to its target
    /// </summary>
    class CommandRouterException : Exception
    {
        /// <summary>
        /// Thrown by MethodInvoker when no method matches the command's name and parameter count.
        /// </summary>
        public CommandRouterException(string errorMessage)
            : base(errorMessage)
        {
        }

        public CommandRouterException(string errorMessage, Exception innerException)
            : base(errorMessage, innerException)
        {
        }
    }
}
