// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The applications of a site.
    /// </summary>
    public class ApplicationCollection : IEnumerable<Application>
    {
        private readonly XElement _site;

        internal ApplicationCollection(XElement site)
        {
            _site = site;
        }

        /// <summary>
        /// The application at that position.
        /// </summary>
        public Application this[int index]
        {
            get { return this.ElementAt(index); }
        }

        /// <inheritdoc />
        public IEnumerator<Application> GetEnumerator()
        {
            return _site.Elements("application").Select(e => new Application(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
