using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using Tests.Part007.Browse;
using Xunit;

namespace Tests.Part007.Marks
{
    [Collection("WinForms")]
    public class RoomDataTests
    {
        [Fact]
        public void RoomDataGivesEachWallFaceItsFinishHeightAndAreasLessTheDoorInTheChosenColumns()
        {
            var host = SortMarkTests.StartHost("rooms.xml");
            Result chosen = ElementsFilterTests.RunWithForm<Form>(host, "RoomDataSettings", form =>
            {
                foreach (string name in new[] { "RoomId", "RoomNumber", "RoomUnboundedHeight", "AreaBrutto", "AreaNetto", "Perimeter", "Length", "CalculatingHeigth", "AreaBruttoS", "AreaNettoS", "Material", "WallId" })
                    ElementsFilterTests.Field<CheckBox>(form, name).Checked = name == "RoomNumber" || name == "AreaNettoS" || name == "Material";
                ElementsFilterTests.Field<Button>(form, "gOK").PerformClick();
            });
            string[] columns = null;
            Result result = ElementsFilterTests.RunWithForm<FormShowData>(host, "RoomData", form =>
                columns = ((DataView)form.dataGrid.DataSource).Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            ApplicationData.DeleteFile("_RoomDataCompact.xml");
            DataTable shown = null;
            ElementsFilterTests.RunWithForm<FormShowData>(host, "RoomData", form => shown = ((DataView)form.dataGrid.DataSource).Table);

            Assert.Equal(Result.Succeeded, chosen);
            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(new[] { "RoomNumber", "AreaNetto", "Material" }, columns);
            var south = shown.Select("WallId=201").Single();
            Assert.Equal(5896.051, (double)south["Length"]);
            Assert.Equal(2438.4, (double)south["CalculatingHeigth"]);
            Assert.Equal(14.377, (double)south["AreaBrutto"]);
            Assert.Equal(12.426, (double)south["AreaNetto"]);
            Assert.Equal("Plaster", south["Material"]);
            Assert.Equal(14.377, (double)shown.Select("WallId=203").Single()["AreaNetto"]);
            Assert.Equal(new[] { "Floor", "Ceiling" }, shown.Select("WallId=300").Select(r => (string)r["ElementType"]));
        }
    }
}
