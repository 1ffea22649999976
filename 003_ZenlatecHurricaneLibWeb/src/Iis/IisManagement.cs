/*
 * Detects, installs and uninstalls IIS on Windows Server releases by combining registry reads with
 * the pkgmgr command-line tool run through cmd.exe. The static constructor builds a table of
 * components keyed by package name. Each component is paired with the value name it has under the
 * IIS components registry key, and per-version lists name the components that must be present. The
 * public entry points map the detected OS to an IIS version and hand off to private overloads.
 * Installation runs the setup command, rechecks the registry, writes any missing components to a
 * text file in the working directory and then runs aspnet_regiis. Every installed check reads the
 * registry afresh, so results reflect changes made by the spawned processes.
 */
using Zenlatec.Hurricane.Lib.Core.Exceptions;
using Zenlatec.Hurricane.Lib.Core.Windows;
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using NLog;

namespace Zenlatec.Hurricane.Lib.Web.Iis
{
    /// <summary>
    /// A bunch of convenient methods for managing IIS.
    /// </summary>
    public static class IisManagement
    {
        /// <summary>
        /// Contains logging methods.
        /// </summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Helper class interally to manage dependencies between components.
        /// </summary>
        private class IisComponent
        {
            /// <summary>
            /// The name to use for IIS in the registry.
            /// </summary>
            public readonly string RegistryName;
            /// <summary>
            /// The name to use for IIS when invoking package management with DISM or OCSetup commands.
            /// </summary>
            public readonly string ComponentName;
            /// <summary>
            /// An array of all parents this component has.
            /// </summary>
            public readonly List<IisComponent> Dependencies;
            /// <summary>
            /// An array of all children this component has.
            /// </summary>
            public readonly List<IisComponent> Children;

            /// <summary>
            /// Stores both names and starts with empty link lists. An empty regName marks a
            /// component that has no registry value, and the installed checks skip such entries
            /// rather than query the registry for them.
            /// </summary>
            public IisComponent(string regName, string compName)
            {
                RegistryName = regName;
                ComponentName = compName;
                Dependencies = new List<IisComponent>();
                Children = new List<IisComponent>();
            }

            /// <summary>
            /// Links this component to a parent in both directions: the parent goes into
            /// Dependencies and this component into the parent's Children. A null parent is
            /// ignored. Adding the same parent twice stores it twice, since neither list checks for
            /// duplicates.
            /// </summary>
            public void AddDependency(IisComponent parent)
            {
                if (parent == null) return;
                Dependencies.Add(parent);
                parent.Children.Add(this);
            }
        }
        /// <summary>
        /// Dictionary of all IIS components that can be installed or uninstalled.
        /// </summary>
        private static readonly Dictionary<string, IisComponent> AllComponents;
        /// <summary>
        /// A list of all components that Iis 7+ needs to be installed on the system.
        /// </summary>
        private static readonly List<string> Iis7RequiredComponents;
        /// <summary>
        /// A list of all components that Iis 8+ needs to be installed on the system.
        /// </summary>
        private static readonly List<string> Iis8RequiredComponents;

