using System;

namespace Zenlatec.Hurricane.Lib.Core.Exceptions
{
    /// <summary>
    /// Thrown when a value of a registry key that is read does not exist.
    /// </summary>
    public class RegistryMissingAttributeException : Exception
    {
        /// <summary>
        /// Makes the exception with its message.
        /// </summary>
        public RegistryMissingAttributeException(string message) : base(message)
        {
        }
    }
}
