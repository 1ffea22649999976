using System.Collections.Generic;

namespace Zenlatec.Hurricane.Lib.Core.Data
{
    /// <summary>
    /// A store that items of type T are written to.
    /// </summary>
    public interface IRepository<T>
    {
        /// <summary>
        /// Writes the items; true on success.
        /// </summary>
        bool Write(IEnumerable<T> items);
    }
}
