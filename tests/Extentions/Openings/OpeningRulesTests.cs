using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Example;
using FenveRex.Extentions.Common.Openings;
using NordeMex.ElementExtentions;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Openings
{
    [Collection("WinForms")]
    public class OpeningRulesTests
    {
        // A pipe crossing wall 20 (0.82 ft thick, 10 ft high) upwards: its two crossings, the higher one first, each with its face.
        [Fact]
        public void ACurveThroughAHostGivesItsTwoCrossingsHigherFirstWithTheirFaces()
        {
            Host host = AddinHost.Start("openings.xml");
            Element wall = host.Document.GetElement(new ElementId(20));
            var faces = new List<Face>();

            List<XYZ> points = FindIntersection.FindIntersectionsMethod(Line.CreateBound(new XYZ(5, 0, -1), new XYZ(5, 0, 12)), wall, ref faces, host.UIApplication);

            Assert.Equal(new[] { 10.0, 0.0 }, points.Select(p => p.Z));
            Assert.Equal(2, faces.Count);
            Assert.Equal(10.0, faces[0].Project(new XYZ(5, 0, 20)).XYZPoint.Z, 6);
        }

        // Only walls across the window's facing whose line the linked window (placed by its link) stands on take its opening.
        [Fact]
        public void ALinkedWindowsWallsAreThoseAcrossItsFacingThatItStandsIn()
        {
            Host host = AddinHost.Start("openings.xml");
            Document doc = host.Document;
            DocumentInfo link = DocumentInfo.GetLinkedDocumentsInformation(doc).Single();
            Element window = link.document.GetElement(new ElementId(501));
            var walls = new List<Wall> { (Wall)doc.GetElement(new ElementId(20)) };
            using (var transaction = new Transaction(doc, "Walls"))
            {
                transaction.Start();
                // Along the window's facing through it, and parallel to wall 20 but 3 ft in front of the window.
                walls.Add(Wall.Create(doc, Line.CreateBound(new XYZ(5, -5, 0), new XYZ(5, 5, 0)), new ElementId(10), new ElementId(1), 10, 0, false, true));
                walls.Add(Wall.Create(doc, Line.CreateBound(new XYZ(0, 3, 0), new XYZ(20, 3, 0)), new ElementId(10), new ElementId(1), 10, 0, false, true));
                transaction.Commit();
            }

            Assert.Equal(new[] { 20 }, CommonOpening.GetValidWallsForLinkedWindow(walls, link.instance, window).Select(w => w.Id.IntegerValue));
        }
    }
}
