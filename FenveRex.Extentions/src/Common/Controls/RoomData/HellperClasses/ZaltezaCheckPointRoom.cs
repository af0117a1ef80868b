using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.RoomData.HellperClasses
{
    /// <summary>
    /// A room (or space) found beside an opening, with the probe point that found it.
    /// </summary>
    public class ZaltezaCheckPointRoom
    {
        public XYZ CheckPoint;
        public SpatialElement Room;

        public ZaltezaCheckPointRoom(XYZ checkPoint, SpatialElement room)
        {
            CheckPoint = checkPoint;
            Room = room;
        }
    }
}
