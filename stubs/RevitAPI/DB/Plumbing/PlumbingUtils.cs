// Stand-in for Autodesk.Revit.DB.Plumbing.PlumbingUtils (Revit): joins pipe placeholders with tees and
// crosses. Given pipes rather than connectors, it finds where they meet: a shared end, or else where the
// first two cross; a pipe that runs through that point is split there, and the connectors that meet
// there get the fitting.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB.Plumbing
{
    public static class PlumbingUtils
    {
        private const double Tolerance = 1e-6;

        public static bool ConnectPipePlaceholdersAtTee(Document document, Connector connector1, Connector connector2, Connector connector3)
        {
            return MechanicalFitting.Place(PartType.Tee, RoutingPreferenceRuleGroupType.Junctions, connector1, connector2, connector3) != null;
        }

        public static bool ConnectPipePlaceholdersAtCross(Document document, Connector connector1, Connector connector2,
            Connector connector3, Connector connector4)
        {
            return MechanicalFitting.Place(PartType.Cross, RoutingPreferenceRuleGroupType.Crosses,
                connector1, connector2, connector3, connector4) != null;
        }

        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId placeholder1Id, ElementId placeholder2Id,
            ElementId placeholder3Id)
        {
            return ConnectAtCross(document, placeholder1Id, placeholder2Id, placeholder3Id);
        }

        public static bool ConnectPipePlaceholdersAtCross(Document document, ElementId placeholder1Id, ElementId placeholder2Id)
        {
            return ConnectAtCross(document, placeholder1Id, placeholder2Id);
        }

        private static bool ConnectAtCross(Document document, params ElementId[] ids)
        {
            List<Pipe> pipes = ids.Select(id => document.GetElement(id) as Pipe).ToList();
            if (pipes.Any(p => p == null))
                throw new Autodesk.Revit.Exceptions.ArgumentException("An id is not a pipe of this document.");
            XYZ point = MeetingPoint(pipes);
            if (point == null)
                return false;
            var connectors = new List<Connector>();
            foreach (Pipe pipe in pipes)
            {
                Connector end = EndAt(pipe, point);
                if (end != null)
                {
                    connectors.Add(end);
                    continue;
                }
                if (pipe.LocationLine.Distance(point) > Tolerance)
                    return false;
                connectors.AddRange(Split(pipe, point));
            }
            if (connectors.Count != 4)
                return false;
            // The cross takes a connector, the one opposite it, then the other two.
            Connector first = connectors[0];
            Connector opposite = connectors.Skip(1).FirstOrDefault(c =>
                c.CoordinateSystem.BasisZ.IsAlmostEqualTo(first.CoordinateSystem.BasisZ.Negate(), 1e-6));
            if (opposite == null)
                return false;
            List<Connector> others = connectors.Where(c => c != first && c != opposite).ToList();
            return MechanicalFitting.Place(PartType.Cross, RoutingPreferenceRuleGroupType.Crosses,
                first, opposite, others[0], others[1]) != null;
        }

        // An end shared by two of the pipes, or else the point where the first two pipes' lines cross.
        private static XYZ MeetingPoint(List<Pipe> pipes)
        {
            List<XYZ> ends = pipes.SelectMany(p => new[] { p.LocationLine.GetEndPoint(0), p.LocationLine.GetEndPoint(1) }).ToList();
            XYZ shared = ends.FirstOrDefault(e => ends.Count(o => o.IsAlmostEqualTo(e, Tolerance)) > 1);
            if (shared != null)
                return shared;
            XYZ a0 = pipes[0].LocationLine.GetEndPoint(0), a = pipes[0].LocationLine.GetEndPoint(1) - a0;
            XYZ b0 = pipes[1].LocationLine.GetEndPoint(0), b = pipes[1].LocationLine.GetEndPoint(1) - b0;
            XYZ n = a.CrossProduct(b);
            if (n.IsZeroLength())
                return null;
            double t = (b0 - a0).CrossProduct(b).DotProduct(n) / n.DotProduct(n);
            XYZ point = a0 + a * t;
            return pipes[1].LocationLine.Distance(point) <= Tolerance && t >= 0 && t <= 1 ? point : null;
        }

        private static Connector EndAt(Pipe pipe, XYZ point)
        {
            return pipe.ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault(c => c.Origin.IsAlmostEqualTo(point, Tolerance));
        }

        // Cuts the pipe at the point: it keeps the part up to the point and a new pipe of its type takes
        // the rest, with the links of the far end. Gives the two connectors at the point.
        private static Connector[] Split(Pipe pipe, XYZ point)
        {
            XYZ start = pipe.LocationLine.GetEndPoint(0);
            XYZ end = pipe.LocationLine.GetEndPoint(1);
            Connector farEnd = EndAt(pipe, end);
            List<Connector> links = farEnd.AllRefs.Cast<Connector>().ToList();
            Parameter systemType = pipe.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
            Pipe rest = Pipe.Create(pipe.Document, systemType == null ? null : systemType.AsElementId(), pipe.GetTypeId(),
                pipe.LevelId, point, end);
            rest.Diameter = pipe.Diameter;
            ((LocationCurve)pipe.Location).Curve = Line.CreateBound(start, point);
            foreach (Connector link in links)
            {
                farEnd.DisconnectFrom(link);
                EndAt(rest, end).ConnectTo(link);
            }
            return new[] { EndAt(pipe, point), EndAt(rest, point) };
        }
    }
}
