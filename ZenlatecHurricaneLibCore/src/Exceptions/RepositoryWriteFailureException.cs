using System;

namespace Zenlatec.Hurricane.Lib.Core.Exceptions
{
    /// <summary>
    /// Thrown when a repository fails to write its items.
    /// </summary>
    public class RepositoryWriteFailureException : Exception
    {
        /// <summary>
        /// Makes the exception; source names the repository that failed.
        /// </summary>
        public RepositoryWriteFailureException(string source, string message, Exception inner) : base(message, inner)
        {
            Source = source;
        }
    }
}
