using CristiPotlog.Controls.Wizard;

namespace Zenlatec.Hurricane.MtaInstaller.PageEvents
{
    /// <summary>
    /// Per-page hooks the wizard calls on entering, leaving and cancelling.
    /// </summary>
    internal interface IPageEvent
    {
        void OnEnter(WizardState state, AfterSwitchPagesEventArgs e);
        void OnLeave(WizardState state, BeforeSwitchPagesEventArgs e);
        void OnCancel(WizardState state);
    }
}
