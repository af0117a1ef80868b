using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    [Collection("WinForms")]
    public class AreasTests
    {
        internal static DataGridViewRow Row(FormExtendedRuleParameters form, string name)
        {
            return form.dgData.Rows.Cast<DataGridViewRow>().First(r => (r.Cells["RuleParameter"].Value as RuleParameter)?.Name == name);
        }

        private static void Raise(DataGridView grid, string handler, int column, int row)
        {
            typeof(DataGridView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(column, row) });
        }

        /// <summary>
        /// The settings dialog as a user fills it: the room parameters chosen in their lists ("Opening Area" for the
        /// area, "Floor Top" and "Floor Rough" for the elevations), the doors' "included" box ticked or not, the screed
        /// double-clicked in the list of floor materials that a click on their row opens; then OK.
        /// </summary>
        internal static void Settings(Host host, bool doors)
        {
            AddinHost.Run(host, "AreasSettings", out Result result, f =>
            {
                if (f is SelectForm materials)
                {
                    var grid = AddinHost.Field<DataGridView>(materials, "_grid");
                    Raise(grid, "OnCellDoubleClick", 0, grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == "Screed").Index);
                }
                if (f is FormExtendedRuleParameters form)
                {
                    Row(form, "RoomParameter").Cells["Value"].Value = "Opening Area";
                    Row(form, "RoomParameter4FloorAltitude").Cells["Value"].Value = "Floor Top";
                    Row(form, "RoomParameter4FloorAltitudeRough").Cells["Value"].Value = "Floor Rough";
                    Row(form, "IncludedDoors").Cells["Value"].Value = doors;
                    DataGridViewRow floors = Row(form, "FloorsMaterial");
                    form.dgData.CurrentCell = floors.Cells["Value"];
                    Raise(form.dgData, "OnCellClick", 1, floors.Index);
                    form.buttonOk.PerformClick();
                }
            });
            Assert.Equal(Result.Succeeded, result);
        }

        [Fact]
        public void RoomOpeningAreasWritesTheIncludedDoorsWidthTimesHeightIntoTheChosenRoomParameter()
        {
            var host = AddinHost.Start("calc.xml");
            Element room = host.Document.GetElement(new ElementId(300));
            string message;
            Settings(host, false);
            Assert.Equal(Result.Succeeded, host.Run("RoomOpeningAreas", out message));
            Assert.Equal(0.0, room.LookupParameter("Opening Area").AsDouble(), 6);

            Settings(host, true);
            Assert.Equal(Result.Succeeded, host.Run("RoomOpeningAreas", out message));
            // Door 400 is 3 ft by 7 ft.
            Assert.Equal(21.0, room.LookupParameter("Opening Area").AsDouble(), 6);
            // The progress window that the calculation opened is hidden again.
            Assert.False(Tallenex.Gui.Forms.Progress.IsShown);
        }
    }
}
