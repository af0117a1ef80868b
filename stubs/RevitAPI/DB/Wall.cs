// Stand-in for Autodesk.Revit.DB.Wall (Revit API): a wall along its location line.
namespace Autodesk.Revit.DB
{
    public class Wall : Element
    {
        public bool Flipped { get; set; }

        /// <summary>The exterior side: left of the location line's direction, turned round when flipped.</summary>
        public XYZ Orientation
        {
            get
            {
                var line = (Location as LocationCurve)?.Curve;
                if (line == null)
                    return null;
                XYZ side = XYZ.BasisZ.CrossProduct(line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
                return Flipped ? side.Negate() : side;
            }
        }
    }
}
