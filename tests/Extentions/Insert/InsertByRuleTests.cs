/*
 * Tests the insert-by-rule feature on the virtualgrid.xml model, using window 70 and family type
 * 81 as the window and the radiator type. The first two tests read the library's rules
 * configuration and check which rules apply and which rule class a type's selected rule starts.
 * The middle tests call the under-window placement and RadiatorParameters.GetData directly,
 * editing the document in their own transactions where needed. The last test drives the
 * InsertByRule command through its browser forms. Each test starts its own host and changes its
 * document only for its own case.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Example;
using FenveRex.Extentions.Calculate.Heating;
using FenveRex.Extentions.InsertElements.ByCategory;
using FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration;
using FenveRex.Extentions.InsertElements.InsertElements;
using NordeMex.ElementExtentions;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Insert
{
    [Collection("WinForms")]
    public class InsertByRuleTests
    {
        [Fact]
        public void TheLibrarysRulesApplyToWallHostedTypesForWindowsOnly()
        {
            Document document = AddinHost.Start("virtualgrid.xml").Document;
            // Deserialize takes no path, so the rules come from the configuration the library
            // itself supplies.
            RulesConfiguration configuration = RulesConfiguration.Deserialize();
            Category windows = document.Settings.Categories.get_Item(BuiltInCategory.OST_Windows);
            Category walls = document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);

            // Exactly one rule applies to wall-hosted windows, and it is an UnderWindowsPower
            // rule.
            RulesConfigurationItem rule = Assert.Single(configuration.GetRules(windows, FamilyHostingBehavior.Wall));
            Assert.Equal(ElementInserRulesType.UnderWindowsPower, rule.RuleType);
            // The default 0 is used only if the elevation parameter is missing. The configuration
            // sets it to 0.5, the height at which the radiator is placed below.
            Assert.Equal(0.5, rule.RuleParameters.GetValueDouble(RulesMain.Elevation_RuleParameterName, 0));
            // Windows without wall hosting, and walls themselves, get no rule.
            Assert.Empty(configuration.GetRules(windows, FamilyHostingBehavior.None));
            Assert.Empty(configuration.GetRules(walls, FamilyHostingBehavior.Wall));
        }

        [Fact]
        public void TheSelectedRuleStartsTheRuleClassItsTypeNamesAndNoneForATypeWithoutOne()
        {
            Document document = AddinHost.Start("virtualgrid.xml").Document;
            var symbol = new NordeMex.ElementExtentions.ElementInfoCS(document.GetElement(new ElementId(81)), false);
            var window = new NordeMex.ElementExtentions.ElementInfoCS(document.GetElement(new ElementId(70)), false);
            RulesConfigurationItem rule = RulesConfiguration.Deserialize().Items.Single();
            // The rule is attached to the type's ElementInfoCS under the selected-rule property
            // name.
            symbol.AddOrRefreshAdditionalProperty(FamilySymbolController.SelectedConfigurationRule_ParameterName, rule);
            var rulesMain = new RulesMain(symbol, new System.Collections.Generic.List<NordeMex.ElementExtentions.ElementInfoCS> { window });

            Assert.IsType<FenveRex.Extentions.InsertElements.ByCategory.Rules.UnderWindowsPower>(rulesMain.GetRule());
            // Changing RuleType on the same item after construction changes what GetRule returns,
            // so the type is read when GetRule is called. Hangers starts no rule class here.
            rule.RuleType = ElementInserRulesType.Hangers;
            Assert.Null(rulesMain.GetRule());
        }

        [Fact]
        public void ARadiatorGoesOnTheWindowsWallBelowItFacingTheSpace()
        {
            Document document = AddinHost.Start("virtualgrid.xml").Document;
            var window = (FamilyInstance)document.GetElement(new ElementId(70));
            // The window is given wall 10 as its host before placing, and the radiator must end up
            // on that same wall.
            window.Host = document.GetElement(new ElementId(10));
            RulesConfigurationItem rule = RulesConfiguration.Deserialize().Items.Single();
            FamilyInstance radiator = null;
            using (var transaction = new Transaction(document, "radiator"))
            {
                transaction.Start();
                // radiator starts as null and is set through the ref argument; the rule's
                // parameters supply the 0.5 elevation.
                RulesMain.InsetUnderWindow2SpatialElement((FamilySymbol)document.GetElement(new ElementId(81)), window, rule.RuleParameters, ref radiator);
                transaction.Commit();
            }

            Assert.Equal(10, radiator.Host.Id.IntegerValue);
            // The expected point takes the window's X of 10 and the rule's 0.5 as its height.
            Assert.True(((LocationPoint)radiator.Location).Point.IsAlmostEqualTo(new XYZ(10, 0, 0.5)));
            // A positive Y facing means the radiator faces the space on that side of the wall.
            Assert.True(radiator.FacingOrientation.Y > 0);
        }
    

        [Fact]
        public void TheWidthLayoutTakesTheTypeWhoseNameIsWideEnoughForTheWindow()
        {
            Document document = AddinHost.Start("virtualgrid.xml").Document;
            var window = (FamilyInstance)document.GetElement(new ElementId(70));
            // The window type is given a Width of 3.0, so the layout has a window width to compare
            // against.
            window.Symbol.AddParameter("Width", StorageType.Double, 3.0, BuiltInParameter.FAMILY_WIDTH_PARAM);
            var narrow = (FamilySymbol)document.GetElement(new ElementId(81));
            FamilySymbol wide;
            using (var transaction = new Transaction(document, "types"))
            {
                transaction.Start();
                // Duplicating the type as 4'-0" and renaming the original to 2'-0" gives two types
                // whose names carry widths of 4 ft and 2 ft.
                wide = (FamilySymbol)narrow.Duplicate("4'-0\"");
                narrow.Name = "2'-0\"";
                transaction.Commit();
            }
            // With MinimalRadiatorWidthPercent at 0.75 of the 3 ft window, 2.25 ft, the 2 ft type
            // falls short and the 4 ft type is wide enough.
            var radiators = new RadiatorParameters(document) { MinimalRadiatorWidthPercent = 0.75 };
            // The linked-document information is set first, because the persistence data is built
            // from it by Init.
            radiators.LinkedDocumentInformationData = DocumentInfo.GetLinkedDocumentsInformation(document);
            radiators.InsertedRadiatorDataPersistenceData = InsertedRadiatorDataPersistence.Init(document, radiators.LinkedDocumentInformationData, true);

            var data = radiators.GetData(narrow, new System.Collections.Generic.List<Element> { window }, true, false);

            // Although GetData is called with the narrow type, its single result uses the wide
            // one.
            Assert.Equal(wide.Id, Assert.Single(data).FamilySymbol.Id);
        }

        [Fact]
        public void AWindowInARoomWithARadiatorWhoseFamilyHasATextFireRatingStillGetsARadiator()
        {
            Document document = AddinHost.Start("virtualgrid.xml").Document;
            var window = (FamilyInstance)document.GetElement(new ElementId(70));
            var symbol = (FamilySymbol)document.GetElement(new ElementId(81));
            using (var transaction = new Transaction(document, "radiator"))
            {
                transaction.Start();
                // Fire Rating is added to the family as text, EI 30, on DOOR_FIRE_RATING.
                symbol.Family.AddParameter("Fire Rating", StorageType.String, "EI 30", BuiltInParameter.DOOR_FIRE_RATING);
                // A radiator of the same type is placed at (3, 1, 0.5) on level 3 before GetData
                // runs, so the window's space already holds one.
                document.Create.NewFamilyInstance(new XYZ(3, 1, 0.5), symbol, (Level)document.GetElement(new ElementId(3)), Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                transaction.Commit();
            }
            var radiators = new RadiatorParameters(document) { JustPower = true };
            radiators.LinkedDocumentInformationData = DocumentInfo.GetLinkedDocumentsInformation(document);
            radiators.InsertedRadiatorDataPersistenceData = InsertedRadiatorDataPersistence.Init(document, radiators.LinkedDocumentInformationData, true);

            // The radiator already in the space is of the same family: the fire ratings (text) match.
            var data = radiators.GetData(symbol, new System.Collections.Generic.List<Element> { window });

            // A single result of the same type shows that the text fire rating did not stop a
            // radiator from being offered.
            Assert.Equal(symbol.Id, Assert.Single(data).FamilySymbol.Id);
        }

        [Fact]
        public void ARadiatorTypeAddedInTheInsertionBrowserGoesUnderTheSelectedWindowWithFlowAndPressureDrop()
        {
            // The host starts with window 70 selected.
            Host host = AddinHost.Start("virtualgrid.xml", 70);
            // The answer handles each form the command opens. In the symbol browser it adds type
            // 81, selects the first row and clicks btGeneric.
            AddinHost.Run(host, "InsertByRule", out _, f =>
            {
                var browser = f.Controls.OfType<ElementBrowser4Symbols>().SingleOrDefault();
                if (browser != null)
                {
                    var panel = AddinHost.Field<FamilySymbolManagementControl>(browser, "familySymbolManagementControl1");
                    panel.AddFamilySymbol((FamilySymbol)host.Document.GetElement(new ElementId(81)));
                    browser.bidBrowser.dataGridView.Rows[0].Selected = true;
                    browser.bidBrowser.btGeneric.PerformClick();
                }
                // The related elements' browser opens the insertion browser by its last button.
                else if (f is FenveRex.Extentions.Common.Controls.MODIFY2_TEST related)
                    related.Controls.OfType<System.Windows.Forms.Button>().Last().PerformClick();
            });

            // The radiator is found by its type id, 81. It must be hosted by wall 10 at X = 10 and
            // carry positive Flow and Pressure Drop V.
            FamilyInstance radiator = new FilteredElementCollector(host.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Single(f => f.GetTypeId().IntegerValue == 81);
            Assert.Equal(10, radiator.Host.Id.IntegerValue);
            Assert.Equal(10, ((LocationPoint)radiator.Location).Point.X, 6);
            Assert.True(radiator.LookupParameter("Flow").AsDouble() > 0);
            Assert.True(radiator.LookupParameter("Pressure Drop V").AsDouble() > 0);
        }
    }
}
