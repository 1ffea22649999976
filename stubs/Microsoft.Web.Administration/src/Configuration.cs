// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The configuration sections of the server (location "") or of one site.
    /// </summary>
    public class Configuration
    {
        private readonly XElement _sections;
        private readonly string _location;

        internal Configuration(XElement sections, string location)
        {
            _sections = sections;
            _location = location;
        }

        /// <summary>
        /// The section at that path, e.g. "system.webServer/security/authentication/basicAuthentication".
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath)
        {
            var section = _sections.Elements("section").FirstOrDefault(e =>
                (string)e.Attribute("path") == sectionPath && (string)e.Attribute("location") == _location);
            if (section == null)
            {
                section = new XElement("section", new XAttribute("path", sectionPath), new XAttribute("location", _location));
                _sections.Add(section);
            }
            return new ConfigurationSection(section);
        }
    }
}
