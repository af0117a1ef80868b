/*
 * Checks that the fitting helpers place tees, elbows, crosses, transitions, unions and takeoffs
 * between MepModel pipes and link every pipe end to them, and that fitting kinds are recognised
 * from the family part type. AddFittings works from a point: it chooses the fitting by how many
 * pipe ends meet there and hands it back through its ref argument. The New methods take the
 * connectors to join directly.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using NordeMex.MepUtils;
using Xunit;
using static Tests.MepUtils.MepModel;

namespace Tests.MepUtils
{
    public class FittingTests
    {
        [Fact]
        public void TeesAndElbowsAreAddedWherePipesMeet()
        {
            var m = new MepModel();
            Pipe run1 = m.Pipe(0, 0, 5, 0), run2 = m.Pipe(5, 0, 10, 0), branch = m.Pipe(5, 0, 5, 3), up = m.Pipe(10, 0, 10, 6);
            FamilyInstance tee = null, elbow = null;
            // Three pipe ends meet at (5, 0) and two at (10, 0), so the first call yields a tee
            // and the second an elbow.
            FittingUtils.AddFittings(m.Doc, P(5, 0), ref tee);
            FittingUtils.AddFittings(m.Doc, P(10, 0), ref elbow);

            Assert.Same(tee, m.Doc.GetElement(tee.Id));
            Assert.Equal(PartType.Tee, ((MechanicalFitting)tee.MEPModel).PartType);
            Assert.All(new[] { run1, run2, branch }, p => Assert.Contains(tee.Id.IntegerValue, Linked(p)));
            Assert.True(ElbowUtils.IsElbow(elbow));
            Assert.Equal(new[] { run2.Id.IntegerValue, up.Id.IntegerValue }, Linked(elbow));
        }

        [Fact]
        public void CrossTransitionUnionAndTakeoffJoinTheirPipes()
        {
            var m = new MepModel();
            Pipe w = m.Pipe(-3, 0, 0, 0), e = m.Pipe(0, 0, 3, 0), s = m.Pipe(0, -3, 0, 0), n = m.Pipe(0, 0, 0, 3);
            FamilyInstance cross = FittingUtils.NewCrossFitting(m.Doc, End(s, 0, 0), End(w, 0, 0), End(n, 0, 0), End(e, 0, 0));
            Assert.Equal(PartType.Cross, ((MechanicalFitting)cross.MEPModel).PartType);
            Assert.Equal(4, Linked(cross).Length);

            // small keeps the default diameter 0.25 while big and same are 0.5, so small and big
            // need a transition, and big and same, being of equal size, a union.
            Pipe small = m.Pipe(10, 0, 15, 0), big = m.Pipe(15, 0, 20, 0, 0.5), same = m.Pipe(20, 0, 25, 0, 0.5);
            FamilyInstance transition = FittingUtils.NewTransitionFitting(m.Doc, End(big, 15, 0), End(small, 15, 0));
            // The transition's connector radii are half of the two pipe diameters 0.25 and 0.5,
            // sorted ascending.
            Assert.Equal(new[] { 0.125, 0.25 }, ConnectorUtils.GetConnectors(transition).Select(c => c.Radius).OrderBy(r => r));
            FamilyInstance union = FittingUtils.NewUnionFitting(m.Doc, End(big, 20, 0), End(same, 20, 0), null);
            Assert.Equal(PartType.Union, ((MechanicalFitting)union.MEPModel).PartType);

            Pipe main = m.Pipe(0, 10, 10, 10, 0.5), tap = m.Pipe(4, 10, 4, 14, 0.5);
            FamilyInstance takeoff = FittingUtils.NewTakeoffFitting(End(tap, 4, 10), main);
            Assert.Equal(new[] { main.Id.IntegerValue, tap.Id.IntegerValue }, Linked(takeoff));
            // The takeoff adds a third connector to main, alongside its two ends.
            Assert.Equal(3, ConnectorUtils.GetConnectors(main).Count);
        }

        [Fact]
        public void ACrossTakesTheRunAlongTheMainVectorAsItsMainRun()
        {
            var m = new MepModel();
            m.Pipe(-3, 0, 0, 0); m.Pipe(0, -3, 0, 0); m.Pipe(0, 0, 3, 0); m.Pipe(0, 0, 0, 3);
            FamilyInstance cross = null;
            // Four ends meet at the point, so AddFittings places a cross, and the extra vector
            // names the direction its main run must follow.
            FittingUtils.AddFittings(m.Doc, P(0, 0), ref cross, XYZ.BasisY);

            // A zero cross product means the first two connectors point along Y, the line of the
            // pipes from (0, -3) to (0, 3).
            Assert.All(ConnectorUtils.GetConnectors(cross).Take(2),
                c => Assert.True(c.CoordinateSystem.BasisZ.CrossProduct(XYZ.BasisY).IsZeroLength()));
        }

        [Fact]
        public void AFailedTakeoffGivesTheBranchItsOwnTypeBack()
        {
            var m = new MepModel();
            // The shared pipe type prefers taps for junctions, and main is then given a type with
            // no routing rules, so no takeoff fitting can be found for it.
            m.PipeType.RoutingPreferenceManager.PreferredJunctionType = PreferredJunctionType.Tap;
            Pipe main = m.Pipe(0, 10, 10, 10), tap = m.Pipe(4, 10, 4, 14);
            main.PipeType = m.Doc.AddElement(new PipeType { Name = "No fittings", CategoryId = new ElementId(BuiltInCategory.OST_PipeCurves) });

            Assert.Null(FittingUtils.NewTakeoffFitting(End(tap, 4, 10), main));
            // Even after the failed attempt, the tap pipe still has the shared type, so any type
            // change made for the attempt has been undone.
            Assert.Equal(m.PipeType.Id, tap.PipeType.Id);
        }

        [Fact]
        public void CapsAndDampersAreKnownByTheirFamilyPartType()
        {
            var m = new MepModel();
            FamilySymbol damper = m.AddFamily("Damper", (int)PartType.Damper, BuiltInCategory.OST_DuctAccessory);
            m.AddFamily("Access door", 0, BuiltInCategory.OST_DuctAccessory);
            FamilySymbol capType = m.AddFamily("Cap", 9, BuiltInCategory.OST_PipeFitting);
            var cap = m.Doc.AddElement(new FamilyInstance { CategoryId = capType.CategoryId, Location = new LocationPoint(P(1, 1)) });
            cap.SetTypeId(capType.Id);

            // Only the family with the damper part type among duct accessories comes back; the
            // access door family, given part type 0, does not.
            Assert.Equal(new[] { damper.Id }, DamperUtils.GetDamperElementTypes(m.Doc).Select(t => t.Id));
            // The cap instance is recognised through its type's family part type, and a pipe,
            // which has no such type, is refused.
            Assert.True(CapUtils.IsCap(cap));
            Assert.False(CapUtils.IsCap(m.Pipe(0, 0, 1, 0)));
        }
    }
}
