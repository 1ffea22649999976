using System;
using Zenlatec.Hurricane.Lib.Web;
using Zenlatec.Hurricane.Lib.Web.Iis;

namespace Zenlatec.Hurricane.Examples
{
    /// <summary>
    /// Installs IIS where missing and one of the product's sites, then starts it; or stops and
    /// uninstalls that site.
    /// </summary>
    public static class IisSite
    {
        public static int Main(string[] args)
        {
            HurricaneSite site;
            int port = 0;
            // Enum.TryParse is case-sensitive and also accepts any number, even one no site has.
            // Install needs exactly four arguments and a numeric port. Uninstall ignores extra
            // arguments and leaves port at 0.
            if (args.Length < 2 || !Enum.TryParse(args[1], out site)
                || !(args[0] == "uninstall" || (args[0] == "install" && args.Length == 4 && int.TryParse(args[3], out port))))
            {
                Console.Error.WriteLine("usage: IisSite.exe install SITE FOLDER PORT | IisSite.exe uninstall SITE");
                Console.Error.WriteLine("SITE: " + string.Join(", ", Enum.GetNames(typeof(HurricaneSite))));
                return 2;
            }

            if (args[0] == "uninstall")
            {
                // The site is stopped before it is removed.
                SiteManagement.StopSite(site);
                SiteManagement.UninstallSite(site);
                Console.WriteLine("IsSiteInstalled: " + SiteManagement.IsSiteInstalled(site));
                return 0;
            }

            if (!IisManagement.IsIisInstalled())
            {
                Console.WriteLine("InstallIis: " + IisManagement.InstallIis());
            }
            // This is asked again so the output shows the state after any install attempt.
            Console.WriteLine("IsIisInstalled: " + IisManagement.IsIisInstalled());
            // A port in use is only reported; the install goes ahead regardless.
            Console.WriteLine("IsPortInUse({0}): {1}", port, SiteManagement.IsPortInUse(port));
            SiteManagement.InstallSite(site, args[2], port, "");
            SiteManagement.StartSite(site);
            Console.WriteLine("IsSiteRunning: " + SiteManagement.IsSiteRunning(site));
            return 0;
        }
    }
}
