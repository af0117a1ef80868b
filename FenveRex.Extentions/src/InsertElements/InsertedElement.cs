using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.InsertElements
{
    /// <summary>
    /// An instance placed in a virtual grid or group: the instance, the point it was placed at,
    /// and its column (X) and row (Y) index in the grid, both from 1.
    /// </summary>
    public class InsertedElement
    {
        private FamilyInstance fi;
        public FamilyInstance Fi { get { return fi; } }

        private XYZ point;
        public XYZ Point { get { return point; } }

        private int xIndex;
        public int XIndex { get { return xIndex; } }

        private int yIndex;
        public int YIndex { get { return yIndex; } }

        public InsertedElement(FamilyInstance fi, XYZ point, int xIndex, int yIndex)
        {
            this.fi = fi;
            this.point = point;
            this.xIndex = xIndex;
            this.yIndex = yIndex;
        }

        /// <summary>
        /// The ids (as numbers) of the elements' instances, in order, as the group records store
        /// them.
        /// </summary>
        public static List<int> ToElementIds(IEnumerable<InsertedElement> elements)
        {
            List<int> ids = new List<int>();
            foreach (InsertedElement element in elements)
            {
                ids.Add(element.Fi.Id.IntegerValue);
            }
            return ids;
        }

        public static List<FamilyInstance> ToFamilyInstances(IEnumerable<InsertedElement> elements)
        {
            List<FamilyInstance> instances = new List<FamilyInstance>();
            foreach (InsertedElement element in elements)
            {
                instances.Add(element.Fi);
            }
            return instances;
        }
    }
}
