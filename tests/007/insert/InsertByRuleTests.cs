using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Example;
using FenveRex.Extentions.InsertElements.ByCategory;
using FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration;
using FenveRex.Extentions.InsertElements.InsertElements;
using Xunit;

namespace Tests.Part007.Insert
{
    [Collection("WinForms")]
    public class InsertByRuleTests
    {
        private static Host Start()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            return new Host(Path.Combine(folder, "data", "virtualgrid.xml"));
        }

        [Fact]
        public void TheLibrarysRulesApplyToWallHostedTypesForWindowsOnly()
        {
            Document document = Start().Document;
            RulesConfiguration configuration = RulesConfiguration.Deserialize();
            Category windows = document.Settings.Categories.get_Item(BuiltInCategory.OST_Windows);
            Category walls = document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);

            RulesConfigurationItem rule = Assert.Single(configuration.GetRules(windows, FamilyHostingBehavior.Wall));
            Assert.Equal(ElementInserRulesType.UnderWindowsPower, rule.RuleType);
            Assert.Equal(0.5, rule.RuleParameters.GetValueDouble(RulesMain.Elevation_RuleParameterName, 0));
            Assert.Empty(configuration.GetRules(windows, FamilyHostingBehavior.None));
            Assert.Empty(configuration.GetRules(walls, FamilyHostingBehavior.Wall));
        }

        [Fact]
        public void ARadiatorGoesOnTheWindowsWallBelowItFacingTheSpace()
        {
            Document document = Start().Document;
            var window = (FamilyInstance)document.GetElement(new ElementId(70));
            window.Host = document.GetElement(new ElementId(10));
            RulesConfigurationItem rule = RulesConfiguration.Deserialize().Items.Single();
            FamilyInstance radiator = null;
            using (var transaction = new Transaction(document, "radiator"))
            {
                transaction.Start();
                RulesMain.InsetUnderWindow2SpatialElement((FamilySymbol)document.GetElement(new ElementId(81)), window, rule.RuleParameters, ref radiator);
                transaction.Commit();
            }

            Assert.Equal(10, radiator.Host.Id.IntegerValue);
            Assert.True(((LocationPoint)radiator.Location).Point.IsAlmostEqualTo(new XYZ(10, 0, 0.5)));
            Assert.True(radiator.FacingOrientation.Y > 0);
        }
    }
}
