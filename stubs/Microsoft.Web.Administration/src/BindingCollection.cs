// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The bindings of a site.
    /// </summary>
    public class BindingCollection
    {
        private readonly XElement _bindings;

        internal BindingCollection(XElement bindings)
        {
            _bindings = bindings;
        }

        /// <summary>
        /// A new binding, not yet in the collection.
        /// </summary>
        public Binding CreateElement(string elementTagName)
        {
            return new Binding(new XElement(elementTagName));
        }

        /// <summary>
        /// Adds the binding.
        /// </summary>
        public void Add(Binding binding)
        {
            _bindings.Add(binding.Element);
        }
    }
}
