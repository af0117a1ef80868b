/*
 * Checks the collector helpers on the default model. An outline box finds only the element inside
 * it, and a category lookup finds both generic models. Views and reference planes are found by
 * name, and an unknown name gives null. An element that two schedules list comes back once.
 */
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;
using Xunit;

namespace Tests.ElementUtils
{
    public class FindingTests
    {
        [Fact]
        public void ElementsAreFoundByOutlineAndByCategory()
        {
            var doc = Model.Open();

            // Corners given in either order; the box reaches 2 feet above the higher one.
            var near = FilteredElementCollectorUtils.GetFilteredElementCollectorByOutlinePoints(doc, new XYZ(3, 3, 0), new XYZ(-1, -1, 0), 2);
            // The box spans (-1,-1,0) to (3,3,2); only element 10 lies inside it.
            Assert.Equal(new[] { 10 }, near.ToElementIds().Select(id => id.IntegerValue));

            // Sorted before comparing, since the collector's order is not part of the check.
            Assert.Equal(new[] { 10, 11 }, CollectorUtils.GetElementsOfCategory(doc, BuiltInCategory.OST_GenericModel).Select(e => e.Id.IntegerValue).OrderBy(i => i));
        }

        [Fact]
        public void AViewOrPlaneIsFoundByItsNameAndAnUnknownNameFindsNone()
        {
            var doc = Model.Open();
            Assert.Equal(1, CollectorUtils.GetViewByName("3D", doc).Id.IntegerValue);
            Assert.Null(CollectorUtils.GetViewByName("Level 2", doc));
            // The plane is made and named in a committed transaction, so the name lookup that
            // follows can find it.
            doc.Change(() => doc.Create.NewReferencePlane(XYZ.Zero, XYZ.BasisX, XYZ.BasisZ, null).Name = "Centre");
            Assert.Equal("Centre", CollectorUtils.GetRefPlaneByName("Centre", doc).Name);
            Assert.Null(CollectorUtils.GetRefPlaneByName("Left", doc));
        }

        [Fact]
        public void AnElementShownInTwoSchedulesIsFoundOnce()
        {
            var doc = Model.Open();
            doc.Change(() =>
            {
                ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                // Both schedules show the same category, so elements 10 and 11 appear in each, yet
                // the result holds each element once.
                ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_GenericModel)).Name = "Boxes";
            });
            Assert.Equal(new[] { 10, 11 }, CollectorUtils.GetElementsFromScheduleViews<FamilyInstance>(doc, typeof(FamilyInstance)).Select(e => e.Id.IntegerValue).OrderBy(i => i));
        }
    }
}
