using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls;
using Tests.Part007.Browse;
using Xunit;

namespace Tests.Part007.Tools
{
    [Collection("WinForms")]
    public class InterferenceCheckTests
    {
        [Fact]
        public void TheOverlappingDesksAreShownOnceAndTheDeskApartNot()
        {
            var host = ReplaceTypeTests.StartCalc();
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(810), new ElementId(811), new ElementId(812) });
            int[][] clashes = null;
            Result result = ElementsFilterTests.RunWithForm<MODIFY2_TEST>(host, "InterferenceCheck", form =>
            {
                clashes = form.elementBrowser.bidBrowser.ElementsDictionary
                    .Select(p => new[] { p.Key.Id.IntegerValue }.Concat(p.Value.Select(e => e.Id.IntegerValue)).ToArray()).ToArray();
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Single(clashes);
            Assert.Equal(new[] { 810, 811 }, clashes[0].OrderBy(i => i));
        }
    }
}
