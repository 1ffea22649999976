// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A view of applicationHost.config, read when made; CommitChanges writes it back.
    /// </summary>
    public class ServerManager : IDisposable
    {
        private readonly XDocument _document;
        private bool _committed;

        /// <summary>
        /// Reads the configuration as last committed.
        /// </summary>
        public ServerManager()
        {
            _document = Load();
            Sites = new SiteCollection(_document.Root.Element("sites"));
            ApplicationPools = new ApplicationPoolCollection(_document.Root.Element("applicationPools"));
        }

        /// <summary>
        /// The web sites.
        /// </summary>
        public SiteCollection Sites { get; private set; }

        /// <summary>
        /// The application pools.
        /// </summary>
        public ApplicationPoolCollection ApplicationPools { get; private set; }

        /// <summary>
        /// Writes every change made through this manager, once: as in IIS, the configuration is
        /// read-only after that, and a new manager is needed to change it again.
        /// </summary>
        public void CommitChanges()
        {
            if (_committed)
            {
                throw new InvalidOperationException("The configuration was committed already and is read-only; use a new ServerManager.");
            }
            Save(_document);
            _committed = true;
        }

        /// <summary>
        /// The server-wide configuration sections.
        /// </summary>
        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(_document.Root.Element("sections"), string.Empty);
        }

        /// <summary>
        /// The configuration sections of one site.
        /// </summary>
        public Configuration GetWebConfiguration(string siteName)
        {
            return new Configuration(_document.Root.Element("sections"), siteName);
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        private static string ConfigPath
        {
            get
            {
                var windir = Environment.GetEnvironmentVariable("windir");
                if (string.IsNullOrEmpty(windir))
                {
                    throw new InvalidOperationException("windir is not set.");
                }
                return Path.Combine(windir, "System32", "inetsrv", "config", "applicationHost.config");
            }
        }

        internal static XDocument Load()
        {
            if (File.Exists(ConfigPath))
            {
                return XDocument.Load(ConfigPath);
            }
            return new XDocument(new XElement("configuration",
                new XElement("applicationPools"), new XElement("sites"), new XElement("sections")));
        }

        internal static void Save(XDocument document)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            document.Save(ConfigPath);
        }
    }
}
