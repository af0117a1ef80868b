// Stand-in for Autodesk.Revit.DB.Mechanical.MechanicalFitting (Revit): the MEP model of a pipe or duct
// fitting, with its part type. The stand-in places fittings here for the creation methods: a new
// family instance at the connectors' mean point, of the type that the routing preferences of the first
// pipe or duct name for the size, with one connector facing each given connector, sized like it,
// connected to it and joined to its system.
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(Element owner, PartType partType) : base(owner)
        {
            PartType = partType;
        }

        public PartType PartType { get; private set; }

        internal static FamilyInstance Place(PartType partType, RoutingPreferenceRuleGroupType groupType, params Connector[] connectors)
        {
            if (connectors.Any(c => c == null))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A connector is missing.");
            Document document = connectors[0].Owner.Document;
            document.EnsureModifiable();

            MEPCurve curve = connectors.Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault();
            var curveType = curve == null ? null : document.GetElement(curve.GetTypeId()) as MEPCurveType;
            ElementId typeId = ElementId.InvalidElementId;
            if (curveType != null)
            {
                var conditions = new RoutingConditions(RoutingPreferenceErrorLevel.None);
                conditions.AppendCondition(new RoutingCondition(curve.Diameter));
                typeId = curveType.RoutingPreferenceManager.GetMEPPartId(groupType, conditions);
            }
            Element fittingType = document.GetElement(typeId);
            if (fittingType == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("No fitting type is defined for this connection.");

            XYZ point = connectors.Select(c => c.Origin).Aggregate((a, b) => a + b) / connectors.Length;
            var fitting = new FamilyInstance { CategoryId = fittingType.CategoryId, Name = fittingType.Name, Location = new LocationPoint(point) };
            fitting.SetTypeId(typeId);
            fitting.LevelId = curve.LevelId;
            document.AddElement(fitting);

            var model = new MechanicalFitting(fitting, partType);
            fitting.MEPModel = model;
            foreach (Connector connector in connectors)
            {
                var own = new Connector(fitting, connector.Origin, connector.CoordinateSystem.BasisZ.Negate(), connector.Shape);
                own.CopySizeFrom(connector);
                model.ConnectorManager.Add(own);
                own.ConnectTo(connector);
                MEPSystem system = connector.MEPSystem;
                if (system != null)
                {
                    var set = new ConnectorSet();
                    set.Insert(own);
                    system.Add(set);
                }
            }
            return fitting;
        }

        // A takeoff joins the connector to a new tap connector of the curve, at the point of the curve
        // nearest to it.
        internal static FamilyInstance PlaceTakeoff(Connector connector, MEPCurve curve)
        {
            if (connector == null || curve == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A connector or the curve is missing.");
            curve.Document.EnsureModifiable();
            Connector tap = curve.AddTap(connector.Origin, connector.CoordinateSystem.BasisZ.Negate());
            return Place(PartType.TapAdjustable, RoutingPreferenceRuleGroupType.Junctions, connector, tap);
        }
    }
}
