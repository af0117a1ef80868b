using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.IFC
{
    /// <summary>
    /// Points collected on the end planes of an element (item 0 and item 1, one per end).
    /// </summary>
    public class PlaneData
    {
        public List<PlaneDataItem> Items = new List<PlaneDataItem>();

        /// <summary>
        /// Adds a point to the end with the given index, creating the ends up to it.
        /// </summary>
        public void AddItem(int index, Plane plane, XYZ point)
        {
            while (Items.Count <= index)
            {
                Items.Add(new PlaneDataItem());
            }
            if (Items[index].Plane == null)
            {
                Items[index].Plane = plane;
            }
            Items[index].Points.Add(point);
        }

        /// <summary>
        /// The centre of each end: the mean of its distinct points.
        /// </summary>
        public List<XYZ> GetMidlePoints()
        {
            List<XYZ> result = new List<XYZ>();
            foreach (PlaneDataItem item in Items)
            {
                List<XYZ> distinct = new List<XYZ>();
                foreach (XYZ p in item.Points)
                {
                    if (!distinct.Any(d => d.IsAlmostEqualTo(p)))
                        distinct.Add(p);
                }
                XYZ sum = XYZ.Zero;
                foreach (XYZ p in distinct)
                    sum = sum + p;
                result.Add(distinct.Count > 0 ? sum / distinct.Count : null);
            }
            return result;
        }
    }

    public class PlaneDataItem
    {
        public Plane Plane;
        public List<XYZ> Points = new List<XYZ>();
    }
}
