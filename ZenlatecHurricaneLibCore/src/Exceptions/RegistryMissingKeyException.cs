using System;

namespace Zenlatec.Hurricane.Lib.Core.Exceptions
{
    /// <summary>
    /// Thrown when a registry key that is read does not exist.
    /// </summary>
    public class RegistryMissingKeyException : Exception
    {
        /// <summary>
        /// Makes the exception with its message.
        /// </summary>
        public RegistryMissingKeyException(string message) : base(message)
        {
        }
    }
}
