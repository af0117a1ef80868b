/*
 * Pairs a connector with an element in two public, settable fields, filled either later or through
 * the two-argument constructor. Origin returns the connector's position, or null while no
 * connector is set.
 */
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

using NordeMex.Geometry;
namespace NordeMex.MepUtils
{
    public class PointConnectorElement
    {
        public Connector connector;
        public Element element;
        public XYZ Origin
        {
            get
            {
                if (connector != null)
                {
                    return connector.Origin;
                }
                return null;
            }
        }
        public PointConnectorElement()
        {
        }
        public PointConnectorElement(Connector elementConnector, Element element)
        {
            connector = elementConnector;
            this.element = element;
        }
    }
}