        /// <summary>
        /// Populate the allComponents and required component dictionaries.
        /// </summary>
        static IisManagement()
        {
            // Entries are added parents first, because each AddDependency call indexes the
            // dictionary by its parent's key. Moving a child above its parent would throw
            // KeyNotFoundException inside the static constructor, and every later use of the class
            // would then fail with TypeInitializationException.
            AllComponents = new Dictionary<string, IisComponent>();
            // The root node has an empty registry name, so it is never queried; the four WAS
            // entries below hang directly off it.
            AllComponents["AllComponents"] = new IisComponent("", "AllComponents");

            AllComponents["WAS-WindowsActivationService"] = new IisComponent("", "WAS-WindowsActivationService");
            AllComponents["WAS-WindowsActivationService"].AddDependency(AllComponents["AllComponents"]);

            AllComponents["WAS-ProcessModel"] = new IisComponent("ProcessModel", "WAS-ProcessModel");
            AllComponents["WAS-ProcessModel"].AddDependency(AllComponents["AllComponents"]);

            AllComponents["WAS-NetFxEnvironment"] = new IisComponent("NetFxEnvironment", "WAS-NetFxEnvironment");
            AllComponents["WAS-NetFxEnvironment"].AddDependency(AllComponents["AllComponents"]);

            AllComponents["WAS-ConfigurationAPI"] = new IisComponent("", "WAS-ConfigurationAPI");
            AllComponents["WAS-ConfigurationAPI"].AddDependency(AllComponents["AllComponents"]);

            // The web server role depends on all four WAS entries, so its Dependencies list holds
            // four items while each WAS entry lists it as a child.
            AllComponents["IIS-WebServerRole"] = new IisComponent("", "IIS-WebServerRole");
            AllComponents["IIS-WebServerRole"].AddDependency(AllComponents["WAS-WindowsActivationService"]);
            AllComponents["IIS-WebServerRole"].AddDependency(AllComponents["WAS-ProcessModel"]);
            AllComponents["IIS-WebServerRole"].AddDependency(AllComponents["WAS-NetFxEnvironment"]);
            AllComponents["IIS-WebServerRole"].AddDependency(AllComponents["WAS-ConfigurationAPI"]);

            AllComponents["IIS-WebServer"] = new IisComponent("", "IIS-WebServer");
            AllComponents["IIS-WebServer"].AddDependency(AllComponents["IIS-WebServerRole"]);

            AllComponents["IIS-WebServerManagementTools"] = new IisComponent("", "IIS-WebServerManagementTools");
            AllComponents["IIS-WebServerManagementTools"].AddDependency(AllComponents["IIS-WebServer"]);

            AllComponents["IIS-ManagementConsole"] = new IisComponent("ManagementConsole", "IIS-ManagementConsole");
            AllComponents["IIS-ManagementConsole"].AddDependency(AllComponents["IIS-WebServerManagementTools"]);

            AllComponents["IIS-ManagementScriptingTools"] = new IisComponent("ManagementScriptingTools", "IIS-ManagementScriptingTools");
            AllComponents["IIS-ManagementScriptingTools"].AddDependency(AllComponents["IIS-WebServerManagementTools"]);
            
            AllComponents["IIS-ManagementService"] = new IisComponent("", "IIS-ManagementService");
            AllComponents["IIS-ManagementService"].AddDependency(AllComponents["IIS-WebServerManagementTools"]);

            AllComponents["IIS-IIS6ManagementCompatibility"] = new IisComponent("", "IIS-IIS6ManagementCompatibility");
            AllComponents["IIS-IIS6ManagementCompatibility"].AddDependency(AllComponents["IIS-WebServerManagementTools"]);

            // Grouping nodes such as CommonHttpFeatures, HealthAndDiagnostics, Performance,
            // Security and ApplicationDevelopment carry an empty registry name, so only their leaf
            // children are checked in the registry.
            AllComponents["IIS-CommonHttpFeatures"] = new IisComponent("", "IIS-CommonHttpFeatures");
            AllComponents["IIS-CommonHttpFeatures"].AddDependency(AllComponents["IIS-WebServer"]);

            AllComponents["IIS-StaticContent"] = new IisComponent("StaticContent", "IIS-StaticContent");
            AllComponents["IIS-StaticContent"].AddDependency(AllComponents["IIS-CommonHttpFeatures"]);

            AllComponents["IIS-DefaultDocument"] = new IisComponent("DefaultDocument", "IIS-DefaultDocument");
            AllComponents["IIS-DefaultDocument"].AddDependency(AllComponents["IIS-CommonHttpFeatures"]);

            // Dictionary key and registry name differ here: the registry value is read as
            // DirectoryBrowse, not DirectoryBrowsing.
            AllComponents["IIS-DirectoryBrowsing"] = new IisComponent("DirectoryBrowse", "IIS-DirectoryBrowsing");
            AllComponents["IIS-DirectoryBrowsing"].AddDependency(AllComponents["IIS-CommonHttpFeatures"]);

            AllComponents["IIS-HttpErrors"] = new IisComponent("HttpErrors", "IIS-HttpErrors");
            AllComponents["IIS-HttpErrors"].AddDependency(AllComponents["IIS-CommonHttpFeatures"]);

            AllComponents["IIS-HttpRedirect"] = new IisComponent("HttpRedirect", "IIS-HttpRedirect");
            AllComponents["IIS-HttpRedirect"].AddDependency(AllComponents["IIS-CommonHttpFeatures"]);

            AllComponents["IIS-WebDAV"] = new IisComponent("WebDAV", "IIS-WebDAV");
            AllComponents["IIS-WebDAV"].AddDependency(AllComponents["IIS-CommonHttpFeatures"]);

            AllComponents["IIS-HealthAndDiagnostics"] = new IisComponent("", "IIS-HealthAndDiagnostics");
            AllComponents["IIS-HealthAndDiagnostics"].AddDependency(AllComponents["IIS-WebServer"]);

            AllComponents["IIS-HttpLogging"] = new IisComponent("HttpLogging", "IIS-HttpLogging");
            AllComponents["IIS-HttpLogging"].AddDependency(AllComponents["IIS-HealthAndDiagnostics"]);

            AllComponents["IIS-LoggingLibraries"] = new IisComponent("LoggingLibraries", "IIS-LoggingLibraries");
            AllComponents["IIS-LoggingLibraries"].AddDependency(AllComponents["IIS-HealthAndDiagnostics"]);

            AllComponents["IIS-RequestMonitor"] = new IisComponent("RequestMonitor", "IIS-RequestMonitor");
            AllComponents["IIS-RequestMonitor"].AddDependency(AllComponents["IIS-HealthAndDiagnostics"]);

            AllComponents["IIS-HttpTracing"] = new IisComponent("HttpTracing", "IIS-HttpTracing");
            AllComponents["IIS-HttpTracing"].AddDependency(AllComponents["IIS-HealthAndDiagnostics"]);

            AllComponents["IIS-CustomLogging"] = new IisComponent("CustomLogging", "IIS-CustomLogging");
            AllComponents["IIS-CustomLogging"].AddDependency(AllComponents["IIS-HealthAndDiagnostics"]);

            AllComponents["IIS-ODBCLogging"] = new IisComponent("ODBCLogging", "IIS-ODBCLogging");
            AllComponents["IIS-ODBCLogging"].AddDependency(AllComponents["IIS-HealthAndDiagnostics"]);

            AllComponents["IIS-Performance"] = new IisComponent("", "IIS-Performance");
            AllComponents["IIS-Performance"].AddDependency(AllComponents["IIS-WebServer"]);

            AllComponents["IIS-HttpCompressionStatic"] = new IisComponent("HttpCompressionStatic", "IIS-HttpCompressionStatic");
            AllComponents["IIS-HttpCompressionStatic"].AddDependency(AllComponents["IIS-Performance"]);

            AllComponents["IIS-HttpCompressionDynamic"] = new IisComponent("HttpCompressionDynamic",
                "IIS-HttpCompressionDynamic");
            AllComponents["IIS-HttpCompressionDynamic"].AddDependency(AllComponents["IIS-Performance"]);

            AllComponents["IIS-Security"] = new IisComponent("", "IIS-Security");
            AllComponents["IIS-Security"].AddDependency(AllComponents["IIS-WebServer"]);

            AllComponents["IIS-BasicAuthentication"] = new IisComponent("BasicAuthentication",
                "IIS-BasicAuthentication");
            AllComponents["IIS-BasicAuthentication"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-WindowsAuthentication"] = new IisComponent("WindowsAuthentication",
                "IIS-WindowsAuthentication");
            AllComponents["IIS-WindowsAuthentication"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-DigestAuthentication"] = new IisComponent("DigestAuthentication",
                "IIS-DigestAuthentication");
            AllComponents["IIS-DigestAuthentication"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-UrlAuthentication"] = new IisComponent("UrlAuthentication", "IIS-UrlAuthentication");
            AllComponents["IIS-UrlAuthentication"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-ClientCertificateMappingAuthentication"] = new IisComponent("ClientCertificateMappingAuthentication", "IIS-ClientCertificateMappingAuthentication");
            AllComponents["IIS-ClientCertificateMappingAuthentication"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-IISCertificateMappingAuthentication"] = new IisComponent("IISCertificateMappingAuthentication", "IIS-IISCertificateMappingAuthentication");
            AllComponents["IIS-IISCertificateMappingAuthentication"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-RequestFiltering"] = new IisComponent("RequestFiltering", "IIS-RequestFiltering");
            AllComponents["IIS-RequestFiltering"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-IPSecurity"] = new IisComponent("IPSecurity", "IIS-IPSecurity");
            AllComponents["IIS-IPSecurity"].AddDependency(AllComponents["IIS-Security"]);

            AllComponents["IIS-ApplicationDevelopment"] = new IisComponent("", "IIS-ApplicationDevelopment");
            AllComponents["IIS-ApplicationDevelopment"].AddDependency(AllComponents["IIS-WebServer"]);

            // NetFxExtensibility has two parents, ApplicationDevelopment and RequestFiltering from
            // the Security branch, so RequestFiltering has to be defined before this line.
            AllComponents["IIS-NetFxExtensibility"] = new IisComponent("NetFxExtensibility", "IIS-NetFxExtensibility");
            AllComponents["IIS-NetFxExtensibility"].AddDependency(AllComponents["IIS-ApplicationDevelopment"]);
            AllComponents["IIS-NetFxExtensibility"].AddDependency(AllComponents["IIS-RequestFiltering"]);

            AllComponents["IIS-CGI"] = new IisComponent("CGI", "IIS-CGI");
            AllComponents["IIS-CGI"].AddDependency(AllComponents["IIS-ApplicationDevelopment"]);

            AllComponents["IIS-ISAPIExtensions"] = new IisComponent("ISAPIExtensions", "IIS-ISAPIExtensions");
            AllComponents["IIS-ISAPIExtensions"].AddDependency(AllComponents["IIS-ApplicationDevelopment"]);

            AllComponents["IIS-ISAPIFilter"] = new IisComponent("ISAPIFilter", "IIS-ISAPIFilter");
            AllComponents["IIS-ISAPIFilter"].AddDependency(AllComponents["IIS-ApplicationDevelopment"]);

            // Another spelling difference: the registry value name is ServerSideInclude, singular,
            // while the package name ends in Includes.
            AllComponents["IIS-ServerSideIncludes"] = new IisComponent("ServerSideInclude", "IIS-ServerSideIncludes");
            AllComponents["IIS-ServerSideIncludes"].AddDependency(AllComponents["IIS-ApplicationDevelopment"]);

            // ASP depends on ISAPIExtensions as well as on its group, so ISAPIExtensions must
            // already be in the dictionary, which is why it is defined a few lines above.
            AllComponents["IIS-ASP"] = new IisComponent("ASP", "IIS-ASP");
            AllComponents["IIS-ASP"].AddDependency(AllComponents["IIS-ApplicationDevelopment"]);
            AllComponents["IIS-ASP"].AddDependency(AllComponents["IIS-RequestFiltering"]);
            AllComponents["IIS-ASP"].AddDependency(AllComponents["IIS-ISAPIExtensions"]);

            // ASPNET has six parents, the most of any entry, drawing on DefaultDocument,
            // NetFxExtensibility and both ISAPI entries defined earlier in this constructor.
            AllComponents["IIS-ASPNET"] = new IisComponent("ASPNET", "IIS-ASPNET");
            AllComponents["IIS-ASPNET"].AddDependency(AllComponents["IIS-ApplicationDevelopment"]);
            AllComponents["IIS-ASPNET"].AddDependency(AllComponents["IIS-RequestFiltering"]);
            AllComponents["IIS-ASPNET"].AddDependency(AllComponents["IIS-DefaultDocument"]);
            AllComponents["IIS-ASPNET"].AddDependency(AllComponents["IIS-NetFxExtensibility"]);
            AllComponents["IIS-ASPNET"].AddDependency(AllComponents["IIS-ISAPIExtensions"]);
            AllComponents["IIS-ASPNET"].AddDependency(AllComponents["IIS-ISAPIFilter"]);

            // Initialize the Lists of requirements for IIS7 and IIS8/10
            Iis7RequiredComponents = new List<string>
            {
                "WAS-ProcessModel",
                "WAS-NetFxEnvironment",
                "IIS-ManagementConsole",
                "IIS-ManagementScriptingTools",
                "IIS-ManagementService",
                "IIS-StaticContent",
                "IIS-DefaultDocument",
                "IIS-DirectoryBrowsing",
                "IIS-HttpErrors",
                "IIS-HttpRedirect",
                "IIS-HttpLogging",
                "IIS-LoggingLibraries",
                "IIS-RequestMonitor",
                "IIS-HttpTracing",
                "IIS-HttpCompressionStatic",
                "IIS-HttpCompressionDynamic",
                "IIS-ClientCertificateMappingAuthentication",
                "IIS-IISCertificateMappingAuthentication",
                "IIS-RequestFiltering",
                "IIS-IPSecurity",
                "IIS-NetFxExtensibility",
                "IIS-ISAPIExtensions",
                "IIS-ISAPIFilter",
                "IIS-ServerSideIncludes",
                "IIS-ASP",
                "IIS-ASPNET"
            };

            // The IIS 8 list is the IIS 7 list minus WAS-NetFxEnvironment, IIS-NetFxExtensibility
            // and IIS-ASPNET, giving 23 names against 26. Every name in both lists is a key
            // defined above, so the indexer lookups in the installed checks find an entry. Because
            // IIS-ManagementService has an empty registry name, 22 and 25 registry values are
            // actually checked.
            Iis8RequiredComponents = new List<string>
            {
                "WAS-ProcessModel",
                "IIS-ManagementConsole",
                "IIS-ManagementScriptingTools",
                "IIS-ManagementService",
                "IIS-StaticContent",
                "IIS-DefaultDocument",
                "IIS-DirectoryBrowsing",
                "IIS-HttpErrors",
                "IIS-HttpRedirect",
                "IIS-HttpLogging",
                "IIS-LoggingLibraries",
                "IIS-RequestMonitor",
                "IIS-HttpTracing",
                "IIS-HttpCompressionStatic",
                "IIS-HttpCompressionDynamic",
                "IIS-ClientCertificateMappingAuthentication",
                "IIS-IISCertificateMappingAuthentication",
                "IIS-RequestFiltering",
                "IIS-IPSecurity",
                "IIS-ISAPIExtensions",
                "IIS-ISAPIFilter",
                "IIS-ServerSideIncludes",
                "IIS-ASP"
            };
        }

        /// <summary>
        /// Returns the command to use to configure IIS.
        /// </summary>
        /// <param name="version">The version of IIS to check for on the system.</param>
        /// <param name="uninstall">If we should uninstall the specified Iis version.</param>
        /// <returns>An empty string or a string to use to configure IIS.</returns>
        /// <remarks>Currently unsupported OSs will return an empty string.</remarks>
        private static string GetIisSetupCmd(IisVersion version, bool uninstall = false)
        {
            // The string becomes the Arguments for cmd.exe. /C runs the rest and exits, and start
            // /w waits for pkgmgr to finish, so a WaitForExit on cmd.exe also covers pkgmgr. The
            // flag after pkgmgr depends on uninstall, and the semicolon-separated package list
            // follows it with no space.
            string setup = "/C start /w pkgmgr ";
            setup += uninstall ? "/uu:" : "/iu:";
            // Each supported version appends a fixed package list. For example, Iis8 with
            // uninstall false yields /C start /w pkgmgr /iu: followed by the IIS 8 names and then
            // /norestart.
            switch (version)
            {
                case IisVersion.Iis7:
                // This list also names packages such as IIS-Metabase, IIS-WMICompatibility,
                // IIS-LegacyScripts and IIS-LegacySnapIn that have no entry in AllComponents, so
                // their presence is not checked afterwards.
                setup += "IIS-WebServerRole;IIS-WebServer;IIS-CommonHttpFeatures;" +
                         "IIS-StaticContent;IIS-DefaultDocument;IIS-DirectoryBrowsing;" +
                         "IIS-HttpErrors;IIS-HttpRedirect;IIS-ApplicationDevelopment;" +
                         "IIS-ASPNET;IIS-NetFxExtensibility;IIS-ASP;IIS-ISAPIExtensions;" +
                         "IIS-ISAPIFilter;IIS-ServerSideIncludes;IIS-HealthAndDiagnostics;" +
                         "IIS-HttpLogging;IIS-LoggingLibraries;IIS-RequestMonitor;IIS-HttpTracing;" +
                         "IIS-Security;IIS-ClientCertificateMappingAuthentication;" +
                         "IIS-IISCertificateMappingAuthentication;IIS-RequestFiltering;IIS-IPSecurity;" +
                         "IIS-Performance;IIS-HttpCompressionStatic;IIS-HttpCompressionDynamic;" +
                         "IIS-WebServerManagementTools;IIS-ManagementConsole;IIS-ManagementScriptingTools;" +
                         "IIS-ManagementService;IIS-IIS6ManagementCompatibility;IIS-Metabase;IIS-WMICompatibility;" +
                         "IIS-LegacyScripts;IIS-LegacySnapIn;WAS-WindowsActivationService;WAS-ProcessModel;" +
                         "WAS-NetFxEnvironment;WAS-ConfigurationAPI";
                    break;
                case IisVersion.Iis8:
                    // Unlike the IIS 7 list, this one leaves out IIS-ASPNET,
                    // IIS-NetFxExtensibility and WAS-NetFxEnvironment, matching the shorter
                    // Iis8RequiredComponents list.
                    setup +=
                        "IIS-WebServerRole;IIS-WebServer;IIS-CommonHttpFeatures;IIS-StaticContent;IIS-DefaultDocument;" +
                        "IIS-DirectoryBrowsing;IIS-HttpErrors;IIS-HttpRedirect;IIS-ApplicationDevelopment;" +
                        "IIS-ASP;IIS-ISAPIExtensions;IIS-ISAPIFilter;IIS-ServerSideIncludes;" +
                        "IIS-HealthAndDiagnostics;IIS-HttpLogging;IIS-LoggingLibraries;IIS-RequestMonitor;" +
                        "IIS-HttpTracing;IIS-Security;IIS-ClientCertificateMappingAuthentication;" +
                        "IIS-IISCertificateMappingAuthentication;IIS-RequestFiltering;IIS-IPSecurity;IIS-Performance;" +
                        "IIS-HttpCompressionStatic;IIS-HttpCompressionDynamic;IIS-WebServerManagementTools;" +
                        "IIS-ManagementConsole;IIS-ManagementScriptingTools;IIS-ManagementService;" +
                        "IIS-IIS6ManagementCompatibility;IIS-Metabase;IIS-WMICompatibility;IIS-LegacyScripts;" +
                        "IIS-LegacySnapIn;WAS-WindowsActivationService;WAS-ProcessModel;WAS-ConfigurationAPI";
                    break;
                default:
                    // Any other version returns early, without the /norestart suffix. InstallIis
                    // tests the Length of the result and starts no process when it is empty.
                    // UninstallIis never gets here for such a version, because IsIisInstalled
                    // returns false first and it exits early.
                    return string.Empty;
            }
            // The /norestart switch keeps pkgmgr from rebooting the machine, so the caller can
            // recheck the registry right after the process ends.
            setup += " /norestart";
            return setup;
        }

        /// <summary>
        /// Checks to see if IIS is installed for current version of Windows.
        /// </summary>
        /// <returns>True if it is installed, false otherwise.</returns>

        public static bool IsIisInstalled()
        {
            // The OS decides which IIS version is checked: Server 2008 and 2008 R2 map to IIS 7,
            // and Server 2012 and 2012 R2 map to IIS 8.
            SupportedOs clientOs = WindowsInfo.GetWindowsVersion();
            var needsInstall = false;
            switch (clientOs)
            {
                case SupportedOs.Server2008:
                case SupportedOs.Server2008R2:
                    needsInstall = IsIisInstalled(IisVersion.Iis7);
                    break;
                case SupportedOs.Server2012:
                case SupportedOs.Server2012R2:
                    needsInstall = IsIisInstalled(IisVersion.Iis8);
                    break;
            }
            // needsInstall carries the overload's result unchanged, so true here means the version
            // and required components were found; any OS value outside the four cases leaves it
            // false.
            return needsInstall;
        }

        /// <summary>
        /// Installs IIS for the current version of Windows.
        /// </summary>
        /// <returns>An enum representing the result.</returns>
        /// <remarks>On unsupported OSs, IisInstallResult::UnsupportedOs will be returned.</remarks>
        public static IisInstallResult InstallIis()
        {
            // Uses the same OS-to-version mapping as IsIisInstalled. An OS outside the four server
            // releases returns UnsupportedOs without touching the registry or starting any
            // process.
            SupportedOs clientOs = WindowsInfo.GetWindowsVersion();
            switch (clientOs)
            {
                case SupportedOs.Server2008:
                case SupportedOs.Server2008R2:
                    return InstallIis(IisVersion.Iis7);
                case SupportedOs.Server2012:
                case SupportedOs.Server2012R2:
                    return InstallIis(IisVersion.Iis8);
            }
            return IisInstallResult.UnsupportedOs;
        }

        /// <summary>
        /// Uninstalls IIS for the current version of Windows.
        /// </summary>
        /// <returns>True on success, false otherwise.</returns>
        public static bool UninstallIis()
        {
            // Same OS mapping again. For an unmapped OS nothing is run and false is returned,
            // whereas a mapped OS without IIS gets true from the overload.
            SupportedOs clientOs = WindowsInfo.GetWindowsVersion();
            var result = false;
            switch (clientOs)
            {
                case SupportedOs.Server2008:
                case SupportedOs.Server2008R2:
                    result = UninstallIis(IisVersion.Iis7);
                    break;
                case SupportedOs.Server2012:
                case SupportedOs.Server2012R2:
                    result = UninstallIis(IisVersion.Iis8);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Checks to see if IIS is installed for the current version of Windows and the specified version of IIS.
        /// </summary>
        /// <param name="ver">The version of IIS to check for on the system.</param>
        /// <returns>True if it is installed, false otherwise.</returns>
        /// <remarks>Currently unsupported OSs will return false.</remarks>
        private static bool IsIisInstalled(IisVersion ver)
        {
            // Every registry read, including the per-component ones, sits inside this try, so any
            // failure becomes false with a warning rather than an exception for the caller.
            try
            {
                // MajorVersion is read as an int from the base InetStp key; a missing key or value
                // raises the registry exceptions caught below.
                var version =
                    HurricaneRegistry.GetValue<int>(IisRegistry.IisRegPath, "MajorVersion");
                List<string> requiredComponents;
                switch (ver)
                {
                    case IisVersion.Iis7:
                        // Iis7 accepts only a major version of exactly 7.
                        if (version != 7)
                        {
                            return false;
                        }
                        requiredComponents = Iis7RequiredComponents;
                        break;
                    case IisVersion.Iis8:
                        // Iis8 accepts a major version of 8 or 10, and both are checked against
                        // the IIS 8 list. Any other number, such as 7, counts as not installed for
                        // this version.
                        switch (version)
                        {
                            case 8: // For Server 2012 & 2012 R2
                            case 10: // For Server 2016
                                requiredComponents = Iis8RequiredComponents;
                                break;
                            default:
                                return false;
                        }
                        break;
                    default:
                        return false;
                }
                // Only need to check for components with a stored name in the registry
                // Otherwise it would eat up to 10ms on the DISM command.
                foreach (var needed in requiredComponents)
                {
                    // Use this check instead of a try catch around a KeyNotFoundException.
                    if (AllComponents[needed].RegistryName != string.Empty &&
                        !IisRegistry.IsIisComponentInstalled(AllComponents[needed].RegistryName))
                    {
                        // The first required component whose registry value is not 1 ends the
                        // check with false. IsIisComponentInstalled logs a missing key or value
                        // and returns false instead of throwing, so those cases end here rather
                        // than in the catch blocks below.
                        return false;
                    }
                }
            }
            catch (RegistryMissingKeyException mke)
            {
                Logger.WarnException("Unable to fetch IIS version information due to missing registry key.", mke);
                return false;
            }
            catch (RegistryMissingAttributeException mae)
            {
                Logger.WarnException("Unable to fetch IIS version information due to missing registry attribute.",
                    mae);
                return false;
            }
            catch (Exception e)
            {
                // The general catch covers any other failure, including exceptions from
                // IsIisComponentInstalled other than the two registry exceptions it handles
                // itself.
                Logger.WarnException("Unknown exception encountered while fetching IIS version information.", e);
                return false;
            }
            // Reached only when the major version matched and every checked component reported 1.
            return true;
        }

        /// <summary>
        /// Installs IIS for the current version of Windows and specified version of IIS.
        /// </summary>
        /// <param name="ver">The version of IIS to check for on the system.</param>
        /// <returns>An enum representing the result.</returns>
        private static IisInstallResult InstallIis(IisVersion ver)
        {
            // Setup runs only when the first check fails. The diagnostic file handling, the
            // recheck and the ASP registration happen on every call, including when IIS was
            // already present.
            Logger.Debug("Attempting to install IIS version {0}.", ver.ToString());
            try
            {
                if (!IsIisInstalled(ver))
                {
                    var setup = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = "cmd.exe",
                        Arguments = GetIisSetupCmd(ver)
                    };
                    // GetIisSetupCmd returns an empty argument string for an unsupported version,
                    // and then no process is started.
                    if (setup.Arguments.Length > 0)
                    {
                        Logger.Info("Configuring IIS via command line.");
                        // Process.Start can return null, hence the check. WaitForExit blocks until
                        // cmd.exe ends, which, through start /w, is after pkgmgr ends.
                        using (var iisProc = Process.Start(setup))
                        if (iisProc != null) iisProc.WaitForExit();
                    }
                }
                // Remove the old diagnostic file if it exists.
                File.Delete("iis_missing_modules.txt");
                // When the recheck still fails, the missing components are collected and written
                // out. The file name is relative to the current working directory, and the
                // File.Delete above does not throw when the file is absent.
                if (!IsIisInstalled(ver))
                {
                    List<string> requiredComponents;
                    // This switch repeats the one in IsIisInstalled; the default branch returns
                    // Failure before any file is written.
                    switch (ver)
                    {
                        case IisVersion.Iis7:
                            requiredComponents = Iis7RequiredComponents;
                            break;
                        case IisVersion.Iis8:
                            requiredComponents = Iis8RequiredComponents;
                            break;
                        default:
                            return IisInstallResult.Failure;
                    }
                    List<string> missingComponents = new List<string>();
                    foreach (var needed in requiredComponents)
                    {
                        // Use this check instead of a try catch around a KeyNotFoundException.
                        if (AllComponents[needed].RegistryName != "" &&
                            !IisRegistry.IsIisComponentInstalled(AllComponents[needed].RegistryName))
                        {
                            // The registry name, not the dictionary key, is recorded, so entries
                            // appear as StaticContent rather than IIS-StaticContent, for example.
                            missingComponents.Add(AllComponents[needed].RegistryName);
                        }
                    }
                    // Dump into iis_missing_modules.txt.
                    using (StreamWriter sw = new StreamWriter("iis_missing_modules.txt", false))
                    {
                        // The writer is opened with append false, so the file holds only this
                        // call's results. If nothing is missing, for example because only the
                        // major version failed the check, the file is created empty.
                        foreach (string comp in missingComponents)
                        {
                            sw.WriteLine(comp);
                            Logger.Warn("The IIS component {0} is not installed but should be!", comp);
                        }
                    }
                }
                // Ensure that ASP is registered.
                if (IsIisInstalled(ver) && RegisterAsp())
                {
                    // Success needs both a passing third installed check and a true from
                    // RegisterAsp. Because && short-circuits, RegisterAsp runs only when the check
                    // passes.
                    Logger.Info("Successfully installed IIS version {0}, or it was already installed.", ver.ToString());
                    return IisInstallResult.Success;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the file writes or the process start, is
                // logged and reported as Failure rather than rethrown.
                Logger.WarnException("Unexpected error encountered while trying to install IIS.", e);
            }
            // Reached when the catch ran, or when either the final check or RegisterAsp returned
            // false.
            return IisInstallResult.Failure;
        }

        /// <summary>
        /// Uninstalls IIS for the current version of Windows and specified version of IIS.
        /// </summary>
        /// <param name="ver">The version of IIS to check for on the system.</param>
        /// <returns>True on success, false otherwise.</returns>
        private static bool UninstallIis(IisVersion ver)
        {
            // Nothing to remove counts as success: when the installed check fails, true is
            // returned without starting a process.
            Logger.Debug("Attempting to uninstall IIS version {0}.", ver.ToString());
            if (!IsIisInstalled(ver))
            {
                Logger.Warn("Unable to uninstall IIS version {0} since it is not installed.", ver.ToString());
                return true;
            }
            // Same cmd.exe and pkgmgr invocation as install, with the uninstall flag chosen by
            // passing true.
            var setup = new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "cmd.exe",
                Arguments = GetIisSetupCmd(ver, true)
            };
            Logger.Info("Configuring IIS via command line.");
            // The using block disposes the process handle after WaitForExit returns, which,
            // through start /w, comes after pkgmgr ends.
            using (var uninstallProc = Process.Start(setup)) uninstallProc.WaitForExit();
            // Success is judged by rereading the registry: a failed installed check after the
            // command counts as uninstalled, whatever the exit code of cmd.exe was.
            var success = !IsIisInstalled(ver);
            if (success)
            {
                Logger.Info("Successfully uninstalled IIS version {0}.", ver.ToString());
            }
            return success;
        }

        /// <summary>
        /// Registers ASP with the OS.
        /// </summary>
        /// <returns>True on success, false otherwise.</returns>
        private static bool RegisterAsp()
        {
            // success starts false and becomes true only after aspnet_regiis has been started and
            // waited on. A missing windir variable or a missing executable therefore returns false
            // without logging a warning.
            Logger.Debug("Attempting to register ASP with the OS.");
            bool success = false;
            try
            {
                // Arguments is set now, but FileName only once the executable is known to exist.
                var reg = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = "-ir"
                };
                var windir = Environment.GetEnvironmentVariable("windir");
                if (windir != null)
                {
                    // Check if we are in a 64-bit OS
                    var regPath = Path.Combine(windir,
                        WindowsInfo.Is64BitOperatingSystem()
                            ? @"Microsoft.NET\Framework64\v4.0.30319\aspnet_regiis.exe"
                            : @"Microsoft.NET\Framework\v4.0.30319\aspnet_regiis.exe");
                    // On a 64-bit OS the Framework64 folder is used, otherwise Framework, both
                    // under the v4.0.30319 directory below windir. If the file is not there,
                    // nothing is started.
                    if (System.IO.File.Exists(regPath))
                    {
                        reg.FileName = regPath;
                        // The exit code of aspnet_regiis is not read, so any run that starts and
                        // ends is logged and reported as success.
                        using (var regProc = Process.Start(reg)) regProc.WaitForExit();
                        Logger.Info("Successfully registered ASP with the OS.");
                        success = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WarnException("Unexpected error encountered while trying to register ASP with the OS.", e);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns various results that can be returned by this class's InstallIis method.
        /// </summary>
        public enum IisInstallResult
        {
            /// <summary>
            /// Members take the implicit values 0, 1 and 2 in declaration order, so reordering them
            /// would change their underlying numbers.
            /// </summary>
            Success,
            Failure,
            UnsupportedOs
        }

    }
}
