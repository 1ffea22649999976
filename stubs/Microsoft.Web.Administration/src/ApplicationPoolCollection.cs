// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The application pools.
    /// </summary>
    public class ApplicationPoolCollection : NamedElementCollection<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement parent) : base(parent, e => new ApplicationPool(e))
        {
        }

        /// <summary>
        /// Adds a stopped pool that starts with the server.
        /// </summary>
        public ApplicationPool Add(string name)
        {
            return AddElement(new XElement("add", new XAttribute("name", name), new XAttribute("autoStart", true)));
        }
    }
}
