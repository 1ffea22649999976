namespace Zenlatec.Hurricane.MtaInstaller
{
    /// <summary>
    /// What the wizard's pages share while it runs.
    /// </summary>
    public class WizardState
    {
    }
}
