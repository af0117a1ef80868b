/*
 * Drives the WindowOpenings command from start to finish. RunCommand runs it and takes the
 * modeless openings browser out of the host's Idling handlers. Openings reads the browser's
 * proposals for one change type. Process passes those proposals to OpeningsManagerWALL to insert
 * or update, agree or undo. OpeningOf finds a window's opening through the stored OpeningInfo
 * records. After every change to the model, RefreshChanges(true) has to run before Openings reads
 * the rows again, or the rows describe the earlier state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Openings;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;
using Tests.Extentions.Common;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Extentions.Openings
{
    [Collection("WinForms")]
    public class WindowOpeningsTests
    {
        // The openings' browser that the command prepared: the host shows it on Idling (under Mono it can't be
        // shown owned by the host window, so the tests take it from the Idling handler, before the host idles).
        internal static ModlessInsertUpdate RunCommand(Host host)
        {
            Result result;
            AddinHost.Run(host, "WindowOpenings", out result, null, null, "OK");
            Assert.Equal(Result.Succeeded, result);
            // The Idling event's delegate is read from the non-public instance field named Idling
            // on the host's UIApplication.
            var idling = (Delegate)typeof(UIApplication).GetField("Idling", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.UIApplication);
            // Each handler's Target is the object it was bound to; exactly one must be a
            // ModlessInsertUpdate, or Single throws.
            return idling.GetInvocationList().Select(d => d.Target).OfType<ModlessInsertUpdate>().Single();
        }

        // The openings of the browser's rows with the given change.
        internal static List<OpeningInfo> Openings(ModlessInsertUpdate openings, ElementChangeType change)
        {
            // Each row of the AdditionalInfo table carries its change type and its OpeningInfo in
            // separate columns; only rows whose change type matches are kept.
            return openings.modifyFormModless.elementBrowser.bidBrowser.AdditionalInfo.Rows.Cast<DataRow>()
                .Where(r => (ElementChangeType)r[GlobalParametersOpenings.ChangeTypeOpeningFiledName] == change)
                .Select(r => (OpeningInfo)r[GlobalConstantsBid.ColumnName_OpeningInfo]).ToList();
        }

        /// <summary>
        /// Chooses which of the manager's three methods Process calls.
        /// </summary>
        private enum Step { InsertUpdate, Agree, Undo }

        private static void Process(ModlessInsertUpdate openings, Document doc, List<OpeningInfo> infos, Step step)
        {
            ElementBrowserModify2 browser = openings.modifyFormModless.elementBrowser;
            var manager = new OpeningsManagerWALL(doc);
            // Every step uses element 31 of the model as the opening type, cast to FamilySymbol.
            FamilySymbol symbol = (FamilySymbol)doc.GetElement(new ElementId(31));
            List<DocumentInfo> linked = browser.bidBrowser.SelectedLinkedDocumentInformationData;
            if (step == Step.InsertUpdate)
            {
                // Unlike agree and undo, this call is made with no transaction open, and its
                // return value must be 0.
                Assert.Equal(0, manager.ProccessOpeningsAndAddNew(doc, infos, linked, symbol, browser));
                return;
            }
            // Agree and undo change the model without a transaction of their own.
            using (var transaction = new Transaction(doc, step.ToString()))
            {
                transaction.Start();
                if (step == Step.Agree)
                    manager.ProccessOpeningsAndAddNewAgree(doc, infos, linked, symbol, browser);
                else
                    manager.ProccessOpeningsAndAddNewUndo(doc, infos, linked, symbol, browser);
                transaction.Commit();
            }
        }

        private static void MoveOpening(Document doc, XYZ point)
        {
            // The opening is moved in a transaction of its own, the way an edit by hand would be.
            using (var transaction = new Transaction(doc, "Move"))
            {
                transaction.Start();
                ((LocationPoint)OpeningOf(doc, "window-501").Location).Point = point;
                transaction.Commit();
            }
        }

        private static XYZ OpeningPoint(Document doc)
        {
            return ((LocationPoint)OpeningOf(doc, "window-501").Location).Point;
        }

        private static FamilyInstance OpeningOf(Document doc, string window)
        {
            // Init(doc, false) reads the opening records stored in the document.
            var persistence = OpeningsProjectInfoPersistence.Init(doc, false);
            // Single throws when a window has more than one opening record, as in the two-wall
            // test, which therefore reads the persistence directly.
            OpeningInfo info = persistence.GetAllOpeningInfo().Single(i => i.formOpeningFromUID == window);
            // openingUID is a unique id, so the string overload of GetElement resolves it.
            return (FamilyInstance)doc.GetElement(info.openingUID);
        }

        [Fact]
        public void WindowsOfTheLinkedModelGetOpeningsInTheirWallThatFollowThemAndUndoReturnsToTheAgreedPlace()
        {
            Host host = AddinHost.Start("openings.xml");
            Document doc = host.Document;
            ModlessInsertUpdate openings = RunCommand(host);
            // The linked window and door need openings in wall 20.
            List<OpeningInfo> added = Openings(openings, ElementChangeType.Add);
            // Sorting makes the check independent of the order of the rows.
            Assert.Equal(new[] { "door-502", "window-501" }, added.Select(i => i.formOpeningFromUID).OrderBy(u => u));

            Process(openings, doc, added, Step.InsertUpdate);
            FamilyInstance opening = OpeningOf(doc, "window-501");
            // The window's opening is hosted by wall 20.
            Assert.Equal(20, opening.Host.Id.IntegerValue);
            Assert.True(((LocationPoint)opening.Location).Point.IsAlmostEqualTo(new XYZ(5, 0, 3)));
            double width = 0, height = 0;
            // GetDimensions fills width and height through its ref arguments.
            CommonOpening.GetDimensions(opening, ref width, ref height, doc);
            Assert.Equal(1200, width, 3);
            Assert.Equal(1500, height, 3);
            openings.RefreshChanges(true);
            // Once placed, the openings are no longer proposed for adding.
            Assert.Empty(Openings(openings, ElementChangeType.Add));

            // Moved by hand, the opening is off its window: undo puts it back where it was stored; once agreed
            // with, the new place is the stored one.
            MoveOpening(doc, new XYZ(8, 0, 3));
            openings.RefreshChanges(true);
            Process(openings, doc, Openings(openings, ElementChangeType.ChangePosition), Step.Undo);
            Assert.True(OpeningPoint(doc).IsAlmostEqualTo(new XYZ(5, 0, 3)));
            MoveOpening(doc, new XYZ(8, 0, 3));
            openings.RefreshChanges(true);
            Process(openings, doc, Openings(openings, ElementChangeType.ChangePosition), Step.Agree);
            MoveOpening(doc, new XYZ(9, 0, 3));
            openings.RefreshChanges(true);
            Process(openings, doc, Openings(openings, ElementChangeType.ChangePosition), Step.Undo);
            // After the opening is agreed at x 8, a move to x 9 is undone back to x 8, not to the
            // first place at x 5.
            Assert.True(OpeningPoint(doc).IsAlmostEqualTo(new XYZ(8, 0, 3)));

            // The window moves 1 ft along the wall in the linked model: processing moves its opening with it.
            Document architecture = doc.Application.OpenDocuments.Single(d => d.Title == "Architecture");
            ((LocationPoint)architecture.GetElement(new ElementId(501)).Location).Point = new XYZ(4, 0, 3);
            openings.RefreshChanges(true);
            List<OpeningInfo> moved = Openings(openings, ElementChangeType.ChangePosition);
            // Only window-501 is reported; the door's opening is untouched.
            Assert.Equal("window-501", moved.Single().formOpeningFromUID);
            Process(openings, doc, moved, Step.InsertUpdate);
            Assert.True(OpeningPoint(doc).IsAlmostEqualTo(new XYZ(6, 0, 3)));
        }

        [Fact]
        public void AWindowDeletedFromTheLinkedModelTakesItsOpeningWithIt()
        {
            Host host = AddinHost.Start("openings.xml");
            Document doc = host.Document;
            ModlessInsertUpdate openings = RunCommand(host);
            Process(openings, doc, Openings(openings, ElementChangeType.Add), Step.InsertUpdate);
            // The unique id is kept because OpeningOf can no longer find the opening once it is
            // deleted.
            string openingUID = OpeningOf(doc, "window-501").UniqueId;

            Document architecture = doc.Application.OpenDocuments.Single(d => d.Title == "Architecture");
            // The window is deleted in the linked Architecture document, inside that document's
            // own transaction.
            using (var transaction = new Transaction(architecture, "Delete"))
            {
                transaction.Start();
                architecture.Delete(new ElementId(501));
                transaction.Commit();
            }
            openings.RefreshChanges(true);
            // The Delete proposal points at the opening of the deleted window.
            Assert.Equal(openingUID, Openings(openings, ElementChangeType.Delete).Single().openingUID);
            Process(openings, doc, Openings(openings, ElementChangeType.Delete), Step.InsertUpdate);
            // Looking up the deleted unique id now gives null.
            Assert.Null(doc.GetElement(openingUID));
            // The door's opening remains.
            Assert.NotNull(OpeningOf(doc, "door-502"));
        }

        // Without links the model's own windows are used.
        [Fact]
        public void WithoutLinksTheModelsOwnWindowsGetOpenings()
        {
            Host host = AddinHost.Start("openings-local.xml");
            ModlessInsertUpdate openings = RunCommand(host);
            List<OpeningInfo> added = Openings(openings, ElementChangeType.Add);
            // With no link, the proposal carries "-1" as its link instance id.
            Assert.Equal("-1", added.Single().linkInstanceUID);

            Process(openings, host.Document, added, Step.InsertUpdate);
            FamilyInstance opening = OpeningOf(host.Document, "window-501");
            Assert.Equal(20, opening.Host.Id.IntegerValue);
            Assert.True(OpeningPoint(host.Document).IsAlmostEqualTo(new XYZ(5, 0, 3)));
        }

        // A window through two walls, the second lining the first, gets an opening in each, and both are kept.
        [Fact]
        public void AWindowThroughTwoWallsKeepsTheOpeningOfEach()
        {
            string model = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "openings-two-walls.xml");
            // A copy of openings-local.xml gets wall 21 inserted before the closing model tag. The
            // new wall's centre line lies at y -0.82 and its box runs from y -1.23 to -0.41, 0.82
            // ft thick, beside wall 20.
            System.IO.File.WriteAllText(model, System.IO.File.ReadAllText(System.IO.Path.Combine(AddinHost.Folder, "data", "openings-local.xml")).Replace("</model>",
                "  <element id=\"21\" class=\"Wall\" category=\"OST_Walls\" name=\"Concrete 250\" type=\"10\" level=\"1\" uniqueId=\"wall-21\">\n" +
                "    <location start=\"0 -0.82 0\" end=\"20 -0.82 0\" />\n    <box min=\"0 -1.23 0\" max=\"20 -0.41 10\" />\n  </element>\n</model>"));
            try
            {
                Host host = AddinHost.Start(model);
                ModlessInsertUpdate openings = RunCommand(host);
                // The window's proposal for the first wall places the openings of both.
                Process(openings, host.Document, Openings(openings, ElementChangeType.Add).Take(1).ToList(), Step.InsertUpdate);

                var persistence = OpeningsProjectInfoPersistence.Init(host.Document, false);
                // Both stored openings of window-501 are found, hosted in walls 20 and 21.
                Assert.Equal(new[] { 20, 21 }, persistence.GetAllOpeningInfo().Where(i => i.formOpeningFromUID == "window-501")
                    .Select(i => ((FamilyInstance)host.Document.GetElement(i.openingUID)).Host.Id.IntegerValue).OrderBy(id => id));
            }
            finally
            {
                // The temporary model is deleted even when an assertion fails.
                System.IO.File.Delete(model);
            }
        }
    }
}
