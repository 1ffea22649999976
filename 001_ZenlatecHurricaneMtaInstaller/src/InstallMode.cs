namespace Zenlatec.Hurricane.MtaInstaller
{
    /// <summary>
    /// What a wizard run does: install, update or uninstall.
    /// </summary>
    public enum InstallMode
    {
        Install,
        Update,
        Uninstall
    }
}
