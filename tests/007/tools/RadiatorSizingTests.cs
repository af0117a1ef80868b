using Autodesk.Revit.DB;
using Xunit;

namespace Tests.Part007.Tools
{
    [Collection("WinForms")]
    public class RadiatorSizingTests
    {
        [Fact]
        public void TheRadiatorTakesTheWeakestTypeThatCoversTheRoomsLoad()
        {
            var host = ReplaceTypeTests.StartCalc();
            string shown = ToolsHost.Run(host, "RadiatorSizing");
            Assert.Contains("1 radiator(s) changed type", shown);
            // 1000 W less 60 W per room is more than the 500 W type gives: the 1500 W type.
            Assert.Equal(902, ((FamilyInstance)host.Document.GetElement(new ElementId(910))).Symbol.Id.IntegerValue);
        }

        [Fact]
        public void ASizeLockedRadiatorKeepsItsType()
        {
            var host = ReplaceTypeTests.StartCalc();
            var radiator = (FamilyInstance)host.Document.GetElement(new ElementId(910));
            using (var transaction = new Transaction(host.Document, "lock"))
            {
                transaction.Start();
                radiator.LookupParameter("Size Lock").Set(1);
                transaction.Commit();
            }
            Assert.Contains("0 radiator(s) changed type", ToolsHost.Run(host, "RadiatorSizing"));
            Assert.Equal(901, radiator.Symbol.Id.IntegerValue);
        }
    }
}
