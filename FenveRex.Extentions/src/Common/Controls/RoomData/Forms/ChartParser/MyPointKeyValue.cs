using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// A family type with its duct size (kvp) and how far that size is from the one looked for (X).
    /// </summary>
    public class MyPointKeyValue
    {
        public double X;
        public KeyValuePair<double, FamilyType> kvp;

        public MyPointKeyValue(double x, KeyValuePair<double, FamilyType> kvp)
        {
            X = x;
            this.kvp = kvp;
        }
    }
}
