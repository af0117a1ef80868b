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
        public void TheSelectedRuleStartsTheRuleClassItsTypeNamesAndNoneForATypeWithoutOne()
        {
            Document document = Start().Document;
            var symbol = new NordeMex.ElementExtentions.ElementInfoCS(document.GetElement(new ElementId(81)), false);
            var window = new NordeMex.ElementExtentions.ElementInfoCS(document.GetElement(new ElementId(70)), false);
            RulesConfigurationItem rule = RulesConfiguration.Deserialize().Items.Single();
            symbol.AddOrRefreshAdditionalProperty(FamilySymbolController.SelectedConfigurationRule_ParameterName, rule);
            var rulesMain = new RulesMain(symbol, new System.Collections.Generic.List<NordeMex.ElementExtentions.ElementInfoCS> { window });

            Assert.IsType<FenveRex.Extentions.InsertElements.ByCategory.Rules.UnderWindowsPower>(rulesMain.GetRule());
            rule.RuleType = ElementInserRulesType.Hangers;
            Assert.Null(rulesMain.GetRule());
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
    

        [Fact]
        public void TheInsertionBrowserListsAWallHostedTypeWithItsRuleForTheSelectedWindow()
        {
            Host host = Start();
            host.LoadAddIns(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenveRex.Extentions.addin"));
            host.UIApplication.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(70) });
            string rule = null;
            bool added = false, clicked = false;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var insertion = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
                        .FirstOrDefault(f => f.Visible && f.Controls.OfType<ElementBrowser4Symbols>().Any());
                    var related = System.Windows.Forms.Application.OpenForms.OfType<FenveRex.Extentions.Common.Controls.MODIFY2_TEST>().FirstOrDefault(f => f.Visible);
                    if (insertion != null && rule == null)
                    {
                        rule = string.Empty;
                        var browser = insertion.Controls.OfType<ElementBrowser4Symbols>().Single();
                        var panel = (FamilySymbolManagementControl)typeof(ElementBrowser4Symbols).GetField("familySymbolManagementControl1",
                            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(browser);
                        added = panel.AddFamilySymbol((FamilySymbol)host.Document.GetElement(new ElementId(81)));
                        rule = added ? (string)browser._dataTable.Rows[0][FamilySymbolController.InsertRule_ParameterName] : string.Empty;
                        insertion.Close();
                    }
                    else if (related != null && !clicked)
                    {
                        clicked = true;
                        // Clicked after the tick, so that the timer runs on while the insertion browser is open.
                        var button = related.Controls.OfType<System.Windows.Forms.Button>().Last();
                        related.BeginInvoke(new Action(() => button.PerformClick()));
                    }
                    else if (related != null && rule != null && insertion == null)
                        related.Close();
                };
                timer.Start();
                string message;
                host.Run("InsertByRule", out message);
            }
            Assert.True(added);
            Assert.Equal("Radiators under windows", rule);
        }
    }
}
