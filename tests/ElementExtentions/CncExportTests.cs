/*
 * Builds a small frame from a model file (two plates and three studs), classifies them as chords
 * and webs, and links each member to the members it touches. It then turns every member into
 * machine commands and writes them to a text file in the Howick format. The test checks the file's
 * lines, that a second export gives the same file, and that a locked file makes the export throw.
 * One TrussMembers object carries the state across the steps: collection fills Chords and Webs,
 * and commands must be collected before ExportData reads AllTrussMembers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using NordeMex.ElementExtentions.StorageClasses.CNC;
using NordeMex.ElementExtentions.StorageClasses.CNC.DataClasses;
using NordeMex.ElementUtils.StorageClasses;
using Tests.ElementUtils;
using Xunit;

namespace Tests.ElementExtentions
{
    public class CncExportTests
    {
        [Fact]
        public void AFramesMembersAndJointsAreClassifiedAndWrittenToTheMachineFile()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            Document doc = Model.Open(app, "frame.xml");
            // Each command maps to its own name upper-cased, with zero values, so the file shows
            // readable names such as LIP_CUT.
            var frame = new TrussMembers
            {
                ParentElement = doc.Get(1),
                _docHolder = new DocumentContainer(new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) }),
                CncExportDestination = TypeOfCncExport.ExportFileClasic,
                GetCncCommandInfo = command => new CncCommandInfo(command, command.ToString().ToUpperInvariant(), 0, 0, 0),
            };
            // Casts the element with the given id to a family instance; a wrong id or type fails
            // the test here.
            FamilyInstance F(int id) => (FamilyInstance)doc.Get(id);
            List<CNCElement> plates = CncElementUtils.ExtractLocationCurvesForTrussMembers(new List<FamilyInstance> { F(10), F(11) }, CNCElementType.Beam);
            List<CNCElement> studs = CncElementUtils.ExtractLocationCurvesForTrussMembers(new List<FamilyInstance> { F(20), F(21), F(22) }, CNCElementType.Stud);
            List<CNCElement> all = plates.Concat(studs).ToList();

            // Called once per element type, each time with the full list, so each plate can find
            // the studs touching it and each stud the plates.
            frame.CollectedConnectedMembersForFramingElements(null, all, plates, CNCElementType.Beam);
            frame.CollectedConnectedMembersForFramingElements(null, all, studs, CNCElementType.Stud);

            Assert.Equal(new[] { "P1", "P2" }, frame.Chords.Select(m => m.FM_SortMark));
            Assert.Equal(new[] { "S1", "S2", "S3" }, frame.Webs.Select(m => m.FM_SortMark));
            // Each plate meets the three studs, each stud the two plates.
            Assert.All(frame.Chords, m => Assert.Equal(new[] { 20, 21, 22 }, m.ConnectedElements.Select(c => c.InstanceElement.Id.IntegerValue).OrderBy(i => i)));
            Assert.All(frame.Webs, m => Assert.Equal(2, m.ConnectedElements.Count));

            frame.CollectTrussFramingElementCommands(frame.AllTrussMembers, DisplayUnitType.DUT_MILLIMETERS);
            // A new name on each run, so repeated runs never share a file; the finally block
            // deletes it.
            string path = Path.Combine(Path.GetTempPath(), "cnc-" + System.Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // The path is passed by reference, so ExportData can change the variable the test
                // later reads and deletes.
                frame.ExportData(frame.AllTrussMembers, ref path, "Frames", CncType.Howick);
                List<string> lines = File.ReadAllLines(path).ToList();
                Assert.Equal(new[] { "Frames", " F1" }, lines.Take(2));
                // Plates: lip cuts where the studs meet them, a dimple at the middle stud, cut to
                // length (10 ft); studs: swaged at both ends, cut to length (8 ft); in millimetres.
                Assert.Equal(new[] { "   P1 C89", "   00000 LIP_CUT", "   01524 DIMPLE", "   01524 LIP_CUT", "   03048 LIP_CUT", "   03048 STRAIGHT_CUT" },
                    lines.Skip(lines.IndexOf("   P1 C89")).Take(6));
                // S2 is the middle stud; 8 ft is 2438.4 mm, written as a five-digit, zero-padded
                // 02438.
                Assert.Equal(new[] { "   S2 C89", "   00000 SWAGE", "   02438 STRAIGHT_CUT", "   02438 SWAGE" },
                    lines.Skip(lines.IndexOf("   S2 C89")).Take(4));
                // 26 lines: two header lines, one name line for each of the five members, five
                // command lines for each plate and three for each stud.
                Assert.Equal(2 + 5 * 1 + 2 * 5 + 3 * 3, lines.Count);
                // Exporting again to the same file writes the same file, with its header.
                frame.ExportData(frame.AllTrussMembers, ref path, "Frames", CncType.Howick);
                // The same lines as before, so a second export replaces the file's contents and
                // does not append to them.
                Assert.Equal(lines, File.ReadAllLines(path));
                // A file that another program holds open is not written, and the export says so.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    Assert.ThrowsAny<IOException>(() => frame.ExportData(frame.AllTrussMembers, ref path, "Frames", CncType.Howick));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
