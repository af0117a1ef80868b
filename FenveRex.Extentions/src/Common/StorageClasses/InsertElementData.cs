using System.Xml.Serialization;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.StorageClasses
{
    /// <summary>
    /// What a native MEP curve is made from: its category, cross-section shape, sizes and axis.
    /// Dimention0 is the diameter of a round shape or the height of a rectangular or oval one,
    /// Dimention1 the width. The axis is read again from the element, so it is not stored.
    /// </summary>
    public class InsertElementData
    {
        public BuiltInCategory Category;
        public Shape Shape = Shape.Undefined;
        public double Dimention0;
        public double Dimention1;

        [XmlIgnore]
        public PointsPair LocationPoints;
    }
}
