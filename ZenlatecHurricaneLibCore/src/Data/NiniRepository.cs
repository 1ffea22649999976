namespace Zenlatec.Hurricane.Lib.Core.Data
{
    /// <summary>
    /// Base of the repositories that keep their items in Nini configuration files.
    /// </summary>
    public abstract class NiniRepository<T>
    {
    }
}
