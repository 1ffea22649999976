using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Microsoft.Web.Administration;
using Xunit;
using Zenlatec.Hurricane.Lib.Web;
using Zenlatec.Hurricane.Lib.Web.Iis;

namespace Zenlatec.Hurricane.Tests
{
    public class SiteManagementTests
    {
        /// <summary>
        /// IIS state is reset before each test, so sites and pools from other tests are never seen.
        /// </summary>
        public SiteManagementTests()
        {
            IisHost.Reset();
        }

        private static XElement Site(string name)
        {
            return IisHost.Config().Element("sites").Elements().SingleOrDefault(e => (string)e.Attribute("name") == name);
        }

        private static XElement Pool(string name)
        {
            return IisHost.Config().Element("applicationPools").Elements().SingleOrDefault(e => (string)e.Attribute("name") == name);
        }

        /// <summary>
        /// Adds a started default site and pool, to check that the default-site calls touch only
        /// the site.
        /// </summary>
        private static void AddDefaultWebSite()
        {
            using (var manager = new ServerManager())
            {
                manager.ApplicationPools.Add("DefaultAppPool");
                manager.Sites.Add("Default Web Site", "http", "*:80:", "/srv/www");
                manager.CommitChanges();
                manager.ApplicationPools["DefaultAppPool"].Start();
                manager.Sites["Default Web Site"].Start();
            }
        }

        [Fact]
        public void InstallSiteMakesThePoolBindingsGroupMemberAndSections()
        {
            SiteManagement.InstallSite(HurricaneSite.MtaWebApi, "/srv/api", 8081, "");
            var site = Site("MtaWebApi");
            // The pool is named "Zenlatec-" plus the site name, runs v4.0 and, like the site, does
            // not start automatically.
            Assert.Equal("Zenlatec-MtaWebApi", (string)site.Element("application").Attribute("applicationPool"));
            Assert.Equal(new[] { "127.0.0.1:8081:", "[::1]:8081:" }, site.Descendants("binding").Select(b => (string)b.Attribute("bindingInformation")));
            Assert.Equal("false", (string)site.Attribute("serverAutoStart"));
            Assert.Equal("v4.0", (string)Pool("Zenlatec-MtaWebApi").Attribute("managedRuntimeVersion"));
            Assert.Equal("false", (string)Pool("Zenlatec-MtaWebApi").Attribute("autoStart"));
            // The pool identity is added to the Everyone local group.
            Assert.Equal("Everyone\tIIS AppPool\\Zenlatec-MtaWebApi\n", IisHost.LocalGroups());
            var sections = IisHost.Config().Element("sections").Elements().ToList();
            // Four sections are unlocked at server level; at site level only the first is enabled.
            Assert.Equal(4, sections.Count(s => (string)s.Attribute("location") == "" && (string)s.Attribute("overrideMode") == "Allow"));
            var siteSections = sections.Where(s => (string)s.Attribute("location") == "MtaWebApi").ToList();
            Assert.Equal(new[] { "true", "false", "false", "false" }, siteSections.Select(s => (string)s.Attribute("enabled")));

            // Installing a site that already exists changes nothing: path, port and bindings stay
            // as first installed.
            SiteManagement.InstallSite(HurricaneSite.MtaWebApi, "/srv/other", 9090, "", bindToAllIps: true);
            Assert.Equal("/srv/api", (string)Site("MtaWebApi").Element("application").Attribute("physicalPath"));

            // With bindToAllIps and a host name there is one binding on all addresses, carrying
            // the host header.
            SiteManagement.InstallSite(HurricaneSite.MtaWebLogger, "/srv/log", 8082, "log.example", bindToAllIps: true);
            Assert.Equal(new[] { "*:8082:log.example" }, Site("MtaWebLogger").Descendants("binding").Select(b => (string)b.Attribute("bindingInformation")));
        }

        [Fact]
        public void StartAndStopMoveSiteAndPool()
        {
            // A freshly installed site is stopped.
            SiteManagement.InstallSite(HurricaneSite.MtaRestApi, "/srv/rest", 8083, "");
            Assert.True(SiteManagement.IsSiteInstalled(HurricaneSite.MtaRestApi));
            Assert.False(SiteManagement.IsSiteRunning(HurricaneSite.MtaRestApi));

            // Starting and stopping a site moves its pool to the same state.
            SiteManagement.StartSite(HurricaneSite.MtaRestApi);
            Assert.True(SiteManagement.IsSiteRunning(HurricaneSite.MtaRestApi));
            Assert.Equal("Started", (string)Pool("Zenlatec-MtaRestApi").Attribute("state"));

            SiteManagement.StopSite(HurricaneSite.MtaRestApi);
            Assert.False(SiteManagement.IsSiteRunning(HurricaneSite.MtaRestApi));
            Assert.Equal("Stopped", (string)Pool("Zenlatec-MtaRestApi").Attribute("state"));

            // Starting a site that is not installed does not install it.
            Assert.False(SiteManagement.IsSiteRunning(HurricaneSite.MtaControlPanel));
            SiteManagement.StartSite(HurricaneSite.MtaControlPanel);
            Assert.False(SiteManagement.IsSiteInstalled(HurricaneSite.MtaControlPanel));

            AddDefaultWebSite();
            // Stopping the default site leaves DefaultAppPool running.
            SiteManagement.StopDefaultSite();
            Assert.Equal("Stopped", (string)Site("Default Web Site").Attribute("state"));
            Assert.Equal("Started", (string)Pool("DefaultAppPool").Attribute("state"));
        }

        [Fact]
        public void UninstallRemovesThePoolOnlyWhenNoOtherSiteUsesIt()
        {
            SiteManagement.InstallSite(HurricaneSite.MtaRestApi, "/srv/rest", 8083, "");
            SiteManagement.InstallSite(HurricaneSite.MtaWebService, "/srv/ws", 8084, "");
            // Makes MtaWebService share MtaRestApi's pool.
            using (var manager = new ServerManager())
            {
                manager.Sites["MtaWebService"].Applications[0].ApplicationPoolName = "Zenlatec-MtaRestApi";
                manager.CommitChanges();
            }

            // The shared pool stays, since MtaWebService still uses it.
            SiteManagement.UninstallSite(HurricaneSite.MtaRestApi);
            Assert.Null(Site("MtaRestApi"));
            Assert.NotNull(Pool("Zenlatec-MtaRestApi"));

            // MtaWebService's own pool has no site left after the reassignment, so it is removed.
            SiteManagement.UninstallSite(HurricaneSite.MtaWebService);
            Assert.Null(Site("MtaWebService"));
            Assert.Null(Pool("Zenlatec-MtaWebService"));

            AddDefaultWebSite();
            // Removing the default site keeps DefaultAppPool.
            SiteManagement.UninstallDefaultSite();
            Assert.Null(Site("Default Web Site"));
            Assert.NotNull(Pool("DefaultAppPool"));
        }

        [Fact]
        public void PortInUseMeansAListenerOnIt()
        {
            // Port 0 lets the system pick a free port, so the test never clashes with a port in
            // use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.True(SiteManagement.IsPortInUse(port));
            // Once the listener stops, nothing listens on the port, so it is no longer in use.
            listener.Stop();
            Assert.False(SiteManagement.IsPortInUse(port));
        }
    }
}
