// Stand-in for Autodesk.Revit.DB.SolidArray: an ordered array of solids.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class SolidArray
    {
        private readonly List<Solid> solids = new List<Solid>();

        public void Append(Solid solid)
        {
            solids.Add(solid);
        }
    }
}
