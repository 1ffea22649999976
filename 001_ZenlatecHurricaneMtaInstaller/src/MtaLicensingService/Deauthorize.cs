using System.CodeDom.Compiler;

namespace Zenlatec.Hurricane.MtaInstaller.MtaLicensingService
{
    [GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void DeauthorizeCompletedEventHandler(object sender, DeauthorizeCompletedEventArgs e);
}
