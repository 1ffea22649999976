// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The sites or pools, looked up by name.
    /// </summary>
    public abstract class NamedElementCollection<T> : IEnumerable<T> where T : NamedElement
    {
        private readonly Func<XElement, T> _wrap;

        internal NamedElementCollection(XElement parent, Func<XElement, T> wrap)
        {
            Parent = parent;
            _wrap = wrap;
        }

        internal XElement Parent { get; private set; }

        /// <summary>
        /// The one of that name, or null when there is none.
        /// </summary>
        public T this[string name]
        {
            get { return this.FirstOrDefault(e => e.Name == name); }
        }

        /// <summary>
        /// Removes it.
        /// </summary>
        public void Remove(T element)
        {
            Parent.Elements().Where(e => (string)e.Attribute("name") == element.Name).Remove();
        }

        internal T AddElement(XElement element)
        {
            Parent.Add(element);
            return _wrap(element);
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            return Parent.Elements().Select(_wrap).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
