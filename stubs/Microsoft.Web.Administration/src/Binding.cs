// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A site binding, e.g. protocol "http" on "127.0.0.1:8080:".
    /// </summary>
    public class Binding
    {
        internal Binding(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        /// <summary>
        /// The protocol, e.g. "http".
        /// </summary>
        public string Protocol
        {
            get { return (string)Element.Attribute("protocol"); }
            set { Element.SetAttributeValue("protocol", value); }
        }

        /// <summary>
        /// Address, port and host name as "ip:port:host".
        /// </summary>
        public string BindingInformation
        {
            get { return (string)Element.Attribute("bindingInformation"); }
            set { Element.SetAttributeValue("bindingInformation", value); }
        }
    }
}
