// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The web sites.
    /// </summary>
    public class SiteCollection : NamedElementCollection<Site>
    {
        internal SiteCollection(XElement parent) : base(parent, e => new Site(e))
        {
        }

        /// <summary>
        /// Adds a stopped site with one binding and a root application in DefaultAppPool.
        /// </summary>
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            return AddElement(new XElement("site", new XAttribute("name", name), new XAttribute("serverAutoStart", true),
                new XElement("application", new XAttribute("path", "/"), new XAttribute("applicationPool", "DefaultAppPool"),
                    new XAttribute("physicalPath", physicalPath)),
                new XElement("bindings", new XElement("binding", new XAttribute("protocol", bindingProtocol),
                    new XAttribute("bindingInformation", bindingInformation)))));
        }
    }
}
