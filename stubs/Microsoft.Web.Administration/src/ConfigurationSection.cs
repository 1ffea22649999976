// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// One configuration section; its attributes and metadata are kept as XML attributes.
    /// </summary>
    public class ConfigurationSection
    {
        private readonly XElement _element;

        internal ConfigurationSection(XElement element)
        {
            _element = element;
        }

        /// <summary>
        /// Sets metadata such as overrideMode.
        /// </summary>
        public void SetMetadata(string metadataType, object value)
        {
            _element.SetAttributeValue(metadataType, value);
        }

        /// <summary>
        /// Sets an attribute such as enabled.
        /// </summary>
        public void SetAttributeValue(string attributeName, object value)
        {
            _element.SetAttributeValue(attributeName, value);
        }
    }
}
