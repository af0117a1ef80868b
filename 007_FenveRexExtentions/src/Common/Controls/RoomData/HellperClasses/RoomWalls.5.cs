namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    public partial class RoomWalls
    {
    }
}
