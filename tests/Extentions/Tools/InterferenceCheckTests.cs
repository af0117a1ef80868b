/*
 * Runs InterferenceCheck with desks 810, 811 and 812 selected in calc.xml. The answer callback
 * reads the clash groups from the MODIFY2_TEST form's ElementsDictionary, turning each key and its
 * clashing elements into a row of ids. Only the overlapping pair 810 and 811 must appear, and only
 * once.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls;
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
            // The ids after the model name are the elements selected when the command starts.
            var host = AddinHost.Start("calc.xml", 810, 811, 812);
            int[][] clashes = null;
            AddinHost.Run(host, "InterferenceCheck", out Result result, AddinHost.Answer<MODIFY2_TEST>(form =>
            {
                clashes = form.elementBrowser.bidBrowser.ElementsDictionary
                    .Select(p => new[] { p.Key.Id.IntegerValue }.Concat(p.Value.Select(e => e.Id.IntegerValue)).ToArray()).ToArray();
            }));

            Assert.Equal(Result.Succeeded, result);
            // A single group means the pair is not also listed in reverse, with 811 as the key.
            Assert.Single(clashes);
            Assert.Equal(new[] { 810, 811 }, clashes[0].OrderBy(i => i));
        }
    }
}
