/*
 * Installs, starts, stops and removes IIS sites through Microsoft.Web.Administration, pairing each
 * site with an application pool named by the prefix plus the site name. Public methods take a
 * HurricaneSite value and pass its ToString text to private string overloads. Every query or
 * change opens its own ServerManager, so no state is shared between calls and each check reads IIS
 * again. Start and stop calls block in polling loops until IIS reports the wanted state or about
 * twenty seconds pass. Starting brings up the pool before the site, and stopping takes the site
 * down before the pool. Installing commits the pool and site first, then grants group membership,
 * then unlocks and sets the authentication sections, while port checking only reads the machine's
 * active TCP listeners.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Web.Administration;
using NLog;
using Zenlatec.Hurricane.Lib.Core.Windows;
using System.Net.NetworkInformation;
using System.Net;
using System.Globalization;
using System.ComponentModel;

namespace Zenlatec.Hurricane.Lib.Web.Iis
{
	/// <summary>
	/// Controls the product's sites by name; each site has its own pool named "Zenlatec-" plus the
	/// site name.
	/// </summary>
	public static class SiteManagement
	{
		#region Private Fields

	    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Prefix for pool names, e.g. site MtaRestApi runs in pool "Zenlatec-MtaRestApi".
        /// </summary>
        private const string ZenlatecApplicationPoolBaseName = "Zenlatec-";

		#endregion


        #region Site Control Public Methods

        /// <summary>
        /// Enum values map to site names through ToString, so MtaRestApi looks up the IIS site
        /// named "MtaRestApi".
        /// </summary>
        public static bool IsSiteInstalled(Web.HurricaneSite name)
        {
            return IsSiteInstalled(name.ToString());
        }

        public static bool IsSiteRunning(Web.HurricaneSite name)
        {
            return IsSiteRunning(name.ToString());
        }

        public static void StartSite(Web.HurricaneSite name)
        {
            Logger.Info("StartSite: {0}", name);
            StartSite(name.ToString());
        }

        public static void StopSite(Web.HurricaneSite name)
        {
            Logger.Info("StopSite: {0}", name);
            StopSite(name.ToString());
        }

        #endregion


        #region Site Control Methods

        /// <summary>
        /// Compares with exact, case-sensitive string Equals against every site; returns false when
        /// no site has the name.
        /// </summary>
        private static bool IsSiteInstalled(string name)
        {
            using (var manager = new ServerManager())
                return manager.Sites.Any(site => site.Name.Equals(name));
        }

        /// <summary>
        /// Checks installation first so the name indexer is only used for a site that exists; a
        /// site that is not installed counts as not running.
        /// </summary>
        private static bool IsSiteRunning(string name)
        {
            if (IsSiteInstalled(name))
            {
                using (var manager = new ServerManager())
                    return manager.Sites[name].State.Equals(ObjectState.Started);
            }
            return false;
        }

        /// <summary>
        /// The pool is started first, unless startPool is false, so the site has a running pool
        /// when it starts; StartPool waits for its own Started state before returning.
        /// </summary>
        private static void StartSite(string name, bool startPool = true)
        {
            Logger.Info("StartSite: {0} {1}", name, startPool);

            if (startPool) StartPool(name);

            using (var manager = new ServerManager())
            if (IsSiteInstalled(name) && !IsSiteRunning(name))
			{
				var site = manager.Sites[name];
				site.Start();

				// WaitForState returns without error after about 20 seconds whether or not Started
				// was reached, so reaching the next line does not prove the site is running.
				WaitForState(site, ObjectState.Started);

				Logger.Info("Successfully started site {0}.", name);
			}
            else if (!IsSiteInstalled(name)) Logger.Warn("Could not start site {0} since it is not installed.", name);
            else Logger.Warn("Could not start site {0} since it is already started.", name);
        }

        /// <summary>
        /// Reverse order of StartSite: the site stops first and its pool afterwards. The pool stop
        /// at the end runs even when the site was missing or already stopped.
        /// </summary>
        private static void StopSite(string name, bool stopPool = true)
        {
            Logger.Info("StopSite: {0} {1}", name, stopPool);
            using (var manager = new ServerManager())
            if (IsSiteInstalled(name) && IsSiteRunning(name))
            {
                var site = manager.Sites[name];
                site.Stop();

                WaitForState(site, ObjectState.Stopped);

                Logger.Info("Successfully stopped site {0}.", name);
            }
            else if (!IsSiteInstalled(name))
                Logger.Warn("Could not stop site {0} since it is not installed.", name);
            else Logger.Warn("Could not stop site {0} since it is already stopped.", name);

            if (stopPool) StopPool(name);
        }

        #endregion


        #region Pool Control Methods

        /// <summary>
        /// Pool names are the prefix plus the site name, e.g. "Zenlatec-MtaWebApi"; the comparison
        /// is exact and case-sensitive.
        /// </summary>
        private static bool IsPoolInstalled(string name)
        {
            var appPoolName = ZenlatecApplicationPoolBaseName + name;
            using (var manager = new ServerManager())
                return manager.ApplicationPools.Any(pool => pool.Name.Equals(appPoolName.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Like IsSiteRunning, a missing pool counts as not running, and the indexer is only used
        /// after the installation check.
        /// </summary>
        private static bool IsPoolRunning(string name)
        {
            var appPoolName = ZenlatecApplicationPoolBaseName + name;

            if (IsPoolInstalled(name))
            {
                using (var manager = new ServerManager())
                    return manager.ApplicationPools[appPoolName].State.Equals(ObjectState.Started);
            }
            return false;
        }

        /// <summary>
        /// Same three-way branching as StartSite, applied to the pool named prefix plus name; the
        /// log messages show the bare site name.
        /// </summary>
        private static void StartPool(string name)
        {
            var appPoolName = ZenlatecApplicationPoolBaseName + name;

            using (var manager = new ServerManager())
            if (IsPoolInstalled(name) && !IsPoolRunning(name))
            {
                var pool = manager.ApplicationPools[appPoolName];
                pool.Start();

                WaitForState(pool, ObjectState.Started);

                Logger.Info("Successfully started pool {0}.", name);
            }
            else if (!IsPoolInstalled(name)) Logger.Warn("Could not start pool {0} since it is not installed.", name);
            else Logger.Warn("Could not start pool {0} since it is already started.", name);
        }

        private static void StopPool(string name)
        {
            var appPoolName = ZenlatecApplicationPoolBaseName + name;

            using (var manager = new ServerManager())
            if (IsPoolInstalled(name) && IsPoolRunning(name))
            {
                var pool = manager.ApplicationPools[appPoolName];
                pool.Stop();

                WaitForState(pool, ObjectState.Stopped);

                Logger.Info("Successfully stopped pool {0}.", name);
            }
            else if (!IsPoolInstalled(name)) Logger.Warn("Could not stop pool {0} since it is not installed.", name);
            else Logger.Warn("Could not stop pool {0} since it is already stopped.", name);
        }

        #endregion


        #region Helpers

        /// <summary>
        /// Polls every 50 ms. After 400 sleeps the counter is 20000, which does not exceed the
        /// limit; the 401st makes it 20050 and ends the wait. No exception is raised if the state
        /// never changes.
        /// </summary>
        private static void WaitForState(Site site, ObjectState state)
        {
            Logger.Debug("Waiting for site {0} to reach state {1} ...", site.Name, state.ToString());

            var timeoutMillis = 0;

            while (!site.State.Equals(state))
            {
                Thread.Sleep(50);
                timeoutMillis += 50;

                if (timeoutMillis > 20000)
                    break;
            }
        }

        /// <summary>
        /// Same 50 ms polling and roughly 20-second cap as the site overload, reading the pool's
        /// State instead.
        /// </summary>
        private static void WaitForState(ApplicationPool pool, ObjectState state)
        {
            Logger.Debug("Waiting for pool {0} to reach state {1} ...", pool.Name, state.ToString());

            var timeoutMillis = 0;

            while (!pool.State.Equals(state))
            {
                Thread.Sleep(50);
                timeoutMillis += 50;

                if (timeoutMillis > 20000)
                    break;
            }
        }

        #endregion


        #region Install Methods

        /// <summary>
        /// Group defaults to Everyone, and by default the site is bound to loopback addresses only.
        /// </summary>
        public static void InstallSite(Web.HurricaneSite name, string path, int port, string host, 
            AccessRights.UserGroup group = AccessRights.UserGroup.Everyone, bool bindToAllIps = false)
        {
            InstallSite(name.ToString(), path, port, host, group, bindToAllIps);
        }

        private static void InstallSite(string name, string path, int port, string host, 
            AccessRights.UserGroup group = AccessRights.UserGroup.Everyone, bool bindToAllIps = false)
        {

            // Returns early if a site with this name exists, so its bindings and pool are left
            // untouched.
            if (IsSiteInstalled(name))
            {
                Logger.Warn("Did not install site {0} because it was already installed.", name);
                return;
            }

            var appPoolName = ZenlatecApplicationPoolBaseName + name;
            Site site;
            // Set only when the pool is created here. Group membership is therefore granted once
            // for a new pool, never for one that already existed.
            var requiresPermission = false;

            using (var manager = new ServerManager())
            {
                // An existing pool of the same name is reused as is; a new one gets the v4.0
                // managed runtime and AutoStart off.
                if (!manager.ApplicationPools.Any(pool => pool.Name.Equals(appPoolName)))
                {
                    manager.ApplicationPools.Add(appPoolName);
                    manager.ApplicationPools[appPoolName].ManagedRuntimeVersion = "v4.0";
                    manager.ApplicationPools[appPoolName].AutoStart = false;
                    requiresPermission = true;
                    Logger.Info("Creating new Application Pool with name {0}.", appPoolName);
                }

                // Bindings use the form IP:port:host. With bindToAllIps the site listens on every
                // address, e.g. port 8080 and an empty host give "*:8080:".
                if (bindToAllIps)
                {
                    site = manager.Sites.Add(name, "http", "*:" + port + ":" + host, path);
                    site.Applications[0].ApplicationPoolName = appPoolName;
                    // With ServerAutoStart off the site does not start with the server and stays
                    // stopped until StartSite is called.
                    site.ServerAutoStart = false;
                }
                else
                {
                    site = manager.Sites.Add(name, "http", "127.0.0.1:" + port + ":" + host, path);
                    site.Applications[0].ApplicationPoolName = appPoolName;
                    site.ServerAutoStart = false;

                    var bindings = site.Bindings;
                    var ipv6 = site.Bindings.CreateElement("binding");
                    ipv6.Protocol = "http";
                    ipv6.BindingInformation = string.Format("[::1]:" + port + ":" + host);
                    bindings.Add(ipv6);
                }

                // One commit writes the new pool and site together; later steps use the site
                // variable only for its Name, after this manager is disposed.
                manager.CommitChanges();
            }

            // Permissions are granted only after the pool has been committed, because they name
            // its identity "IIS AppPool\Zenlatec-<name>".
            Thread.Sleep(1000);

            if (requiresPermission)
            {
                // A nonzero return code counts as failure and is turned into a Win32 message for
                // the exception. The site and pool are already committed at that point, so they
                // stay installed.
                var permission = AccessRights.AddUserToGroup(@"IIS AppPool\" + appPoolName, group);
                if (permission != 0) throw new Exception("Permissions error: " + permission + " - " + new Win32Exception(permission).Message);
            }

            // set security authentication type to allow this site to define authentication methods
            using (var manager = new ServerManager())
            {
                // These changes go to applicationHost.config without a location, so the four
                // sections are unlocked for every site on the server, not just this one.
                var config = manager.GetApplicationHostConfiguration();
                config.GetSection("system.webServer/security/authentication/anonymousAuthentication").SetMetadata("overrideMode", "Allow");
                config.GetSection("system.webServer/security/authentication/basicAuthentication").SetMetadata("overrideMode", "Allow");
                config.GetSection("system.webServer/security/authentication/digestAuthentication").SetMetadata("overrideMode", "Allow");
                config.GetSection("system.webServer/security/authentication/windowsAuthentication").SetMetadata("overrideMode", "Allow");
                manager.CommitChanges();
            }

            // remove windows authentication and enable anon authentication
            using (var manager = new ServerManager())
            {
                // A fresh manager reads configuration that already includes the committed unlock.
                // Anonymous authentication is turned on, and basic, digest and Windows
                // authentication are turned off for this site only.
                var config = manager.GetWebConfiguration(site.Name);

                var anonymousSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication");
                anonymousSection.SetAttributeValue("enabled", true);
                // An empty userName makes anonymous requests run under the application pool
                // identity, the same identity that was given group membership above.
                anonymousSection.SetAttributeValue("userName", string.Empty);

                config.GetSection("system.webServer/security/authentication/basicAuthentication").SetAttributeValue("enabled", false);
                config.GetSection("system.webServer/security/authentication/digestAuthentication").SetAttributeValue("enabled", false);
                config.GetSection("system.webServer/security/authentication/windowsAuthentication").SetAttributeValue("enabled", false);

                manager.CommitChanges();
            }

            // Polls for at most 50 ms until a fresh manager sees the site. SpinUntil's false
            // result on timeout is ignored, so this step never fails the install.
            SpinWait.SpinUntil(() => { using (var check = new ServerManager()) return check.Sites.Any(s => s.Name.Equals(name)); }, 50);
            Logger.Info("Successfully installed site {0}.", name);
        }

        #endregion


        #region Uninstall Methods

        /// <summary>
        /// Removes the site, then removes its pool if no application on any remaining site still
        /// uses it.
        /// </summary>
        public static void UninstallSite(Web.HurricaneSite name)
        {
            UninstallSite(name.ToString());
        }

        /// <summary>
        /// uninstallPool is false only for the default site, so that site's pool is left in place.
        /// </summary>
        private static void UninstallSite(string name, bool uninstallPool = true)
        {
            using (var manager = new ServerManager())
            {
                // only do the following if the site exists
                var site = manager.Sites[name];
                if (site != null)
                {
                    manager.Sites.Remove(site);
                    manager.CommitChanges();
                    // Waits at most 50 ms for a fresh manager to stop seeing the site; the result
                    // is not checked.
                    SpinWait.SpinUntil(() => { using (var check = new ServerManager()) return check.Sites.All(s => !s.Name.Equals(name)); }, 50);
                    Logger.Info("Successfully uninstalled site {0}.", name);
                }
                else
                {
                    Logger.Warn("Did not uninstall site {0} because it does not exist.", name);
                }

                if (uninstallPool)
                {
                    // Counts applications on the sites left in this manager after the removal. For
                    // example, if only MtaRestApi used "Zenlatec-MtaRestApi", the count is 0 and
                    // the pool goes; if another site's application points at it, the pool stays.
                    var appPoolUsageCount = 0;
                    var appPoolName = ZenlatecApplicationPoolBaseName + name;

                    foreach (var siteObj in manager.Sites)
                    {
                        foreach (var application in siteObj.Applications)
                        {
                            if (application.ApplicationPoolName.Equals(appPoolName)) appPoolUsageCount++;
                        }
                    }

                    // only do the following if the application pool is unused AND exists; a committed
                    // manager is read-only, so the pool is removed through a new one
                    if (appPoolUsageCount.Equals(0))
                    using (var poolManager = new ServerManager())
                    {
                        // A null result means the pool is missing, and that case is skipped
                        // without logging.
                        var pool = poolManager.ApplicationPools[appPoolName];
                        if (pool != null)
                        {
                            poolManager.ApplicationPools.Remove(pool);
                            poolManager.CommitChanges();
                            Logger.Info("Successfully uninstalled Application Pool {0}.", appPoolName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the IIS site "Default Web Site" and leaves its pool running, since stopPool is
        /// false; no prefix is involved.
        /// </summary>
        public static void StopDefaultSite()
        {
            StopSite("Default Web Site", false);
        }

        /// <summary>
        /// Removes "Default Web Site" and keeps its pool; if that site is missing, only a warning
        /// is logged.
        /// </summary>
        public static void UninstallDefaultSite()
        {
            UninstallSite("Default Web Site", false);
        }

        #endregion


        #region Network

        /// <summary>
        /// Scans only active TCP listeners for the port. retVal starts true and becomes false on
        /// the first match, so the negated result is true exactly when some listener uses the port,
        /// e.g. port 80 while a site is bound to it.
        /// </summary>
        public static bool IsPortInUse(int port)
        {
            var retVal = true;
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            var tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();

            foreach (IPEndPoint endpoint in tcpConnInfoArray)
            {
                if (endpoint.Port.Equals(port))
                {
                    retVal = false;
                    break;
                }
            }

            return !retVal;
        }

        #endregion
    }
}
