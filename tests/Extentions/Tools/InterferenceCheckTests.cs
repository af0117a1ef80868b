/*
 * Exercises the interference check on small models. The command's result form is read for the
 * clashing elements. The updater is registered on a document and counted through its refresh
 * callback when a watched element changes or an element is added. Both fill managers are given
 * elements that lie in or are listed under more than one space, to see that each is kept once and
 * mapped to the first space. The updater tests unregister by add-in id in a finally block, so the
 * registration is undone even when an assertion fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using FenveRex.Extentions.Utilities.TrigerUpdater;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("WinForms")]
    public class InterferenceCheckTests
    {
        [Fact]
        public void TheOverlappingDesksAreShownOnceAndTheDeskApartNot()
        {
            var host = AddinHost.Start("calc.xml", 810, 811, 812);
            int[][] clashes = null;
            // The callback receives the MODIFY2_TEST form; each entry of the browser's dictionary
            // becomes the key element's id followed by the ids listed under it, so a key 810 with
            // [811] gives {810, 811}.
            AddinHost.Run(host, "InterferenceCheck", out Result result, AddinHost.Answer<MODIFY2_TEST>(form =>
            {
                clashes = form.elementBrowser.bidBrowser.ElementsDictionary
                    .Select(p => new[] { p.Key.Id.IntegerValue }.Concat(p.Value.Select(e => e.Id.IntegerValue)).ToArray()).ToArray();
            }));

            Assert.Equal(Result.Succeeded, result);
            // Only desks 810 and 811 overlap, so one entry is expected; sorting makes the check
            // independent of which desk is the key.
            Assert.Single(clashes);
            Assert.Equal(new[] { 810, 811 }, clashes[0].OrderBy(i => i));
        }

        [Fact]
        public void TheUpdaterRegisteredBeforeStillRefreshesForTheElementsGivenLater()
        {
            var host = AddinHost.Start("calc.xml");
            AddInId addInId = host.UIApplication.ActiveAddInId;
            // The static registration comes first, before the instance with its document and
            // element list exists; the test checks that the elements given afterwards are still
            // watched.
            InterferenceCheckUpdater.RegisterUpdater(addInId);
            int refreshes = 0;
            var updater = new InterferenceCheckUpdater(addInId) { _document = host.Document, elementIds = new List<ElementId> { new ElementId(300) } };
            try
            {
                updater.RegisterUpdater(updater);
                // The callback is set after registering and only counts calls; one parameter
                // change on the watched room 300 must bring exactly one refresh.
                updater.callbackRefresh = (s, e) => refreshes++;
                using (var transaction = new Transaction(host.Document, "edit"))
                {
                    transaction.Start();
                    host.Document.GetElement(new ElementId(300)).LookupParameter("Opening Area").Set(2.0);
                    transaction.Commit();
                }
                Assert.Equal(1, refreshes);
            }
            finally
            {
                InterferenceCheckUpdater.UnregisterUpdater(addInId);
            }
        }

        [Fact]
        public void TheUpdaterRefreshesWhenAnElementIsAdded()
        {
            var host = AddinHost.Start("calc.xml");
            AddInId addInId = host.UIApplication.ActiveAddInId;
            int refreshes = 0;
            var updater = new InterferenceCheckUpdater(addInId) { _document = host.Document, elementIds = new List<ElementId> { new ElementId(810) } };
            try
            {
                updater.RegisterUpdater(updater);
                updater.callbackRefresh = (s, e) => refreshes++;
                using (var transaction = new Transaction(host.Document, "add"))
                {
                    transaction.Start();
                    // Copying desk 811 five feet along Y adds an element; the watched list holds
                    // only 810, so the one refresh comes from the addition.
                    ElementTransformUtils.CopyElement(host.Document, new ElementId(811), new XYZ(0, 5, 0));
                    transaction.Commit();
                }
                Assert.Equal(1, refreshes);
            }
            finally
            {
                InterferenceCheckUpdater.UnregisterUpdater(addInId);
            }
        }

        [Fact]
        public void APipeReachingIntoTwoSpacesIsCheckedOnceForTheFirst()
        {
            string model = Path.GetTempFileName();
            // Space 10 spans x 0..10 and space 11 spans x 10..20; the pipe runs at y 5, z 3 from x
            // 5 to x 15, so it crosses their shared boundary and lies in both.
            File.WriteAllText(model, "<model>"
                + "<element id='1' class='Level' category='OST_Levels' name='L1'><param name='Elevation' storage='Double' value='0' /></element>"
                + Space(10, 0) + Space(11, 10)
                + "<element id='20' class='Pipe' category='OST_PipeCurves' name='Steel' level='1'><location start='5 5 3' end='15 5 3' /></element></model>");
            Document doc = ModelFile.Read(model);
            // The model is read into the document before its file is deleted.
            File.Delete(model);
            var manager = new SystemInterferenceElementFillManager
            {
                categoryIdSprinkler = new List<int> { (int)BuiltInCategory.OST_Sprinklers },
                categoryId = new List<int> { (int)BuiltInCategory.OST_PipeCurves },
                categoryIdConnected = new List<int>()
            };
            var spaces = new Dictionary<int, SpatialElement> { { 10, (SpatialElement)doc.GetElement(new ElementId(10)) }, { 11, (SpatialElement)doc.GetElement(new ElementId(11)) } };
            var selected = new List<Element>();
            Dictionary<int, int> elementSpaces = null;
            // Each space gets an empty per-category dictionary; selected and elementSpaces are
            // filled through ref, elementSpaces starting from null.
            manager.FillSpatialElementCategoriesList(spaces.Keys.ToDictionary(k => k, k => new Dictionary<int, List<Element>>()), spaces, ref selected, ref elementSpaces, doc);

            Assert.Equal(new[] { 20 }, selected.Select(e => e.Id.IntegerValue));
            // The pipe is selected once and assigned to space 10, the first of the two.
            Assert.Equal(10, elementSpaces[20]);
        }

        [Fact]
        public void ADeskListedInTwoSpacesIsSelectedOnceForTheFirst()
        {
            var host = AddinHost.Start("calc.xml");
            Element[] desks = new[] { 810, 811, 812 }.Select(id => host.Document.GetElement(new ElementId(id))).ToArray();
            int furniture = (int)BuiltInCategory.OST_Furniture;
            // Desk 811 is listed under both space 10 and space 11.
            var lists = new Dictionary<int, Dictionary<int, List<Element>>>
            {
                { 10, new Dictionary<int, List<Element>> { { furniture, new List<Element> { desks[0], desks[1] } } } },
                { 11, new Dictionary<int, List<Element>> { { furniture, new List<Element> { desks[1], desks[2] } } } }
            };
            var selected = new List<Element>();
            Dictionary<int, int> elementSpaces = null;
            new StandartInterferenceElementFillManager().FillSpatialElementCategoriesList(lists, new Dictionary<int, SpatialElement>(), ref selected, ref elementSpaces);

            // Each desk appears once, in order of first appearance, and the duplicate 811 keeps
            // the first space, 10.
            Assert.Equal(new[] { 810, 811, 812 }, selected.Select(e => e.Id.IntegerValue));
            Assert.Equal(10, elementSpaces[811]);
        }

        // A 10 x 10 ft space from x0 on level 1.
        private static string Space(int id, int x0)
        {
            // Corners run counterclockwise from (x0, 0); segment i joins corner i to corner (i +
            // 1) % 4, so the fourth segment closes the loop back at (x0, 0).
            string[] corners = { x0 + " 0 0", (x0 + 10) + " 0 0", (x0 + 10) + " 10 0", x0 + " 10 0" };
            // The location point is the middle of the square, (x0 + 5, 5, 0).
            return "<element id='" + id + "' class='Space' category='OST_MEPSpaces' name='S" + id + "' level='1'><location point='" + (x0 + 5) + " 5 0' /><boundary>"
                + string.Concat(Enumerable.Range(0, 4).Select(i => "<segment start='" + corners[i] + "' end='" + corners[(i + 1) % 4] + "' />")) + "</boundary></element>";
        }
    }
}
