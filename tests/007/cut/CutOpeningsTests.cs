using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.CutOpening.PersistenceData;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Tests.Part007.Cut
{
    [Collection("WinForms")]
    public class CutOpeningsTests
    {
        [Fact]
        public void TheReportsPairsGetOpeningsAndAreKeptSoASecondRunInsertsNone()
        {
            var host = CutHost.Start("cutopenings.xml");
            string pairs = Path.Combine(CutHost.Folder, "data", "cutopenings-pairs.xml");
            var messages = new List<string>();

            Result first = CutHost.Run(host, "CutOpenings", pairs, messages);
            Assert.True(first == Result.Succeeded, string.Join(" | ", messages));
            Assert.Contains(messages, m => m.Contains("2 openings inserted"));
            List<FamilyInstance> openings = new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            Assert.Equal(new[] { "Rectangular Opening", "Round Opening" }, openings.Select(o => o.Symbol.Name).OrderBy(n => n));
            Assert.All(openings, o => Assert.Equal(1001, o.Host.Id.IntegerValue));
            List<ElementPair> stored = ElementPairCollection.ReadElementPairCollectionForDocument(host.Document);
            Assert.Equal(openings.Select(o => o.UniqueId).OrderBy(g => g), stored.Select(p => p.GUID).OrderBy(g => g));

            messages.Clear();
            Assert.Equal(Result.Succeeded, CutHost.Run(host, "CutOpenings", pairs, messages));
            Assert.Contains(messages, m => m.Contains("0 openings inserted"));
            Assert.Equal(2, new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Count());
        }
    }
}
