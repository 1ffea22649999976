// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A web site.
    /// </summary>
    public class Site : NamedElement
    {
        internal Site(XElement element) : base(element)
        {
        }

        /// <summary>
        /// The site's applications; the first is its root.
        /// </summary>
        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element); }
        }

        /// <summary>
        /// The site's bindings.
        /// </summary>
        public BindingCollection Bindings
        {
            get { return new BindingCollection(Element.Element("bindings")); }
        }

        /// <summary>
        /// Whether the site starts with the server.
        /// </summary>
        public bool ServerAutoStart
        {
            get { return (bool)Element.Attribute("serverAutoStart"); }
            set { Element.SetAttributeValue("serverAutoStart", value); }
        }
    }
}
