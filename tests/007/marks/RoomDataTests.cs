using System.Data;
using System.Linq;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Forms;
using Tests.Part007.Browse;
using Xunit;

namespace Tests.Part007.Marks
{
    [Collection("WinForms")]
    public class RoomDataTests
    {
        [Fact]
        public void RoomDataGivesEachWallFaceItsFinishHeightAndAreasLessTheDoor()
        {
            var host = SortMarkTests.StartHost("rooms.xml");
            DataTable shown = null;
            Result result = ElementsFilterTests.RunWithForm<FormShowData>(host, "RoomData", form => shown = ((DataView)form.dataGrid.DataSource).Table);

            Assert.Equal(Result.Succeeded, result);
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
