/*
 * Builds the pipe model that the MEP tests share, along with the small helpers they use to place
 * pipes and read their connections. The constructor opens the document and a transaction, creates
 * the pipe type, then adds its segment and fitting rules. Every pipe a test adds through Pipe
 * therefore gets that type's sizes and fittings.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using NordeMex.MepUtils;

namespace Tests.MepUtils
{
    /// <summary>
    /// The stand-in model of tests/data/mep.xml in an open transaction, with one pipe type: a segment of three sizes and,
    /// for each fitting rule group, a fitting family whose part type matches.
    /// </summary>
    internal class MepModel
    {
        internal readonly Document Doc =
            new Application().OpenDocumentFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "mep.xml"));
        internal readonly PipeType PipeType;

        internal MepModel()
        {
            // The transaction stays open for the model's lifetime, so tests change elements
            // without starting their own.
            new Transaction(Doc, "test").Start();
            PipeType = Doc.AddElement(new PipeType { Name = "Steel", CategoryId = new ElementId(BuiltInCategory.OST_PipeCurves) });
            // Nominal diameters 0.5, 0.1 and 0.25, each with inner and outer diameters at 0.9 and
            // 1.1 times nominal; they are given unsorted, so the sizes-table test really checks
            // the sorting.
            PipeSegment segment = PipeSegment.Create(Doc, ElementId.InvalidElementId, ElementId.InvalidElementId,
                new[] { 0.5, 0.1, 0.25 }.Select(d => new MEPSize(d, d * 0.9, d * 1.1, true, true)).ToList());
            PipeType.RoutingPreferenceManager.AddRule(RoutingPreferenceRuleGroupType.Segments, new RoutingPreferenceRule(segment.Id, "steel"));
            AddFitting(RoutingPreferenceRuleGroupType.Elbows, PartType.Elbow);
            AddFitting(RoutingPreferenceRuleGroupType.Junctions, PartType.Tee);
            AddFitting(RoutingPreferenceRuleGroupType.Crosses, PartType.Cross);
            AddFitting(RoutingPreferenceRuleGroupType.Transitions, PartType.Transition);
            AddFitting(RoutingPreferenceRuleGroupType.Unions, PartType.Union);
        }

        internal FamilySymbol AddFamily(string name, int partType, BuiltInCategory category)
        {
            Family family = Doc.AddElement(new Family { Name = name });
            // The part type goes into an integer parameter tied to FAMILY_CONTENT_PART_TYPE; any
            // integer is accepted, so callers can pass numbers that are not PartType values.
            family.AddParameter("Part Type", StorageType.Integer, partType, BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            return Doc.AddElement(new FamilySymbol { Name = name, Family = family, CategoryId = new ElementId(category) });
        }

        internal Pipe Pipe(double x0, double y0, double x1, double y1, double diameter = 0.25)
        {
            // Pipes lie in the plane z = 0, and the default diameter 0.25 is one of the segment's
            // sizes.
            return MepCurveUtils.NewPipe(PipeType, new XYZ(x0, y0, 0), new XYZ(x1, y1, 0), diameter);
        }

        internal static XYZ P(double x, double y) => new XYZ(x, y, 0);

        /// <summary>
        /// Picks the connector of element nearest to (x, y), which is how the tests name a pipe
        /// end.
        /// </summary>
        internal static Connector End(Element element, double x, double y) => ConnectorUtils.GetConnectorNearest(element, P(x, y));

        internal static int[] Linked(Element element) =>
            ConnectorUtils.GetConnectedElements(element).Select(e => e.Id.IntegerValue).OrderBy(i => i).ToArray();

        private void AddFitting(RoutingPreferenceRuleGroupType group, PartType partType)
        {
            // Each family is named after its part type and added as the single rule of its group,
            // so the pipe type has one fitting choice per group.
            FamilySymbol symbol = AddFamily(partType.ToString(), (int)partType, BuiltInCategory.OST_PipeFitting);
            PipeType.RoutingPreferenceManager.AddRule(group, new RoutingPreferenceRule(symbol.Id, partType.ToString()));
        }
    }
}
