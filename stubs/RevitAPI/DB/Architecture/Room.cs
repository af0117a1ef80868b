// Stand-in for Autodesk.Revit.DB.Architecture.Room: a room.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public Level UpperLimit
        {
            get { return UpperLimitLevel; }
            set { UpperLimitLevel = value; }
        }

        public double BaseOffset
        {
            get { return BaseOffsetValue; }
            set { BaseOffsetValue = value; }
        }

        public double LimitOffset
        {
            get { return LimitOffsetValue; }
            set { LimitOffsetValue = value; }
        }

        // From its bottom (level and base offset) to its top (upper limit and limit offset).
        public double UnboundedHeight
        {
            get { return TopElevation - BottomElevation; }
        }

        public bool IsPointInRoom(XYZ point)
        {
            return Contains(point);
        }
    }
}
