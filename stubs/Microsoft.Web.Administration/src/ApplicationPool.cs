// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An application pool.
    /// </summary>
    public class ApplicationPool : NamedElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
        }

        /// <summary>
        /// The .NET runtime version, e.g. "v4.0".
        /// </summary>
        public string ManagedRuntimeVersion
        {
            get { return (string)Element.Attribute("managedRuntimeVersion"); }
            set { Element.SetAttributeValue("managedRuntimeVersion", value); }
        }

        /// <summary>
        /// Whether the pool starts with the server.
        /// </summary>
        public bool AutoStart
        {
            get { return (bool)Element.Attribute("autoStart"); }
            set { Element.SetAttributeValue("autoStart", value); }
        }
    }
}
