namespace Zenlatec.Hurricane.Lib.Core.Windows
{
    /// <summary>
    /// The Windows Server versions the product installs on; Unsupported stands for any other system.
    /// </summary>
    public enum SupportedOs
    {
        Unsupported,
        Server2008,
        Server2008R2,
        Server2012,
        Server2012R2
    }
}
