/*
 * Checks pipe editing, system membership, fitting rotation and the range-pipe selection filter on
 * MepModel pipes. MepCurveUtils reads the sizes and splits, stretches and shortens pipes, and
 * MepSystemUtils moves elements between piping systems. The selection filter's AllowElement and
 * AdditionalCheck decide which pipes may be picked.
 */
using System.Data;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using NordeMex.Geometry;
using NordeMex.Global;
using NordeMex.MepUtils;
using NordeMex.MepUtils.SelectionFilters;
using Xunit;
using static Tests.MepUtils.MepModel;

namespace Tests.MepUtils
{
    public class PipeAndSystemTests
    {
        [Fact]
        public void SizesTableListsTheTypesSizesSmallestFirst()
        {
            DataTable table = MepCurveUtils.GetMepSizesData(new MepModel().PipeType);
            Assert.Equal(new[] { "0.1", "0.25", "0.5" }, table.Rows.Cast<DataRow>().Select(r => (string)r[GlobalConstants.Value_ColumnName]));
            // Display values are feet times 304.8, so 0.1 shows as 30.48 and 0.5 as 152.4, sorted
            // smallest first although the segment lists 0.5 first.
            Assert.Equal(new[] { "30.48", "76.2", "152.4" }, table.Rows.Cast<DataRow>().Select(r => (string)r[GlobalConstants.Display_ColumnName]));
        }

        [Fact]
        public void PipesAreSplitStretchedAndShortened()
        {
            var m = new MepModel();
            Pipe pipe = m.Pipe(0, 0, 10, 0, 0.5);
            Assert.Equal(0.5, pipe.Diameter);

            // SplitPipe leaves pipe running from 0 to 4 and returns a new pipe of the same
            // diameter from 4 to 10, whose two ends meet at (4, 0).
            Pipe rest = MepCurveUtils.SplitPipe(pipe, P(4, 0));
            Assert.Same(rest, m.Doc.GetElement(rest.Id));
            Assert.Equal(0.5, rest.Diameter);
            Assert.Equal(2, ConnectorUtils.GetConnectorsAtPoint(m.Doc, P(4, 0)).Count);

            // Stretching moves the far end of rest from (10, 0) to (12, 0), and shortening then
            // moves the end of pipe at (0, 0) to (1, 0).
            MepCurveUtils.StrechPipe(rest, P(12, 0));
            Assert.True(MepCurveUtils.ShortenElement(pipe, P(0, 0), P(1, 0)));
            Assert.True(ConnectorUtils.GetConnectorFarthest(rest, P(4, 0)).Origin.IsAlmostEqualTo(P(12, 0)));
            Assert.True(ConnectorUtils.GetConnectorFarthest(pipe, P(4, 0)).Origin.IsAlmostEqualTo(P(1, 0)));
            // ShortenElement returns false when the new point (7, 0) lies beyond the pipe's other
            // end at (4, 0).
            Assert.False(MepCurveUtils.ShortenElement(pipe, P(1, 0), P(7, 0)));
        }

        [Fact]
        public void AFittingMovesToTheSystemOfItsPipe()
        {
            var m = new MepModel();
            Pipe a = m.Pipe(0, 0, 5, 0), b = m.Pipe(5, 0, 5, 5);
            FamilyInstance elbow = FittingUtils.NewElbowFitting(m.Doc, End(a, 5, 0), End(b, 5, 0));
            PipingSystem supply = PipingSystem.Create(m.Doc, ElementId.InvalidElementId, "Supply");
            PipingSystem other = PipingSystem.Create(m.Doc, ElementId.InvalidElementId, "Other");
            // a starts in Supply and the elbow in Other, so the move must take the elbow out of
            // Other.
            supply.Add(a.ConnectorManager.Connectors);
            other.Add(elbow.MEPModel.ConnectorManager.Connectors);

            MepSystemUtils.MoveElement2MEPSystem(a, elbow);

            Assert.Equal(supply.Id, MepSystemUtils.GetSystemTypeId(elbow));
            // Other ends up empty because the elbow was its only member.
            Assert.Empty(other.Elements.Cast<Element>());
            Assert.True(MepSystemUtils.IsMepInstance(elbow));
        }

        [Fact]
        public void APipeMovesToAnotherSystemWithItsOwnConnectors()
        {
            var m = new MepModel();
            Pipe a = m.Pipe(0, 0, 5, 0);
            PipingSystem supply = PipingSystem.Create(m.Doc, ElementId.InvalidElementId, "Supply");
            PipingSystem other = PipingSystem.Create(m.Doc, ElementId.InvalidElementId, "Other");
            supply.Add(a.ConnectorManager.Connectors);

            // The pipe's connectors go to other, leaving supply with no elements.
            MepSystemUtils.MoveElement2MEPSystemMEPCurve(other, a);

            Assert.Equal(other.Id, MepSystemUtils.GetSystemTypeId(a));
            Assert.Empty(supply.Elements.Cast<Element>());
        }

        [Fact]
        public void AFittingTurnsToFollowItsPipe()
        {
            var m = new MepModel();
            Pipe a = m.Pipe(0, 0, 5, 0), b = m.Pipe(5, 0, 9, 0), along = m.Pipe(20, 0, 20, 6);
            FamilyInstance union = FittingUtils.NewUnionFitting(m.Doc, End(a, 5, 0), End(b, 5, 0), null);
            // RotateFamilyInstanceAlongConnectors takes command data, so a UI application is built
            // with the model's document as its active document.
            var commandData = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(m.Doc) });

            NordeMex.MepUtils.TransformUtils.RotateFamilyInstanceAlongConnectors(commandData, along, union);

            Assert.All(ConnectorUtils.GetConnectors(union),
                c => Assert.True(VectorUtils.IsCollinearVectors(c.CoordinateSystem.BasisZ, XYZ.BasisY, 0.001)));
        }

        [Fact]
        public void OnlyRangePipesNotTeedToOtherPipesPass()
        {
            var m = new MepModel();
            Pipe range1 = m.Pipe(0, 0, 5, 0), range2 = m.Pipe(5, 0, 9, 0), plain = m.Pipe(5, 0, 5, 3), lone = m.Pipe(0, 9, 5, 9);
            // range1, range2 and lone get the range-pipe parameter set to 1 and plain gets 0;
            // AllowElement passes range1 and refuses plain.
            foreach (Pipe p in new[] { range1, range2, lone })
                p.AddParameter(GlobalConstants.ParameterName_RangePipe, StorageType.Integer, 1);
            plain.AddParameter(GlobalConstants.ParameterName_RangePipe, StorageType.Integer, 0);
            var filter = new SelectionFiletersMEP.RangePipeFilter(new[] { BuiltInCategory.OST_PipeCurves });
            FamilyInstance tee = null;
            // The tee at (5, 0) links range1 to range2 and to plain, which is not a range pipe, so
            // AdditionalCheck refuses range1; lone has no links and passes.
            FittingUtils.AddFittings(m.Doc, P(5, 0), ref tee);

            Assert.True(filter.AllowElement(range1));
            Assert.False(filter.AllowElement(plain));
            Assert.False(SelectionFiletersMEP.RangePipeFilter.AdditionalCheck(range1));
            Assert.True(SelectionFiletersMEP.RangePipeFilter.AdditionalCheck(lone));
        }
    }
}
