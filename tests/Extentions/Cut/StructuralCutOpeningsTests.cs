/*
 * Runs the StructuralCutOpenings command on the structuralopenings.xml model, in which a window of
 * a linked model stands in a host wall, and checks the placed opening, its host and location and
 * the pair kept in the document. The command's type browser is answered through a private list
 * field and a button read by reflection. The first test runs the command three times on one host
 * and moves the link between the second and third runs, so its later checks rely on the pair
 * stored by the first run. The second test adds a wall to a copy of the model by text replacement
 * and expects one kept opening in each wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.CutOpening.PersistenceData;
using FenveRex.Extentions.Forms;
using Tests.Extentions.Common;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Extentions.Cut
{
    [Collection("WinForms")]
    public class StructuralCutOpeningsTests
    {
        [Fact]
        public void TheLinkedWindowGetsAnOpeningOfTheChosenTypeInItsWallAndThePairIsKept()
        {
            var host = AddinHost.Start("structuralopenings.xml");
            var messages = new List<string>();

            // The opening type: the user picks the one type of the family browser (shown by its name) and confirms.
            string shown = null;
            // The answer is built once and reused for every run. It selects the list item whose
            // Tag is element id 31, records that item's caption in shown and clicks the browser's
            // buttonOK, which is read by reflection whether it is public or not.
            Action<Form> chooseType = AddinHost.Answer<MCategoryBrowserForm>(browser =>
            {
                ListView list = AddinHost.Field<ListView>(browser.catBrowser, "ListViewImages");
                ListViewItem type = list.Items.Cast<ListViewItem>().Single(i => ((ElementId)i.Tag).IntegerValue == 31);
                shown = type.Text;
                type.Selected = true;
                ((Button)typeof(MCategoryBrowserForm).GetField("buttonOK", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(browser)).PerformClick();
            });
            AddinHost.Run(host, "StructuralCutOpenings", out Result result, chooseType, messages, "OK");

            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            // The caption shown for type 31 must be its name, 1000 x 1000.
            Assert.Equal("1000 x 1000", shown);
            FamilyInstance opening = new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            // The opening is hosted by wall 20 of the host model.
            Assert.Equal(20, opening.Host.Id.IntegerValue);
            // The window at (3, 0, 3) of the link moved by (2, 0, 0).
            Assert.True(((LocationPoint)opening.Location).Point.IsAlmostEqualTo(new XYZ(5, 0, 3), 1e-6), ((LocationPoint)opening.Location).Point.ToString());
            // Exactly one pair is stored. Its GUID is the opening's UniqueId, and its cutting
            // element is the window, 501.
            ElementPair pair = StructuralElementPairCollection.ReadElementPairCollectionForDocument(host.Document).Single();
            Assert.Equal(opening.UniqueId, pair.GUID);
            Assert.Equal(501, pair.CuttingElement.Id);

            // Run again: the window's wall already has its opening (found by its geometry at the window), nothing is added.
            string output = AddinHost.Run(host, "StructuralCutOpenings", out result, chooseType, messages, "OK");
            // The second run counts no inserts, no updates and the one pair.
            Assert.Contains("0 openings inserted, 0 updated, 1 pairs", output);
            Assert.Single(new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)));

            // The link moved by (4, 0, 0): the kept pair's opening follows its window, none is added.
            using (var move = new Transaction(host.Document, "Move the link"))
            {
                move.Start();
                // Element 900 is moved by (4, 0, 0) in a committed transaction, so the window's X
                // becomes 3 + 2 + 4 = 9.
                ElementTransformUtils.MoveElement(host.Document, new ElementId(900), new XYZ(4, 0, 0));
                move.Commit();
            }
            output = AddinHost.Run(host, "StructuralCutOpenings", out result, chooseType, messages, "OK");
            // The command moves the existing opening instead of adding one, and counts this as one
            // update.
            Assert.Contains("0 openings inserted, 1 updated, 1 pairs", output);
            opening = new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            Assert.True(((LocationPoint)opening.Location).Point.IsAlmostEqualTo(new XYZ(9, 0, 3), 1e-6), ((LocationPoint)opening.Location).Point.ToString());
        }

        [Fact]
        public void AWindowInTwoWallsGetsOneKeptOpeningInEach()
        {
            // A second wall, 21, against wall 20 on the side that the window faces away from.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "structuralopenings-two-walls");
            System.IO.Directory.CreateDirectory(folder);
            // The architecture model is copied beside the edited model, overwriting any copy left
            // by an earlier run.
            System.IO.File.Copy(System.IO.Path.Combine(AddinHost.Folder, "data", "structuralopenings-architecture.xml"), System.IO.Path.Combine(folder, "structuralopenings-architecture.xml"), true);
            // Wall 21 is inserted before element 30 by matching that line's text, so the
            // replacement depends on the fixture's two-space indentation. Its box spans y from
            // -1.23 to -0.41, centred on its location line at y = -0.82.
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "structuralopenings.xml"), System.IO.File.ReadAllText(System.IO.Path.Combine(AddinHost.Folder, "data", "structuralopenings.xml"))
                .Replace("  <element id=\"30\"", "  <element id=\"21\" class=\"Wall\" category=\"OST_Walls\" name=\"Concrete 250\" type=\"10\" level=\"1\"><location start=\"0 -0.82 0\" end=\"20 -0.82 0\" /><box min=\"0 -1.23 0\" max=\"20 -0.41 10\" /></element>\n  <element id=\"30\""));
            var host = AddinHost.Start(System.IO.Path.Combine(folder, "structuralopenings.xml"));
            var messages = new List<string>();
            Action<Form> chooseType = AddinHost.Answer<MCategoryBrowserForm>(browser =>
            {
                ListView list = AddinHost.Field<ListView>(browser.catBrowser, "ListViewImages");
                list.Items.Cast<ListViewItem>().Single(i => ((ElementId)i.Tag).IntegerValue == 31).Selected = true;
                ((Button)typeof(MCategoryBrowserForm).GetField("buttonOK", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(browser)).PerformClick();
            });
            string output = AddinHost.Run(host, "StructuralCutOpenings", out Result result, chooseType, messages, "OK");
            Assert.True(result == Result.Succeeded, string.Join(" | ", messages));
            // The single window yields two openings and two pairs in one run.
            Assert.Contains("2 openings inserted, 0 updated, 2 pairs", output);
            // Each kept pair's opening stands in that pair's wall.
            var pairs = StructuralElementPairCollection.ReadElementPairCollectionForDocument(host.Document);
            // Read through each pair's GUID, the openings' hosts are exactly walls 20 and 21.
            Assert.Equal(new[] { 20, 21 }, pairs.Select(p => ((FamilyInstance)host.Document.GetElement(p.GUID)).Host.Id.IntegerValue).OrderBy(i => i));
            // Each pair's HostElement matches the host of its own opening, so no pair points to
            // the other wall's opening.
            Assert.All(pairs, p => Assert.Equal(p.HostElement.Id, ((FamilyInstance)host.Document.GetElement(p.GUID)).Host.Id.IntegerValue));
        }
    }
}
