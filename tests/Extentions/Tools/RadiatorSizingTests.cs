/*
 * Runs RadiatorSizing on calc.xml against radiator 910. It checks the type chosen for the room's
 * load, the flow and pressure drops written, the pressure drop worked out from a K coefficient,
 * and that a radiator whose size is locked keeps its type.
 */
using Autodesk.Revit.DB;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("WinForms")]
    public class RadiatorSizingTests
    {
        [Fact]
        public void TheRadiatorTakesTheWeakestTypeThatCoversTheRoomsLoad()
        {
            var host = AddinHost.Start("calc.xml");
            string shown = AddinHost.Run(host, "RadiatorSizing");
            Assert.Contains("1 radiator(s) changed type", shown);
            // 1000 W less 60 W per room is more than the 500 W type gives: the 1500 W type.
            var radiator = (FamilyInstance)host.Document.GetElement(new ElementId(910));
            // 1000 − 60 = 940 W, more than the 500 W type, so 902, the 1500 W type, is chosen.
            Assert.Equal(902, radiator.Symbol.Id.IntegerValue);
            // Its flow and its valve's pressure drop are written.
            Assert.True(radiator.LookupParameter("Flow").AsDouble() > 0);
            Assert.True(radiator.LookupParameter("Pressure Drop V").AsDouble() > 0);
            // The progress window that the update opened is hidden again.
            Assert.False(Tallenex.Gui.Forms.Progress.IsShown);
        }

        [Fact]
        public void ARadiatorWithAKCoefficientGetsThePressureDropOfItsFlowThroughItsPipe()
        {
            var host = AddinHost.Start("calc.xml");
            using (var transaction = new Transaction(host.Document, "K"))
            {
                transaction.Start();
                // Both candidate types are changed, so whichever one is chosen carries K.
                foreach (int type in new[] { 901, 902 })
                {
                    Element symbol = host.Document.GetElement(new ElementId(type));
                    // kv is set to 0 and the other factors are added as 0; the expected drop below
                    // uses only K = 2 and the 20 mm diameter.
                    symbol.LookupParameter("kv").Set(0.0);
                    symbol.AddParameter("K Coefficient", StorageType.Double, 2.0);
                    // 0.02 m given in feet, the internal unit.
                    symbol.AddParameter("Nominal Diameter", StorageType.Double, 0.02 / 0.3048);
                    foreach (string name in new[] { "Factor a", "Factor b", "helpFlow", "helpLength", "helpPressure" })
                        symbol.AddParameter(name, StorageType.Double, 0.0);
                }
                transaction.Commit();
            }
            AddinHost.Run(host, "RadiatorSizing");
            var radiator = (FamilyInstance)host.Document.GetElement(new ElementId(910));
            // K / 2 times a water density of 980 kg/m3 times the squared speed in the 20 mm pipe, in pascals.
            double flow = radiator.LookupParameter("Flow").AsDouble() * 0.028316846592;
            // The pipe area uses 3.14 for pi: 3.14 · 0.0004 / 4 = 0.000314 m².
            double speed = flow / (3.14 * 0.02 * 0.02 / 4);
            // 2 / 2 · 980 · v² reduces to 980 · v².
            double pascals = 2.0 / 2 * 980 * speed * speed;
            Assert.True(pascals > 1);
            Assert.Equal(pascals, UnitUtils.ConvertFromInternalUnits(radiator.LookupParameter("Pressure Drop R").AsDouble(), DisplayUnitType.DUT_PASCALS), 3);
        }

        [Fact]
        public void ASizeLockedRadiatorKeepsItsType()
        {
            var host = AddinHost.Start("calc.xml");
            var radiator = (FamilyInstance)host.Document.GetElement(new ElementId(910));
            using (var transaction = new Transaction(host.Document, "lock"))
            {
                transaction.Start();
                // With Size Lock set to 1 the command leaves the type alone, so none changes.
                radiator.LookupParameter("Size Lock").Set(1);
                transaction.Commit();
            }
            Assert.Contains("0 radiator(s) changed type", AddinHost.Run(host, "RadiatorSizing"));
            Assert.Equal(901, radiator.Symbol.Id.IntegerValue);
        }
    }
}
