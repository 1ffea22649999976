// Stand-in for IIS's configuration API (Microsoft.Web.Administration), which no registry here serves:
// only the members the project calls. Sites, pools and sections live in
// %windir%\System32\inetsrv\config\applicationHost.config, as IIS keeps them.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A named site or pool element. Start and Stop take effect at once: the state is written to
    /// the committed configuration straight away, apart from other uncommitted changes.
    /// </summary>
    public abstract class NamedElement
    {
        internal NamedElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        /// <summary>
        /// The name.
        /// </summary>
        public string Name
        {
            get { return (string)Element.Attribute("name"); }
        }

        /// <summary>
        /// The run state.
        /// </summary>
        public ObjectState State
        {
            get { return (ObjectState)Enum.Parse(typeof(ObjectState), (string)Element.Attribute("state") ?? "Stopped"); }
        }

        /// <summary>
        /// Starts it.
        /// </summary>
        public void Start()
        {
            SetState(ObjectState.Started);
        }

        /// <summary>
        /// Stops it.
        /// </summary>
        public void Stop()
        {
            SetState(ObjectState.Stopped);
        }

        private void SetState(ObjectState state)
        {
            Element.SetAttributeValue("state", state);
            var document = ServerManager.Load();
            var committed = document.Root.Element(Element.Parent.Name).Elements(Element.Name)
                .FirstOrDefault(e => (string)e.Attribute("name") == Name);
            if (committed != null)
            {
                committed.SetAttributeValue("state", state);
                ServerManager.Save(document);
            }
        }
    }
}
