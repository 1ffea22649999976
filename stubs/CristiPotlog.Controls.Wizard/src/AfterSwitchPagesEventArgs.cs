// Stand-in for the CristiPotlog wizard control library, which no registry here serves: only the types
// the project names.
using System;

namespace CristiPotlog.Controls.Wizard
{
    /// <summary>
    /// Data of the wizard's event raised after it switches pages.
    /// </summary>
    public class AfterSwitchPagesEventArgs : EventArgs
    {
    }
}
