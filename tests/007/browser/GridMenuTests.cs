using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Example;
using FenveRex.Extentions.Common.Controls;
using FenveRex.NetworkLicense.ExtentionFunctions;
using Tests.Part007.Common;
using Xunit;
using static Tests.Part007.Browser.S7Host;
using static Tests.Part007.Browser.ContextMenuTests;

namespace Tests.Part007.Browser
{
    /// <summary>
    /// The element browser's grid menu and buttons (BidBrowserModify2) and its own items (ElementBrowserModify2), on
    /// s7grid.xml: doors D1 (300), D2 (301), D3 (302) in wall W1 (201); IsAlsoInHost is Yes on D1 and D3.
    /// </summary>
    [Collection("WinForms")]
    public class GridMenuTests : IDisposable
    {
        private readonly string previous = Isolate();

        public void Dispose()
        {
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentionsUF.ComponentDisplayName", null);
            ConfigAppDomain.SetValue("ApplicationData_ProductUF", null);
            ConfigAppDomain.SetValue("ApplicationData_SubProductUF", null);
            Restore(previous);
        }

        static string Param(Host host, int id, string name)
        {
            Parameter p = host.UIApplication.ActiveUIDocument.Document.GetElement(new ElementId(id)).LookupParameter(name);
            return p.StorageType == StorageType.String ? p.AsString() : p.AsValueString();
        }

        // The browser with the given parameters added as columns, as a command that adds a parameter does it.
        static void RunWith(Host host, string[] columns, Action<MODIFY2_TEST> user, Action<Form> answer = null)
        {
            AddinHost.Run(host, "ModifyElements", out _, f =>
            {
                if (f is MODIFY2_TEST form)
                {
                    foreach (string name in columns) form.elementBrowser.AddToSelectedParameters(name);
                    form.elementBrowser.RefreshDataHEAVY();
                    user(form);
                }
                else answer?.Invoke(f);
            });
        }

        [Fact]
        public void ChangeValueWritesTheEnteredValueIntoEachSelectedCell()
        {
            var host = AddinHost.Start("s7grid.xml", 300, 301, 302);
            RunWith(host, new string[0], form => Click(form, "Mark", new[] { "D1", "D2" }, "menuItemChangeValue"), AddinHost.Answer<FormGetValue>(f =>
            {
                f.tbValue.Text = "DX";
                f.buttonOK.PerformClick();
            }));
            Assert.Equal(new[] { "DX", "DX", "D3" }, new[] { 300, 301, 302 }.Select(id => Param(host, id, "Mark")));
        }

        // Copy value: the selected column's parameter gets the value of the column picked in the list, in the rows whose
        // IsAlsoInHost is Yes; one selected row stands for the whole category.
        static string[] CopyValue(string[] marks)
        {
            var host = AddinHost.Start("s7grid.xml", 300, 301, 302);
            RunWith(host, new[] { "Comments", "IsAlsoInHost" }, form => Click(form, "Comments", marks, "menuItemCopyValue"), AddinHost.Answer<FenveRex.Extentions.Common.Forms.FormShowData>(f =>
            {
                f.dataGrid.ClearSelection();
                f.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "Mark").Selected = true;
                f.buttonOK.PerformClick();
            }));
            return new[] { 300, 301, 302 }.Select(id => Param(host, id, "Comments")).ToArray();
        }

        [Fact]
        public void CopyValueCopiesAnotherColumnIntoTheSelectedOneWhereTheElementIsAlsoInHost()
        {
            Assert.Equal(new[] { "D1", "south", "north" }, CopyValue(new[] { "D1", "D2" }));
            Assert.Equal(new[] { "D1", "south", "D3" }, CopyValue(new[] { "D1" }));
        }

        [Fact]
        public void CalculateValueWritesTheFormulaOfEachRowsValues()
        {
            var host = AddinHost.Start("s7grid.xml", 300, 301, 302);
            RunWith(host, new[] { "Comments" }, form => Click(form, "Comments", new[] { "D1", "D2" }, "miCalculateValue"), AddinHost.Answer<FenveRex.Extentions.CalculateValue.CalculateValue>(f =>
            {
                AddinHost.Find<TextBox>(f, "TextBoxParametersCalculateFormula").Text = "Mark + \"-\" + Comments";
                AddinHost.Find<Button>(f, "buttonCalculateFormula").PerformClick();
            }));
            Assert.Equal(new[] { "D1-north", "D2-south", "north" }, new[] { 300, 301, 302 }.Select(id => Param(host, id, "Comments")));
        }

        [Fact]
        public void ANewSharedParameterIsBoundToTheSelectedCategoryAndShownAsAColumn()
        {
            var host = AddinHost.Start("s7grid.xml", 300, 301, 302);
            string[] columns = null;
            // The group of the new parameter: the component's name, as the licence's start sets it.
            ConfigAppDomain.InitAppDomain("en", "FenveRex", "Extentions", "", "Extentions");
            AddinHost.Run(host, "ModifyElements", out _, f =>
            {
                if (f is FenveRex.Extentions.Forms.FormAddSharedParameter add)
                {
                    AddinHost.Find<TextBox>(add, "textBoxName").Text = "Fire rating";
                    var type = AddinHost.Find<ComboBox>(add, "comboBoxParameterType");
                    type.SelectedItem = type.Items.Cast<object>().First(i => i.ToString() == "Text");
                    AddinHost.Find<CheckBox>(add, "checkBoxInstanse").Checked = true;
                    AddinHost.Find<Button>(add, "buttonOk").PerformClick();
                }
                if (!(f is MODIFY2_TEST form)) return;
                Click(form, "Mark", new[] { "D1" }, "menuItemCreateSharedParameters");
                columns = form.elementBrowser.bidBrowser.DataGridView.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray();
            });
            Assert.Contains("Fire rating", columns);
            Assert.All(new[] { 300, 301, 302 }, id => Assert.NotNull(host.UIApplication.ActiveUIDocument.Document.GetElement(new ElementId(id)).LookupParameter("Fire rating")));
        }
    }
}
