namespace Zenlatec.Hurricane.MtaInstaller
{
    /// <summary>
    /// Release channels, numbered Alpha 0, Beta 1, Production 2.
    /// </summary>
    public enum ReleaseType
    {
        Alpha,
        Beta,
        Production
    }
}
