namespace Zenlatec.Hurricane.MtaInstaller.PageEvents
{
    /// <summary>
    /// Handler run after the wizard switches pages; matches IPageEvent.OnEnter.
    /// </summary>
    public delegate void EnterDelegate(WizardState s, CristiPotlog.Controls.Wizard.AfterSwitchPagesEventArgs e);
}
