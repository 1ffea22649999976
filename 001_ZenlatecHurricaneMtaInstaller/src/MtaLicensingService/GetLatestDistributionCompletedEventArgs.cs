using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace Zenlatec.Hurricane.MtaInstaller.MtaLicensingService
{
    [GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public partial class GetLatestDistributionCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetLatestDistributionCompletedEventArgs(Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
        }
    }
}
