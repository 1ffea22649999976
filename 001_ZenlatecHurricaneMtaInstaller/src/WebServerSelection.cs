namespace Zenlatec.Hurricane.MtaInstaller
{
    /// <summary>
    /// Which web server the product runs under: Cassini or IIS.
    /// </summary>
    public enum WebServerSelection
    {
        Cassini,
        Iis
    }
}
