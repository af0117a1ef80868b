/*
 * Pairs a Revit XYZ point with an item of any type T through plain get and set properties. The
 * constructor assigns both values, and no other logic runs.
 */
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.StorageClasses
{
    public class PointAndItem<T>
    {
        private XYZ point;
        private T item;

        public XYZ Point
        {
            get
            {
                return point;
            }
            set
            {
                point = value;
            }
        }
        public T Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }

        public PointAndItem(XYZ point, T item) 
        {
            this.point = point;
            this.item = item;
        }
    }
}
