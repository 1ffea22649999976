// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An application of a site.
    /// </summary>
    public class Application
    {
        private readonly XElement _element;

        internal Application(XElement element)
        {
            _element = element;
        }

        /// <summary>
        /// The pool the application runs in.
        /// </summary>
        public string ApplicationPoolName
        {
            get { return (string)_element.Attribute("applicationPool"); }
            set { _element.SetAttributeValue("applicationPool", value); }
        }
    }
}
