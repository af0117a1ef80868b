// Stand-in for Autodesk.Revit.DB.MEPSystem (Revit): a building system (piping, ductwork), holding the
// connectors of the elements that belong to it. Its connector manager lists those connectors.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class MEPSystem : Element
    {
        private readonly List<Connector> _connectors = new List<Connector>();

        internal MEPSystem()
        {
            ConnectorManager = new ConnectorManager(this, _connectors);
        }

        public ConnectorManager ConnectorManager { get; private set; }

        public ElementSet Elements
        {
            get
            {
                var set = new ElementSet();
                foreach (Connector connector in _connectors)
                    if (Document.GetElement(connector.Owner.Id) == connector.Owner)
                        set.Insert(connector.Owner);
                return set;
            }
        }

        public void Add(ConnectorSet connectors)
        {
            Document.EnsureModifiable();
            foreach (Connector connector in connectors)
                if (!_connectors.Contains(connector))
                    _connectors.Add(connector);
        }

        public void Remove(ICollection<ElementId> elementIds)
        {
            Document.EnsureModifiable();
            _connectors.RemoveAll(c => elementIds.Any(id => id == c.Owner.Id));
        }

        // Stand-in only: a connector of the system as a model file gives it (no transaction is open then).
        internal void AddConnector(Connector connector)
        {
            if (!_connectors.Contains(connector))
                _connectors.Add(connector);
        }

        internal bool Holds(Connector connector)
        {
            return _connectors.Contains(connector);
        }
    }
}
