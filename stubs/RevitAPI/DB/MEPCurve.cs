// Stand-in for Autodesk.Revit.DB.MEPCurve (Revit): a pipe or duct, laid along its location line. It
// has a connector at each end of the line and gets one more for each tap placed on it.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class MEPCurve : Element
    {
        private List<Connector> _connectors;
        private ConnectorManager _connectorManager;

        internal MEPCurve() { }

        public ConnectorManager ConnectorManager
        {
            get { return OwnConnectors()._connectorManager; }
        }

        public MEPSystem MEPSystem
        {
            get { return OwnConnectors()._connectors.Select(c => c.MEPSystem).FirstOrDefault(s => s != null); }
        }

        public double Diameter
        {
            get
            {
                Parameter parameter = get_Parameter(DiameterParameter);
                return parameter == null ? 0 : parameter.AsDouble();
            }
            set
            {
                Parameter parameter = get_Parameter(DiameterParameter)
                    ?? AddParameter("Diameter", StorageType.Double, null, DiameterParameter);
                parameter.Set(value);
            }
        }

        // The level the curve is placed on (its LevelId).
        public Level ReferenceLevel
        {
            get { return Document.GetElement(LevelId) as Level; }
            set { LevelId = value.Id; }
        }

        internal virtual BuiltInParameter DiameterParameter
        {
            get { return BuiltInParameter.RBS_CURVE_DIAMETER_PARAM; }
        }

        internal Curve LocationLine
        {
            get { return ((LocationCurve)Location).Curve; }
        }

        // A tap connector at the point of the line nearest to point, facing direction.
        internal Connector AddTap(XYZ point, XYZ direction)
        {
            XYZ start = LocationLine.GetEndPoint(0);
            XYZ end = LocationLine.GetEndPoint(1);
            double length = start.DistanceTo(end);
            double parameter = (point - start).DotProduct((end - start).Normalize()) / length;
            var connector = new Connector(this, System.Math.Max(0, System.Math.Min(1, parameter)), direction.Normalize());
            OwnConnectors()._connectors.Add(connector);
            return connector;
        }

        // A curve's connectors are made on first use, so a copy made member by member (as element
        // copies are) gets its own, unconnected, at its own ends.
        private MEPCurve OwnConnectors()
        {
            if (_connectorManager == null || _connectorManager.Owner != this)
            {
                _connectors = new List<Connector> { new Connector(this, 0, null), new Connector(this, 1, null) };
                _connectorManager = new ConnectorManager(this, _connectors);
            }
            return this;
        }
    }
}
