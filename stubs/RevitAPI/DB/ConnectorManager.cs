// Stand-in for Autodesk.Revit.DB.ConnectorManager (Revit): the connectors of a pipe, an MEP family
// instance or a system.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ConnectorManager
    {
        private readonly List<Connector> _connectors;

        internal ConnectorManager(Element owner, List<Connector> connectors)
        {
            Owner = owner;
            _connectors = connectors;
        }

        public Element Owner { get; private set; }

        public ConnectorSet Connectors
        {
            get
            {
                var set = new ConnectorSet();
                foreach (Connector connector in _connectors)
                    set.Insert(connector);
                return set;
            }
        }

        internal void Add(Connector connector) { _connectors.Add(connector); }
    }
}
