// Stand-in for Autodesk.Revit.DB.MEPModel (Revit): the MEP side of a family instance, with its
// connectors.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class MEPModel
    {
        internal MEPModel(Element owner)
        {
            ConnectorManager = new ConnectorManager(owner, new List<Connector>());
        }

        public ConnectorManager ConnectorManager { get; private set; }
    }
}
