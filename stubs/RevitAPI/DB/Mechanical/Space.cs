// Stand-in for Autodesk.Revit.DB.Mechanical.Space: an MEP space.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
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

        public bool IsPointInSpace(XYZ point)
        {
            return Contains(point);
        }
    }
}
