namespace Zenlatec.Hurricane.MtaInstaller.PageEvents
{
    /// <summary>
    /// Handler run when the wizard is cancelled; matches IPageEvent.OnCancel.
    /// </summary>
    public delegate void CancelDelegate(WizardState s);
}
