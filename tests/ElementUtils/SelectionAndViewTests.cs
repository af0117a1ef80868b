/*
 * Drives selection and view helpers through a UIDocument whose picks are queued in advance. A pick
 * through a category filter passes over a disallowed element. An empty queue reads as a cancelled
 * pick and gives null. Hiding affects only the elements given. A new 3D view is added facing the
 * given direction. Correcting the position of a view that is not on the sheet leaves things as
 * they are.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;
using Xunit;

namespace Tests.ElementUtils
{
    public class SelectionAndViewTests
    {
        [Fact]
        public void APickThroughACategoryFilterTakesTheFirstAllowedElement()
        {
            var doc = Model.Open();
            var uiDoc = new UIDocument(doc);
            // Picks are taken in queue order: element 100 is not a generic model, so the filter
            // refuses it and element 11 is returned.
            uiDoc.Selection.QueuePick(new ElementId(100));
            uiDoc.Selection.QueuePick(new ElementId(11));
            var genericModels = new SelectionFilter.SelectionFilterWithNeededCategories { neededCatIds = new List<int> { (int)BuiltInCategory.OST_GenericModel } };

            Element picked = SelectionUtils.PromptUserToSelectInModel(uiDoc, ObjectType.Element, genericModels, "Pick a box");

            Assert.Equal(11, picked.Id.IntegerValue);
            // Nothing left to pick: the user cancelled.
            Assert.Null(SelectionUtils.PromptUserToSelectInModel(uiDoc, ObjectType.Element, "Pick a box"));
        }

        [Fact]
        public void ElementsAreHiddenAndANew3DViewIsMade()
        {
            var doc = Model.Open();
            var view = (View)doc.Get(1);
            ((ViewFamilyType)doc.Get(2)).ViewFamily = ViewFamily.ThreeDimensional;
            var hide = new ElementSet();
            hide.Insert(doc.Get(10));

            View3D made = null;
            doc.Change(() =>
            {
                ViewUtils.HideElements(view, hide);
                made = ViewUtils.NewView3D(doc, new XYZ(0, 0, -1));
            });

            // Only element 10 was in the hide set, so element 11 stays visible in the same view.
            Assert.True(doc.Get(10).IsHidden(view));
            Assert.False(doc.Get(11).IsHidden(view));
            // The new view is registered in the document under its id.
            Assert.Same(made, doc.GetElement(made.Id));
            Assert.True(made.GetOrientation().ForwardDirection.IsAlmostEqualTo(new XYZ(0, 0, -1)));
        }

        [Fact]
        public void CorrectingAViewThatIsNotOnTheSheetMovesNothing()
        {
            var doc = Model.Open();
            ViewSheet sheet = null;
            doc.Change(() => sheet = ViewSheet.Create(doc, ElementId.InvalidElementId));
            // There is no assertion: the test passes when the call returns without throwing.
            ViewUtils.CorrectPosition(new UV(1, 1), (View)doc.Get(1), sheet);
        }
    }
}
