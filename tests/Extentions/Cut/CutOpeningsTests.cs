/*
 * Drives the CutOpenings command through AddinHost against the cutopenings.xml model and a pairs
 * report, then checks the openings it places, their sizes and hosts, and the pairs it stores in
 * the document. Most tests copy the shared report to the temp folder with text replacements, so
 * one fixture covers missing elements, a duplicated clash, a duct model, a host named by its file
 * and elements in linked models. Each test starts its own host. The first test runs the command
 * twice on one host, so its second checks depend on the pairs stored by the first run.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.CutOpening.PersistenceData;
using FenveRex.Extentions.CutOpening.TableBuilderHelper;
using Tests.Extentions.Common;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Extentions.Cut
{
    /// <summary>
    /// Belonging to the WinForms collection makes xUnit run these tests one after another with the
    /// other form-driven test classes, not in parallel.
    /// </summary>
    [Collection("WinForms")]
    public class CutOpeningsTests
    {
        [Fact]
        public void TheReportsPairsGetSizedOpeningsAndAreKeptSoASecondRunChangesNone()
        {
            var host = AddinHost.Start("cutopenings.xml");
            string pairs = Path.Combine(AddinHost.Folder, "data", "cutopenings-pairs.xml");
            var messages = new List<string>();

            // The command gets the report as its input; messages collects the message keys it
            // reports, and shown holds the text it displayed at the end.
            string shown = AddinHost.Run(host, "CutOpenings", out Result first, AddinHost.Open(pairs), messages, "OK");
            // Joining the messages into the failure text puts the command's own reports into the
            // test output if the run does not succeed.
            Assert.True(first == Result.Succeeded, string.Join(" | ", messages));
            Assert.Contains("2 openings inserted", shown);
            List<FamilyInstance> openings = new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            // Sorting the symbol names makes the check independent of the order in which the
            // collector returns the two instances.
            Assert.Equal(new[] { "Rectangular Opening", "Round Opening" }, openings.Select(o => o.Symbol.Name).OrderBy(n => n));
            // Both openings must be hosted by element 1001.
            Assert.All(openings, o => Assert.Equal(1001, o.Host.Id.IntegerValue));
            // The round opening of the pipe takes its outer diameter (D), the rectangular one of the tray its width (b) and height (h).
            Assert.Equal(0.375, openings.Single(o => o.Symbol.Name == "Round Opening").LookupParameter("D").AsDouble(), 6);
            FamilyInstance rectangular = openings.Single(o => o.Symbol.Name == "Rectangular Opening");
            // b and h are compared without a precision argument, so the sizes must come out
            // exactly 1.3 and 0.8.
            Assert.Equal(new[] { 1.3, 0.8 }, new[] { rectangular.LookupParameter("b").AsDouble(), rectangular.LookupParameter("h").AsDouble() });
            List<ElementPair> stored = ElementPairCollection.ReadElementPairCollectionForDocument(host.Document);
            // Each stored pair keeps its opening's UniqueId as GUID; sorting both sides compares
            // the two sets regardless of order.
            Assert.Equal(openings.Select(o => o.UniqueId).OrderBy(g => g), stored.Select(p => p.GUID).OrderBy(g => g));

            messages.Clear();
            // The second run reads the same report. The pairs stored by the first run must let it
            // recognize both openings, so it neither inserts nor updates any.
            Assert.Contains("0 openings inserted, 0 updated", AddinHost.Run(host, "CutOpenings", out Result second, AddinHost.Open(pairs), messages, "OK"));
            Assert.Equal(Result.Succeeded, second);
            // The instance count stays at two, so no second opening was placed for either clash.
            Assert.Equal(2, new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Count());
        }

        [Fact]
        public void APairWhosePipeIsNotInTheModelIsReportedAndGetsNoOpening()
        {
            var host = AddinHost.Start("cutopenings.xml");
            string pairs = Path.Combine(Path.GetTempPath(), "cutopenings-missing-pairs.xml");
            // Replacing 2001 and 2002 with ids absent from the model leaves every pair in the
            // report without its cutting element.
            File.WriteAllText(pairs, File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings-pairs.xml"))
                .Replace("2001", "9999").Replace("2002", "9998"));
            var messages = new List<string>();

            AddinHost.Run(host, "CutOpenings", out Result result, AddinHost.Open(pairs), messages, "OK");
            Assert.Equal(Result.Succeeded, result);

            // With all of them missing, the command reports messageAllHtmlElementsMissing, still
            // ends with Succeeded and places nothing.
            Assert.Contains("messageAllHtmlElementsMissing", messages);
            Assert.Empty(new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)));
        }

        [Fact]
        public void AClashTheReportNamesTwiceGetsOneOpening()
        {
            var host = AddinHost.Start("cutopenings.xml");
            string report = File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings-pairs.xml"));
            // start finds the first indented ElementPair block, and end lies just past its closing
            // tag and one newline, so the substring is that whole block.
            int start = report.IndexOf("  <ElementPair>"), end = report.IndexOf("</ElementPair>") + "</ElementPair>\n".Length;
            string twice = Path.Combine(Path.GetTempPath(), "cutopenings-twice-pairs.xml");
            // A copy of that block, with the PairGuid ending 0001 turned into 0003, is inserted
            // before the original, so the same clash appears twice under two pair GUIDs.
            File.WriteAllText(twice, report.Insert(start, report.Substring(start, end - start).Replace("0001</PairGuid>", "0003</PairGuid>")));
            var messages = new List<string>();

            AddinHost.Run(host, "CutOpenings", out Result result, AddinHost.Open(twice), messages, "OK");
            Assert.Equal(Result.Succeeded, result);

            // The run must still read two pairs and place two openings, one for each distinct
            // clash.
            Assert.Contains("messageElementPairsRead: 2", messages);
            Assert.Equal(2, new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Count());
        }

        [Fact]
        public void WhenOnlyThePipeIsMissingTheTrayStillGetsItsOpening()
        {
            var host = AddinHost.Start("cutopenings.xml");
            string pairs = Path.Combine(Path.GetTempPath(), "cutopenings-pipe-missing-pairs.xml");
            // Only 2001, the pipe, is replaced, so the tray's pair stays whole.
            File.WriteAllText(pairs, File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings-pairs.xml")).Replace("2001", "9999"));
            var messages = new List<string>();

            string shown = AddinHost.Run(host, "CutOpenings", out Result result, AddinHost.Open(pairs), messages, "OK");
            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            // Here the key is messageSomeElementsMissing, not the all-missing one, and the one
            // remaining pair still gets its opening.
            Assert.Contains("messageSomeElementsMissing", messages);
            Assert.Contains("1 openings inserted", shown);
            Assert.Equal("Rectangular Opening", new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single().Symbol.Name);
        }

        [Fact]
        public void ARectangularDuctGetsARectangularOpeningOfItsWidthAndHeight()
        {
            string model = Path.Combine(Path.GetTempPath(), "cutopenings-duct.xml");
            // The model's cable tray becomes a duct by changing its class and category in the XML
            // text.
            File.WriteAllText(model, File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings.xml"))
                .Replace("class=\"CableTray\" category=\"OST_CableTray\"", "class=\"Duct\" category=\"OST_DuctCurves\""));
            var host = AddinHost.Start(model);
            string pairs = Path.Combine(Path.GetTempPath(), "cutopenings-duct-pairs.xml");
            // The report's -2008130 is changed to -2008000 in step with the model change.
            File.WriteAllText(pairs, File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings-pairs.xml")).Replace("-2008130", "-2008000"));
            var messages = new List<string>();

            string shown = AddinHost.Run(host, "CutOpenings", out Result result, AddinHost.Open(pairs), messages, "OK");
            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            Assert.Contains("2 openings inserted", shown);
            FamilyInstance rectangular = new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(o => o.Symbol.Name == "Rectangular Opening");
            // The duct's rectangular opening gets the same b and h as the tray's in the first
            // test, 1.3 and 0.8.
            Assert.Equal(new[] { 1.3, 0.8 }, new[] { rectangular.LookupParameter("b").AsDouble(), rectangular.LookupParameter("h").AsDouble() });
        }

        [Fact]
        public void AWallNamedWithItsOwnModelsFileStillGetsItsOpenings()
        {
            var host = AddinHost.Start("cutopenings.xml");
            string pairs = Path.Combine(Path.GetTempPath(), "cutopenings-host-file-pairs.xml");
            File.WriteAllText(pairs, File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings-pairs.xml"))
                .Replace("<GUID>wall-1001</GUID>", "<GUID>wall-1001</GUID><RvtFileName>Cut openings</RvtFileName>"));
            var messages = new List<string>();

            string shown = AddinHost.Run(host, "CutOpenings", out Result result, AddinHost.Open(pairs), messages, "OK");
            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            Assert.Contains("2 openings inserted", shown);
        }

        [Fact]
        public void APipeOfOneLinkCrossingAWallOfAnotherTurnedLinkIsTakenIntoTheWallsFrame()
        {
            // The wall's link is turned a quarter about Z, the pipe's moved by (0, 30, 0): in the project the pipe runs
            // from (-5, 5, 4) to (5, 5, 4), which is (5, 5, 4) to (5, -5, 4) in the wall's model.
            string model = File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings.xml"));
            // Two link models and a project that links them are written into one temp folder; the
            // project's link entries name the files relative to it.
            string folder = Path.Combine(Path.GetTempPath(), "cutopenings-links");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "walls.xml"), model.Replace("Cut openings", "Walls"));
            // The pipe is moved to run from (-5, -25, 4) to (5, -25, 4). With the link's offset of
            // (0, 30, 0) it lands at y = 5 in the project.
            File.WriteAllText(Path.Combine(folder, "pipes.xml"), model.Replace("Cut openings", "Pipes").Replace("5 -5 4\" end=\"5 5 4", "-5 -25 4\" end=\"5 -25 4"));
            // Template for a link type with id {0}0 and its instance with id {0}1, which has a
            // location point and a rotation in radians; ids 30 and 31 serve the walls link, 40 and
            // 41 the pipes link.
            string link = "<element id=\"{0}0\" class=\"ElementType\" category=\"OST_RvtLinks\" name=\"{1}\" /><element id=\"{0}1\" class=\"Instance\" category=\"OST_RvtLinks\" name=\"{1}\" type=\"{0}0\"><location point=\"{2}\" rotation=\"{3}\" /></element>";
            File.WriteAllText(Path.Combine(folder, "project.xml"), "<model title=\"Project\"><link file=\"walls.xml\" /><link file=\"pipes.xml\" />"
                + string.Format(link, 3, "Walls", "0 0 0", "1.5707963267948966") + string.Format(link, 4, "Pipes", "0 30 0", "0") + "</model>");
            var host = AddinHost.Start(Path.Combine(folder, "project.xml"));
            string report = File.ReadAllText(Path.Combine(AddinHost.Folder, "data", "cutopenings-pairs.xml"));
            string pairs = Path.Combine(folder, "pairs.xml");
            // The report names the wall by the Walls file and, by replacing the model title, the
            // pipe by the Pipes file.
            File.WriteAllText(pairs, report.Replace("<GUID>wall-1001</GUID>", "<GUID>wall-1001</GUID><RvtFileName>Walls</RvtFileName>").Replace("Cut openings", "Pipes"));

            // The analyzer is driven directly, not through the command, in the order read,
            // collect, get model data. _itemsNotInModel is given an empty list before collecting.
            var analyzer = new ModelDataAnalyzer(host.UIApplication, false) { _itemsNotInModel = new List<ElementPair>() };
            List<ElementPair> read = ElementPair.OpenXmlFile(pairs);
            analyzer.CollectElementsForElementPairs(read);
            analyzer.GetModelData(ref read);
            // After GetModelData, the pipe's location line must be in the wall model's frame, not
            // the project's.
            var line = read.Single(p => p.CuttingElement.Id == 2001).CuttingElement.LocationLine;
            Assert.True(line.P0.XYZ.IsAlmostEqualTo(new XYZ(5, 5, 4)) && line.P1.XYZ.IsAlmostEqualTo(new XYZ(5, -5, 4)), line.P0.XYZ + " " + line.P1.XYZ);
        }

        [Fact]
        public void ARowOfAnElementWithoutAPairGetsNoPairGuidAndTheOthersStillDo()
        {
            var host = AddinHost.Start("cutopenings.xml");
            var table = new DataTable();
            table.Columns.Add("ZALTEZAElementHid", typeof(object));
            table.Rows.Add(host.Document.GetElement(new ElementId(2001)));
            // The first row holds the bare element; the second holds an ElementInfoCS whose
            // AdditionalData is an ElementPair with a PairGuid.
            var pair = new NordeMex.ElementExtentions.ElementInfoCS(host.Document.GetElement(new ElementId(2002)), true) { AdditionalData = new ElementPair { PairGuid = "pair-2002" } };
            table.Rows.Add(pair);

            TableBuilderExtensions.AddStructuralOpeningsData(table, host.Document);
            // The rows are checked in order. The bare element gets DBNull in columnPairGuid and
            // the wrapped one its pair's GUID, so a row without a pair does not stop the next from
            // being filled.
            Assert.Equal(new object[] { System.DBNull.Value, "pair-2002" }, table.Rows.Cast<DataRow>().Select(r => r["columnPairGuid"]));
        }
    }
}
