namespace Zenlatec.Hurricane.MtaInstaller.PageEvents
{
    /// <summary>
    /// Handler run before the wizard switches pages; matches IPageEvent.OnLeave.
    /// </summary>
    public delegate void LeaveDelegate(WizardState s, CristiPotlog.Controls.Wizard.BeforeSwitchPagesEventArgs e);
}
