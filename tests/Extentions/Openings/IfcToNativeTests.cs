/*
 * Runs the IfcToNative command on the ifc.xml model and checks how an imported duct instance is
 * replaced by a native Duct. Each test starts a fresh host and queues element ids as the picks the
 * command will get. Message boxes are answered "Yes". Three cases are covered: a successful
 * conversion and where its duct lies and how big it is; a pick of something other than a family
 * instance, which is passed over; and a later failure, which cancels the command so the host rolls
 * back everything made before it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tests.Extentions.Common;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Extentions.Openings
{
    /// <summary>
    /// Tests that share this xUnit collection name run one after another, never in parallel with
    /// each other.
    /// </summary>
    [Collection("WinForms")]
    public class IfcToNativeTests
    {
        [Fact]
        public void AnImportedDuctBecomesADuctOfItsRoundedSizeAlongItsAxisAndIsDeleted()
        {
            var host = AddinHost.Start("ifc.xml");
            // Element 3001 is the imported duct instance; the end of the test checks that it no
            // longer exists.
            host.QueuePicks(new[] { 3001 });
            var messages = new List<string>();

            Result result;
            // The null means no form needs answering, and messages gathers what the command
            // reports; that text becomes the failure message below.
            AddinHost.Run(host, "IfcToNative", out result, null, messages, "Yes");

            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            // Single also checks that exactly one Duct was created.
            Duct duct = new FilteredElementCollector(host.Document).OfClass(typeof(Duct)).Cast<Duct>().Single();
            Line axis = (Line)((LocationCurve)duct.Location).Curve;
            // Either end of the axis may lie at (0, 0, 6), since the direction of the line is not
            // fixed.
            Assert.True(axis.GetEndPoint(0).DistanceTo(new XYZ(0, 0, 6)) < 1e-6 || axis.GetEndPoint(1).DistanceTo(new XYZ(0, 0, 6)) < 1e-6);
            Assert.Equal(10.0, axis.Length, 6);
            // Sizes are rounded to 10 mm; the longer side (1.3 ft = 396 mm) is the height, the shorter (0.8 ft) the width.
            Assert.Equal(240 / 304.8, duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble(), 6);
            // In millimetres, 0.8 ft is 243.84, rounded to 240, and 1.3 ft is 396.24, rounded to
            // 400; both are compared in feet, that is divided by 304.8.
            Assert.Equal(400 / 304.8, duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble(), 6);
            // Once its duct is made, the source instance is deleted.
            Assert.Null(host.Document.GetElement(new ElementId(3001)));
        }

        [Fact]
        public void APickThatIsNoFamilyInstanceIsPassedOverAndTheNextPickIsMade()
        {
            var host = AddinHost.Start("ifc.xml");
            // This is a plain Element, not a FamilyInstance, even though it has the duct category
            // and an IFC name, so only its class makes the command skip it.
            var other = new Element { CategoryId = new ElementId(BuiltInCategory.OST_DuctCurves), Name = "IfcDuctSegment" };
            host.Document.AddElement(other);
            // Its pick comes first, so the command has to go on to the queued pick 3001.
            host.QueuePicks(new[] { other.Id.IntegerValue, 3001 });

            AddinHost.Run(host, "IfcToNative", out Result result, null, null, "Yes");

            Assert.Equal(Result.Succeeded, result);
            // The only duct is the one made from 3001.
            Assert.Single(new FilteredElementCollector(host.Document).OfClass(typeof(Duct)));
        }

        [Fact]
        public void ADuctThatCannotBeMadeCancelsTheCommandAndTheHostUndoesTheDuctsMadeBefore()
        {
            var host = AddinHost.Start("ifc.xml");
            // A second imported duct, with no geometry to take a size from.
            var second = new FamilyInstance { CategoryId = new ElementId(BuiltInCategory.OST_DuctCurves), Name = "IfcDuctSegment" };
            host.Document.AddElement(second);
            // 3001 converts first and the second element then fails.
            host.QueuePicks(new[] { 3001, second.Id.IntegerValue });

            AddinHost.Run(host, "IfcToNative", out Result result, null, null, "Yes");

            // The first duct was made and committed, then the second failed: Revit undoes a command that does not succeed.
            Assert.Equal(Result.Cancelled, result);
            // The duct made from 3001 is gone, and 3001 itself is back, so the rollback covers
            // both the creation and the deletion.
            Assert.Empty(new FilteredElementCollector(host.Document).OfClass(typeof(Duct)));
            Assert.NotNull(host.Document.GetElement(new ElementId(3001)));
        }
    }
}
