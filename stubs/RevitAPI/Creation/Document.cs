// Stand-in for Autodesk.Revit.Creation.Document (Revit API): creates elements in a project document.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.Creation
{
    public class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document document) : base(document) { }

        /// <summary>An area boundary line: a model curve owned by the area plan.</summary>
        public ModelCurve NewAreaBoundaryLine(SketchPlane sketchPlane, Curve geometryCurve, ViewPlan areaView)
        {
            OwnerDocument.EnsureModifiable();
            var line = new ModelCurve { GeometryCurve = geometryCurve, SketchPlane = sketchPlane, OwnerViewId = areaView.Id, CategoryId = new ElementId(BuiltInCategory.OST_AreaSchemeLines) };
            return OwnerDocument.AddElement(line);
        }

        // A floor of the type on the level, over the profile (its plan box), its top at the
        // profile's height, half a foot thick.
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural)
        {
            OwnerDocument.EnsureModifiable();
            var points = new System.Collections.Generic.List<XYZ>();
            foreach (Curve curve in profile)
                points.AddRange(curve.Tessellate());
            double top = points.Count == 0 ? 0 : points[0].Z;
            var floor = new Floor { LevelId = level == null ? ElementId.InvalidElementId : level.Id };
            if (floorType != null)
                floor.SetTypeId(floorType.Id);
            if (points.Count > 0)
                floor.GeometryObjects.Add(GeometryCreationUtilities.CreateBox(
                    new XYZ(System.Linq.Enumerable.Min(points, p => p.X), System.Linq.Enumerable.Min(points, p => p.Y), top - 0.5),
                    new XYZ(System.Linq.Enumerable.Max(points, p => p.X), System.Linq.Enumerable.Max(points, p => p.Y), top)));
            return OwnerDocument.AddElement(floor);
        }

        // A free-standing instance at the point, on no level.
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Autodesk.Revit.DB.Structure.StructuralType structuralType)
        {
            OwnerDocument.EnsureModifiable();
            return Place(new FamilyInstance(), location, symbol, ElementId.InvalidElementId, structuralType);
        }

        // An instance hosted by host (a wall, floor, ...), at the point, on the level; in a wall along a line it
        // is turned to run along the wall.
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, Autodesk.Revit.DB.Structure.StructuralType structuralType)
        {
            Line wallLine = host is Wall && host.Location is LocationCurve ? ((LocationCurve)host.Location).Curve as Line : null;
            OwnerDocument.EnsureModifiable();
            FamilyInstance instance = Place(new FamilyInstance(), location, symbol, level.Id, structuralType,
                wallLine == null ? 0 : System.Math.Atan2(wallLine.Direction.Y, wallLine.Direction.X));
            instance.Host = host;
            instance.AddParameter("Host", StorageType.ElementId, host.Id, BuiltInParameter.INSTANCE_HOST_PARAM, true);
            return instance;
        }

        public Pipe NewPipe(XYZ startPoint, XYZ endPoint, PipeType pipeType)
        {
            return Pipe.Create(OwnerDocument, null, pipeType.Id, null, startPoint, endPoint);
        }

        public Duct NewDuct(XYZ startPoint, XYZ endPoint, DuctType ductType)
        {
            return Duct.Create(OwnerDocument, ductType.Id, null, startPoint, endPoint);
        }

        // Fittings: see MechanicalFitting for how the stand-in places them.
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2)
        {
            return MechanicalFitting.Place(PartType.Elbow, RoutingPreferenceRuleGroupType.Elbows, connector1, connector2);
        }

        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3)
        {
            return MechanicalFitting.Place(PartType.Tee, RoutingPreferenceRuleGroupType.Junctions, connector1, connector2, connector3);
        }

        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            return MechanicalFitting.Place(PartType.Cross, RoutingPreferenceRuleGroupType.Crosses, connector1, connector2, connector3, connector4);
        }

        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2)
        {
            return MechanicalFitting.Place(PartType.Transition, RoutingPreferenceRuleGroupType.Transitions, connector1, connector2);
        }

        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2)
        {
            return MechanicalFitting.Place(PartType.Union, RoutingPreferenceRuleGroupType.Unions, connector1, connector2);
        }

        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            return MechanicalFitting.PlaceTakeoff(connector, curve);
        }

        // An empty zone on the level, in the phase.
        public Zone NewZone(Level level, Phase phase)
        {
            OwnerDocument.EnsureModifiable();
            return OwnerDocument.AddElement(new Zone { Name = "Zone", LevelId = level.Id, CreatedPhaseId = phase == null ? ElementId.InvalidElementId : phase.Id });
        }

        // The elements become the group's members (their GroupId).
        public Group NewGroup(System.Collections.Generic.ICollection<ElementId> elementIds)
        {
            OwnerDocument.EnsureModifiable();
            var groupType = OwnerDocument.AddElement(new GroupType { Name = "Group 1", CategoryId = new ElementId(BuiltInCategory.OST_IOSModelGroups) });
            var group = OwnerDocument.AddElement(new Group { Name = "Group 1", CategoryId = new ElementId(BuiltInCategory.OST_IOSModelGroups) });
            group.SetTypeId(groupType.Id);
            foreach (ElementId id in elementIds)
            {
                Element member = OwnerDocument.GetElement(id);
                if (member == null)
                    throw new Autodesk.Revit.Exceptions.ArgumentException("An element of the group is not in the document.");
                member.GroupId = group.Id;
                group.MemberIds.Add(id);
            }
            // Made of the elements of one view (detail lines, text notes), the group is that view's. Its place is the
            // middle of its members' extents.
            var members = group.MemberIds.Select(OwnerDocument.GetElement).ToList();
            if (members.Count > 0 && members.All(m => m.ViewSpecific && m.OwnerViewId == members[0].OwnerViewId))
                group.OwnerViewId = members[0].OwnerViewId;
            var points = members.Select(m => m.get_BoundingBox(null)).Where(b => b != null).SelectMany(b => new[] { b.Min, b.Max }).ToList();
            group.Location = new LocationPoint(points.Count == 0 ? XYZ.Zero : new XYZ(points.Min(p => p.X) + points.Max(p => p.X),
                points.Min(p => p.Y) + points.Max(p => p.Y), points.Min(p => p.Z) + points.Max(p => p.Z)) / 2);
            return group;
        }

        public Autodesk.Revit.DB.Mechanical.Space NewSpace(Level level, UV point)
        {
            return NewSpace(level, null, point);
        }

        // A space at the point on the level; it takes the boundary of the room of that phase that
        // holds the point there, and is unbounded when there is none.
        public Autodesk.Revit.DB.Mechanical.Space NewSpace(Level level, Phase phase, UV point)
        {
            OwnerDocument.EnsureModifiable();
            var space = new Autodesk.Revit.DB.Mechanical.Space { LevelId = level.Id, CategoryId = new ElementId(BuiltInCategory.OST_MEPSpaces), Name = "Space",
                Location = new LocationPoint(new XYZ(point.U, point.V, level.Elevation)) };
            if (phase != null)
                space.CreatedPhaseId = phase.Id;
            Autodesk.Revit.DB.Architecture.Room room = OwnerDocument.GetRoomAtPoint(new XYZ(point.U, point.V, level.Elevation + 0.5), phase);
            if (room != null)
            {
                space.Boundary.AddRange(room.Boundary);
                space.UpperLimitLevel = room.UpperLimitLevel;
                space.LimitOffsetValue = room.LimitOffsetValue;
                space.BaseOffsetValue = room.BaseOffsetValue;
            }
            return OwnerDocument.AddElement(space);
        }
    }
}
